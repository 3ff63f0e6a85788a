/*
 * Carries a vehicle's damage object and the world position of the impact, both fixed once the
 * notification is built.
 */
using NeonPlay.NotificationManagement;
using UnityEngine;

namespace Game {

public class NotificationVehicleDamage : BaseNotification
{
    public readonly MiniGameVehicleDamage VehicleDamage;
    public readonly Vector3 Position;

    public NotificationVehicleDamage(MiniGameVehicleDamage miniGameVehicleDamage, Vector3 impactPosition)
    {
        this.VehicleDamage = miniGameVehicleDamage;
        this.Position = impactPosition;
    }
}
}
