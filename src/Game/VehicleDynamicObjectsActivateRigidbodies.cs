/*
 * Turns a set of rigidbodies into loose debris when the vehicle is damaged and puts them back on
 * reset. Awake first deactivates them through the base class, then records each body's parent,
 * local position and rotation. Activation detaches each body, releases it to physics and applies
 * an explosion force scaled by the vehicle's velocity and the damage. Reset restores the recorded
 * transforms and zeroes the motion.
 */
using UnityEngine;

using NeonPlay.DebugLogging;

namespace Game
{
	public class VehicleDynamicObjectsActivateRigidbodies : VehicleDynamicObjects
	{
		[SerializeField]
		private Rigidbody[] dynamicRigidbodies;
		[SerializeField]
		private int initialForceMultiplier = 4;
		[SerializeField]
		private float forceRadius = 10;

		[SerializeField]
		private bool multiplyByMass;

		private DynamicRigidbodyReferences[] dynamicRigidbodyReferences;

		public override void Awake()
		{
			base.Awake();
			InitialiseDynamicRigidbodyReferences();
		}

		private void InitialiseDynamicRigidbodyReferences()
		{
			// The snapshot is taken while the bodies are still parented, which gives the pose
			// reset returns to.
			dynamicRigidbodyReferences = new DynamicRigidbodyReferences[dynamicRigidbodies.Length];
			for ( int i = 0; i < dynamicRigidbodies.Length; i++ )
			{
				dynamicRigidbodyReferences[ i ] = new DynamicRigidbodyReferences( dynamicRigidbodies[ i ] , dynamicRigidbodies[ i ].transform.parent, dynamicRigidbodies[ i ].transform.localPosition , dynamicRigidbodies[ i ].transform.localRotation );
			}
		}

		protected override void ActivateDynamicObjects( float strength )
		{
			for ( int i = 0; i < dynamicRigidbodies.Length; i++ )
			{
				Rigidbody rBody = dynamicRigidbodies[ i ];
				rBody.detectCollisions = true;
				rBody.transform.parent = null;
				rBody.isKinematic = false;

				// Example: vehicle speed 5 with strength 2 gives a magnitude of 10, and the
				// multiplier of 4 makes the force 40. With multiplyByMass and a mass of 3, the
				// force becomes 120.
				Vector3 velocity = ( parentVehicleRigidbody.velocity ) * (strength );
				float randomLeftRight = Random.Range( -1f , 1f );
				// Centred below the body, with a random sideways offset of up to half the radius
				// along the vehicle's right axis, so the push is upward and sideways.
				Vector3 centreOfPush = 
					( rBody.position )
					+ Vector3.down * ( forceRadius * 0.5f )
					+ parentVehicleRigidbody.transform.right * randomLeftRight * ( forceRadius * 0.5f );
				float multiplyMagnitude = velocity.magnitude * (
					initialForceMultiplier);
				if ( multiplyByMass )
				{
					multiplyMagnitude *= rBody.mass;
				}
				rBody.AddExplosionForce( multiplyMagnitude , centreOfPush , forceRadius );
			}
		}

		protected override void DeactivateDynamicObjects()
		{
			for ( int i = 0; i < dynamicRigidbodies.Length; i++ )
			{
				Rigidbody rBody = dynamicRigidbodies[ i ];
				// Kinematic with collisions off, so the bodies ride along with their parent.
				rBody.detectCollisions = false;
				rBody.isKinematic = true;
			}
		}

		public override void ResetDynamicObjects()
		{
			base.ResetDynamicObjects();
			if ( dynamicRigidbodyReferences == null )
			{
				// Builds the snapshot if reset runs before Awake has recorded it.
				InitialiseDynamicRigidbodyReferences();
			}
			foreach ( DynamicRigidbodyReferences rigidbodyReferences in dynamicRigidbodyReferences )
			{
				// The parent is restored first so that the local position and rotation apply
				// relative to it.
				rigidbodyReferences.Rigidbody.transform.parent = rigidbodyReferences.OriginalParent;
				rigidbodyReferences.Rigidbody.transform.localPosition = rigidbodyReferences.OriginalLocalPosition;
				rigidbodyReferences.Rigidbody.transform.localRotation = rigidbodyReferences.OriginalLocalRotation;
				rigidbodyReferences.Rigidbody.velocity = Vector3.zero;
				rigidbodyReferences.Rigidbody.angularVelocity = Vector3.zero;
			}
		}

		#region Class Declarations
		// ------------------------------------ Helper Classes -------------------------------------
		private class DynamicRigidbodyReferences
		{
			public readonly Rigidbody Rigidbody;
			public readonly Transform OriginalParent;
			public readonly Vector3 OriginalLocalPosition;
			public readonly Quaternion OriginalLocalRotation;
			public DynamicRigidbodyReferences(Rigidbody rigidbody, Transform originalParent, Vector3 originalLocalPostion, Quaternion originalLocalRotation)
			{
				Rigidbody = rigidbody;
				OriginalParent = originalParent;
				OriginalLocalPosition = originalLocalPostion;
				OriginalLocalRotation = originalLocalRotation;
			}
		}
		#endregion
	}
}
