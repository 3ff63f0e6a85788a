/*
 * Carries the score as it stands after each change to the statistics manager's Score.
 */
using NeonPlay.NotificationManagement;

namespace Game {

public class NotificationInGameScoreUpdated : BaseNotification
{
    public int currentScore;
    public NotificationInGameScoreUpdated(int initialCurrentScore)
    {
        this.currentScore = initialCurrentScore;
    }
}
}
