/*
 * Carries no data; listeners react to its type alone.
 */
using NeonPlay.NotificationManagement;

namespace Game {
public class NotificationUiBonusReachedDestination : BaseNotification
{
	
}
}
