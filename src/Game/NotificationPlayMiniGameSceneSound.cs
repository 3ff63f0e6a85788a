/*
 * Requests a mini-game scene sound and carries the sound type, an optional parent object and a
 * delay. The second constructor takes the sound type by name.
 */
using System;
using Game;
using NeonPlay.NotificationManagement;
using UnityEngine;

namespace Game
{
    public class NotificationPlayMiniGameSceneSound : BaseNotification
    {
        public readonly MiniGameSceneSoundEnums.MiniGameSceneSoundType sound;
        public readonly GameObject parentObject;
        public readonly float delay;
        
        
        public NotificationPlayMiniGameSceneSound(MiniGameSceneSoundEnums.MiniGameSceneSoundType initialSound, GameObject initialParentObject = null, float initialDelay = 0f)
        {
            sound = initialSound;
            parentObject = initialParentObject;
            delay = initialDelay;
        }

        public NotificationPlayMiniGameSceneSound(string initialSound, GameObject initialParentObject = null, float initialDelay = 0f)
        {
            // Enum.Parse is case-sensitive here: "VehicleHorn" parses, an unknown name throws
            // ArgumentException and null throws ArgumentNullException.
            sound = (MiniGameSceneSoundEnums.MiniGameSceneSoundType) Enum.Parse(typeof(MiniGameSceneSoundEnums.MiniGameSceneSoundType), initialSound);
            parentObject = initialParentObject;
            delay = initialDelay;
        }
    }
}
