/*
 * Runs a play step whose prefab and three sound clips are loaded in Prepare and freed in
 * ReleaseAsset. BeginStep subscribes to guide-done, show-score and firework-sound events, then
 * starts the behaviour for the current show type and broadcasts that type. QuitStep removes the
 * same listeners and stops both coroutines. Type1 and Type2 start a repeating guide timer. Type3
 * plays a go sound one second in, followed in Chapter2 by a train sound.
 */
using System.Collections;

using System.Collections.Generic;

using System.Timers;

using UnityEngine;

using UnityFramework;



public class GameStepPlay : GameStepBase

{

    Coroutine CO_CutDown;

    AudioClip[] SoundAuido;

    Coroutine co_PlayGoSoundAuido;



    #region Public

    public override void BeginStep()

    {

        base.BeginStep();

        // Each listener added here has a matching RemoveListener in QuitStep. Adding one without
        // the other leaves a handler firing after the step ends.
        BroadcastManager.AddListener((ushort)ECustomDefine.CUSTOMEVENTTYPE_STEPGUIDEDONE, Finish);

        BroadcastManager.AddListener((ushort)ECustomDefine.CUSTOMEVENTTYPE_SHOW_SCORE, CutDown);

        BroadcastManager.AddListener((ushort)ECustomDefine.CUSTOMEVENTTYPE_FIREWORKSHOWSOUNDAUDIO, PlayFireworkSoundAudio);



        if (GameStepControl.Instance.EshowType == ESHOWTYPE.Type1)

        {

            ShowTpye1();

        }

        else if (GameStepControl.Instance.EshowType == ESHOWTYPE.Type2)

        {

            ShowTpye2();

        }

        else if (GameStepControl.Instance.EshowType == ESHOWTYPE.Type3)

        {

            ShowTpye3();

        }



        BroadcastManager.Broadcast <ESHOWTYPE>((ushort)ECustomDefine.CUSTOMEVENTTYPE_NOTIFYSHOWTYPE, GameStepControl.Instance.EshowType);

    }



    public override void QuitStep()

    {

        base.QuitStep();

        BroadcastManager.RemoveListener((ushort)ECustomDefine.CUSTOMEVENTTYPE_STEPGUIDEDONE, Finish);

        BroadcastManager.RemoveListener((ushort)ECustomDefine.CUSTOMEVENTTYPE_SHOW_SCORE, CutDown);
        BroadcastManager.RemoveListener((ushort)ECustomDefine.CUSTOMEVENTTYPE_FIREWORKSHOWSOUNDAUDIO, PlayFireworkSoundAudio);

        if(CO_CutDown != null)

        {

            StopCoroutine(CO_CutDown);

            CO_CutDown = null;

        }

        if (co_PlayGoSoundAuido != null)

        {

            StopCoroutine(co_PlayGoSoundAuido);

            co_PlayGoSoundAuido = null;

        }

    }



    public override IEnumerator Prepare(object customPar = null)

    {

        yield return LoadStep();

        yield return LoadSoundAuido();

        // Waits on a counter that each load callback, done or failed, decreases by one.
        while (_needLoadResCount > 0)

        {

            yield return new WaitForFixedUpdate();

        }

        yield return null;

    }



    IEnumerator LoadStep()

    {

        if (step == null)

        {

            // The chapter enum value plus one builds the bundle path, so a value of 0 loads
            // gameobject/chapter1.
            int chapter = (ushort)GameManager.Instance.CurChapter + 1;

            AssetItem asset = new AssetItem("gameobject/chapter" + chapter, new string[] { "step2" }).SetHotUpdate(true).

                SetFinishCallBack(LoadStepAssetDone);

            // The count is raised before Load is called, so a callback that fires at once still
            // finds a count above zero to decrease.
            _needLoadResCount++;

            ResourcesManager.Instance.Load(asset);

        }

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

            AssetItem asset = new AssetItem("sounds/step2", new string[] { "4_5", "9_6",

                    "11_3"

            }).SetHotUpdate(true).

                SetFinishCallBack(LoadSoundAuidoDone);

            _needLoadResCount++;

            ResourcesManager.Instance.Load(asset);

        }

        while (_needLoadResCount > 0)

        {

            yield return new WaitForFixedUpdate();

        }

        yield return null;

    }



    #endregion
  

    #region Private

    void LoadStepAssetDone(AssetItem item)

    {

        if (item.AssetStage == EASSETSTAGE.FINISH)

        {

            // Takes the object stored under the first requested name as the prefab.
            GameObject prefabRes = (GameObject)item.AssetObjectDic[item.AssetNameList[0]];

            step = GameObject.Instantiate(prefabRes).transform;

            step.SetParent(transform);

            step.localPosition = Vector3.zero;

            step.localScale = Vector3.one;

            // Zero size delta and anchored position make the instance match its parent's rect when
            // its anchors stretch. It stays inactive until the step shows it.
            step.GetComponent <RectTransform> ().sizeDelta = new Vector2(0, 0);

            step.GetComponent <RectTransform> ().anchoredPosition = new Vector2(0, 0);

            step.gameObject.SetActive(false);

            GameObjectTool.ReplaceNameWithoutClone(step);

            _needLoadResCount--;

            // The item is unloaded once the instance exists; no prefab reference is kept.
            ResourcesManager.Instance.UnLoad(item);

        }

        else

        {

            XMDebug.LogError("加载资源失败");

            _needLoadResCount--;

        }

    }



    void LoadSoundAuidoDone(AssetItem item)

    {

        if (item.AssetStage == EASSETSTAGE.FINISH)

        {

            // Clips are stored in AssetNameList order. PlayGoSoundAuido, PlayTrainSoundAudio and
            // PlayFireworkSoundAudio read indexes 0, 1 and 2.
            SoundAuido = new AudioClip[item.AssetObjectDic.Count];

            for (int i = 0; i < item.AssetObjectDic.Count; i++)

            {

                SoundAuido [i] = (AudioClip)item.AssetObjectDic[item.AssetNameList[i]];

            }

            _needLoadResCount--;

            ResourcesManager.Instance.UnLoad(item);

        }

        else

        {

            XMDebug.LogError("加载资源失败");

            // On failure SoundAuido stays null, so a later Prepare requests the clips again.
            _needLoadResCount--;

        }

    }

    #endregion



    public override void ReleaseAsset()

    {

        if (step != null)

        {

            Destroy(step.gameObject);

            step = null;

        }

        if (SoundAuido != null)

        {

            for (int i = 0; i < SoundAuido.Length; i++)

            {

                SoundAuido [i].UnloadAudioData();

            }

            // Clearing both references makes the next Prepare load the prefab and clips afresh.
            SoundAuido = null;

        }

    }



    public override void Finish()

    {

        base.Finish();

    }



    public override void OnClick(Vector2 clickPos)

    {

        base.OnClick(clickPos);

    }

    

    public override void OnPress(Vector2 clickPos)

    {

        base.OnPress(clickPos);

    }

    

    public override void OnTouchUp(Vector2 clickPos)

    {

        base.OnTouchUp(clickPos);

    }

    #region Show

    private void ShowTpye1()

    {

        CutDown();

    }



    private void ShowTpye2()

    {

        CutDown();

    }



    private void ShowTpye3()

    {

        co_PlayGoSoundAuido = StartCoroutine(PlayGoSoundAuido());

    }



    IEnumerator PlayGoSoundAuido()

    {

        yield return new WaitForSeconds(1.0f);

        if (GameManager.Instance.CurChapter == ECHAPTER.Chapter2)

        {

            // In Chapter2 the go clip's completion callback starts the train clip.
            AudioManager.Instance.PlaySound(SoundAuido[0], false, 1, PlayTrainSoundAudio);

        }

        else

        {

            AudioManager.Instance.PlaySound(SoundAuido[0], false, 1, null);

        }

    }



    private void PlayTrainSoundAudio(AudioClip clip)

    {

        AudioManager.Instance.PlaySound(SoundAuido[1], true, 1, null);

    }



    private void PlayFireworkSoundAudio()

    {

        // Runs on the firework-sound event that a rocket launch broadcasts.
        AudioManager.Instance.PlaySound(SoundAuido[2], true, 1, null);

    }



    private void CutDown()

    {

        // Stopping any running timer first means a show-score event restarts the full 5-second
        // wait instead of adding a second loop.
        if (CO_CutDown != null)

        {

            StopCoroutine(CO_CutDown);

        }

        CO_CutDown = StartCoroutine(IE_CutDown());

    }



    IEnumerator IE_CutDown()

    {

        yield return new WaitForSeconds(5f);

        OpenGuide(false);

        yield return new WaitForSeconds(1f);

        // Calling CutDown here stops this coroutine and starts a new one. The guide therefore
        // reopens every 6 seconds (5 + 1) until QuitStep or another restart.
        CutDown();

    }

    #endregion



    public override void OpenGuide(bool isPlayAudio = false)

    {

        // The isPlayAudio argument is not passed on: the base call always gets false, and then the
        // firework guide event is broadcast.
        base.OpenGuide(false);

        BroadcastManager.Broadcast((ushort)ECustomDefine.CUSTOMEVENTTYPE_PLAY_FIREWORKGUIDE);

    }

}
