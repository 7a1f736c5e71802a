/*
 * Switches between three play stages on broadcast: the StepPlay_Init message carries an ESHOWTYPE,
 * which is stored, used to activate only the matching PlayType object, and then used to call that
 * object's Show. The StepPlay_OpenGuid message later reads the stored type and makes the Type1 or
 * Type2 stage shake its letters; Type3 and unknown types do nothing. Listeners are added in Awake
 * and removed in OnDestroy.
 */
using UnityEngine;
using UnityFramework;

public class StepPlay : MonoBehaviour
{
    public EGAMESTEP eGAMESTEP;

    [SerializeField]
    private PlayType1 PlayType1;

    [SerializeField]
    private PlayType2 PlayType2;

    [SerializeField]
    private PlayType3 PlayType3;

    /// <summary>
    /// Remembered so OpenGuide, which receives no argument, knows which stage is showing.
    /// </summary>
    private ESHOWTYPE curShowType;

    void Awake()
    {
        BroadcastManager.AddListener<ESHOWTYPE>(BroadCastId.StepPlay_Init, Init);
        BroadcastManager.AddListener(BroadCastId.StepPlay_OpenGuid, OpenGuide);
    }
    private void OnDestroy()
    {
        BroadcastManager.RemoveListener<ESHOWTYPE>(BroadCastId.StepPlay_Init, Init);
        BroadcastManager.RemoveListener(BroadCastId.StepPlay_OpenGuid, OpenGuide);
    }
    public void Init(ESHOWTYPE eSHOWTYPE)
    {
        curShowType = eSHOWTYPE;
        // Activation comes before Show so an object that was inactive has run its Awake, such as
        // PlayType3 recording its start position, before Show uses it.
        ShowTypeObj(eSHOWTYPE);
        switch (eSHOWTYPE)
        {
            case ESHOWTYPE.Type1:
                ShowTpye1();
                break;
            case ESHOWTYPE.Type2:
                ShowTpye2();
                break;
            case ESHOWTYPE.Type3:
                ShowTpye3();
                break;
            default:
                break;
        }
    }
    void ShowTpye1()
    {
        PlayType1.Show();
    }
    void ShowTpye2()
    {
        PlayType2.Show();
    }
    void ShowTpye3()
    {
        PlayType3.Show();
    }
    void OpenGuide()
    {
        switch (curShowType)
        {
            case ESHOWTYPE.Type1:
                PlayType1.LetterShake();
                break;
            case ESHOWTYPE.Type2:
                PlayType2.LetterShake();
                break;
            case ESHOWTYPE.Type3:
                break;
            default:
                break;
        }
    }
    void ShowTypeObj(ESHOWTYPE eSHOWTYPE)
    {
        switch (eSHOWTYPE)
        {
            case ESHOWTYPE.Type1:
                PlayType1.gameObject.SetActive(true);
                PlayType2.gameObject.SetActive(false);
                PlayType3.gameObject.SetActive(false);
                break;
            case ESHOWTYPE.Type2:
                PlayType1.gameObject.SetActive(false);
                PlayType2.gameObject.SetActive(true);
                PlayType3.gameObject.SetActive(false);
                break;
            case ESHOWTYPE.Type3:
                PlayType1.gameObject.SetActive(false);
                PlayType2.gameObject.SetActive(false);
                PlayType3.gameObject.SetActive(true);
                break;
            // An unknown type leaves every stage's active state as it was.
            default:
                break;
        }
    }
}
