/*
 * Carries an explosion's world position and the rigidbodies it affected, both set only in the
 * constructor.
 */
using NeonPlay.NotificationManagement;
using UnityEngine;
using NeonPlay.Collections.Generic;

public class NotificationRigidbodiesHitByExplosion : BaseNotification
{
    public Vector3 Position { get; private set; }

    public List<Rigidbody> AffectedRigidbodies { get; private set; }

    public NotificationRigidbodiesHitByExplosion(Vector3 position, List<Rigidbody> affectedRigidbodies)
    {
        this.AffectedRigidbodies = affectedRigidbodies;
        this.Position = position;
    }
}
