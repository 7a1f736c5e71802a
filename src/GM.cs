using UnityEngine;
using UnityFramework;

/// <summary>
/// Inspector fields for picking letter, step and display type while debugging.
/// </summary>
public class GM : MonoBehaviour
{
    /// <summary>
    /// 看Step应该是第几个
    /// </summary>
    public ELETTER letter;
    /// <summary>
    /// 看中间显示哪些物体
    /// </summary>
    public EGAMESTEP step;
    /// <summary>
    /// 显示的类型  等同于UI分辨率
    /// </summary>
    public ESHOWTYPE type;
}
