/*
 * Provides the shared behaviour of a pooled vehicle component. A subclass supplies a VehicleDrive
 * through SetVehicleDrive, and Update and FixedUpdate forward to it every frame.
 * InstantiateModelObject spawns a model whose VehicleModel is set up against this vehicle.
 * BeginDrive, EndDrive and ResetVehicle start, stop and restore that drive and model, so both must
 * be set before any of them runs.
 */
using UnityEngine;
using NeonPlay;
using NeonPlay.Pooling;
using NeonPlay.DebugLogging;

namespace Game
{
	/// <summary>
	/// Base class for all vehicles.
	/// Note that vehicles get instantiated based off one prefab for all vehicles, then on enabled this objects 
	/// behaviour is updated to the relevant one for the given vehicle.
	/// </summary>
	public abstract class Vehicle : ManagedBehaviour<GameplayManager>
	{
		[Category]
		protected static readonly string LogCategory = "Vehicle";
		private VehicleDrive drive;

		protected VehicleModel vehicleModel;
		protected Transform vehicleModelTransform;

		[SerializeField]
		private Renderer placeholderRenderer;

		public VehicleDrive Drive
		{
			get
			{
				return drive;
			}
		}

		protected Transform VehicleTransform { get; private set; }

		public string VehicleId { get; private set; }

		/// <summary>
		/// Steps back from the model's centre along its forward axis by half the bounds depth. For
		/// example, a model 4 units long at the origin facing +z gives (0,0,-2).
		/// </summary>
		public Vector3 VehicleRearWorldPosition
		{
			get
			{
				return vehicleModelTransform.position 
					- vehicleModelTransform.forward * vehicleModel.LocalBounds.extents.z;
			}
		}

		public bool IsVehicleActive
		{
			get
			{
				return gameObject.activeInHierarchy;
			}
		}

		public override void OnInitialise( GameplayManager ownerManager )
		{
			base.OnInitialise( ownerManager );
			VehicleTransform = gameObject.transform;
		}

		protected virtual void SetVehicleDrive( VehicleDrive vehicleDrive )
		{
			drive = vehicleDrive;
		}

		/// <summary>
		/// Resets before enabling, so the drive starts from its initial state. The object is
		/// activated before the model's drive effects start.
		/// </summary>
		public virtual void BeginDrive()
		{
			drive.ResetDrive();
			drive.EnableDrive( true );
			gameObject.SetActive( true );
			vehicleModel.StartDriveVfx();
		}

		public virtual void EndDrive()
		{
			drive.EnableDrive( false );
		}

		/// <summary>
		/// The new component is added to the same GameObject before this one is handed back to the
		/// manager, and the new component is returned.
		/// </summary>
		public T DestroyThisAndAddComponent<T>() where T : Component
		{
			T returnObject = gameObject.AddComponent<T>();
			Manager.ReleaseManagedObject(this);
			return returnObject;
		}

		public void ActivateVehicle( bool makeActive )
		{
			gameObject.SetActive( makeActive );
		}

		public virtual void Update()
		{
			drive.Update();
		}

		public virtual void FixedUpdate()
		{
			drive.FixedUpdate();
		}

		public void SetVehicleId( string vehicleId )
		{
			VehicleId = vehicleId;
		}

		/// <summary>
		/// The copy is parented at local zero under this vehicle, and the placeholder renderer is
		/// then hidden.
		/// </summary>
		public virtual void InstantiateModelObject( GameObject modelObjectTemplate , bool useLowDetail )
		{
			GameObject modelGameObject = GameObject.Instantiate( modelObjectTemplate );
			vehicleModelTransform = modelGameObject.transform;
			vehicleModelTransform.parent = transform;
			vehicleModelTransform.localPosition = Vector3.zero;
			CacheVehicleModelComponent( modelGameObject , useLowDetail );
			placeholderRenderer.enabled = false;
		}

		protected virtual void CacheVehicleModelComponent( GameObject modelObject, bool useLowDetail )
		{
			vehicleModel = modelObject.GetComponent<VehicleModel>();
			vehicleModel.Setup( this, useLowDetail );
		}

		public virtual void ResetVehicle()
		{
			drive.ResetDrive();
			vehicleModel.ResetModel();
			ActivateVehicle( false );
		}

		/// <summary>
		/// Destroys only this component, not its GameObject.
		/// </summary>
		public override void OnShutdown()
		{
			base.OnShutdown();
			Destroy(this);
		}
	}
}
