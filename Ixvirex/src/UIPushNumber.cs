/*
 * Writes a get_UI_push_num socket command carrying one event id, and skips null or empty ids.
 */
using UnityEngine;
using Ixvirex.Networking;

public class UIPushNumber
{
    public static void Log(string eventId)
    {
        if (!string.IsNullOrEmpty(eventId))
        {
            NetworkManager.Instance.WriteSocket(string.Format("get_UI_push_num [\"{0}\"]", eventId));
        }
    }
}
