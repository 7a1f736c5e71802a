/*
 * Shows or hides a pointing-hand guide image in response to the begin-guide and end-guide
 * broadcasts. The image starts hidden, and the listeners are added in Awake and removed in
 * OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class StepIdentify : MonoBehaviour
{
    public EGAMESTEP eGAMESTEP;
    [SerializeField]
    Image Guide;// 手指指向图片
    void Awake()
    {
        //初始化数据
        Guide.gameObject.SetActive(false);

        BroadcastManager.AddListener((ushort)EBROADCAST.EBROADCAST_GAME_BEGIN_GUIDE, ShowGuide);
        BroadcastManager.AddListener((ushort)EBROADCAST.EBROADCAST_GAME_END_GUIDE, CloseGuide);
    }

    private void OnDestroy()
    {
        // Both handlers dereference Guide, so an end-guide broadcast arriving between this line
        // and the removals would throw.
        Guide = null;
        BroadcastManager.RemoveListener((ushort)EBROADCAST.EBROADCAST_GAME_BEGIN_GUIDE, ShowGuide);
        BroadcastManager.RemoveListener((ushort)EBROADCAST.EBROADCAST_GAME_END_GUIDE, CloseGuide);
    }

    void ShowGuide()
    {
        Guide.gameObject.SetActive(true);
    }
    void CloseGuide()
    {
        Guide.gameObject.SetActive(false);
    }
    
}
