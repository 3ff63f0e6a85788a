// Engine stand-in: plain replacement of the engine's audio: clips, sources and what the speaker played (not the real engine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // A blank placeholder clip: a name and a length in seconds.
    public class AudioClip : Object
    {
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }

    // Playing from the call until delay + clip length has passed (or Stop); the clip is heard when
    // its delay has passed.
    public class AudioSource : Behaviour
    {
        private bool playing;
        private bool heard;
        private double startTime;
        private double endTime;

        [field: SerializeField]
        public AudioClip clip { get; set; }

        public bool isPlaying => playing && PlayerLoop.Clock < endTime;

        public void PlayDelayed(float delay)
        {
            if (clip is null)
            {
                return;
            }
            if (!IsLive)
            {
                Console.Error.WriteLine($"Can not play a disabled audio source ('{name}').");
                return;
            }
            playing = true;
            heard = false;
            startTime = PlayerLoop.Clock + Math.Max(0f, delay);
            endTime = startTime + clip.length;
            Advance();
        }

        public void Stop()
        {
            playing = false;
        }

        internal void Advance()
        {
            if (playing && !heard && PlayerLoop.Clock >= startTime)
            {
                heard = true;
                AudioListener.Hear(clip.name);
            }
        }
    }

    public static class AudioListener
    {
        private static readonly List<string> heardClips = new List<string>();

        // Names of the clips that started since the last call, in order.
        public static string[] TakeHeardClips()
        {
            string[] clips = heardClips.ToArray();
            heardClips.Clear();
            return clips;
        }

        internal static void Hear(string clipName)
        {
            heardClips.Add(clipName);
        }

        internal static void Clear()
        {
            heardClips.Clear();
        }
    }
}
