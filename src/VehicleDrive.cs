/*
 * Abstract speed model for a vehicle. While drive is enabled, each Update applies acceleration or
 * braking for the current state, asks the subclass whether to stop to pick the next state, then
 * moves the transform. Speed stays between zero and the boosted top speed. Guard flags make the
 * stop, brake and accelerate events fire once per transition rather than every frame.
 */
using UnityEngine;
using System;

[System.Serializable]
public abstract class VehicleDrive
{
    public enum DriveState
    {
        accelerating,
        stopping
    }

    public event Action HasStoppedEvent;
    public event Action StartedToBrakeEvent;
    public event Action StartedToAccelerateEvent;
    public event Action StoppedDrivingEvent;

    private bool hasStartedBrake = false;
    private bool hasStartedToAccelerateFromStopped = false;
    private bool constantAccelerationDetected = false;


    #region Variables

    /// <summary>
    /// Base top speed raised by a fraction: base 20 with an increment of 0.25 gives 25.
    /// </summary>
    protected float TopSpeed { get { return baseTopSpeed + (baseTopSpeed * TopSpeedFractionIncrement); } }
    public float CurrentSpeed { get; protected set; }
    public float CurrentSpeedFraction { get { return CurrentSpeed / TopSpeed; } }

    protected float baseTopSpeed;

    protected abstract float AccelerationSpeed { get; }

    protected abstract float BrakePower { get; }

    public bool DriveModeEnabled { get; private set; }
    private DriveState driveState;
    public DriveState CurrentDriveState { get { return driveState; } }

    protected Transform transform;

    private float TopSpeedFractionIncrement;

    public bool HasStopped { get; private set; }

    #endregion

    #region Initial Methods

    public VehicleDrive(Transform vehicleTransform, float vehicleTopSpeed)
    {
        transform = vehicleTransform;
        baseTopSpeed = vehicleTopSpeed;
    }

    #endregion

    /// <summary>
    /// Disabling raises StoppedDrivingEvent. Either way the pull-away flag clears, so
    /// StartedToAccelerateEvent needs a fresh start from standstill.
    /// </summary>
    public virtual void EnableDrive(bool enable)
    {
        DriveModeEnabled = enable;
        if (!enable && StoppedDrivingEvent != null)
            StoppedDrivingEvent();


        hasStartedToAccelerateFromStopped = false;
    }

    #region Update Methods

    public virtual void Update()
    {
        if (DriveModeEnabled)
            UpdateCarDrive();
    }

    public virtual void FixedUpdate()
    {
        
    }

    protected abstract bool EvaluateShouldVehicleStop();

    protected virtual void UpdateCarDrive()
    {
        #region Update Stop State (if necessary)

        // The state chosen last frame is applied before the stop check, so a new choice takes
        // effect one frame later.
        if (driveState == DriveState.accelerating)
            ApplyAccelerate();

        if (driveState == DriveState.stopping)
            ApplyBrake();

        bool shouldStop = EvaluateShouldVehicleStop();
        if (shouldStop)
            SetToBrake();
        else
            SetToAccelerate();

		#endregion

       
        UpdateVehicleTransform();
    }


    protected virtual void ApplyBrake()
    {

        // Speed falls by BrakePower per second and is clamped at zero.
        CurrentSpeed -= Time.deltaTime * BrakePower;

        if (CurrentSpeed <= 0)
        {
            CurrentSpeed = 0;

            // HasStopped is cleared when the vehicle pulls away from standstill or is reset, so
            // this event fires once per stop.
            if (!HasStopped)
            {
                HasStopped = true;

                if (HasStoppedEvent != null)
                    HasStoppedEvent();
            }
        }
    }

    protected virtual void ApplyAccelerate()
    {

        CurrentSpeed += Time.deltaTime * AccelerationSpeed;

        if (CurrentSpeed > TopSpeed)
        {
            CurrentSpeed = TopSpeed;
        }

        // Fires once per pull-away from standstill, when speed first reaches half the top speed:
        // with top speed 25, at 12.5.
        if (hasStartedToAccelerateFromStopped && !constantAccelerationDetected)
        {
            if (CurrentSpeedFraction >= 0.5f)
            {
                constantAccelerationDetected = true;

                if (StartedToAccelerateEvent != null)
                    StartedToAccelerateEvent();
            }
        }
    }

    protected abstract void UpdateVehicleTransform();

    public void SetTopSpeedFractionIncrement(float fractionIncrement)
    {
        TopSpeedFractionIncrement = fractionIncrement;
    }

    /// <summary>
    /// Zeroes speed and clears HasStopped, then calls UpdateVehicleTransform. Drive state and the
    /// event guard flags keep their values.
    /// </summary>
    public virtual void ResetDrive()
    {
        DriveModeEnabled = false;
        CurrentSpeed = 0;
        HasStopped = false;
        UpdateVehicleTransform();
    }

    #endregion

    #region Drive State Methods

    protected void SetToBrake()
    {
        driveState = DriveState.stopping;

        // Set here and cleared by SetToAccelerate, so the event fires on each switch into braking.
        if (!hasStartedBrake)
        {
            hasStartedBrake = true;
            if (StartedToBrakeEvent != null)
                StartedToBrakeEvent();
        }

        hasStartedToAccelerateFromStopped = false;

    }

    protected void SetToAccelerate()
    {

        // Below 0.01 the vehicle counts as stationary, so this start arms the half-speed event and
        // clears HasStopped for the next stop.
        if (CurrentSpeed < 0.01f)
        {
            hasStartedToAccelerateFromStopped = true;  
            constantAccelerationDetected = false;
            HasStopped = false;
        }

        driveState = DriveState.accelerating;

        hasStartedBrake = false;
    }

    #endregion
}
