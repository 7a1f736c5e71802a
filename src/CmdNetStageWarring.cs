/*
 * Answers three network questions for the game: whether any network is up, a tip window that
 * offers retry or cancel, and a toast when the network type changes. The state comes from
 * DeviceManager's NetworkStage, the window goes through UIManager, and the toast goes to the
 * native side through DeviceEventHandle.
 */
using UnityFramework;

/// <summary>
/// 网络状态提示
/// </summary>
public static class CmdNetStageWarring
{
    public static bool CheckNetStage()
    {
        // Any state other than E_NONET counts as connected, including mobile data.
        return DeviceManager.Instance.NetworkStage != ENETWORKTYPE.E_NONET;
    }

    /// <summary>
    /// 无网络提示框：重试关闭提示框后调用 retry，取消关闭后调用 cancel
    /// </summary>
    public static void ShowNoneNetWorkTipWindow(Callback retry, Callback cancel = null)
    {
        UIManager.Instance.OpenUI(EUITYPE.TipWindow, (ui) =>
        {
            (ui as UITipWindow).SetData("网络连接失败", "请检查网络设置后重试", "重  试", "取  消",
                () =>
                {
                    UIManager.Instance.CloseUI(EUITYPE.TipWindow);
                    if (retry != null) retry();
                },
                () =>
                {
                    UIManager.Instance.CloseUI(EUITYPE.TipWindow);
                    if (cancel != null) cancel();
                });
        });
    }

    /// <summary>
    /// 网络变化提示
    /// </summary>
    public static void NetworkStageChangedToast(ENETWORKTYPE last, ENETWORKTYPE current)
    {
        // Toasts only on a change, so a repeated report of the same state stays silent.
        if (last == current)
        {
            return;
        }
        string tip;
        if (current == ENETWORKTYPE.E_NONET)
        {
            tip = "网络已断开，请检查网络设置";
        }
        else if (current == ENETWORKTYPE.SPNet)
        {
            tip = "当前为移动网络，请注意流量";
        }
        else
        {
            tip = "已连接wifi网络";
        }
        // Off Android, CallInEngine has no MakeToast case, so the toast is only written to the
        // log.
        DeviceEventHandle.Instance.CallFunction("MakeToast", tip);
    }
}
