/*
 * Carries the new bonus total and the lane of the vehicle whose non-stop pass raised it.
 */
using NeonPlay.NotificationManagement;

namespace Game {

public class NotificationBonusIncremented : BaseNotification
{
	public readonly int CurrentBonusValue;
	public readonly int LaneId;

	public NotificationBonusIncremented(int currentBonusValue, int laneId)
	{
		CurrentBonusValue = currentBonusValue;
		LaneId = laneId;
	}
}
}
