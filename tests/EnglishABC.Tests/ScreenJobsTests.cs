/*
 * Drives the game's screens from the boot object with no network, working through visible objects
 * by name, and then checks the UIManager stacking, broadcast and sound rules those screens depend
 * on. Screens lists the open screens in order, Started checks which clips are playing, and Asked
 * together with Answer solves the parent lock by reading the shape named in its question.
 * OpenSettings goes through that lock, so every settings test first passes it with the right
 * shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Video;
using UnityFramework;
using Xunit;
using static TestGame;

/// <summary>
/// The game's screens: the waiting screen, the tip window, the main menu, the parent lock, the
/// settings and their panels, the magic cards, the rest screen and the letter song, run through the
/// game from its boot object without a network, then the screen, broadcast and sound rules they
/// rest on.
/// </summary>
public sealed class ScreenJobsTests
{
	/// <summary>
	/// Type names in OpenedUIs order, which matches the order of UIManager's children and runs from
	/// bottom to top.
	/// </summary>
	static string[] Screens => UIManager.Instance.OpenedUIs.Select(u => u.GetType().Name).ToArray();

	/// <summary>A sound was started this frame (the art's clips are silent, so they end on the next).</summary>
	static bool Started(string clip) => AudioManager.Instance.gameObject.GetComponents<AudioSource>().Any(s => s.clip != null && s.clip.name == clip);

	/// <summary>
	/// The shapes currently shown, taken in child order; each one's name is the id of a shape.
	/// </summary>
	static Transform[] Shapes(UIParentLock lk) => lk.transform.Find("Shapes").Cast<Transform>().ToArray();

	/// <summary>The id of the shape the parent lock's question names.</summary>
	static string Asked(UIParentLock lk)
	{
		// The shape name sits inside a color tag in the question. The regex takes the text between
		// that tag and its closing tag, and Single throws unless exactly one shape entry has that
		// name.
		string text = lk.transform.Find("Question").GetComponent<UnityEngine.UI.Text>().text;
		string shape = Regex.Match(text, "2FBCF2FF>(.*?)</color>").Groups[1].Value;
		return XmlManager.Instance.ShapeData.List.Single(s => s.Shape == shape).Id.ToString();
	}

	static void Answer(TestGame game, bool right)
	{
		UIParentLock lk = game.Screen<UIParentLock>();
		// Clicks the first shape whose name equals the asked id when right is true, or the first
		// one whose name differs when it is false.
		Host.Click(Shapes(lk).First(t => (t.name == Asked(lk)) == right).gameObject);
		game.Wait(1);
	}

	static void OpenSettings(TestGame game)
	{
		game.Click("BtnSetting");
		Answer(game, true);
		Assert.IsType<UISetting>(game.Top);
	}

	[Fact]
	public void TheWaitingScreenBlocksTheScreenBelowIgnoresBackAndBobs()
	{
		using TestGame game = BootToMenu();
		// The waiting screen ignores Back, moves its image up by 1 to 15 units within half a
		// second, and stops taps from reaching the menu beneath it.
		UIManager.Instance.OpenUI(EUITYPE.Waiting);
		Transform image = game.Find("WaitingImage").transform;
		float y = image.localPosition.y;
		game.Back(0.5f);
		Assert.IsType<UIWaiting>(game.Top);
		Assert.InRange(image.localPosition.y - y, 1, 15);
		game.Click("BtnSetting");
		Assert.Null(game.Screen<UIParentLock>());

		UIManager.Instance.CloseUI(EUITYPE.Waiting);
		game.Click("BtnSetting");
		Assert.IsType<UIParentLock>(game.Top);
	}

	[Fact]
	public void TheTipWindowShowsTwoButtonsOrOneAndBackCancels()
	{
		using TestGame game = BootToMenu();
		// Back on the main menu asks whether to quit; a second Back cancels that tip, and OK sets
		// Host.QuitRequested.
		game.Back();
		Assert.Equal("确定退出程序吗?", game.Text("MainTips"));
		game.Click("BtnTipCancel");
		Assert.IsType<UIMainMenu>(game.Top);
		game.Back();
		game.Back();
		Assert.IsType<UIMainMenu>(game.Top);
		game.Back();
		game.Click("BtnTipOk");
		Assert.True(Host.QuitRequested);

		bool ok = false;
		// An empty cancel label leaves a single OK button centred at x = 0. The literal
		// backslash-r-backslash-n characters in the text split it into lines, so the second line
		// shows in MinorTips2. A one-button tip ignores Back.
		UIManager.Instance.OpenUI(EUITYPE.TipWindow, ui => ((UITipWindow)ui).SetData("发现新版本", "一\\r\\n二", "马上更新", "", () => ok = true));
		Assert.False(Active("BtnTipCancel") || Active("BtnTipClose"));
		Assert.Equal(0, game.Find("BtnTipOk").transform.localPosition.x);
		Assert.Equal("二", game.Text("MinorTips2"));
		game.Back();
		Assert.IsType<UITipWindow>(game.Top);
		game.Click("BtnTipOk");
		Assert.True(ok);
	}

	[Fact]
	public void TheMainMenuButtonsOpenTheirScreens()
	{
		using TestGame game = BootToMenu();
		// With no network, the news and animal city buttons show a tip window instead of their
		// screens. Play replaces the menu, leaving only level select open.
		var opens = new (string, Type)[] { ("BtnMagicCard", typeof(UIMagicWordCard)), ("BtnSetting", typeof(UIParentLock)),
			("BtnMoreApp", typeof(UIMoreApp)), ("BtnNews", typeof(UITipWindow)), ("BtnAnimaCity", typeof(UITipWindow)) };
		foreach (var (button, screen) in opens)
		{
			game.Click(button, 2);
			Assert.IsType(screen, game.Top);
			game.Back(2);
			Assert.IsType<UIMainMenu>(game.Top);
		}
		game.Click("BtnPlay", 2);
		Assert.Equal(new[] { "UILevelSelete" }, Screens);
	}

	[Fact]
	public void TheParentLockAsksForAShownShapeAndOnlyTheRightOneOpensTheSettings()
	{
		using TestGame game = BootToMenu();
		game.Click("BtnSetting");
		UIParentLock lk = game.Screen<UIParentLock>();
		// Refreshing shows a new set of shapes with none carried over, and the asked shape is
		// always among those shown. A wrong answer or the close button goes back to the main menu.
		string[] shown = Shapes(lk).Select(t => t.name).ToArray();
		Assert.Contains(Asked(lk), shown);
		game.Click("BtnRefreshShapes");
		Assert.Empty(Shapes(lk).Select(t => t.name).Intersect(shown));
		Assert.Contains(Asked(lk), Shapes(lk).Select(t => t.name));

		Answer(game, false);
		Assert.IsType<UIMainMenu>(game.Top);
		game.Click("BtnSetting");
		game.Click("BtnLockClose");
		Assert.IsType<UIMainMenu>(game.Top);
		OpenSettings(game);
	}

	[Fact]
	public void TheBabyProfileIsSavedAndShownInThePersonCentreWithTheAge()
	{
		using TestGame game = BootToMenu();
		OpenSettings(game);
		game.Click("BtnEdit");
		// The emoji in the name are dropped when it is saved. The drag moves the year wheel by one
		// step per year back to 2020.
		game.Type("InputName", "小明😀🐶 Tom");
		game.Click("BtnBirthday");
		game.Drag("YearWheel", 0, -DatePanel._offset * (DateTime.Now.Year - 2020));
		game.Wait(1);
		game.Click("BtnDateOk");
		game.Click("ToggleGirl");
		game.Click("BtnSave");

		// Fields are saved unpadded and joined with "/", and ToggleGirl saves gender as "1". The
		// person centre shows the name, two spaces and the age in years.
		string birthday = "2020-" + DateTime.Now.Month + "-" + DateTime.Now.Day;
		Assert.Equal("小明 Tom/" + birthday + "/1//", PlayerPrefs.GetString("BabyData"));
		Assert.Equal("小明 Tom  " + (DateTime.Now.Year - 2020) + "岁", game.Text("BabyName"));
		Assert.True(Active("GirlFrame") && !Active("BoyFrame"));
	}

	[Fact]
	public void RestTimeIsSavedAboutUsShowsTheVersionAndBackClosesTheInnermostPanelFirst()
	{
		using TestGame game = BootToMenu();
		OpenSettings(game);
		game.Click("BtnRestTime");
		// Rest buttons are named after their value: "30" saves 30 minutes, and "-1" saves -1 and
		// hides the rest tips.
		game.Click("30");
		Assert.Equal(30, PlayerPrefs.GetInt("RestTime"));
		Assert.Equal("30", game.Text("RestMinutes"));
		game.Click("-1");
		Assert.Equal(-1, ProxyPlayer.Instance.RestTime);
		Assert.False(Active("RestTips"));
		game.Back();
		game.Click("BtnAboutUs");
		Assert.Equal("V1.0.0", game.Text("AppVersion"));

		// Back closes the innermost panel first: the date panel, then the baby data panel, then
		// the person centre, and finally settings.
		game.Back();
		game.Click("BtnEdit");
		game.Click("BtnBirthday");
		game.Back();
		Assert.True(Active("BabyDataPanel") && !Active("DatePanel"));
		game.Back();
		Assert.True(Active("PersonCenter"), "pc");
		Assert.False(Active("BabyDataPanel"), "bd");
		game.Back();
		Assert.IsType<UIMainMenu>(game.Top);
	}

	[Fact]
	public void MagicCardsTurnPagesFlipLearnedCardsLockTheOthersAndJumpToALetter()
	{
		using TestGame game = BootToMenu();
		// With only B unlocked, tapping locked A plays the lock sound and B flips to its back.
		// Paging wraps, so going back from page 1 gives page 4, and two steps forward give 4 → 1 →
		// 2. Jumping to Z centres page 4.
		AllLetter.UnLockLetter(ELETTER.B);
		game.Click("BtnMagicCard");
		Host.Click(game.Find("CardA"));
		Assert.True(Started("CardLocked"));
		game.Click("CardB");
		Assert.True(game.Find("CardB").transform.Find("Back").gameObject.activeSelf);
		Assert.False(game.Find("CardB").transform.Find("Front").gameObject.activeSelf);

		game.Click("BtnLastPage");
		Assert.Equal("4", game.Text("PageNumber"));
		game.Click("BtnNextPage");
		game.Click("BtnNextPage");
		Assert.Equal("2", game.Text("PageNumber"));
		game.Back();

		UIManager.Instance.OpenUI(EUITYPE.MagicWordCard, ui => ((UIMagicWordCard)ui).ToLetterPage(ELETTER.Z));
		game.Wait(1);
		Assert.Equal("4", game.Text("PageNumber"));
		Assert.Equal(game.Find("CenterPos").transform.localPosition, game.Find("Page4").transform.localPosition);
	}

	[Fact]
	public void ADoubleTapOnTheRestScreenOpensTheParentLockAndUnlockingEndsTheRest()
	{
		using TestGame game = BootToMenu();
		// Records every ChangeScreenState payload. A double tap on the lock opens the parent lock;
		// the first try answers wrong and the second right, and after that the rest screen is
		// gone.
		var resting = new List<bool>();
		BroadcastManager.AddListener<bool>((ushort)EBROADCAST.ChangeScreenState, resting.Add);
		UIManager.Instance.OpenUI(EUITYPE.Rest);
		for (int tries = 0; tries < 2; tries++)
		{
			game.Click("Rest", 0.1f);
			Host.Click(game.Find("BtnRestLock"));
			Host.Click(game.Find("BtnRestLock"));
			game.Wait(0.1f);
			Assert.IsType<UIParentLock>(game.Top);
			Answer(game, tries == 1);
		}
		Assert.IsType<UIMainMenu>(game.Top);
		Assert.Equal(new[] { false, true }, resting);
	}

	[Fact]
	public void TheLetterSongGuidesOnceThenShowsTheResultAfterEachPlayAndPlaysAgain()
	{
		using TestGame game = BootToMenu();
		// The guide shows only the first time and Back dismisses it. Each play ends on the result
		// screen, showing Good, and then plays again. A drum tap plays its sound and turns the
		// stick to 15 degrees.
		UIManager.Instance.OpenUI(EUITYPE.LetterSong);
		game.Wait(1);
		Assert.True(Active("Guide"));
		game.Back();
		VideoPlayer video = game.Screen<UILettetSong>().GetComponentInChildren<VideoPlayer>();
		Assert.True(game.WaitUntil(() => video.isPlaying, 20));
		Assert.False(Active("Guide"));
		Assert.True(game.WaitUntil(() => game.Top is UIStepResult, 40));
		Assert.True(Active("Good"));
		Assert.True(game.WaitUntil(() => video.isPlaying, 5));
		Assert.IsType<UILettetSong>(game.Top);

		Host.Click(game.Find("BtnLeftDrum"));
		Assert.True(Started("DrumLeft"));
		game.Wait(0.5f);
		Assert.Equal(15, game.Find("LeftStick").transform.localEulerAngles.z, 2);
		game.Back();
		Assert.IsType<UIMainMenu>(game.Top);

		UIManager.Instance.OpenUI(EUITYPE.LetterSong);
		game.Wait(1);
		Assert.False(Active("Guide"));
		Assert.True(game.Screen<UILettetSong>().GetComponentInChildren<VideoPlayer>().isPlaying);
	}

	// ---- the rules those jobs rest on ----

	[Fact]
	public void ScreensOpenInTheirLayerTheCoveredOnePausesBackGoesToTheTopAndAReopenedOneComesOnTop()
	{
		using TestGame game = BootToMenu();
		// Setting is opened after Waiting but sits below it, because the two screens belong to
		// different layers. Back on the waiting screen does nothing.
		UIManager.Instance.OpenUI(EUITYPE.Waiting);
		UIManager.Instance.OpenUI(EUITYPE.Setting);
		Assert.Equal(new[] { "UIMainMenu", "UISetting", "UIWaiting" }, Screens);
		Assert.Equal(Screens, UIManager.Instance.transform.Cast<Transform>().Select(t => t.GetComponent<UIBase>()).Where(u => u != null).Select(u => u.GetType().Name));
		game.Back();
		Assert.NotNull(game.Screen<UISetting>());

		UIBase setting = null;
		// Reopening returns the same instance. Taps do not reach the menu beneath an open screen.
		// After Back, the saved reference compares equal to null because Unity reports destroyed
		// objects as null.
		UIManager.Instance.OpenUI(EUITYPE.Setting, ui => setting = ui);
		Assert.Same(game.Screen<UISetting>(), setting);
		// Opened again, it comes back on top (the waiting screen above it closes).
		Assert.IsType<UISetting>(game.Top);
		game.Click("BtnSetting");
		Assert.Null(game.Screen<UIParentLock>());
		game.Back();
		Assert.Equal(new[] { "UIMainMenu" }, Screens);
		game.Click("BtnSetting");
		Assert.IsType<UIParentLock>(game.Top);
		Assert.True(setting == null);
	}

	[Fact]
	public void ABroadcastReachesTheListenersItStartedWithAndSkipsAnotherPayload()
	{
		const ushort key = 60000;
		var heard = new List<string>();
		// A broadcast uses the listener list as it stood when the broadcast began. Removing second
		// during the call does not stop it this time, and third, added during the call, is not
		// reached. A payload of another type reaches none of them, and adding an int listener to a
		// key that has parameterless ones throws ArgumentException.
		Callback second = () => heard.Add("second");
		Callback third = () => heard.Add("third");
		BroadcastManager.AddListener(key, () => { heard.Add("first"); BroadcastManager.RemoveListener(key, second); BroadcastManager.AddListener(key, third); });
		BroadcastManager.AddListener(key, second);
		BroadcastManager.Broadcast(key);
		Assert.Equal(new[] { "first", "second" }, heard);
		BroadcastManager.Broadcast(key, 5);
		Assert.Equal(2, heard.Count);
		Assert.Throws<ArgumentException>(() => BroadcastManager.AddListener<int>(key, i => { }));
	}

	[Fact]
	public void SoundsEndAfterTheirLoopsWithTheirCallbackAndStopOneAnotherUnlessTogether()
	{
		using TestGame game = BootToMenu();
		// 100 samples at 100 Hz make a 1 s clip, so two loops end at 2 s: not after 1.5 s, but
		// after 2.1 s. The half clip is 0.5 s long.
		AudioClip second = AudioClip.Create("second", 100, 1, 100, false), half = AudioClip.Create("half", 50, 1, 100, false);
		var ended = new List<string>();
		AudioManager.Instance.PlaySound(second, false, 2, c => ended.Add(c.name));
		game.Wait(1.5f);
		Assert.Empty(ended);
		game.Wait(0.6f);
		Assert.Equal(new[] { "second" }, ended);

		// -1 loops without end, and its callback never fires. The half clip started with true
		// plays alongside it and ends normally; started with false, it stops the endless clip.
		AudioManager.Instance.PlaySound(second, false, -1, c => ended.Add("endless"));
		AudioManager.Instance.PlaySound(half, true, 1, c => ended.Add(c.name));
		game.Wait(5);
		Assert.Equal(new[] { "second", "half" }, ended);
		Assert.True(Started("second"));
		AudioManager.Instance.PlaySound(half, false, 1, c => ended.Add("last"));
		game.Wait(1);
		Assert.Equal(new[] { "second", "half", "last" }, ended);
		Assert.False(Started("second"));
	}

	[Fact]
	public void ThePersonCentreCountsTheAgeInCalendarMonths()
	{
		using TestGame game = BootToMenu();
		OpenSettings(game);
		// The birthday is set to the 1st of the month some months back; the HideMainCanvas
		// broadcast refreshes the text. For example, 14 months back gives one year and two months,
		// and 24 months gives exactly two years.
		foreach (var (monthsAgo, age) in new[] { (14, "1岁2个月"), (5, "5个月"), (24, "2岁") })
		{
			DateTime born = DateTime.Now.AddMonths(-monthsAgo);
			ProxyPlayer.Instance.SaveDatas(new List<string> { "Ann", born.Year + "-" + born.Month + "-1", "0", "" });
			BroadcastManager.Broadcast(BroadcastName.HideMainCanvas, true);
			Assert.Equal("Ann  " + age, game.Text("BabyName"));
		}
	}

	[Fact]
	public void TheBirthdayWheelsNeverOfferADayAfterToday()
	{
		using TestGame game = BootToMenu();
		OpenSettings(game);
		game.Click("BtnEdit");
		game.Click("BtnBirthday");
		// Dragging past today stops at today: in the current year the month wheel holds only the
		// months up to now, and the saved date is today.
		game.Drag("DayWheel", 0, DatePanel._offset * 5);
		game.Drag("MonthWheel", 0, DatePanel._offset * 5);
		game.Wait(1);
		Assert.Equal(DateTime.Now.Month, game.Find("MonthWheel").transform.Find("Content").childCount);
		game.Click("BtnDateOk");
		DateTime now = DateTime.Now;
		Assert.Equal(now.Year + "-" + now.Month + "-" + now.Day, ProxyPlayer.Instance.BabyDataList[1]);

		// last year's December, then back to this year: this month, up to today
		game.Click("BtnBirthday");
		// December of last year, then back to this year: the month is limited to the current one
		// and the day wheel holds only now.Day entries.
		game.Drag("YearWheel", 0, -DatePanel._offset);
		game.Drag("MonthWheel", 0, DatePanel._offset * 12);
		game.Drag("DayWheel", 0, DatePanel._offset * 31);
		game.Drag("YearWheel", 0, DatePanel._offset);
		game.Wait(1);
		Assert.Equal(now.Day, game.Find("DayWheel").transform.Find("Content").childCount);
		game.Click("BtnDateOk");
		Assert.Equal(now.Year + "-" + now.Month + "-" + now.Day, ProxyPlayer.Instance.BabyDataList[1]);
	}
}
