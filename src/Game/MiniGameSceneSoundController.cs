/*
 * Plays mini-game sounds in response to NotificationPlayMiniGameSceneSound. Setup runs after the
 * base has built the per-type throttles and preloads every clip variant of every sound type into
 * the audio manager's cache. The listener passes the sound type and delay to the base class. The
 * base then plays a random variant of that type, limited by the type's minimum gap between
 * instances, and both come from the mini-game sound data.
 */
using Game;
using NeonPlay;
using NeonPlay.AudioManagement;
using NeonPlay.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class MiniGameSceneSoundController : SceneSoundController<MiniGameSceneSoundEnums.MiniGameSceneSoundType>
    {
        private const int defaultCachedCopiesOfEach = 6;
        
        
        /// <summary>
        /// Copy counts that replace the default of six: AccelerationHeavy and VehicleSkid get 1,
        /// and AccelerationGeneric gets 2.
        /// </summary>
        private Dictionary<MiniGameSceneSoundEnums.MiniGameSceneSoundType, int> numberOfCopiesForEachSoundType;
        
        
        public override void Setup(DataManager setDataManager)
        {
            base.Setup(setDataManager);

            // Rebuilt on each Setup, so a repeated call does not throw on duplicate Add keys.
            numberOfCopiesForEachSoundType = new Dictionary<MiniGameSceneSoundEnums.MiniGameSceneSoundType, int>();
            numberOfCopiesForEachSoundType.Add(MiniGameSceneSoundEnums.MiniGameSceneSoundType.AccelerationHeavy, 1);
            numberOfCopiesForEachSoundType.Add(MiniGameSceneSoundEnums.MiniGameSceneSoundType.AccelerationGeneric, 2);
            numberOfCopiesForEachSoundType.Add(MiniGameSceneSoundEnums.MiniGameSceneSoundType.VehicleSkid, 1);

            // Every enum value is looked up in MiniGameSounds, so each needs an entry there.
            foreach (MiniGameSceneSoundEnums.MiniGameSceneSoundType soundType in System.Enum.GetValues(typeof(MiniGameSceneSoundEnums.MiniGameSceneSoundType)))
            {
                var soundClips = dataManager.MiniGameSounds[soundType].audioClipProperties;
                
                foreach (AudioClipProperties acp in soundClips)
                {
                    // Each clip variant is cached with the same count, so three VehicleHorn
                    // variants give three clips of six copies each.
                    var numberOfCopies = defaultCachedCopiesOfEach;
                    if (numberOfCopiesForEachSoundType.ContainsKey(soundType))
                    {
                        numberOfCopies = numberOfCopiesForEachSoundType[soundType];
                    }

                    AudioManager.CacheClip(acp, numberOfCopies);
                }
            }
        }


        protected override void ListenForSoundNotifications()
        {
            Listen<NotificationPlayMiniGameSceneSound>(this, NotificationPlayMiniGameSceneSoundListener);
        }

        public override void StopListeningForSoundNotifications()
        {
            StopListener<NotificationPlayMiniGameSceneSound>(this);
        }
        
        private void NotificationPlayMiniGameSceneSoundListener(NotificationPlayMiniGameSceneSound notification)
        {
            PlayAudioClip(notification.sound, notification.delay);
        }


        protected override AudioClipProperties GetAudioClipProperties(MiniGameSceneSoundEnums.MiniGameSceneSoundType sound)
        {
            AudioClipProperties[] soundOptions = dataManager.MiniGameSounds[sound].audioClipProperties;
            // Integer Random.Range excludes its upper bound, so each variant from 0 to Length - 1
            // is equally likely.
            return soundOptions[UnityEngine.Random.Range(0, soundOptions.Length)];
        }

        protected override float GetMinDelayBetweenCreatingInstancesForSound(MiniGameSceneSoundEnums.MiniGameSceneSoundType sound)
        {
            return dataManager.MiniGameSounds[sound].minDelayBetweenCreatingInstance;
        }
    }
}
