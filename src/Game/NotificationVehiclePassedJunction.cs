/*
 * Carries the vehicle that passed the junction and a world position; the statistics manager scores
 * it only for player-lane vehicles.
 */
using NeonPlay.NotificationManagement;
using UnityEngine;

namespace Game {
public class NotificationVehiclePassedJunction : BaseNotification
{
    public VehicleMiniGame Vehicle { get; private set; }
    public Vector3 Position { get; private set; }

    public NotificationVehiclePassedJunction( VehicleMiniGame vehicle, Vector3 position )
    {
        this.Vehicle = vehicle;
        this.Position = position;
    }
}
}
