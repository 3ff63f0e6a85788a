/*
 * Carries no data; the onboarding manager listens for it to begin onboarding.
 */
using NeonPlay.NotificationManagement;

namespace Game {

public class NotificationGamePlayStarted : BaseNotification
{   

}
}
