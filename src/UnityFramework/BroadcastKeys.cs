// Every broadcast key of UnityFramework.BroadcastManager. All holders share one ushort key space:
// each holder has its own range of values, and where two names are one event (the sender uses one
// name, the listener the other) the second name is defined from the first, so both carry one value.

public static class EVENT
{
    /// <summary>
    /// Holders start their own values at steps of 100, from 1000 here up to 2800 in Common, so a
    /// new key takes the next free number in its holder's hundred.
    /// </summary>
    public const ushort ON_ANSWER_FINISH = 1000;
    public const ushort ON_CHANGE_PROBLEM = 1001;               // int round 0..2
    public const ushort SET_ANSWER = 1002;                      // int 0/1
    public const ushort PLAY_SELECT_LETTER_ANIMATION = 1003;    // int 0 right, 1 wrong
    public const ushort PLAY_GUIDE_ANIMATION = 1004;
    public const ushort SELECT_LETTER_RIGHT_ANIMATION = 1005;
    public const ushort ISPLAYBUBBLE = 1006;                    // bool
    public const ushort ON_REST_ANIMATION = 1007;
    /// <summary>
    /// A name defined from another is the same key, not a forwarding: ON_SELECT_LETTER is 1105, so
    /// a listener added under it receives every broadcast made with Protocal.StepClick and must
    /// take the same int.
    /// </summary>
    public const ushort ON_SELECT_LETTER = Protocal.StepClick;
    public const ushort BEGIN_CUTDOWN = Protocal.StepPlaySelect;
    /// <summary>
    /// 2100 carries the rest state under four names: ONREST, EBROADCAST.ChangeScreenState,
    /// EBROADCAST_GAME_TIPS_REST and EGameEvent.Rest.
    /// </summary>
    public const ushort ONREST = (ushort)EBROADCAST.ChangeScreenState;
}

public static class Protocal
{
    public const ushort InitStartAd = 1100;                     // StartAdInfo
    public const ushort Network = 1101;                         // ENETWORKTYPE last, ENETWORKTYPE current
    public const ushort ReceiveYizheZCode = 1102;               // string state, string code
    public const ushort SetStepPPTBg = 1103;
    public const ushort StartTransChapter = 1104;
    public const ushort StepClick = 1105;                       // int 0/1
    public const ushort StepPlaySelect = 1106;
    /// <summary>
    /// Protocal.StepSetProblem through StepPracticeInit are EVENT's 1001 to 1007, so the payload
    /// notes on those EVENT lines apply to these names.
    /// </summary>
    public const ushort StepSetProblem = EVENT.ON_CHANGE_PROBLEM;
    public const ushort StepSetAnswer = EVENT.SET_ANSWER;
    public const ushort StepSetResult = EVENT.PLAY_SELECT_LETTER_ANIMATION;
    public const ushort StepShowGuide = EVENT.PLAY_GUIDE_ANIMATION;
    public const ushort SelectRightAnima = EVENT.SELECT_LETTER_RIGHT_ANIMATION;
    public const ushort StepSetSelectAble = EVENT.ISPLAYBUBBLE;
    public const ushort StepPracticeInit = EVENT.ON_REST_ANIMATION;
}

public static class GBroadcast
{
    public const ushort GOSTEP = 1200;
    public const ushort SETSCORE = 1201;                        // string
    public const ushort TRANSSTEPBTN = 1202;                    // bool
    public const ushort GONEXTSTEP = 1203;
    public const ushort GOLASTSTEP = 1204;
    public const ushort GOGAMESTART = 1205;
    public const ushort STOPAUDIO = 1206;
}

public static class BroadCastId
{
    public const ushort StepPlay_ChangeBg = 1300;
    public const ushort StepPlay_SetFingerEnable = 1301;
    /// <summary>
    /// Casting the enum members gives 2200 for StepPlay_Init, whose payload is an ESHOWTYPE, and
    /// 2201 for StepPlay_OpenGuid; GameOver is 1500.
    /// </summary>
    public const ushort StepPlay_Init = (ushort)ECustomDefine.CUSTOMEVENTTYPE_NOTIFYSHOWTYPE;
    public const ushort StepPlay_OpenGuid = (ushort)ECustomDefine.CUSTOMEVENTTYPE_PLAY_FIREWORKGUIDE;
    public const ushort GameOver = BroadcastType.ActivityFinish;
}

public static class BroadcastName
{
    public const ushort DEVICE_UUID = 1400;                     // string
    public const ushort DoorChangeVisiblity = 1401;
    public const ushort TimePasted = 1402;
    /// <summary>
    /// RequestAdData is 1100 and carries a StartAdInfo; HideMainCanvas is 2400 and carries a bool.
    /// </summary>
    public const ushort RequestAdData = Protocal.InitStartAd;
    public const ushort YI_ZHE_ZCODE = Protocal.ReceiveYizheZCode;
    /// <summary>
    /// 2000, the key of EVENT_DEFINE.OPENDISCOVERVIEW.
    /// </summary>
    public const ushort DISCOVERY_RESPONSE = EVENT_DEFINE.OPENDISCOVERVIEW;
    public const ushort HideMainCanvas = (ushort)EventType.Button_Close;
}

public static class BroadcastType
{
    public const ushort ActivityFinish = 1500;
    public const ushort LockEffect = 1501;
    public const ushort UpgradeWordFinish = 1502;               // Callback<GameObject>
    public const ushort MidAnimaPlay = 1503;                    // float
    public const ushort UpgradeCarFinish = 1504;                // Callback
    public const ushort CarpetSlide = 1505;                     // Callback
    public const ushort ShowGleam = 1506;
}

public static class DuckBuBuMessage
{
    public const ushort SendSelectLetterUnLockCanSelect = 1600;
    /// <summary>
    /// 2300, which carries an ELETTER.
    /// </summary>
    public const ushort SelectLetter = (ushort)EGameEvent.ChangeLevelSelect;
}

public static class MainMenuMsg
{
    public const ushort OpenOrCloseModeBtn = 1700;
}

public static class MagicWordMgs
{
    public const ushort LoadFinish = 1800;
    public const ushort OnItemMoveDone = 1801;
}

public static class ALetterManager
{
    public const ushort EnterAsynWord = 1900;                   // LetterData
}

public static class EVENT_DEFINE
{
    public const ushort OPENDISCOVERVIEW = 2000;
    public const ushort SEVENE_RESTIME0 = 2001;                 // int seconds of play before a rest
}

public enum EBROADCAST : ushort
{
    /// <summary>
    /// Members without a value count on from the one above, so ChangeScreenState is 2100 and
    /// NextStepStart is 2110.
    /// </summary>
    ChangeScreenState = 2100,                                   // bool, true = not resting
    EBROADCAST_GAME_ANSWER_CORRECT,
    EBROADCAST_GAME_CORRECT,
    EBROADCAST_GAME_BEGIN_GUIDE,
    EBROADCAST_GAME_END_GUIDE,
    Native_Device_WebViewClosed,
    ShowChooseLetterPanel,
    CloseGamePanel,
    BackResetGameData,
    ChooseNextLetter,
    NextStepStart,                                              // LetterData
    /// <summary>
    /// Aliases stay after the counted members. A counted member placed right after an alias would
    /// take the alias's value plus one, which is a key of another holder: after
    /// EBROADCAST_GAME_BALLOON it would be 1505, CarpetSlide.
    /// </summary>
    EBROADCAST_GAME_TIPS_REST = ChangeScreenState,
    EBROADCAST_GAME_BALLOON = BroadcastType.UpgradeCarFinish,
    /// <summary>
    /// 1101 is the key DeviceManager broadcasts with the last and current ENETWORKTYPE, as is
    /// ENETWORKMESSAGE.StateChanged.
    /// </summary>
    ENetwork_Type_Changed = Protocal.Network,
}

public enum ECustomDefine : ushort
{
    CUSTOMEVENTTYPE_NOTIFYSHOWTYPE = 2200,                      // ESHOWTYPE
    CUSTOMEVENTTYPE_PLAY_FIREWORKGUIDE,
    CUSTOMEVENTTYPE_FIREWORKSHOWSOUNDAUDIO,
    /// <summary>
    /// These five reuse 1500 to 1505 of BroadcastType, so their listeners take the payloads noted
    /// there: CUSTOMEVENTTYPE_PLAYFIREWORKSTAR takes a float and CUSTOMEVENTTYPE_FIREWORKSHOWFINISH
    /// takes a Callback. A listener of another payload type cannot be added on a shared key.
    /// </summary>
    CUSTOMEVENTTYPE_STEPGUIDEDONE = BroadcastType.ActivityFinish,
    CUSTOMEVENTTYPE_SHOW_SCORE = BroadcastType.LockEffect,
    CUSTOMEVENTTYPE_PLAYFIREWORKANIM = BroadcastType.UpgradeWordFinish,
    CUSTOMEVENTTYPE_PLAYFIREWORKSTAR = BroadcastType.MidAnimaPlay,
    CUSTOMEVENTTYPE_FIREWORKSHOWFINISH = BroadcastType.CarpetSlide,
}

public enum EGameEvent : ushort
{
    ChangeLevelSelect = 2300,                                   // ELETTER
    FingerLetterSong,                                           // AudioClip, AudioClip
    Rest = (ushort)EBROADCAST.ChangeScreenState,
    /// <summary>
    /// Buy is 1600, the same key as DuckBuBuMessage.SendSelectLetterUnLockCanSelect;
    /// PlayLetterSongVideo is 2601, CUSTOMMESSAGE.NextLetterSong.
    /// </summary>
    Buy = DuckBuBuMessage.SendSelectLetterUnLockCanSelect,
    PlayLetterSongVideo = (ushort)CUSTOMMESSAGE.NextLetterSong,
}

public enum EventType : ushort
{
    Button_Close = 2400,                                        // bool
    ParentPanel_Close,
    Verify_Panel,                                               // bool
}

public enum ENUM_BROADCT_TYPE : ushort
{
    Broadcast_DatePanel = 2500,
    Broadcast_DeviceEvent,                                      // string
}

public enum CUSTOMMESSAGE : ushort
{
    NextStep = 2600,
    NextLetterSong,
    /// <summary>
    /// 2301, the key that carries the two AudioClips of EGameEvent.FingerLetterSong.
    /// </summary>
    GetLetterSongGuideSong = (ushort)EGameEvent.FingerLetterSong,
}

public enum ENETWORKMESSAGE : ushort
{
    StateChanged = Protocal.Network,
}

public static class Common
{
    public enum E_PROTOCOL_CODE : ushort
    {
        CMD_SHOW_MAINICON = 2800,
        ET_SHOW_BACK_BUTTON_STATE,
        /// <summary>
        /// 2402, the bool key of EventType.Verify_Panel.
        /// </summary>
        BACK_FROM_PARENT_LOCK = (ushort)EventType.Verify_Panel,
    }
}
