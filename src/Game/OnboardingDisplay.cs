/*
 * Fades an onboarding panel in and out at transitionSpeed alpha per second. It activates the
 * object when shown and deactivates it once alpha reaches zero, so it starts hidden and inactive.
 */
using UnityEngine;

namespace Game
{

    

    

    public class OnboardingDisplay : MonoBehaviour
    {
        [SerializeField] private CanvasGroup canvasGroup;
        private bool display;
        [SerializeField] private float transitionSpeed = 1.0f;

        void Awake()
        {
            canvasGroup.alpha = 0.0f;
            DisableDisplay();
        }

        void Update()
        {
            // At transitionSpeed 1 a full fade takes one second. After Display(true), the first
            // update lifts alpha above zero before the deactivation check.
            canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, display ? 1 : 0, transitionSpeed * Time.deltaTime);

            if (canvasGroup.alpha <= 0.0f)
                DisableDisplay();
        }

        private void EnableDisplay()
        {
            gameObject.SetActive(true);
        }

        private void DisableDisplay()
        {
            gameObject.SetActive(false);
        }

        public void Display(bool display)
        {
            this.display = display;
            EnableDisplay();
        }
    }
}
