// Engine stand-in: plain replacement of the engine's rendering components: renderer, particles, camera, canvas group, screen (not the real engine).
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [field: SerializeField]
        public bool enabled { get; set; } = true;
    }

    // A blank placeholder: alive while playing (or paused mid-play) and, unless looping, for
    // `duration` seconds of played time.
    public class ParticleSystem : Component
    {
        private bool playing;
        private bool paused;
        private float playedTime;

        [field: SerializeField]
        public bool loop { get; set; } = true;
        [field: SerializeField]
        public float duration { get; set; } = 1f;
        [field: SerializeField]
        public bool emissionEnabled { get; set; } = true;

        public EmissionModule emission => new EmissionModule(this);

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                if (!system.playing && !system.paused)
                {
                    system.playedTime = 0f;
                }
                system.playing = true;
                system.paused = false;
            }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                if (system.playing)
                {
                    system.playing = false;
                    system.paused = true;
                }
            }
        }

        /// <summary>
        /// Stop here ends IsAlive at once, unlike Unity, where by default the particles already
        /// emitted stay alive until they expire.
        /// </summary>
        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.playing = false;
                system.paused = false;
            }
        }

        public bool IsAlive(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                if (system.playing || system.paused)
                {
                    return true;
                }
            }
            return false;
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        internal void Advance(float deltaTime)
        {
            if (!playing || !IsLive)
            {
                return;
            }
            playedTime += deltaTime;
            if (!loop && playedTime >= duration)
            {
                playing = false;
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled => system.emissionEnabled;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// fieldOfView is fixed at 60 and read-only in this stub, unlike Unity, where it can be
        /// set.
        /// </summary>
        public float fieldOfView { get; } = 60f;

        // The first enabled camera on a live object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera camera in PlayerLoop.cameras)
                {
                    if (camera.IsLive && camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        // Plain perspective projection; z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * local.z;
            float halfWidth = halfHeight * Screen.width / Screen.height;
            return new Vector3(
                (local.x / halfWidth + 1f) * 0.5f * Screen.width,
                (local.y / halfHeight + 1f) * 0.5f * Screen.height,
                local.z);
        }
    }

    public class CanvasGroup : Behaviour
    {
        [field: SerializeField]
        public float alpha { get; set; } = 1f;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1080 by 1920 here, unlike Unity, which reports the actual
        /// display size.
        /// </summary>
        public static int width { get; } = 1080;
        public static int height { get; } = 1920;
    }
}
