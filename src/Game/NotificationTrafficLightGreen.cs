/*
 * Carries how many times the player's light has been set to go so far.
 */
using NeonPlay.NotificationManagement;

namespace Game {

public class NotificationTrafficLightGreen : BaseNotification
{   
    public int totalTimesSetToGreen;    

	public NotificationTrafficLightGreen(int initialTotalTimesSetToGreen)
	{
		this.totalTimesSetToGreen = initialTotalTimesSetToGreen;
	}
}
}
