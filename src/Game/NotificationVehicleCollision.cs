/*
 * Carries the crashed vehicle; the statistics manager counts crashes by its instance ID and its
 * vehicle ID.
 */
using NeonPlay.NotificationManagement;
using UnityEngine;


namespace Game {
public class NotificationVehicleCollision : BaseNotification
{
    public VehicleMiniGame Vehicle { get; private set; }
    
    public NotificationVehicleCollision( VehicleMiniGame vehicle )
    {
        this.Vehicle = vehicle;
    }
}
}
