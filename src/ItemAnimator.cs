/*
 * Builds GoKit tweens that move a transform to a target, either straight or along a three-point
 * spline that bends sideways.
 */
using UnityEngine;
using UnityEngine.UI;

public static class ItemAnimator {

    public static AbstractGoTween CreateStraightAnimation(GameObject animationObject, Vector3 targetPosition, float duration, GoEaseType easeType = GoEaseType.Linear) {

        AbstractGoTween animation = Go.to(animationObject.transform, duration,
                        new GoTweenConfig()
                               .position(targetPosition));

        return animation;

    }
    public static AbstractGoTween CreateCurvedAnimation(GameObject animationObject, Vector3 targetPosition, float duration, GoEaseType easeType = GoEaseType.Linear) {
        // Curve width is three quarters of the horizontal distance in whole units, e.g. start x
        // 100 and target x 300 give 150.
        int curveAmount = (3 * Mathf.Abs((int)(targetPosition.x - animationObject.transform.position.x))) / 4;
        return CreateCurvedAnimation(animationObject, targetPosition, duration, curveAmount, easeType);
    }
    public static AbstractGoTween CreateCurvedAnimation(GameObject animationObject, Vector3 targetPosition, float duration, int curveAmount, GoEaseType easeType = GoEaseType.Linear) {
        int direction;
        float directionValue = targetPosition.x - animationObject.transform.position.x;
        // A target at the same x counts as rightwards.
        if (directionValue >= 0) {
            direction = 1;
        }
        else {
            direction = -1;
        }



        // The control point keeps the start's height and depth and shifts only in x toward the
        // target, so the path first runs sideways, then bends up or down into the target.
        Vector3 middle = animationObject.transform.position + new Vector3(direction * curveAmount, 0, 0);

        // define path
        GoSpline path =
                new GoSpline(new Vector3[] {
                     animationObject.transform.position,
                     middle,
                     targetPosition });

        AbstractGoTween animation = Go.to(animationObject.transform, duration,
                        new GoTweenConfig()
                               .positionPath(path)
                               .setEaseType(easeType));

        return animation;
    }

}
