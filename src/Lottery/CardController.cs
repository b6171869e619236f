/*
 * A lottery card that carries one StorageGood on its front side and wraps its Button and Animator.
 * MoveToNewPos and MoveBackToLocalOrigin step the card's world position toward a target at a fixed
 * speed each frame, setting Moving and movingTimeLeft while they run. ScaleDuringMovement uses
 * those two values to grow the parent's scale so it ends roughly when the move ends; it must be
 * started after a move has begun, or Moving is false and the scale jumps straight to the target.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using UnityEngine;

namespace Lottery
{
	class CardController: MonoBehaviour {

        Button btn;
        public StorageGood Good { get; private set; }

        [SerializeField] GameObject Frontside;
        
        Animator Animator;

        public bool Moving { get; private set; }
        /// <summary>
        /// Seconds left in the current move, estimated each frame as distance divided by speed; 0
        /// when no move runs.
        /// </summary>
        float movingTimeLeft = 0;

        Vector3 originPosition;
        
        private void Awake()
        {
            Moving = false;
            btn = GetComponent<Button>();
            if (btn == null)
                Debug.LogError("No Button was attached to Card");
            
            Animator = GetComponent<Animator>();
            if (Animator == null)
                Debug.LogError("No Animator was attached to Card");
        }

        public void SetParent(Transform parent)
        {
            transform.SetParent(parent, false);
        }
        
        public void SetBtnInteractable(bool value)
        {
            btn.interactable = value;
        }

        /// <summary>
        /// Reads the other card's good before reparenting, so each good ends under the other card's
        /// front side.
        /// </summary>
        public void SwapGoodsOnFrontside(CardController other)
        {
            StorageGood temp = other.Good;
            other.AddToFrontside(this.Good);
            this.AddToFrontside(temp);
        }

        public void AddToFrontside(StorageGood g)
        {
            // worldPositionStays is false and the local position is reset, so the good sits at the
            // front side's centre.
            g.gameObject.transform.SetParent(Frontside.transform, false);
            g.gameObject.transform.localPosition = Vector3.zero;
            this.Good = g;
        }

        // ANIMATION

        public float GetCurrentAnimLength()
        {
            // Length of the current state on animator layer 0.
            return Animator.GetCurrentAnimatorStateInfo(0).length;
        }

        public void AnimSetBool(string name, bool value)
        {
            Animator.SetBool(name, value);
        }

        // MOVING - Call at start
        public void MoveToNewPos(Vector3 newPos, float speed, float allowedSquaredPositionError)
        {
            StartCoroutine(CoMoveToNewPos(newPos, speed, allowedSquaredPositionError));
        }

        /// <summary>
        /// Resets the parent's scale first. The non-instant target is the parent's origin in world
        /// space, that is, the parent's world position.
        /// </summary>
        public void MoveBackToLocalOrigin(bool moveInstant, float speed = 0, float allowedSquaredPositionError = 0)
        {
            transform.parent.localScale = Vector3.one;
            if (moveInstant)
            {
                transform.localPosition = Vector3.zero;
                return;
            }
            else
            {
                StartCoroutine(CoMoveToNewPos(transform.parent.localToWorldMatrix.MultiplyPoint(Vector3.zero), speed, allowedSquaredPositionError));
                return;
            }

        }

        public void ScaleDuringMovement(Vector3 destScale)
        {
            StartCoroutine(CoScaleDuringMovement(destScale));
        }

        // COROUTINE
        IEnumerator CoScaleDuringMovement(Vector3 destScale)
        {
            while (Moving)
            {
                Vector3 scaleRemaining = destScale - transform.parent.localScale;
                // Takes the fraction of the remaining x scale that this frame covers of the time
                // left: remaining 0.5, deltaTime 0.02 and 0.2 seconds left give a step of 0.05,
                // applied to all three axes.
                float scaleDelta = scaleRemaining.x * (Time.deltaTime/movingTimeLeft);
                transform.parent.localScale += new Vector3(scaleDelta, scaleDelta, scaleDelta);

                // Stops once x reaches the target, then the line after the loop snaps to
                // destScale.
                if (transform.parent.localScale.x >= destScale.x)
                    break;

                yield return new WaitForEndOfFrame();
            }
            transform.parent.localScale = destScale;
            yield break;
        }

        IEnumerator CoMoveToNewPos(Vector3 newPos, float speed, float allowedSquaredPositionError)
        {
            Moving = true;
            Vector3 dist = newPos - transform.position;
            // Compares squared distance with the allowed squared error: 0.01 lets the card stop
            // within 0.1 units.
            while (dist.magnitude * dist.magnitude > allowedSquaredPositionError)
            {
                dist = newPos - transform.position;
                movingTimeLeft = (dist.magnitude / (speed));
                Vector3 pos = transform.position;
                Vector3 dir = dist.normalized;
                Vector3 deltaPos = dir * Time.deltaTime * speed;
                // Clamps the last step so the card lands on the target instead of passing it.
                if (dist.magnitude < deltaPos.magnitude)
                {
                    deltaPos = dist;
                }
                // dist is in world space, so the step is applied in world space whatever the rotation.
                transform.position += deltaPos;
                yield return new WaitForEndOfFrame();
            }
            Moving = false;
            movingTimeLeft = 0;
            yield break;
        }

        public void MoveParentTransformToFrontOfScreen()
        {
            // Moving the parent to last sibling makes it draw above its UI siblings.
            transform.parent.SetAsLastSibling();
        }
    }
    

}
