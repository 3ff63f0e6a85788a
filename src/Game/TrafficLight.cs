/*
 * A traffic light with a set of go renderers and a set of stop renderers. InGoState is changed by
 * SetToGo or ToggleState and enables one set while disabling the other. Awake applies it once, so
 * a light starts out showing stop. Other code can read whether the light is user controlled and
 * where its stop point is in the world.
 */
using NeonPlay;
using UnityEngine;

namespace Game
{
    public class TrafficLight : UnityBehaviour
    {
        [SerializeField]
        private bool isUserControlled;

        [SerializeField]
        private Renderer[] goRenderers;

        [SerializeField]
        private Renderer[] stopRenderers;
        
        [SerializeField]
        private Transform stopTransform;
        
        
        public bool InGoState { get; private set; }

        public bool IsUserControlled
        {
            get { return isUserControlled; }
        }

        public Vector3 StopPosition
        {
            // Read live from stopTransform, so moving that transform moves the stop point.
            get { return stopTransform.position; }
        }

        public override void Awake()
        {
            base.Awake();
            
            UpdateLightDisplay();
        }

        public void SetToGo(bool go)
        {
            InGoState = go;
            UpdateLightDisplay();
        }

        public void ToggleState()
        {
            InGoState = !InGoState;
            UpdateLightDisplay();
        }

        private void UpdateLightDisplay()
        {
            foreach (Renderer r in goRenderers)
            {
                r.enabled = InGoState;
            }

            foreach (Renderer r in stopRenderers)
            {
                r.enabled = !InGoState;
            }
        }
    }
}
