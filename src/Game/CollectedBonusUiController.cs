/*
 * Shows a flying icon for each collected bonus. When a bonus-incremented notification arrives, a
 * free child element starts from the screen position of that lane's pass marker. When the element
 * reaches its destination, or when no element was free, a NotificationUiBonusReachedDestination is
 * triggered.
 */
using NeonPlay;
using NeonPlay.Linq;
using UnityEngine;

namespace Game
{
    public class CollectedBonusUiController : ManagedBehaviour<GameplayManager>
    {
        [SerializeField]
        private Transform[] lanePassMarkers;

        private CollectedBonusUiElement[] bonusElements;
        
        
        public override void OnInitialise(GameplayManager ownerManager)
        {
            base.OnInitialise(ownerManager);

            // The true argument includes inactive children, which is needed because each element
            // deactivates itself in Awake and stays hidden while idle.
            bonusElements = GetComponentsInChildren<CollectedBonusUiElement>(true);
            foreach (CollectedBonusUiElement element in bonusElements)
            {
                element.OnReachedDestination += OnBonusElementReachedListener;
            }

            Listen<NotificationBonusIncremented>(this, NotificationBonusIncrementedListener);
        }

        private void OnBonusElementReachedListener()
        {
            Trigger(new NotificationUiBonusReachedDestination());
        }

        private void NotificationBonusIncrementedListener(NotificationBonusIncremented notification)
        {
            // Takes the highest-index inactive element. If every element is busy, the bonus gets
            // no icon and reaches the HUD at once.
            for (int i = bonusElements.Length - 1; i > -1;  i--)
            {
                if (!bonusElements[i].IsActive)
                {
                    // LaneId indexes lanePassMarkers directly, so it must lie within the array;
                    // the marker's world position is projected through the main camera.
                    var positionOnScreen = Camera.main.WorldToScreenPoint(lanePassMarkers[notification.LaneId].position);
                    bonusElements[i].Enable(positionOnScreen);
                    
                    return;
                }
            }

            OnBonusElementReachedListener();
        }
    }
}
