// Framework replacement: small working stand-in of the framework's audio manager, which pools copies of clips (not the real framework).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NeonPlay.AudioManagement
{
    public class AudioClipProperties
    {
        public string clipName;
    }

    // One pooled AudioSource and the handle of its latest play.
    internal sealed class CachedAudioCopy
    {
        public AudioSource Source;
        public AudioSourceHandle LatestHandle;
    }

    public class AudioSourceHandle
    {
        private readonly CachedAudioCopy copy;

        internal AudioSourceHandle(CachedAudioCopy copy)
        {
            this.copy = copy;
        }

        // A handle speaks only for its own play, not for a later reuse of the same copy.
        private bool IsCurrent => copy.LatestHandle == this;

        public bool IsPlaying => IsCurrent && copy.Source.isPlaying;

        public void Cancel()
        {
            if (IsCurrent)
            {
                copy.Source.Stop();
            }
        }
    }

    public class AudioManager : Manager
    {
        private readonly Dictionary<string, List<CachedAudioCopy>> cachedCopies = new Dictionary<string, List<CachedAudioCopy>>();

        public void CacheClip(AudioClipProperties clipProperties, int numberOfCopies)
        {
            string clipName = clipProperties.clipName;
            AudioClip clip = Resources.Load<AudioClip>(clipName);
            if (clip == null)
            {
                throw new InvalidOperationException("Audio clip '" + clipName + "' is not in the asset store (register it with Resources.Add).");
            }
            if (!cachedCopies.TryGetValue(clipName, out List<CachedAudioCopy> copies))
            {
                copies = new List<CachedAudioCopy>();
                cachedCopies.Add(clipName, copies);
            }
            while (copies.Count < numberOfCopies)
            {
                GameObject holder = new GameObject(clipName + " copy " + copies.Count);
                holder.transform.SetParent(transform, false);
                AudioSource source = holder.AddComponent<AudioSource>();
                source.clip = clip;
                copies.Add(new CachedAudioCopy { Source = source });
            }
        }

        // Starts a free copy of the clip after the delay; null when the clip was never cached or every copy is busy.
        public AudioSourceHandle PlayCachedClip(string clipName, float delay)
        {
            if (!cachedCopies.TryGetValue(clipName, out List<CachedAudioCopy> copies))
            {
                return null;
            }
            foreach (CachedAudioCopy copy in copies)
            {
                if (!copy.Source.isPlaying)
                {
                    copy.Source.PlayDelayed(delay);
                    copy.LatestHandle = new AudioSourceHandle(copy);
                    return copy.LatestHandle;
                }
            }
            return null;
        }
    }
}
