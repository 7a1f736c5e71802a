/// <summary>
/// 友盟统计关卡
/// </summary>
public enum UmengLevel
{
    /// <summary>
    /// Sent by member name through StartLevel and FinishLevel; this is the only level.
    /// </summary>
    LetterSong,
}

/// <summary>
/// 友盟统计：事件与关卡交给原生桥
/// </summary>
public class UmengHandle
{
    private static UmengHandle _instance;

    public static UmengHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UmengHandle();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Each method passes the enum member's name, not its number, to the native bridge, so renaming
    /// a member of UmengEvent or UmengLevel changes what the native side receives.
    /// </summary>
    public void Event(UmengEvent e)
    {
        DeviceEventHandle.Instance.CallFunction("UmengEvent", e.ToString());
    }

    public void StartLevel(UmengLevel level)
    {
        DeviceEventHandle.Instance.CallFunction("UmengStartLevel", level.ToString());
    }

    public void FinishLevel(UmengLevel level)
    {
        DeviceEventHandle.Instance.CallFunction("UmengFinishLevel", level.ToString());
    }
}
