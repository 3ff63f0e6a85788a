/*
 * Repeats a vehicle horn sound while a lane is full. BeginHonking plays one honk at once and
 * registers for per-frame updates. Each update advances a timer and honks again once the timer
 * passes a random delay, which is drawn anew after every honk. The isHonking flag makes repeated
 * Begin or End calls do nothing.
 */
using System;
using NeonPlay;
using NeonPlay.Common;
using NeonPlay.Execution;
using UnityEngine;

namespace Game
{
    public class LaneFullHornController : ManagedBehaviour<GameplayManager>
    {
        [SerializeField]
        private Vector2 honkDelayRange;

        private float currentHonkTimer;
        private float currentHonkDelay;
        
        private bool isHonking;
        
        
        public void BeginHonking()
        {
            if (!isHonking)
            {
                RegisterForUpdate(UpdateType.Update);
                Honk();
                isHonking = true;
            }
        }

        public void EndHonking()
        {
            if (isHonking)
            {
                UnregisterForUpdate(UpdateType.Update);
                isHonking = false;
            }
        }
        
        private void Honk()
        {
            Trigger(new NotificationPlayMiniGameSceneSound(MiniGameSceneSoundEnums.MiniGameSceneSoundType.VehicleHorn));
            
            currentHonkTimer = 0f;
            // Float Random.Range: a range of (1, 3) gives a delay between 1 and 3 seconds.
            currentHonkDelay = UnityEngine.Random.Range(honkDelayRange.x, honkDelayRange.y);
        }

        public override UpdateState OnUpdate()
        {
            currentHonkTimer += Time.deltaTime;
            if (currentHonkTimer >= currentHonkDelay)
            {
                Honk();
            }

            return UpdateState.Updating;
        }
    }
}
