/*
 * Practice step controller that routes the step broadcasts to whichever of the three practice
 * panels GameStepControl.Instance.EshowType selects. Init fills the prompt images, activates only
 * the chosen panel and calls its Show. The answer, result and guide broadcasts are then forwarded
 * to that same panel. An unknown show type reaches the default branches and is ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class StepPractice : MonoBehaviour
{
    public EGAMESTEP eGAMESTEP;

    [SerializeField]
    private PracticeType1 PracticeType1;
    [SerializeField]
    private PracticeType2 PracticeType2;
    [SerializeField]
    private PracticeType3 PracticeType3;

    [SerializeField]
    private RawImage latterSprite;

    [SerializeField]
    private RawImage SoundSprite;

    [SerializeField]
    private RawImage iconSprite;

    [SerializeField]
    private RawImage wordSprite;

    /// <summary>
    /// Subscriptions are removed in OnDestroy, so a destroyed step no longer handles broadcasts.
    /// </summary>
    private void Awake()
    {
        BroadcastManager.AddListener(Protocal.StepPracticeInit, Init);
        BroadcastManager.AddListener(Protocal.StepShowGuide, OpenGuide);
        BroadcastManager.AddListener<int>(Protocal.StepSetProblem, SetProblemType);
        BroadcastManager.AddListener<int>(Protocal.StepSetAnswer, SetAnswer);
        BroadcastManager.AddListener<int>(Protocal.StepSetResult, SelectResult);
    }

    private void OnDestroy()
    {
        BroadcastManager.RemoveListener(Protocal.StepPracticeInit, Init);
        BroadcastManager.RemoveListener(Protocal.StepShowGuide, OpenGuide);
        BroadcastManager.RemoveListener<int>(Protocal.StepSetProblem, SetProblemType);
        BroadcastManager.RemoveListener<int>(Protocal.StepSetAnswer, SetAnswer);
        BroadcastManager.RemoveListener<int>(Protocal.StepSetResult, SelectResult);
    }

    /// <summary>
    /// Each prompt image is set to the current letter's texture at native size, then scaled to 30%;
    /// for example a 400x300 texture ends up 120x90.
    /// </summary>
    public void Init()
    {
        latterSprite.texture = GameManager.Instance.CapitalSprite;
        latterSprite.SetNativeSize();
        latterSprite.rectTransform.sizeDelta = latterSprite.rectTransform.sizeDelta * 0.3f;

        iconSprite.texture = GameManager.Instance.IconSprite;
        iconSprite.SetNativeSize();
        iconSprite.rectTransform.sizeDelta = iconSprite.rectTransform.sizeDelta * 0.3f;

        wordSprite.texture = GameManager.Instance.WordSprite;
        wordSprite.SetNativeSize();
        wordSprite.rectTransform.sizeDelta = wordSprite.rectTransform.sizeDelta * 0.3f;

        // The panel is activated before Show so its Init and broadcasts run on a visible object.
        ShowTypeObj(GameStepControl.Instance.EshowType);

        switch (GameStepControl.Instance.EshowType)
        {
            case ESHOWTYPE.Type1:
                PracticeType1.Show();
                break;
            case ESHOWTYPE.Type2:
                PracticeType2.Show();
                break;
            case ESHOWTYPE.Type3:
                PracticeType3.Show();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Passes the correct-button index (0 or 1) to the active panel.
    /// </summary>
    private void SetAnswer(int index)
    {
        switch (GameStepControl.Instance.EshowType)
        {
            case ESHOWTYPE.Type1:
                PracticeType1.SetAnswer(index);
                break;
            case ESHOWTYPE.Type2:
                PracticeType2.SetAnswer(index);
                break;
            case ESHOWTYPE.Type3:
                PracticeType3.SetAnswer(index);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Forwards the judged result; 0 means correct in PracticeTypeBase.SelectResult.
    /// </summary>
    private void SelectResult(int index)
    {
        switch (GameStepControl.Instance.EshowType)
        {
            case ESHOWTYPE.Type1:
                PracticeType1.SelectResult(index);
                break;
            case ESHOWTYPE.Type2:
                PracticeType2.SelectResult(index);
                break;
            case ESHOWTYPE.Type3:
                PracticeType3.SelectResult(index);
                break;
            default:
                break;
        }


    }

    /// <summary>
    /// The guide broadcast makes the active panel shake its correct button and play the letter
    /// audio.
    /// </summary>
    private void OpenGuide()
    {
        switch (GameStepControl.Instance.EshowType)
        {
            case ESHOWTYPE.Type1:
                PracticeType1.LetterShake();
                break;
            case ESHOWTYPE.Type2:
                PracticeType2.LetterShake();
                break;
            case ESHOWTYPE.Type3:
                PracticeType3.LetterShake();
                break;
            default:
                break;
        }
    }

    private void ShowTypeObj(ESHOWTYPE eSHOWTYPE)
    {
        switch (eSHOWTYPE)
        {
            case ESHOWTYPE.Type1:
                this.PracticeType1.gameObject.SetActive(true);
                this.PracticeType2.gameObject.SetActive(false);
                this.PracticeType3.gameObject.SetActive(false);

                break;

            case ESHOWTYPE.Type2:
                this.PracticeType1.gameObject.SetActive(false);
                this.PracticeType2.gameObject.SetActive(true);
                this.PracticeType3.gameObject.SetActive(false);

                break;

            case ESHOWTYPE.Type3:
                this.PracticeType1.gameObject.SetActive(false);
                this.PracticeType2.gameObject.SetActive(false);
                this.PracticeType3.gameObject.SetActive(true);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Index 0 shows the letter image, 1 the sound image and 2 the icon image; other values leave
    /// visibility unchanged. All three panels receive the index whatever the current show type.
    /// </summary>
    private void SetProblemType(int index)
    {
        if (index == 0)
        {
            latterSprite.gameObject.SetActive(true);
            SoundSprite.gameObject.SetActive(false);
            iconSprite.gameObject.SetActive(false);
        }
        else if (index == 1)
        {
            latterSprite.gameObject.SetActive(false);
            SoundSprite.gameObject.SetActive(true);
            iconSprite.gameObject.SetActive(false);
        }
        else if (index == 2)
        {
            latterSprite.gameObject.SetActive(false);
            SoundSprite.gameObject.SetActive(false);
            iconSprite.gameObject.SetActive(true);
        }

        PracticeType1.SetProblemIndex(index);
        PracticeType2.SetProblemIndex(index);
        PracticeType3.SetProblemIndex(index);
    }

}
