/*
 * Carries no data; its type alone marks a lane as full.
 */
using NeonPlay.NotificationManagement;

namespace Game {

public class NotificationLaneFull : BaseNotification
{
   
}
}
