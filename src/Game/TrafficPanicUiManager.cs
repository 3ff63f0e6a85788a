/*
 * A UiManager subclass that adds no members of its own.
 */
using NeonPlay.Ui;
using UnityEngine;

namespace Game
{
    public class TrafficPanicUiManager : UiManager
    {
    }
}
