/*
 * Relays each Update call to every OnUpdate subscriber, including each Timer, and
 * ClearUpdateHandlers removes all subscribers.
 */
using UnityEngine;

public static class UpdateEvents
{
    public delegate void UpdateHandler();
    public static event UpdateHandler OnUpdate;

    public static void Update()
    {
        if (OnUpdate != null) OnUpdate();
    }

    public static void ClearUpdateHandlers()
    {
        OnUpdate = null;
    }
}
