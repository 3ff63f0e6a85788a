/*
 * Animates one bonus icon in two phases. Enable places it at a screen point and restarts both
 * timers. While the scale curve runs, the icon holds that point; afterwards it slides in local
 * space to its parent's origin while fading out. On arrival it hides itself and raises
 * OnReachedDestination, and being inactive is what marks it free for reuse.
 */
using System;
using NeonPlay;
using UnityEngine;

namespace Game
{
    public class CollectedBonusUiElement : MonoBehaviour
    {
        public Action OnReachedDestination;
        
        [SerializeField]
        private float movementSpeed = 1f;

        [SerializeField]
        private AnimationCurve scaleCurve;
        
        private float movementTimer;
        private float scaleTimer;

        private bool hasReachedDestination = true;

        private Vector3 startPosition;
        private Vector3 startMovementPosition;
        
        private CanvasGroup canvasGroup;

        private float ScaleAnimationTime
        {
            // Length of the scale phase, taken as the time of the curve's last key, so the curve
            // needs at least one key.
            get { return scaleCurve.keys[scaleCurve.length - 1].time; }
        }

        public bool IsActive
        {
            get { return gameObject.activeSelf; }
        }

        private void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            gameObject.SetActive(false);
        }

        public void Enable(Vector3 fromScreenPosition)
        {
            transform.position = fromScreenPosition;
            // Captured after the world position is set, so the slide starts from the same point
            // but in parent space, where Vector3.zero is the parent's origin.
            startMovementPosition = transform.localPosition;
            
            gameObject.SetActive(true);

            canvasGroup.alpha = 1f;
            hasReachedDestination = false;
            movementTimer = 0f;
            scaleTimer = 0f;

            UpdateScale();
            
            startPosition = fromScreenPosition;
        }

        private void UpdateScale()
        {
            var scaleNum = scaleCurve.Evaluate(scaleTimer);
            transform.localScale = new Vector3(scaleNum, scaleNum, scaleNum);
        }

        private void Update()
        {
            if (scaleTimer < ScaleAnimationTime)
            {
                scaleTimer += Time.deltaTime;
                transform.position = startPosition;
            }
            else
            {
                // The clamp makes later UpdateScale calls evaluate the curve at its last key.
                scaleTimer = ScaleAnimationTime;
                // movementTimer runs from 0 to 1 at movementSpeed per second; with movementSpeed 2
                // the slide takes half a second.
                movementTimer += Time.deltaTime * movementSpeed;
                transform.localPosition = Vector3.Lerp(startMovementPosition, Vector3.zero, movementTimer);

                float alphaNum = 0f;
                if (movementTimer < 0.25f)
                {
                    alphaNum = 1f;
                }
                else if (movementTimer > 0.75f)
                {
                    // Alpha stays 1 for the first three quarters of the slide and then falls
                    // linearly; at movementTimer 0.9, InverseLerp(1, 0.75, 0.9) gives 0.4.
                    alphaNum = Mathf.InverseLerp(1, 0.75f, movementTimer);
                }
                else
                {
                    alphaNum = 1f;
                }

                canvasGroup.alpha = Mathf.Lerp(0, 1f, alphaNum);

                if (movementTimer >= 1f)
                {
                    // Deactivated before the callback, so the element already counts as free when
                    // the controller is notified.
                    gameObject.SetActive(false);
                    OnReachedDestination();
                }
            }
            
            UpdateScale();
        }
    }
}
