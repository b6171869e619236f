/*
 * Switches between the lottery welcome and game panels. Both start hidden, opening shows the
 * welcome tab, and a confirmed start on it swaps to the game panel.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Lottery
{
    class LotteryManager : MonoBehaviour
    {
        public LotteryGamePanel GamePanel;
        public LotteryWelcomePanel WelcomePanel;

        private void Start()
        {
			WelcomePanel.Hide();
			GamePanel.Hide();

			WelcomePanel.OnStartConfirmedClicked += delegate { WelcomePanel.Hide(); GamePanel.Show(); };
		}

        public void OpenLotteryWelcomeTab()
        {
            WelcomePanel.Show();
            GamePanel.Hide();
        }
        public static void SetNewNotificationState(NotificationState newState)
        {
            LotteryGamePanel.SetNotificationState(newState);
        }
    }
}
