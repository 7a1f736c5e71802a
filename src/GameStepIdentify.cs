/*
 * Runs an identify step. Prepare loads a sound clip, the chapter's step prefab and the current
 * letter's animation prefab in sequence, all tracked by the shared _needLoadResCount, which each
 * finish callback decrements on success or failure. The letter animation must load after the step,
 * because it is parented under the step's LetterPoint child. BeginStep starts a delayed letter
 * animation and subscribes to the correct-answer and tips-reset broadcasts; QuitStep stops the
 * coroutine and unsubscribes. Clicks broadcast a correct answer, and the guide methods broadcast
 * begin and end events that StepIdentify listens for.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class GameStepIdentify : GameStepBase
{
    private Transform LetterAnimaObj;
    private LetterAnimaPlayer letterAnimaPlayer;
    private AudioClip SoundAuido;
    private Coroutine CO_PlayLetterAnima;

    public override void BeginStep()
    {
        base.BeginStep();
        // The handle is kept so QuitStep can stop the animation before its one-second delay
        // elapses.
        this.CO_PlayLetterAnima = base.StartCoroutine(IE_PlayLetterAnima());
        BroadcastManager.AddListener((ushort)EBROADCAST.EBROADCAST_GAME_CORRECT, Finish);
        BroadcastManager.AddListener<bool>((ushort)EBROADCAST.EBROADCAST_GAME_TIPS_REST, this.OnRest);
    }
    public override void QuitStep()
    {
        base.QuitStep();
        if (this.CO_PlayLetterAnima != null)
        {
            base.StopCoroutine(this.CO_PlayLetterAnima);
            this.CO_PlayLetterAnima = null;
        }
        if (LetterAnimaObj && letterAnimaPlayer)
        {
            letterAnimaPlayer.ClearAnima();
        }
        BroadcastManager.RemoveListener((ushort)EBROADCAST.EBROADCAST_GAME_CORRECT, Finish);
        BroadcastManager.RemoveListener<bool>((ushort)EBROADCAST.EBROADCAST_GAME_TIPS_REST, this.OnRest);
    }
    IEnumerator IE_PlayLetterAnima()
    {
        yield return new WaitForSeconds(1f);
        if (LetterAnimaObj && letterAnimaPlayer)
        {
            LetterAnimaObj.gameObject.SetActive(true);
            // Hands this step's OpenGuide and CloseGuide to the player as callbacks.
            letterAnimaPlayer.Play(stepType, OpenGuide, CloseGuide);
        }
    }
    public override IEnumerator Prepare(object customPar = null)
    {
        yield return LoadSoundAuido();
        yield return LoadStep();
        yield return LoadLetterAnima();
        // Each loader already waits for the counter to reach zero, so this loop normally ends at
        // once.
        while (_needLoadResCount > 0)
        {
            yield return new WaitForFixedUpdate();
        }
        yield return null;
    }
    IEnumerator LoadSoundAuido()
    {
        if (SoundAuido == null)
        {
            // The clip is loaded only once; later Prepare calls reuse it until ReleaseAsset clears
            // it.
            AssetItem asset = new AssetItem("sounds/step1", new string[] { "4_4" })
                .SetHotUpdate(true)
                .SetFinishCallBack(LoadSoundAuidoDone);
            // The count is raised before Load, so it is already counted when the finish callback
            // decrements it.
            ++_needLoadResCount;
            ResourcesManager.Instance.Load(asset);
        }

        while (_needLoadResCount > 0)
        {
            yield return new WaitForFixedUpdate();
        }
        yield return null;
    }
    private void LoadSoundAuidoDone(AssetItem item)
    {
        // The failure branch also decrements the count so Prepare does not wait forever; it only
        // logs, leaving SoundAuido null.
        if (item.AssetStage == EASSETSTAGE.EASSETSTAGE_ASSET_DONE)
        {
            SoundAuido = item.AssetObjectDic[item.AssetNameList[0]] as AudioClip;
            _needLoadResCount--;
            ResourcesManager.Instance.UnLoad(item);
        }
        else { XMDebug.LogError("加载资源失败"); _needLoadResCount--; }
    }
    private IEnumerator LoadStep()
    {
        if (step == null)
        {
            // The chapter is zero-based here: a CurChapter of 0 gives 1 and loads
            // "gameobject/chapter1".
            int chapter = (ushort)GameManager.Instance.CurChapter;
            chapter += 1;
            AssetItem asset = new AssetItem(string.Format("gameobject/chapter{0}", chapter), new string[] { "step1" })
                .SetHotUpdate(true)
                .SetFinishCallBack(LoadStepAssetDone);
            ++_needLoadResCount;
            ResourcesManager.Instance.Load(asset);
        }
        while (_needLoadResCount > 0)
        {
            yield return new WaitForFixedUpdate();
        }
        yield return null;
    }
    private IEnumerator LoadLetterAnima()
    {
        
        //释放当前动画
        if (LetterAnimaObj)
        {
            // The letter animation is rebuilt on every Prepare because the current letter can
            // change, while the step and sound are reused.
            GameObject.Destroy(LetterAnimaObj.gameObject);
            LetterAnimaObj = null;
        }
        ELETTER letter = GameManager.Instance.CurLetterData.Letter;
        // The bundle path and asset name are lowercased; a letter value named B gives
        // "lettersanima/b" and "letterb".
        AssetItem letterAsset = new AssetItem(string.Format("LettersAnima/{0}", letter).ToLower(), new string[] { string.Format("Letter{0}", letter).ToLower() })
            .SetHotUpdate(true)
            .SetFinishCallBack(LoadLetterAssetDone);
        ++_needLoadResCount;
        ResourcesManager.Instance.Load(letterAsset);

        while (_needLoadResCount > 0)
        {
            yield return new WaitForFixedUpdate();
        }
        yield return null;
    }
    private void LoadStepAssetDone(AssetItem item)
    {
        if (item.AssetStage == EASSETSTAGE.EASSETSTAGE_ASSET_DONE)
        {
            GameObject obj = item.AssetObjectDic[item.AssetNameList[0]] as GameObject;
            step = Instantiate(obj).transform;
            step.SetParent(this.transform);
            step.localPosition = Vector3.zero;
            step.localScale = Vector3.one;
            step.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            step.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
            // The step instance stays hidden after loading; this class does not show it.
            step.gameObject.SetActive(false);
            step.ReplaceNameWithoutClone();
            _needLoadResCount--;
            // The bundle is unloaded once the instance exists; the instantiated copy is kept.
            ResourcesManager.Instance.UnLoad(item);
        }
        else { XMDebug.LogError("加载资源失败"); _needLoadResCount--; }
    }
    private void LoadLetterAssetDone(AssetItem item)
    {
        if (item.AssetStage == EASSETSTAGE.EASSETSTAGE_ASSET_DONE)
        {
            GameObject obj = item.AssetObjectDic[item.AssetNameList[0]] as GameObject;
            LetterAnimaObj = Instantiate(obj).transform;
            // This needs step to be loaded already, which is why Prepare runs LoadStep before
            // LoadLetterAnima.
            LetterAnimaObj.SetParent(step.Find("LetterPoint"));
            LetterAnimaObj.localPosition = Vector3.zero;
            LetterAnimaObj.localScale = Vector3.one;
            LetterAnimaObj.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            LetterAnimaObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
            LetterAnimaObj.ReplaceNameWithoutClone();
            letterAnimaPlayer = LetterAnimaObj.GetComponent<LetterAnimaPlayer>();
            // It stays hidden until IE_PlayLetterAnima activates it after the one-second delay.
            LetterAnimaObj.gameObject.SetActive(false);

            _needLoadResCount--;
            ResourcesManager.Instance.UnLoad(item);
        }
        else { XMDebug.LogError("加载资源失败"); _needLoadResCount--; }
    }
    /// <summary>
    /// Destroys both instances and frees the clip's audio data; nulling the fields makes the next
    /// Prepare load them again.
    /// </summary>
    public override void ReleaseAsset()
    {
        if (LetterAnimaObj)
        {
            GameObject.Destroy(LetterAnimaObj.gameObject);
            LetterAnimaObj = null;
        }
        if (step)
        {
            GameObject.Destroy(step.gameObject);
            step = null;
        }

        if (SoundAuido)
        {
            SoundAuido.UnloadAudioData();
            SoundAuido = null;
        }
    }
    public override void Finish()
    {
        base.Finish();
    }
    public override void OnClick(Vector2 clickPos)
    {
        // Clicks after the step finishes are ignored, so the correct-answer broadcast fires at
        // most until Finish.
        if (isFinish)
        {
            return;
        }
        base.OnClick(clickPos);
        // Every accepted click counts as a correct answer.
        BroadcastManager.Broadcast((ushort)EBROADCAST.EBROADCAST_GAME_ANSWER_CORRECT);
    }
    public override void OpenGuide(bool isPlayAudio)
    {
        // isGuideAble is set by OnRest from the tips-reset broadcast.
        if (isGuideAble)
        {
            // The base always receives false; this override plays its own clip only when
            // isPlayAudio is true.
            base.OpenGuide(false);
            BroadcastManager.Broadcast((ushort)EBROADCAST.EBROADCAST_GAME_BEGIN_GUIDE);
            if (isPlayAudio)
            {
                AudioManager.Instance.PlaySound(SoundAuido);
            }
        }
    }
    /// <summary>
    /// 关闭提示
    /// </summary>
    public override void CloseGuide()
    {
        base.CloseGuide();
        BroadcastManager.Broadcast((ushort)EBROADCAST.EBROADCAST_GAME_END_GUIDE);
    }
    void OnRest(bool isClose)
    {
        if (isClose)
        {
            // A tips-reset value of true enables the guide, and false disables it.
            isGuideAble = true;
        }
        else
        {
            isGuideAble = false;
        }
    }
}
