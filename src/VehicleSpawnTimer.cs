/*
 * Base spawn countdown. ResetAndStart zeros the elapsed time and lets the subclass pick the first
 * delay. UpdateTimer, called once per frame, tracks the elapsed time and counts the delay down.
 * When the delay reaches zero, it raises SpawnTimerEndedEvent and asks for the next delay.
 */
using System;
using UnityEngine;

public abstract class VehicleSpawnTimer
{
    public Action SpawnTimerEndedEvent;
    
    protected float nextSpawnTimer;
    protected float timeSinceSpawnTimerFirstSet;


    protected abstract void SetTimerForNextSpawn(bool settingForFirstTime);

    
    public void ResetAndStart()
    {
        timeSinceSpawnTimerFirstSet = 0f;
        SetTimerForNextSpawn(true);
    }

    /// <summary>
    /// Overwrites the elapsed time that subclasses read and leaves the current delay unchanged.
    /// </summary>
    public void ManuallySetFirstSpawnTime(float firstSpawnTime)
    {
        timeSinceSpawnTimerFirstSet = firstSpawnTime;
    }

    public virtual void UpdateTimer()
    {
        timeSinceSpawnTimerFirstSet += Time.deltaTime;
        nextSpawnTimer -= Time.deltaTime;
        if (nextSpawnTimer <= 0)
        {
            if (SpawnTimerEndedEvent != null)
            {
                SpawnTimerEndedEvent();
            }

            // Time that overshoots past zero is discarded, so at most one spawn fires per call.
            SetTimerForNextSpawn(false);
        }
    }
}
