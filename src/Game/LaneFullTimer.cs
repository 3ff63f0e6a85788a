/*
 * Shows a five-second countdown as filled images kept on screen over a world anchor. Awake
 * positions the UI and, after a 0.1 second coroutine delay, disables it. EnableTimer resumes
 * Update, which grows the fill each frame; at five seconds Update disables the timer and raises
 * TimerExpiredEvent.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using NeonPlay;
using NeonPlay.Timing;

namespace Game
{
    public class LaneFullTimer : ManagedBehaviour<GameplayManager>
    {
        public event Action TimerExpiredEvent;

        [SerializeField]
        private Transform worldUiAnchor;

        [SerializeField]
        private GameObject timerUiObject;

        [SerializeField]
        private Image[] timerFilledImages;


        private float timer;

        private const int TimerDuration = 5;


        private TimingManager TimingManager
        {
            get { return Initialiser.GetManager<TimingManager>(); }
        }


        public float TimerNormalizedTime
        {
            // Fraction of the duration that has elapsed; a timer of 2.5 gives 0.5.
            get { return timer != 0 ? timer / TimerDuration : 0f; }
        }


        public override void Awake()
        {
            base.Awake();

            PositionUi();

            StartCoroutine(DelayDisableTimer());
        }

        private System.Collections.IEnumerator DelayDisableTimer()
        {
            yield return new WaitForSeconds(0.1f);
            DisableTimer();
        }

        private void PositionUi()
        {
            timerUiObject.transform.position = Camera.main.WorldToScreenPoint(worldUiAnchor.position);
        }

        private void Update()
        {
            timer += Time.deltaTime;
            
            for (int i = 0; i < timerFilledImages.Length; i++)
            {
                timerFilledImages[i].fillAmount = TimerNormalizedTime;
            }
            
            if (timer >= TimerDuration)
            {
                TimerExpired();
            }
            
            // Repeated every frame so the UI follows the anchor as the camera moves.
            PositionUi();
        }

        public void DisableTimer()
        {
            timer = 0;
            // Clearing enabled stops Unity calling Update, so the countdown only advances between
            // EnableTimer and DisableTimer.
            enabled = false;
            timerUiObject.SetActive(false);
        }

        public void EnableTimer()
        {
            enabled = true;
            timerUiObject.SetActive(true);
            PositionUi();
        }

        private void TimerExpired()
        {
            // The timer is reset before the event, so a handler that calls EnableTimer starts
            // again from zero.
            DisableTimer();
            TimerExpiredEvent();
        }
    }
}
