using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityFramework
{
	/// <summary>
	/// 界面所处层次
	/// </summary>
	public enum EUILEVELTYPE
	{
		/// <summary>
		/// Members run from 0 upward in listed order, so inserting one shifts the value of every
		/// later member.
		/// </summary>
		Hide,
		Main,
		Middle,
		Pop,
		Tip,
	}
    /// <summary>
	/// UI管理器的工作状态，正常and加载场景状态下loading
	/// </summary>
    public enum EUIMANAGERSTAGE
	{
		Normal,
		Loading,
    }
    /// <summary>
    /// UI窗口类型
    /// </summary>
    public enum EUITYPE
    {
        /// <summary>
        /// Members without an explicit value take the previous value plus one, so None through
        /// Loading are 0 to 3.
        /// </summary>
        None,                   //没有界面
        MainMenu,               //试听教材
        Waiting,                //等待物件
        Loading,                //游戏加载
        /// <summary>
        /// Setting this to 11 leaves 4 to 10 unused, and every member after it counts up from here:
        /// Level is 12, StepResult 13, and so on. Inserting or reordering a member below this line
        /// shifts all later values.
        /// </summary>
        LevelSelete = 11,       //关卡选择
        Level,                  //玩法界面
        StepResult,             //单步完成
        TipWindow,              //提示窗口
        Setting,                //声音设置
        ParentLock,             //家长锁
        Rest,                   //休息
        CakeAlbum,              //蛋糕相册
        SharePanel,             //分享界面
        AnimaCity,              //动物城
        Discovery,              //二级发现
        StartAd,                //开始广告
		Guide,					//用户引导
		TipAd,                  //窗体广告
		DownloadApk,             //加载下一个apk包
        MagicWordCard,
        LetterSong,             //字母歌
        ADiscountActivity,      //优惠活动
        MoreApp,                //推荐
    }
	/// <summary>
	/// UI销毁类型
	/// </summary>
	public enum UIDestroyType
	{
		Destory,//销毁
		Hide,//隐藏
	}
}
