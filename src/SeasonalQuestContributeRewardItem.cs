/*
 * Shows one contribute step's reward with either an unclaimed or a claimed look. SetReward picks
 * the look at setup, and Reveal switches to claimed only while the unclaimed look is still
 * showing.
 */
using UnityEngine;
using UnityEngine.UI;

public class SeasonalQuestContributeRewardItem : MonoBehaviour
{
    public InventoryItemDisplayController inventoryItem;
    [SerializeField]
	private GameObject m_Unclaimed;
	[SerializeField]
	private GameObject m_Claimed;

    internal void SetReward(BalancingRequirement earnRequirement, bool claimed = false)
    {
		m_Unclaimed.SetActive(!claimed);
		m_Claimed.SetActive(claimed);
        inventoryItem.DisplayReward(earnRequirement);
    }

	internal void Reveal()
	{
		if(m_Unclaimed.activeSelf)
		{
			m_Unclaimed.SetActive(false);
			m_Claimed.SetActive(true);
		}
	}
}
