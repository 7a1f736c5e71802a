/*
 * Toggle for one letter on the level-select screen: it starts on when its letter is the current
 * one, broadcasts ChangeLevelSelect with that letter when switched on, and on each Buy event swaps
 * its sprite between the learned and disabled sprites depending on unlock state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// 关卡选择按钮
/// </summary>
public class UILevelBtn : MonoBehaviour
{
    [Header("字母")]
    [SerializeField]
    private ELETTER eLETTER;
    [SerializeField]
    private Sprite LearnSprite;
    private Toggle toggle;
    private Image image;

    void Awake()
    {
        toggle = GetComponent<Toggle>();
        image = toggle.image;
        if (GameManager.Instance.CurLetterData != null && GameManager.Instance.CurLetter == eLETTER)
        {
            // isOn is set before the listener is added, so this initial selection sends no
            // broadcast.
            toggle.isOn = true;
        }
        toggle.onValueChanged.AddListener(LevelClick);
        BroadcastManager.AddListener((ushort)EGameEvent.Buy, InitState);
    }

    private void OnDestroy()
    {
        toggle.onValueChanged.RemoveListener(LevelClick);
        BroadcastManager.RemoveListener((ushort)EGameEvent.Buy, InitState);
    }

    /// <summary>
    /// 初始化状态
    /// </summary>
    private void InitState()
    {

        bool isUnLock = ProxyPlayer.Instance.IsUnLockLetter(eLETTER);
        if (isUnLock)
        {
            image.sprite = LearnSprite;
        }
        else
        {
            image.sprite = toggle.spriteState.disabledSprite;
        }
    }

    private void LevelClick(bool isOn)
    {
        // Switching off sends nothing; only the toggle being turned on broadcasts.
        if (isOn)
        {
            BroadcastManager.Broadcast((ushort)EGameEvent.ChangeLevelSelect, eLETTER);
        }
    }
}
