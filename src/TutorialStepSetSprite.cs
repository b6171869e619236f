/*
 * Tutorial step that assigns the configured sprite to a target image and completes at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStepSetSprite : TutorialStep {

    public Image targetImage;
    public Sprite sprite;

    public override void StartStep() {
        base.StartStep();
        targetImage.sprite = sprite;
        CompleteStep();
    }

    public override void CompleteStep() {
        base.CompleteStep();
    }
}
