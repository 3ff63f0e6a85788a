/*
 * A vehicle damage type with fixed settings. On reset it also clears its physics motion and
 * returns to the pose it had at Awake.
 */
using UnityEngine;

namespace Game
{
    public class MiniGameParkedVehicleDamage : MiniGameVehicleDamage 
    {
        private Rigidbody rigidbody;
        private Vector3 startPosition;
        private Quaternion startRotation;

        public override void Awake()
        {
            base.Awake();
            // Explosion id Small, max damage 70, min increment 2, instant explosion at 10, delay
            // range 0 to 1, impact sound from 15.
            SetVehicleDamageValues("Small", 70, 2, 10, new Vector2(0.0f, 1.0f), 15);

            rigidbody = GetComponent<Rigidbody>();
            startPosition = transform.position;
            startRotation = transform.rotation;
        }

        public override void ResetDamage()
        {
            base.ResetDamage();
            rigidbody.velocity = Vector3.zero;
            rigidbody.angularVelocity = Vector3.zero;
            transform.position = startPosition;
            transform.rotation = startRotation;
        }
    }
}
