/*
 * Describes an explosion: an ID, a world position, two flags and an optional transform, all fixed
 * at construction.
 */
using NeonPlay.NotificationManagement;
using UnityEngine;

namespace Game {

public class NotificationExplosion : BaseNotification
{
    public string ExplosionId { get; private set; }
    public Vector3 Position { get; private set; }
    public bool IgnoreMass { get; private set; }
    public bool IncludeSmoke { get; private set; }
    public Transform ObjectTransform { get; private set; }

    /// <summary>
    /// Only the ID and position are required; the flags default to false and the transform to null.
    /// </summary>
    public NotificationExplosion(string explosionId, Vector3 position, bool ignoreMass = false, bool includeSmoke = false, Transform objectTransform = null)
    {
        ExplosionId = explosionId;
        Position = position;
        IgnoreMass = ignoreMass;
        IncludeSmoke = includeSmoke;
        ObjectTransform = objectTransform;
    }
}
}
