/*
 * Counts a UI text from its current value toward a target over several frames, driven as a
 * coroutine by the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NumberAnimator
{
  private Text numberText;

  private int targetValue;

  public float AnimationSpeed = 30f;

  public bool RelativeSpeed = true;

  public float MinSpeed = 20f;

  public bool IsAnimating { get; private set; }

  public float CurrentValue { get; private set; }

  public NumberAnimator(Text numberText, int startValue = 0)
  {
    this.numberText = numberText;
    this.CurrentValue = startValue;
    numberText.text = startValue.ToString("N0");
  }

  public IEnumerator AnimateChangeCo(int newValue)
  {
    // Casting truncates the current value; e.g. 12.8 restarts from 12.
    return this.AnimateChangeCo(newValue, (int)this.CurrentValue);
  }

  public IEnumerator AnimateChangeCo(int newValue, int currentValue)
  {
    this.targetValue = newValue;

    // A second call while animating only changes the target, which the running loop picks up next
    // frame.
    if (!IsAnimating)
    {
      IsAnimating = true;

      this.CurrentValue = currentValue;
      while (this.CurrentValue != this.targetValue)
      {
        float curSpeed;
        if (RelativeSpeed)
        {
          // Relative speed scales with the remaining gap; e.g. a gap of 800 at speed 30 gives 3000
          // per second, never below the minimum.
          curSpeed = AnimationSpeed * (Math.Abs(targetValue - this.CurrentValue) / 8f);

          if (curSpeed < MinSpeed)
          {
            curSpeed = MinSpeed;
          }
        }
        else
        {
          curSpeed = AnimationSpeed;
        }

        if (this.CurrentValue > targetValue)
        {
          this.CurrentValue -= curSpeed * Time.deltaTime;

          // On overshooting, the loop stops and the value is set to the target below.
          if (this.CurrentValue < targetValue)
          {
            break;
          }
        }
        else if (this.CurrentValue < targetValue)
        {
          this.CurrentValue += curSpeed * Time.deltaTime;

          if (this.CurrentValue > targetValue)
          {
            break;
          }
        }

        numberText.text = ((int)this.CurrentValue).ToString("N0");
        yield return new WaitForEndOfFrame();
      }

      this.CurrentValue = targetValue;
      numberText.text = targetValue.ToString("N0");

      this.IsAnimating = false;
    }
  }
}
