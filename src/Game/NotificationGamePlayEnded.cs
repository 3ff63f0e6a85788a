/*
 * Carries no data; its type alone signals that gameplay has ended.
 */
using NeonPlay.NotificationManagement;

namespace Game {

public class NotificationGamePlayEnded : BaseNotification
{

}
}
