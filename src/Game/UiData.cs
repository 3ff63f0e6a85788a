/*
 * Declares UI data holders. One is a panel with fields for the game HUD's score, traffic light,
 * lane-full timer, passed-junction and bonus icon nodes. The other three are selectors that each
 * bind the generic enumeration selector to one enum.
 */
using UnityEngine;
using NeonPlay.Ui;
using Game;
using NeonPlay;

namespace Game
{
    public class UiDataPanelGameHud : UiDataStorageNodePanel
    {
         public UiDataStorageNodeRawText scoreText;

         public UiDataStorageNodeAnimate scoreBoxDisplayAnimate;

         public UiDataStorageNodeAnimate trafficLightDisplayAnimate;
         public UiDataStorageNodeAnimate laneFullTimerDisplayAnimate;
         public UiDataStorageNodeAnimate laneFullGlowDisplayAnimate;

         public UiDataStorageNodeList junctionPassedCellList;
         public UiDataStorageNodeCell passedJunctionCell;
         public UiDataStorageNodeAnimate passedJunctionAnimate;
         public UiDataStorageNodeTransform passedJunctionTransform;

         public UiDataStorageNodeList bonusIconCellList;
         public UiDataStorageNodeCell bonusCell;
         public UiDataStorageNodeSelectorMiniGameBonusType bonusIconSelector;
         public UiDataStorageNodeAnimate bonusIconAnimate;

         public UiDataStorageNodeSelectorTrafficLightState trafficLightState;

         public UiDataStorageNodeSelectorMiniGameOutcome miniGameOutcomeSelector;

         public UiDataStorageNodeProgress laneFullProgress;
    }

    
}
    /// <summary>
    /// These three selector types sit outside the Game namespace, after its closing brace.
    /// </summary>
    public class UiDataStorageNodeSelectorMiniGameBonusType : UiDataStorageNodeSelectorEnumeration<Game.GameplayManager.BonusType>
    {
    }

    public class UiDataStorageNodeSelectorMiniGameOutcome : UiDataStorageNodeSelectorEnumeration<Game.GameplayManager.GameState>
    {   
    }

    /// <summary>
    /// Supplies its own two-state enum, Go and Stop, as the enumeration it selects from.
    /// </summary>
    public class UiDataStorageNodeSelectorTrafficLightState : UiDataStorageNodeSelectorEnumeration<UiDataStorageNodeSelectorTrafficLightState.State>
    {  
        public enum State
        {
            Go,
            Stop
        }
    }
