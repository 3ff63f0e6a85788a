/*
 * Carries no data; it is sent each time the player's light is toggled to stop.
 */
using NeonPlay.NotificationManagement;

namespace Game {
public class NotificationTrafficLightRed : BaseNotification
{

}
}
