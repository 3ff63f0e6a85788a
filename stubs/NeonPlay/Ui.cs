// Framework replacement: small stand-in of the framework's UI manager and UI data storage node bases (not the real framework).
using System;

namespace NeonPlay.Ui
{
    // The game's UI is driven by its own behaviours; this manager is the base its UI manager type derives from.
    public class UiManager : Manager
    {
    }

    // Data storage nodes: types the game's UI data classes derive from or hold; they carry no data of their own here.
    public class UiDataStorageNodePanel
    {
    }

    public class UiDataStorageNodeRawText
    {
    }

    public class UiDataStorageNodeAnimate
    {
    }

    public class UiDataStorageNodeList
    {
    }

    public class UiDataStorageNodeCell
    {
    }

    public class UiDataStorageNodeTransform
    {
    }

    public class UiDataStorageNodeProgress
    {
    }

    public class UiDataStorageNodeSelectorEnumeration<TEnum> where TEnum : struct, Enum
    {
    }
}
