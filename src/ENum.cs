using UnityEngine;
using System;

public enum ENUM_AVATAR_RESULT
{
    eResult_Failed,
    eResult_Camera,
    eResult_Picture,
    eResult_Cancel,
    eResult_Success,
    eResult_Finish,    
}

/// <summary>
/// The underlying type is ushort, so values must stay within 0 to 65535.
/// </summary>
public enum ESHOWTYPE : ushort
{
    Type1,
    Type2,
    Type3,
}

public enum EPROXYTYPE
{
    ProxyPlayer,
    ProxyGame,
    ProxyNetData,
}

/// <summary>
/// Serializable so Unity can save and edit the struct's fields on a component in the inspector.
/// </summary>
[Serializable]
public struct LetterAnimaSource
{
    public float WaitTime;
    public ELETTERANIMAPLAYTYPE PlayType;
    public ELETTERAUDIOTYPE AudioType;
}
[Serializable]
public struct LetterAudioSource
{
    public AudioClip AudioClip;
}
public enum ELETTERANIMAPLAYTYPE
{
    Auto,
    Click,
    ClickScreen,
    Finish,
}

public enum ELETTERAUDIOTYPE
{
    /// <summary>
    /// Null is the default value 0, so a new or zeroed LetterAnimaSource starts with this audio
    /// type.
    /// </summary>
    Null,
    LetterAudioClip1,
    LetterAudioClip2,
    WordAudioClip1,
    WordAudioClip2,
}

public enum NETWORKSTATE
{
    None,
    New,
    Hot,
    Rec,
}

/// <summary>
/// Internal, so only code in the same assembly can use it.
/// </summary>
internal enum RestState
{
    UnCount,
    StateNormal,
    StateWait,
    StateRest,
}

/// <summary>
/// 网络获取PlayerPrefs保存的Key
/// </summary>
public enum NETWORKSAVEKEY
{
	startAd,
	discoveryAd,
	discovery,
	parentCenterAd,
	parentCenter,
	share,
}

/// <summary>
/// 统计自定义事件
/// </summary>
public enum UmengEvent
{
    index_card,
    index_parents,
    index_news,
    index_cartoon,
    index_start,

    page_home,
    page_abcsong,
    page_card,
    page_1mx,
    page_2yl,
    page_3zj,
    page_4ms,

    game_again,
    game_nextletter,
    game_next,
    game_pre,
    game_back,
    game_card,
    game_share,
    game_wechatfriend,
    game_wechatzone,
    game_qqfriend,
    game_qqzone,
    resk_unlock,

    verify_refresh,
    verify_true,
    verify_false,
    verify_close,

    parents_message,
    parents_aboutus,
    parents_rest,
    parents_view,
    parents_share,
    parents_wechatfriend,
    parents_wechatzone,
    parents_qqfriend,
    parents_qqzone,


}

/// <summary>
/// The 26 letters, A = 0 .. Z = 25: the value indexes the letter table and the letter positions.
/// </summary>
public enum ELETTER
{
    A, B, C, D, E, F, G, H, I, J, K, L, M,
    N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
}

/// <summary>
/// Chapter1 = 0 .. Chapter4 = 3; the step scenes load from "gameobject/chapter" + (value + 1).
/// </summary>
public enum ECHAPTER
{
    Chapter1,
    Chapter2,
    Chapter3,
    Chapter4,
}

/// <summary>
/// The three steps of a letter, in play order. Good is the identify step's result (Good after
/// the first step, Great after the second).
/// </summary>
public enum EGAMESTEP
{
    Identify,
    Play,
    Practice,
    Good = Identify,
}

/// <summary>
/// 帧动画类型. Idle and IDLE are one animation.
/// </summary>
public enum ANIMATIONTYPE : ushort
{
    Idle,
    IDLE = Idle,
    Attack,
    SHIJIAN,
    FENGJINGTU,
    USTATE_SOQI,
    STANDBY,
    RIGHT,
    JUMPDOWN,
    QIE,
    STOP,
}

/// <summary>
/// 角色走动方式: Normal walks once, Yoyo walks back again, Reverse walks back facing the other way.
/// </summary>
public enum AnimType
{
    Normal,
    Yoyo,
    Reverse,
}
