/*
 * Eases the camera toward one of three serialized poses. TransitionCamera only picks the target,
 * and Update then closes part of the remaining gap in position and facing on each frame.
 */
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Moves the camera toward the pose set for the current transition, a little each frame.
    /// </summary>
    public class GameCamera : MonoBehaviour
    {
        public enum CameraTransition { Default, Crash, TrafficJam }

        [SerializeField] private Transform defaultPose;
        [SerializeField] private Transform crashPose;
        [SerializeField] private Transform trafficJamPose;
        [SerializeField] private float transitionSpeed = 2.0f;

        private Transform targetPose;

        public void TransitionCamera(CameraTransition transition)
        {
            switch (transition)
            {
                case CameraTransition.Crash:
                    targetPose = crashPose;
                    break;
                case CameraTransition.TrafficJam:
                    targetPose = trafficJamPose;
                    break;
                // Any other value, including Default, selects the default pose.
                default:
                    targetPose = defaultPose;
                    break;
            }
        }

        private void Update()
        {
            // Until the first transition, the camera keeps its scene placement.
            if (targetPose == null)
                return;

            // Each frame covers a fraction of the remaining gap, so the camera slows as it nears
            // the pose. At speed 2 and 0.02 s per frame it moves 4% of the gap, and a frame of 0.5
            // s or more clamps to 1 and snaps to the pose.
            float step = Mathf.Clamp01(transitionSpeed * Time.deltaTime);
            transform.position = Vector3.Lerp(transform.position, targetPose.position, step);
            transform.forward = Vector3.Lerp(transform.forward, targetPose.forward, step);
        }
    }
}
