/*
 * Names the bonus that was earned; the statistics manager sends it just before adding that bonus's
 * score.
 */
using NeonPlay.NotificationManagement;
using Game;

namespace Game {

public class NotificationMiniGameBonusCompleted : BaseNotification
{
    public GameplayManager.BonusType BonusType { get; private set; }
    
    public NotificationMiniGameBonusCompleted(GameplayManager.BonusType bonusType)
    {
        this.BonusType = bonusType;
    }
}
}
