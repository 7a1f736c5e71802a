/*
 * Bridges the game and the native Android activity. CallFunction calls a method of the same name
 * on the current activity. Off Android, CallInEngine logs the call and imitates a few of them with
 * engine calls. The native side calls the public callback methods by this object's name, and each
 * one rebroadcasts through BroadcastManager. Instance creates the object on first use.
 */
using UnityEngine;
using UnityFramework;

/// <summary>
/// 原生桥：调用原生功能；原生代码按名字回调本物体（DeviceEventHandle）的方法。
/// Off Android there is no native side: each call is logged and answered from the engine.
/// </summary>
public class DeviceEventHandle : MonoBehaviour
{
    static DeviceEventHandle _instance;

    public static DeviceEventHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                // AddComponent runs Awake at once, which sets _instance before it is returned.
                new GameObject("DeviceEventHandle").AddComponent<DeviceEventHandle>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    public void CallFunction(string name, params object[] args)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // The activity is fetched afresh for each call, and its Java reference is disposed of
            // right after the call.
            using (AndroidJavaObject activity = CurrentActivity())
            {
                activity.Call(name, args);
            }
            return;
        }
        CallInEngine(name, args);
    }

    public T CallFunction<T>(string name, params object[] args)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaObject activity = CurrentActivity())
            {
                return activity.Call<T>(name, args);
            }
        }
        // Names without a case return null. That casts only to reference or nullable T, while
        // IsInstalledPackage's boxed false suits a bool T.
        return (T)CallInEngine(name, args);
    }

    static AndroidJavaObject CurrentActivity()
    {
        using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            return player.GetStatic<AndroidJavaObject>("currentActivity");
        }
    }

    object CallInEngine(string name, object[] args)
    {
        // Arguments are listed comma-separated, for example "DeviceEventHandle.ShowWebView(url)".
        Debug.Log("DeviceEventHandle." + name + "(" + string.Join(", ", args) + ")");
        switch (name)
        {
            case "GetDeviceUuid":
                return SystemInfo.deviceUniqueIdentifier;
            case "CopyTextToClipboard":
                GUIUtility.systemCopyBuffer = (string)args[0];
                return true;
            case "IsInstalledPackage":
                return false;
            case "ShowWebView":
                Application.OpenURL((string)args[0]);
                break;
            // args[0] names an active object to find and args[1] the method to send to it, with
            // the cancel result as its string.
            case "SettingAvaterFormMobile":
                // No camera or album here: the picker answers at once that nothing was chosen.
                GameObject.Find((string)args[0]).SendMessage((string)args[1], ENUM_AVATAR_RESULT.eResult_Cancel.ToString());
                break;
        }
        return null;
    }

    #region 原生回调

    public void OnAvaterCallBack(string result)
    {
        // The picker's result string is passed on unchanged.
        BroadcastManager.Broadcast<string>((ushort)ENUM_BROADCT_TYPE.Broadcast_DeviceEvent, result);
    }

    public void OnWebViewClosed(string message)
    {
        BroadcastManager.Broadcast((ushort)EBROADCAST.Native_Device_WebViewClosed);
    }

    public void OnDeviceUuid(string uuid)
    {
        BroadcastManager.Broadcast<string>(BroadcastName.DEVICE_UUID, uuid);
    }

    #endregion
}
