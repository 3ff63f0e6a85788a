/*
 * Notification with no fields; listeners react to its type alone.
 */
using NeonPlay.NotificationManagement;

public class NotificationStopDriving : BaseNotification
{
}
