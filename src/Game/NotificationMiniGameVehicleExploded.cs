/*
 * Carries the exploded vehicle's damage object; the statistics manager only counts these
 * notifications.
 */
using NeonPlay.NotificationManagement;

namespace Game {

public class NotificationMiniGameVehicleExploded : BaseNotification
{
    public readonly MiniGameVehicleDamage VehicleDamage;

    public NotificationMiniGameVehicleExploded(MiniGameVehicleDamage miniGameVehicleDamage)
    {
        this.VehicleDamage = miniGameVehicleDamage;
    }
}
}
