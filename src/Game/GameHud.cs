/*
 * Shows the in-game HUD. Notifications set a target score and the bonus count. Each update eases
 * the shown score toward that target and the canvas alpha toward a target alpha. ResetHud snaps
 * the score with no count-up, and Display picks either a fade or an instant change.
 */
using NeonPlay.Ui;
using Game;
using UnityEngine.UI;
using NeonPlay;
using NeonPlay.Execution;
using NeonPlay.NotificationManagement;
using UnityEngine;

namespace Game
{
    public class GameHud : ManagedBehaviour<GameplayManager>
    {
        [SerializeField] private CanvasGroup mainCanvasGroup;
        /// <summary>
        /// Alpha that OnUpdate eases the canvas toward. It starts at 0, so the HUD stays hidden
        /// until Display(true) is called.
        /// </summary>
        private float mainCanvasGroupTargetAlpha;
        [SerializeField] private float canvasFadeSpeed;

        [SerializeField] private Text textScore;
        private int currentScore;
        private int targetScore;
        [SerializeField] private float scoreCountSpeed = 1.0f;

        private int currentBonusValue;
        [SerializeField] private Text textBonus;

        [SerializeField] private CollectBonusEffect collectBonusEffect;

        public OnboardingDisplay OnboardingDisplay { get { return onboardingDisplay; } }
        [SerializeField] private OnboardingDisplay onboardingDisplay;

        public override void OnInitialise(GameplayManager ownerManager)
        {
            base.OnInitialise(ownerManager);

            Listen<NotificationInGameScoreUpdated>(NotificationInGameScoreUpdatedListener);
            Listen<NotificationInitialBonusValueSet>(NotificationInitialBonusValueSetListener);
            Listen<NotificationUiBonusReachedDestination>(NotificationUiBonusReachedDestinationListener);

            RegisterForUpdate(UpdateType.Update);

            // hide canvas for start of level
            mainCanvasGroup.alpha = 0.0f;
        }

        /// <summary>
        /// Setting the shown score and the target score to the same value leaves OnUpdate nothing
        /// to count toward, so the new score appears at once.
        /// </summary>
        public void ResetHud(int currentScore)
        {
            this.currentScore = currentScore;
            targetScore = currentScore;
        }

        private void NotificationInitialBonusValueSetListener(NotificationInitialBonusValueSet notification)
        {
            currentBonusValue = notification.InitialBonusValue;
            textBonus.text = "= " + currentBonusValue.ToString();
        }

        private void NotificationInGameScoreUpdatedListener(NotificationInGameScoreUpdated notification)
        {
            targetScore = notification.currentScore;
        }

        private void NotificationUiBonusReachedDestinationListener(NotificationUiBonusReachedDestination notification)
        {
            currentBonusValue++;
            textBonus.text = "= " + currentBonusValue.ToString();
            collectBonusEffect.PlayEffect();
        }

        public void Display(bool display, bool instant = false)
        {
            mainCanvasGroupTargetAlpha = display ? 1 : 0;
            if (instant)
                mainCanvasGroup.alpha = display ? 1 : 0;
        }

        public override UpdateState OnUpdate()
        {
            // Lerp closes a share of the gap equal to scoreCountSpeed times frame time, and
            // CeilToInt makes a rising score gain at least one per frame. From 0 toward 100, with
            // speed 1 and a 0.02 s frame, Lerp gives 2, so 2 is shown.
            currentScore = Mathf.CeilToInt(Mathf.Lerp(currentScore, targetScore, scoreCountSpeed * Time.deltaTime));
            textScore.text = currentScore.ToString();

            // canvasFadeSpeed is the share of the remaining gap closed each update, not scaled by
            // frame time. At 0.1 the alpha goes 0, 0.1, 0.19 on successive updates.
            mainCanvasGroup.alpha = Mathf.Lerp(mainCanvasGroup.alpha, mainCanvasGroupTargetAlpha, canvasFadeSpeed);

            return UpdateState.Updating;
        }
    }
}
