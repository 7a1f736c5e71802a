using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using Xunit;
using static TestGame;

/// <summary>
/// The game's start-up, its letter select and a letter's three steps with their result screen, run
/// through the game from its boot object; most run without a network, so that the start ad, the
/// update check and the pop-up ad stay away.
/// </summary>
public sealed class LetterJobsTests
{
	/// <summary>From the main menu to the letter select, its first-visit tour over.</summary>
	static void OpenLevelSelect(TestGame game)
	{
		game.Click("BtnPlay");
		Assert.True(game.WaitUntil(() => !Active("Mask"), 10));
	}

	static EGAMESTEP Step => GameStepControl.Instance.CurStep.stepType;

	/// <summary>Listens on the game's bus for as long as the test runs.</summary>
	static List<T> Heard<T>(ushort key)
	{
		var heard = new List<T>();
		BroadcastManager.AddListener<T>(key, heard.Add);
		return heard;
	}

	/// <summary>The identify step: the animation's parts, then the tap it waits for.</summary>
	static void PlayIdentify(TestGame game)
	{
		Assert.True(game.WaitUntil(() => Active("Guide"), 6));
		game.Tap();
		Assert.True(game.WaitUntil(() => game.Top is UIStepResult, 2));
	}

	/// <summary>The practice step's three rounds: a wrong answer in the first, then the right
	/// one (the button showing the current letter's capital) in each.</summary>
	static List<int> PlayPractice(TestGame game)
	{
		List<int> judged = Heard<int>(EVENT.PLAY_SELECT_LETTER_ANIMATION);
		for (int round = 0; round < 3; round++)
		{
			game.Wait(round == 0 ? 3 : 6);
			bool firstIsRight = game.Find("Letter1").GetComponent<RawImage>().texture == GameManager.Instance.CapitalSprite;
			if (round == 0)
				game.Click(firstIsRight ? "Letter2" : "Letter1");
			game.Click(firstIsRight ? "Letter1" : "Letter2");
		}
		Assert.True(game.WaitUntil(() => game.Top is UIStepResult, 6));
		return judged;
	}

	[Fact]
	public void StartUpReachesTheMainMenuWithoutNetwork()
	{
		using TestGame game = TestGame.Boot(network: NetworkReachability.NotReachable, wait: 3,
			beforeStart: g => PlayerPrefs.SetInt("LetterLearnC", 1));
		Assert.Equal(new[] { typeof(UIMainMenu), typeof(UITipAd) }, UIManager.Instance.OpenedUIs.Select(ui => ui.GetType()));
		Assert.True(ProxyPlayer.Instance.IsUnLockLetter(ELETTER.C));
		Assert.False(ProxyPlayer.Instance.IsUnLockLetter(ELETTER.A));
		Assert.NotNull(Host.FindActive("DeviceEventHandle"));
	}

	[Fact]
	public void StartUpShowsTheStartAdThatCanBeSkippedThenAsksForTheUpdate()
	{
		using TestGame game = TestGame.Boot(server: true, wait: 3);
		UIStartAd ad = game.Screen<UIStartAd>();
		Assert.NotNull(ad);
		Assert.True(game.Find("AdImage").GetComponent<RawImage>().texture.width >= 300);
		Assert.StartsWith("跳过:", game.Text("SkipText"));
		game.Click("BtnSkipAd");
		Assert.Null(game.Screen<UIStartAd>());
		Assert.Equal("有新版本了，来更新吧！", game.Text("MainTips"));
		game.Click("BtnTipCancel");
		Assert.NotNull(game.Screen<UIMainMenu>());
	}

	[Fact]
	public void LevelSelectToursOnceMovesAndWrapsChaptersAndOpensItsScreens()
	{
		// the letter song's drum guide already seen, so that back closes it; the first chapter's
		// letters learned but its last, the last chapter's all learned
		using TestGame game = BootToMenu(beforeStart: g =>
		{
			PlayerPrefs.SetInt(GuideForLetterSong.GUIDE, 1);
			foreach (char letter in "ABCDEFGWXYZ")
				PlayerPrefs.SetInt("LetterLearn" + letter, 1);
		});
		Func<string, bool> animates = name => game.Find(name).GetComponent<FramePlayer>().enabled;
		game.Click("BtnPlay");
		Assert.True(game.Find("Mask").activeSelf);
		game.Wait(8);
		Assert.False(Active("Mask"));
		Assert.False(animates("Chapter1Anim"));
		Assert.Equal(0, PlayerPrefs.GetInt("SummaryPage"));
		float center = game.Find("CenterPos").transform.localPosition.x;
		Func<string, float> x = name => game.Find(name).transform.localPosition.x;
		Assert.Equal(center, x("Chapter1"), 1);
		game.Click("BtnNextChapter");
		Assert.Equal(center, x("Chapter2"), 1);
		game.Click("BtnLastChapter");
		game.Click("BtnLastChapter");
		Assert.Equal(center, x("Chapter4"), 1);
		Assert.True(animates("Chapter4Anim"));
		game.Click("BtnNextChapter");
		Assert.Equal(center, x("Chapter1"), 1);

		game.Click("BtnChapterMagicCard", 2);
		Assert.IsType<UIMagicWordCard>(game.Top);
		game.Back();
		game.Click("BtnLetterSong", 2);
		Assert.IsType<UILettetSong>(game.Top);
		game.Back();
		game.Click("BtnHome");
		Assert.IsType<UIMainMenu>(game.Top);

		game.Click("BtnPlay");
		Assert.False(Active("Mask"));
		game.Click("LetterB", 2);
		Assert.IsType<UILevel>(game.Top);
		Assert.Equal(ELETTER.B, GameManager.Instance.CurLetter);
		Assert.Equal(EGAMESTEP.Identify, Step);
	}

	[Fact]
	public void ALetterGoesThroughItsThreeStepsToTheResult()
	{
		using TestGame game = BootToMenu();
		OpenLevelSelect(game);
		game.Click("LetterA", 2);
		Assert.Equal("0", game.Text("Score"));
		Assert.True(game.Find("Step1").activeSelf);
		Assert.False(Active("BtnNextStep"));

		// identify: a tap while the animation plays does nothing; the tap it waits for finishes
		// the step: Good, the coins count up from the old score, then the play step on its own
		game.Tap();
		game.Wait(0.5f);
		Assert.IsType<UILevel>(game.Top);
		PlayIdentify(game);
		Assert.False(Active("Guide"));
		Assert.True(game.Find("Good").activeSelf);
		Assert.Equal("0", game.Text("CoinCount"));
		game.Wait(1);
		Assert.Equal("3", game.Text("CoinCount"));
		Assert.Equal("3", game.Text("Score"));
		game.Wait(3);
		Assert.IsType<UILevel>(game.Top);
		Assert.Equal(EGAMESTEP.Play, Step);
		Assert.True(game.Find("Step2").activeSelf);

		// play: the hint repeats while idle; every card tapped finishes it
		List<object> hints = new List<object>();
		BroadcastManager.AddListener(BroadCastId.StepPlay_OpenGuid, () => hints.Add(null));
		game.Wait(13);
		Assert.Equal(2, hints.Count);
		foreach (string card in new[] { "CardCapital", "CardLower", "CardIcon" })
			game.Click(card, 1.2f);
		Assert.True(game.Find("Great").activeSelf);
		Assert.Equal("6", game.Text("Score"));
		game.Wait(3.5f);
		Assert.Equal(EGAMESTEP.Practice, Step);

		// practice: three rounds, a wrong answer and the right ones; the letter is learned and saved
		Assert.Equal(new[] { 1, 0, 0, 0 }, PlayPractice(game));
		Assert.True(AllLetter.GetLetterData(ELETTER.A).IsLearn);
		Assert.Equal(1, PlayerPrefs.GetInt("LetterLearnA"));
		Assert.Equal("9", ProxyPlayer.Instance.BabyDataList[3]);
		Assert.Equal("我学会了【 A 】！", game.Text("Desc"));

		// after practice: the magic card, then the share panel; back leaves for the letter select
		game.Click("BtnResultMagicCard", 2);
		Assert.IsType<UIMagicWordCard>(game.Top);
		game.Back();
		game.Click("BtnShare");
		Assert.Equal("我学会了【 A 】！", game.Text("ShareTitle"));
		game.Back(2);
		Assert.IsType<UILevelSelete>(game.Top);
		Assert.Null(game.Screen<UILevel>());
	}

	[Fact]
	public void AGMChoosesTheLetterAndStepAndThePracticeResultReplaysOrGoesToTheNextLetter()
	{
		using TestGame game = BootToMenu();
		GM gm = new GameObject("GM").AddComponent<GM>();
		gm.letter = ELETTER.Z;
		gm.step = EGAMESTEP.Practice;
		gm.type = ESHOWTYPE.Type2;
		OpenLevelSelect(game);
		game.Click("LetterC");
		Assert.Equal(ELETTER.Z, GameManager.Instance.CurLetter);
		Assert.Equal(EGAMESTEP.Practice, Step);
		Assert.Equal(ESHOWTYPE.Type2, GameStepControl.Instance.EshowType);
		PlayPractice(game);
		UnityEngine.Object.Destroy(gm.gameObject);

		// replay: the learned letter from its identify step, both step buttons shown
		game.Click("BtnReplay", 2);
		Assert.Equal(EGAMESTEP.Identify, Step);
		Assert.Equal(ESHOWTYPE.Type1, GameStepControl.Instance.EshowType);
		Assert.True(game.Find("BtnLastStep").activeSelf);
		game.Click("BtnNextStep", 2);
		game.Click("BtnNextStep", 2);
		PlayPractice(game);
		Assert.Equal("6", ProxyPlayer.Instance.BabyDataList[3]);

		// next letter: after Z comes A, unlearned, on a fresh level screen; the result's back during
		// the countdown leaves the letter
		game.Click("BtnNextLetter", 2);
		Assert.Equal(ELETTER.A, GameManager.Instance.CurLetter);
		Assert.Equal(EGAMESTEP.Identify, Step);
		Assert.False(Active("BtnLastStep"));
		PlayIdentify(game);
		game.Click("BtnResultBack", 2);
		Assert.IsType<UILevelSelete>(game.Top);
		Assert.Null(game.Screen<UILevel>());
	}

	[Fact]
	public void WithEveryLetterUnlockedTheStepButtonsStepThrough()
	{
		using TestGame game = BootToMenu();
		game.Click("BtnUnlockAll");
		Assert.All(AllLetter.GetAllLetterData(), data => Assert.True(data.IsLearn));
		Assert.Equal(26, ProxyPlayer.Instance.GetUnLockLetterDatas().Count);
		OpenLevelSelect(game);
		game.Click("LetterD", 2);
		Assert.True(game.Find("BtnLastStep").activeSelf);
		game.Click("BtnNextStep", 2);
		Assert.Equal(EGAMESTEP.Play, Step);
		Assert.Equal(EGAMESTEP.Play, ProxyGame.Instance.CurrentGameStep);
		// practice left during its opening: its hint never starts
		bool began = false;
		BroadcastManager.AddListener(GBroadcast.GOSTEP, () => began = true);
		game.Click("BtnNextStep", 0);
		Assert.True(game.WaitUntil(() => began));
		game.Wait(1.5f);
		Assert.Equal(EGAMESTEP.Practice, Step);
		Assert.True(game.Find("Step3").activeSelf);
		game.Click("BtnLastStep", 0);
		int hints = 0;
		BroadcastManager.AddListener(EVENT.PLAY_GUIDE_ANIMATION, () => hints++);
		game.Wait(8);
		Assert.Equal(EGAMESTEP.Play, Step);
		Assert.False(Active("Step3"));
		Assert.Equal(0, hints);

		game.Click("BtnLevelBack", 2);
		game.Click("BtnHome");
		game.Click("BtnLockAll");
		Assert.All(AllLetter.GetAllLetterData(), data => Assert.False(data.IsLearn));
		Assert.Empty(ProxyPlayer.Instance.GetUnLockLetterDatas());
		Assert.Equal(0, PlayerPrefs.GetInt("LetterLearnD"));
	}

	[Fact]
	public void TheRestTimerOpensTheRestScreenAfterTheSavedMinutesAndStartsAgain()
	{
		using TestGame game = BootToMenu(beforeStart: g => PlayerPrefs.SetInt("RestTime", 1));
		game.Wait(55);
		Assert.Null(game.Screen<UIRest>());
		game.Wait(6);
		Assert.NotNull(game.Screen<UIRest>());

		UIManager.Instance.CloseUI(EUITYPE.Rest);
		game.Wait(55);
		Assert.Null(game.Screen<UIRest>());
		game.Wait(6);
		Assert.NotNull(game.Screen<UIRest>());

		// no rest time: the timer stops
		UIManager.Instance.CloseUI(EUITYPE.Rest);
		ProxyPlayer.Instance.Savetime(-1);
		game.Wait(120);
		Assert.Null(game.Screen<UIRest>());
	}

	[Fact]
	public void LettersFallIntoTheirChaptersAndShowTypes()
	{
		using TestGame game = BootToMenu();
		Assert.Equal(Enumerable.Range(0, 26), AllLetter.GetAllLetterData().Select(d => d.Id));
		string chapters = string.Concat(AllLetter.GetAllLetterData().Select(d => (int)d.BelongChapter));
		Assert.Equal("00000000" + "1111111" + "2222222" + "3333", chapters);

		// the show type is the letter's place in its chapter modulo 3
		// H ends the first chapter and I starts the second
		var types = new Dictionary<ELETTER, ESHOWTYPE>
		{
			[ELETTER.H] = ESHOWTYPE.Type2, [ELETTER.I] = ESHOWTYPE.Type1, [ELETTER.K] = ESHOWTYPE.Type3,
		};
		foreach (var pair in types)
		{
			BroadcastManager.Broadcast(ALetterManager.EnterAsynWord, AllLetter.GetLetterData(pair.Key));
			game.Wait(0.5f);
			Assert.Equal(pair.Value, GameStepControl.Instance.EshowType);
			Assert.Equal(AllLetter.GetLetterData(pair.Key).BelongChapter, GameManager.Instance.CurChapter);
		}
	}
}
