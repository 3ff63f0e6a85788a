/*
 * Generic base class for scene sound controllers, keyed by an enum of sound types. OnInitialise
 * starts the subclass's notification listening. Setup must then run to store the data manager and
 * build one SoundControllerClipInfo per enum value, holding that type's minimum delay.
 * PlayAudioClip checks the type's clip info and drops the request if the delay window is still
 * open. Otherwise it plays a clip chosen by the subclass from the audio manager's cache and
 * records the handle.
 */
using System;
using NeonPlay;
using NeonPlay.AudioManagement;
using AudioManager = NeonPlay.AudioManagement.AudioManager;
using NeonPlay.Collections.Generic;
using UnityEngine;

namespace Game
{
    public abstract class SceneSoundController<TSceneSoundType> : ManagedBehaviour<GameplayManager>
    {
        protected DataManager dataManager;
        
        /// <summary>
        /// Holds one entry per value of TSceneSoundType after Setup and is null before it, so
        /// playing or stopping a sound needs Setup first.
        /// </summary>
        protected Dictionary<TSceneSoundType, SoundControllerClipInfo> soundControllerClipInfos;


        protected AudioManager AudioManager
        {
            get { return Initialiser.GetManager<AudioManager>(); }
        }
        

        protected abstract void ListenForSoundNotifications();
        
        public abstract void StopListeningForSoundNotifications();

        protected abstract AudioClipProperties GetAudioClipProperties(TSceneSoundType sound);

        protected abstract float GetMinDelayBetweenCreatingInstancesForSound(TSceneSoundType sound);
        

        public override void OnInitialise(GameplayManager ownerManager)
        {
            base.OnInitialise(ownerManager);

            ListenForSoundNotifications();
        }


        public virtual void Setup(DataManager setDataManager)
        {
            dataManager = setDataManager;
            soundControllerClipInfos = new Dictionary<TSceneSoundType, SoundControllerClipInfo>();
            // Enum.GetValues requires TSceneSoundType to be an enum type.
            foreach (TSceneSoundType sound in Enum.GetValues(typeof(TSceneSoundType)))
            {
                var minDelayBetweenCreating = GetMinDelayBetweenCreatingInstancesForSound(sound);
                soundControllerClipInfos.Add(sound, new SoundControllerClipInfo(minDelayBetweenCreating));
            }
        }
        

        protected void PlayAudioClip(TSceneSoundType sound, float delay = 0f)
        {
            SoundControllerClipInfo clipInfo = soundControllerClipInfos[sound];
            // Dropped requests are neither queued nor retried.
            if (clipInfo.CanCreateInstanceAtThisMoment)
            {
                var properties = GetAudioClipProperties(sound);
                // The handle is recorded, which also starts this type's next delay window.
                clipInfo.AddAudioSourceHandle(AudioManager.PlayCachedClip(properties.clipName, delay));
            }
        }

        protected void StopAudioClipType(TSceneSoundType sound)
        {
            SoundControllerClipInfo clipInfo = soundControllerClipInfos[sound];
            // Cancels every handle this type has recorded; the type's delay window is not changed.
            clipInfo.CancelAllAudioSourceHandles();
        }


        /// <summary>
        /// Per-type state: the handles of played instances and the time of the last one, used to
        /// limit how often a type can start.
        /// </summary>
        protected class SoundControllerClipInfo
        {
            public readonly float minDelayBetweenCreatingInstance;

            protected NeonPlay.Collections.Generic.List<AudioSourceHandle> usedAudioHandles;

            /// <summary>
            /// Starts at 0, so the first play of a type needs Time.time to be past that type's
            /// minimum delay.
            /// </summary>
            private float timeLastInstanceCreated;  
            
            
            public SoundControllerClipInfo(float initialMinDelayBetweenCreatingInstance)
            {
                usedAudioHandles = new NeonPlay.Collections.Generic.List<AudioSourceHandle>();
                minDelayBetweenCreatingInstance = initialMinDelayBetweenCreatingInstance;
            }


            public bool IsPlayingInstance
            {
                get
                {
                    for (int i = 0; i < usedAudioHandles.Count; i++)
                    {
                        // Null handles are skipped, and any handle still playing makes this true.
                        if (usedAudioHandles[i] != null && usedAudioHandles[i].IsPlaying)
                        {
                            return true;
                        }
                    }

                    return false;
                }
            }
            
            
            public void AddAudioSourceHandle(AudioSourceHandle audioSourceHandle)
            {
                // Handles are only appended, so every instance played stays in the list.
                usedAudioHandles.Add(audioSourceHandle);

                timeLastInstanceCreated = Time.time;
            }

            public void CancelAllAudioSourceHandles()
            {
                foreach (AudioSourceHandle audioSourceHandle in usedAudioHandles)
                {
                    if (audioSourceHandle != null)
                    {
                        audioSourceHandle.Cancel();
                    }
                }
            }
            
            public bool CanCreateInstanceAtThisMoment
            {
                get
                {
                    // The check is strictly greater: with a delay of 0.2 and the last instance at
                    // 3.0 s, a request at 3.1 s is refused and one at 3.25 s plays.
                    if (timeLastInstanceCreated + minDelayBetweenCreatingInstance < Time.time)
                    {
                        return true;
                    }

                    return false;
                }
            }
        }
    }
}
