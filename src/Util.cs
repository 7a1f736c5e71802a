/*
 * Static helpers for UI hit tests, clearing children, freeing memory, building data paths and
 * running linear DOTween tweens keyed by string ids. Each tween helper kills any tween with its id
 * before starting a new one, so reusing an id restarts the tween instead of stacking a second one.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class Util
{
    public Util()
    {
    }


    /// <summary>
    /// 判断是否点击在UI上面
    /// </summary>
    public static bool CheckClickUI()
    {
        bool isClick = false;
        //移动端
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            // On iOS and Android this tests the first touch, so a touch must be in progress.
            // Platforms other than these and the Windows and macOS editors return false.
            if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
            {
                isClick = true;
            }

            //pc端
        }
        else if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            if (EventSystem.current.IsPointerOverGameObject())
            {
                isClick = true;
            }
        }

        return isClick;
    }

    /// <summary>
    /// 清空子物体
    /// </summary>
    /// <param name="go">Go.</param>
    public static void ClearChild(Transform go)
    {
        if (go == null)
            return;

        // Walks backward so indices stay valid. Destroy is deferred to the end of the frame, so
        // the children still exist right after this returns.
        for (int i = go.childCount - 1; i >= 0; i--)
        {
            Object.Destroy(go.GetChild(i).gameObject);
        }
    }
    public static void ClearMemory()
    {
        // Unloading starts asynchronously and is not awaited before the collection.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    #region 文件目录

    /// <summary>
    /// Reports reachability only, not whether any server answers.
    /// </summary>
    public static bool NetAvailable => Application.internetReachability != NetworkReachability.NotReachable;

    public static string DataPath
    {
        get
        {
            // The lower-cased app name is the folder name on every platform.
            string game = AppConst.AppName.ToLower();
            if (Application.isMobilePlatform)
            {
                return Application.persistentDataPath + "/" + game + "/";
            }

            if (Application.platform == RuntimePlatform.OSXEditor)
            {
                // dataPath ends in /Assets, so cutting at the last slash gives the project folder:
                // /x/Proj/Assets becomes /x/Proj/ plus the game folder.
                int index = Application.dataPath.LastIndexOf('/');
                return Application.dataPath.Substring(0, index + 1) + game + "/";
            }
            else
            {
                // Every remaining platform uses a fixed folder on drive C.
                return "c:/" + game + "/";
            }
        }
    }

    public static string GetRelativePath()
    {
        if (Application.isEditor)
        {
            // The editor reads assets straight from the project, with Windows backslashes turned
            // into forward slashes for the URL.
            return "file://" + System.Environment.CurrentDirectory.Replace("\\", "/") + "/Assets/" + AppConst.AssetDir + "/";
        }
        else if (Application.isMobilePlatform || Application.isConsolePlatform)
        {
            return "file:///" + DataPath;
        }
        else // For standalone player.
        {
            return "file://" + Application.streamingAssetsPath + "/";
        }
    }

    #endregion

    #region Tween操作方法

    /// <summary>
    /// 数字插值
    /// </summary>
    /// <param name="from">From.</param>
    /// <param name="to">To.</param>
    /// <param name="time">Time.</param>
    /// <param name="id">Identifier.</param>
    /// <param name="func">Func.</param>
    /// <param name="end">End.</param>
    public static void TweenNum(float from, float to,  float time, string id, Callback<float> func = null, Callback end = null)
    {
        // Removes any tween with this id, whichever helper started it.
        DG.Tweening.DOTween.Kill(id);

        // The getter and setter share the captured from, which the callbacks read. Tweening 0 to
        // 100 over 2 seconds hands func 50 at the one-second mark.
        var tw = DG.Tweening.DOTween.To(() => from, (x) => { from = x; }, to, time);
        tw.SetId(id);
        tw.SetEase(Ease.Linear);

        if (func != null)
        {
            tw.OnUpdate(() =>
            {
                func(from);
            });
        }
        if (end != null)
        {
            tw.OnComplete(() =>
            {
                end();
            });
        }
    }

    /// <summary>
    /// 移动
    /// </summary>
    /// <param name="tf">Tf.</param>
    /// <param name="pos">Position.</param>
    /// <param name="time">Time.</param>
    /// <param name="id">Identifier.</param>
    /// <param name="end">End.</param>
    public static void TweenMoveTo(Transform tf, Vector3 pos, float time, string id, Callback end = null)
    {
        DG.Tweening.DOTween.Kill(id);
        // Moves in world space, unlike the scale helpers, which change localScale.
        var tweener = tf.DOMove(pos, time);
        tweener.SetId(id);
        tweener.SetEase(Ease.Linear);
        if (end != null)
        {
            tweener.OnComplete(() =>
            {
                end();
            });
        }
    }

    /// <summary>
    /// 动态值
    /// </summary>
    /// <param name="from">From.</param>
    /// <param name="to">To.</param>
    /// <param name="time">Time.</param>
    /// <param name="id">Identifier.</param>
    /// <param name="func">Func.</param>
    /// <param name="end">End.</param>
    public static void TweenVector(Vector3 from, Vector3 to, float time, string id, Callback<Vector3> func = null, Callback end = null)
    {
        DG.Tweening.DOTween.Kill(id);

        // Same captured-variable pattern as TweenNum, applied to a Vector3.
        var tw = DG.Tweening.DOTween.To(() => from, (x) => { from = x; }, to, time);
        tw.SetId(id);
        tw.SetEase(Ease.Linear);

        if (func != null)
        {
            tw.OnUpdate(() =>
            {
                func(from);
            });
        }
        if (end != null)
        {
            tw.OnComplete(() =>
            {
                end();
            });
        }
    }

    public static void TweenScale(Transform tf, Vector3 endScale, float time, string id, Callback<Transform> func = null, Callback end = null)
    {
        DG.Tweening.DOTween.Kill(id);

        var tw = tf.DOScale(endScale, time).SetEase(Ease.Linear).SetId(id);
        if(func != null)
        {
            tw.OnUpdate(()=> {
                func(tf);
            });
        }
        if(end != null)
        {
            tw.OnComplete(() => { end(); });
        }
    }

    public static void TweenScaleBack(Transform tf, Vector3 startScale, float time, string id, Callback<Transform> func = null, Callback end = null)
    {
        DG.Tweening.DOTween.Kill(id);
        // The current scale becomes the target: at (1,1,1) with startScale zero, the object snaps
        // to zero and grows back to (1,1,1).
        var endScale = tf.localScale;

        tf.localScale = startScale;
        var tw = tf.DOScale(endScale, time).SetEase(Ease.Linear).SetId(id);
        if (func != null)
        {
            tw.OnUpdate(() => {
                func(tf);
            });
        }
        if (end != null)
        {
            tw.OnComplete(() => { end(); });
        }
    }
    #endregion
}
