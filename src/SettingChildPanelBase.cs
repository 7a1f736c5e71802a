/*
 * Base for settings sub-panels: opening activates the object and broadcasts Button_Close false,
 * and closing deactivates it and broadcasts true.
 */
using UnityEngine;
using UnityFramework;

public class SettingChildPanelBase : MonoBehaviour
{
    public virtual void Open()
    {
        gameObject.SetActive(true);
        BroadcastManager.Broadcast<bool>((ushort)EventType.Button_Close, false);
    }

    public virtual void Close()
    {
        gameObject.SetActive(false);
        BroadcastManager.Broadcast<bool>((ushort)EventType.Button_Close, true);
    }
}
