using System;
using System.Collections;
using System.Collections.Generic;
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

	/// <summary>
	/// 界面基类: UIManager opens and closes screens and drives these calls. OnCreate runs once, then
	/// OnVisible on every open, OnPause when another screen opens above it and OnResume when it is
	/// on top again, OnStop on every close; the engine's OnDestroy comes when the object is destroyed.
	/// </summary>
	public abstract class UIBase : MonoBehaviour
	{
		[SerializeField]
		protected internal EUILEVELTYPE _levelType = EUILEVELTYPE.Main;

		[SerializeField]
		protected internal UIDestroyType _destroyType = UIDestroyType.Destory;

		/// <summary>
		/// True while the screen is visible and on top; buttons check it before acting.
		/// </summary>
		protected internal bool _handelAble;

		internal bool Opening;

		public EUITYPE UIType { get; internal set; }

		public Transform Transform
		{
			get
			{
				return transform;
			}
		}

		public virtual void OnCreate()
		{
		}

		public virtual void OnVisible()
		{
			_handelAble = true;
		}

		public virtual void OnPause()
		{
			_handelAble = false;
		}

		public virtual void OnResume()
		{
			_handelAble = true;
		}

		public virtual void OnStop()
		{
			_handelAble = false;
		}

		public virtual void OnDestroy()
		{
			UIManager.Forget(this);
		}

		/// <summary>
		/// Started as a coroutine after OnVisible.
		/// </summary>
		public virtual IEnumerator AppearAnimation()
		{
			yield break;
		}

		/// <summary>
		/// Runs after OnStop; the screen is hidden or destroyed when finishAction is called.
		/// </summary>
		public virtual void DisappearAnimation(Callback finishAction)
		{
			if (finishAction != null)
			{
				finishAction();
			}
		}

		/// <summary>
		/// Called before each OnVisible: stretches the direct children tagged "UIBg" to the UI root.
		/// </summary>
		public virtual void InitBgImage()
		{
			for (int i = 0; i < Transform.childCount; i++)
			{
				Transform child = Transform.GetChild(i);
				RectTransform rect = child.GetComponent<RectTransform>();
				if (child.CompareTag("UIBg") && rect != null)
				{
					rect.sizeDelta = UIManager.Instance.UIRootSize;
				}
			}
		}

		/// <summary>
		/// The back key, sent to the screen on top.
		/// </summary>
		public abstract void OnBackPressed();
	}

	/// <summary>
	/// UI管理器: lives on the UI root "UIRoot" (created on first use, with the UI camera). Screens
	/// load from Resources/UI/&lt;EUITYPE name&gt; and sit under the root, ordered by their
	/// EUILEVELTYPE: a screen opens above every screen of its layer or a lower one.
	/// </summary>
	public class UIManager : MonoBehaviour
	{
		static UIManager _instance;

		readonly List<UIBase> _opened = new List<UIBase>();
		readonly Dictionary<EUITYPE, UIBase> _hidden = new Dictionary<EUITYPE, UIBase>();
		UIBase _top;
		Camera _camera;

		public static UIManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new GameObject("UIRoot").AddComponent<UIManager>();
				}
				return _instance;
			}
		}

		/// <summary>
		/// The open screens, bottom to top.
		/// </summary>
		public List<UIBase> OpenedUIs
		{
			get
			{
				return new List<UIBase>(_opened);
			}
		}

		public Vector2 UIRootSize
		{
			get
			{
				return new Vector2(Screen.width, Screen.height);
			}
		}

		public Camera UICamera()
		{
			if (_camera == null)
			{
				_camera = gameObject.AddComponent<Camera>();
			}
			return _camera;
		}

		/// <summary>
		/// Opens the screen (or, when it is open already, brings it back on top and hands it to onOpened).
		/// </summary>
		public void OpenUI(EUITYPE type, Callback<UIBase> onOpened = null)
		{
			UIBase ui = Find(type);
			if (ui == null)
			{
				ui = Create(type);
				if (ui == null)
				{
					return;
				}
				ui.UIType = type;
				ui.OnCreate();
			}
			else if (!_opened.Contains(ui))
			{
				_hidden.Remove(type);
				ui.gameObject.SetActive(true);
			}
			else
			{
				// Opened again: it comes back on top, the screens opened above it close.
				for (int i = _opened.Count - 1; _opened[i] != ui; i--)
				{
					CloseUI(_opened[i]);
				}
				if (onOpened != null)
				{
					onOpened(ui);
				}
				return;
			}

			int index = _opened.Count;
			while (index > 0 && _opened[index - 1]._levelType > ui._levelType)
			{
				index--;
			}
			_opened.Insert(index, ui);
			SortSiblings();

			ui.Opening = true;
			SetTop();
			ui.InitBgImage();
			ui.OnVisible();
			ui.Opening = false;
			// OnVisible may have closed the screen, or opened another above it.
			if (!_opened.Contains(ui))
			{
				return;
			}
			if (ui != _top)
			{
				ui._handelAble = false;
			}
			ui.StartCoroutine(ui.AppearAnimation());
			if (onOpened != null)
			{
				onOpened(ui);
			}
		}

		public void CloseUI(EUITYPE type, Callback onClosed = null)
		{
			for (int i = _opened.Count - 1; i >= 0; i--)
			{
				if (_opened[i].UIType == type)
				{
					CloseUI(_opened[i], onClosed);
					return;
				}
			}
		}

		/// <summary>
		/// OnStop, the screen below resumes, then the screen's DisappearAnimation; when it ends the
		/// screen is destroyed or hidden (UIDestroyType) and onClosed is called.
		/// </summary>
		public void CloseUI(UIBase ui, Callback onClosed = null)
		{
			if (!_opened.Remove(ui))
			{
				return;
			}
			if (ui._destroyType == UIDestroyType.Hide)
			{
				_hidden[ui.UIType] = ui;
			}
			ui.OnStop();
			SetTop();
			ui.DisappearAnimation(() =>
			{
				if (ui == null || _opened.Contains(ui))
				{
					return;
				}
				if (ui._destroyType == UIDestroyType.Hide)
				{
					ui.gameObject.SetActive(false);
				}
				else
				{
					Destroy(ui.gameObject);
				}
				if (onClosed != null)
				{
					onClosed();
				}
			});
		}

		/// <summary>
		/// Called from UIBase.OnDestroy, so a screen destroyed by anyone leaves the lists.
		/// </summary>
		internal static void Forget(UIBase ui)
		{
			if (_instance == null)
			{
				return;
			}
			_instance._opened.Remove(ui);
			if (_instance._hidden.ContainsValue(ui))
			{
				_instance._hidden.Remove(ui.UIType);
			}
			if (_instance._top == ui)
			{
				_instance._top = null;
			}
		}

		void Update()
		{
			// The back key goes to the screen on top.
			if (Input.GetKeyDown(KeyCode.Escape) && _top != null)
			{
				_top.OnBackPressed();
			}
		}

		UIBase Find(EUITYPE type)
		{
			for (int i = _opened.Count - 1; i >= 0; i--)
			{
				if (_opened[i].UIType == type)
				{
					return _opened[i];
				}
			}
			UIBase ui;
			_hidden.TryGetValue(type, out ui);
			return ui;
		}

		UIBase Create(EUITYPE type)
		{
			GameObject prefab = Resources.Load<GameObject>("UI/" + type);
			GameObject go = prefab == null ? null : Instantiate(prefab, transform);
			UIBase ui = go == null ? null : go.GetComponent<UIBase>();
			if (ui == null)
			{
				Debug.LogError("UIManager: no screen at Resources/UI/" + type);
				if (go != null)
				{
					Destroy(go);
				}
				return null;
			}
			go.name = type.ToString();
			return ui;
		}

		/// <summary>
		/// Makes the top of the list the screen on top: the one that was on top pauses, the new one
		/// resumes (one being opened gets no OnResume: it is in its OnVisible).
		/// </summary>
		void SetTop()
		{
			UIBase top = _opened.Count > 0 ? _opened[_opened.Count - 1] : null;
			if (top == _top)
			{
				return;
			}
			UIBase old = _top;
			_top = top;
			if (old != null && _opened.Contains(old))
			{
				old.OnPause();
			}
			if (top != null && top.Opening)
			{
				top._handelAble = true;
			}
			else if (top != null)
			{
				top.OnResume();
			}
		}

		void SortSiblings()
		{
			for (int i = 0; i < _opened.Count; i++)
			{
				_opened[i].transform.SetAsLastSibling();
			}
		}
	}
}
