/*
 * Carries the bonus total after a statistics reset, whether or not the score was reset.
 */
using NeonPlay.NotificationManagement;

namespace Game {

public class NotificationInitialBonusValueSet : BaseNotification
{
	public readonly int InitialBonusValue;

	public NotificationInitialBonusValueSet(int initialBonusValue)
	{
		InitialBonusValue = initialBonusValue;
	}
}
}
