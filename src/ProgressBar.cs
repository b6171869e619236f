using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the slider it sits on: setting RealValue fills the slider towards it over FillTime
/// seconds, SetValueInstant jumps there at once.
/// </summary>
public class ProgressBar : MonoBehaviour
{
    public float FillTime = 0.5f;

    private Slider parentSlider;
    private float realValue;
    private Coroutine filling;

    public Slider ParentSlider
    {
        get
        {
            if (parentSlider == null)
            {
                parentSlider = GetComponentInParent<Slider>();
            }
            return parentSlider;
        }
    }

    public float RealValue
    {
        get
        {
            return realValue;
        }
        set
        {
            realValue = value;
            StopFilling();
            // An inactive bar cannot run coroutines, so it takes the value at once.
            if (isActiveAndEnabled)
            {
                filling = StartCoroutine(Fill());
            }
            else
            {
                ParentSlider.value = realValue;
            }
        }
    }

    public void SetValueInstant(float value)
    {
        realValue = value;
        StopFilling();
        ParentSlider.value = value;
    }

    /// <summary>
    /// Yield on this to wait until the slider has reached RealValue.
    /// </summary>
    public IEnumerator WaitForFillingAnimation()
    {
        while (filling != null)
        {
            yield return null;
        }
    }

    private IEnumerator Fill()
    {
        float startValue = ParentSlider.value;
        float time = 0f;
        while (time < FillTime)
        {
            time += Time.deltaTime;
            ParentSlider.value = Mathf.Lerp(startValue, realValue, time / FillTime);
            yield return null;
        }
        ParentSlider.value = realValue;
        filling = null;
    }

    private void StopFilling()
    {
        if (filling != null)
        {
            StopCoroutine(filling);
            filling = null;
        }
    }

    private void OnDisable()
    {
        // A disabled bar stops its coroutine, so it ends on the target value.
        if (filling != null)
        {
            filling = null;
            ParentSlider.value = realValue;
        }
    }
}
