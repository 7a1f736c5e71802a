/*
 * Runs the game's networked features end to end against a local content server and checks the
 * results through the UI, the ProxyNetData singleton and the text the device bridge writes to the
 * console. The class constructor sends Console.Out into a per-instance StringWriter, and Dispose
 * puts the earlier writer back. xUnit builds a new instance for each test, so every test reads
 * only its own bridge calls from Log. Each test boots a TestGame in a using block, either with the
 * server up or with no server, and picks the reported reachability. The last group of tests checks
 * the rules beneath those features: bad answers, reconnecting, resumable downloads, update gating
 * and promotion code retries.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using Xunit;

/// <summary>
/// The game's server data, news, animal city, more apps, pop-up ad, version update, promotion code,
/// sharing and feedback, run through the game with the content server stand-in; the device bridge's
/// calls are read from the log it writes.
/// </summary>
public sealed class NetworkJobsTests : IDisposable
{
	/// <summary>
	/// Keeps the writer that was current before this test so Dispose can restore it; if it were not
	/// restored, later tests in the same process would keep writing into this instance's log.
	/// </summary>
	readonly TextWriter _console = Console.Out;
	/// <summary>
	/// Gathers all console output for one test, including bridge calls in the form "Name(arg,
	/// arg)", which the asserts match as plain substrings.
	/// </summary>
	readonly StringWriter _log = new StringWriter();

	public NetworkJobsTests()
	{
		// TextWriter.Synchronized wraps the StringWriter in a thread-safe writer, so writes from
		// more than one thread cannot interleave inside it.
		Console.SetOut(TextWriter.Synchronized(_log));
	}

	public void Dispose()
	{
		Console.SetOut(_console);
	}

	/// <summary>
	/// Returns the whole log so far. A test that needs only newer output records Log.Length first
	/// and takes Substring from that point, as the forced-update test does.
	/// </summary>
	string Log => _log.ToString();

	const NetworkReachability Wifi = NetworkReachability.ReachableViaLocalAreaNetwork;

	/// <summary>
	/// Looks up the parent by name and then a direct child by relative path; if either is missing,
	/// GetComponent is called on null and the test fails with an exception instead of getting a
	/// null.
	/// </summary>
	static string TextIn(TestGame game, string parent, string child)
	{
		return game.Find(parent).transform.Find(child).GetComponent<Text>().text;
	}

	/// <summary>
	/// Counts only children whose own activeSelf flag is set, so hidden pooled items do not count.
	/// For example, a Grid holding 8 items with 6 switched on gives 6.
	/// </summary>
	static int ActiveChildren(TestGame game, string name)
	{
		Transform t = game.Find(name).transform;
		return Enumerable.Range(0, t.childCount).Count(i => t.GetChild(i).gameObject.activeSelf);
	}

	[Fact]
	public void ServerDataIsDecodedAndItsPicturesCachedAndReadBack()
	{
		using TestGame game = TestGame.BootToMenu(server: true, network: Wifi);
		// Everything checked here was fetched and decoded during boot; DiscoveryValue holds two
		// pages of 6 and 2 entries, which the news test later sees as 6 items growing to 8.
		ProxyNetData data = ProxyNetData.Instance;
		Assert.Equal("字母卡片上新", data.StartAd.Title);
		Assert.Equal(2, data.DiscoveryAd.Count);
		Assert.Equal("怎样陪孩子认字母", data.DiscoveryNew[0].Title);
		Assert.Equal(4, data.DiscoveryHot.Count);
		Assert.Equal(new[] { 6, 2 }, new[] { data.DiscoveryValue[0].Count, data.DiscoveryValue[1].Count });
		Assert.Equal("英语字母乐学", data.ShareData.Title);
		Assert.Equal(3, data.PopAdInfo.number);
		Assert.Equal("1.1.0", data.verUpInfo.Version);
		Assert.False(data.verUpInfo.Force);
		Assert.EndsWith("/files/aboutus.png", data.AboutusInfo.Page1ImageUrl);
		Assert.Equal(NETWORKSTATE.Hot, data.appRecommend.apps[1].state);
		Assert.True(data.navigation.DiscoveryShow && data.navigation.AnimCityShow && data.navigation.MoreAppShow);

		// The share picture was saved to disk during boot. GetPic reads it back and passes the
		// texture to the callback, and the assert straight after the call expects that callback to
		// have run already.
		Assert.True(File.Exists(data.ShareData.ImagePath()));
		Texture2D read = null;
		data.ShareData.GetPic(t => read = t);
		Assert.True(read != null && read.width > 0);
	}

	[Fact]
	public void MainMenuNavigationButtonsFollowTheSwitches()
	{
		using TestGame game = TestGame.BootToMenu(server: true, network: Wifi);
		Assert.NotNull(Host.FindActive("BtnNews"));
		Assert.NotNull(Host.FindActive("BtnMoreApp"));

		// Replaces the switches and reruns the menu's navigation coroutine; the 0.1 s wait lets it
		// run before the buttons are checked.
		ProxyNetData.Instance.navigation = new Navigation { AnimCityShow = true, DiscoveryShow = false, MoreAppShow = false };
		UIMainMenu menu = game.Screen<UIMainMenu>();
		menu.StartCoroutine(menu.InitMainMenuNav());
		game.Wait(0.1f);
		Assert.NotNull(Host.FindActive("BtnAnimaCity"));
		Assert.Null(Host.FindActive("BtnNews"));
		Assert.Null(Host.FindActive("BtnMoreApp"));
	}

	[Fact]
	public void NewsShowsAdNewAndHotLoadsMorePagesAndOpensLinks()
	{
		using TestGame game = TestGame.BootToMenu(server: true, network: Wifi);
		game.Click("BtnNews", 2);
		Assert.NotNull(game.Screen<UIDiscovery>());
		Assert.Contains(TextIn(game, "AdItem", "title"), ProxyNetData.Instance.DiscoveryAd.Select(a => a.Title));
		Assert.Equal("怎样陪孩子认字母", TextIn(game, "NewsItem1", "title"));
		Assert.Equal("字母描红小技巧", TextIn(game, "HotItem1", "title"));
		// The first page fills 6 grid slots. The long drag below reaches the end of the scroll
		// view, which loads the second page and makes the count 6 + 2 = 8.
		Assert.Equal(6, ActiveChildren(game, "Grid"));

		game.Drag("ScrollView", 0, 5000);
		Assert.True(game.WaitUntil(() => ActiveChildren(game, "Grid") == 8));

		game.Click("NewsItem1");
		// Tapping a news item calls the bridge's ShowWebView with the item's page URL and its
		// title.
		Assert.Contains("ShowWebView(" + TestGame.ServerUrl + "/page/news1, 怎样陪孩子认字母)", Log);

		// no ad in the list: the screen closes
		game.Back(2);
		// With the ad list emptied, the news screen does not stay open after the button is
		// clicked.
		ProxyNetData.Instance.DiscoveryAd.Clear();
		game.Click("BtnNews", 2);
		Assert.Null(game.Screen<UIDiscovery>());
	}

	[Fact]
	public void AnimalCityOpensItsPageAndClosesWhenTheWebViewCloses()
	{
		using TestGame game = TestGame.BootToMenu(server: true, network: Wifi);
		game.Click("BtnAnimaCity");
		Assert.NotNull(game.Screen<UIAnimaCity>());
		Assert.Contains("ShowWebView(http://m.lorsalin.com, 动画城)", Log);

		// Sends the device's "OnWebViewClosed" message to the DeviceEventHandle object, the way
		// the device reports the web view closing; the animal city screen then closes itself.
		Host.Send("DeviceEventHandle", "OnWebViewClosed", "");
		game.Wait(1);
		Assert.Null(game.Screen<UIAnimaCity>());
	}

	[Fact]
	public void MoreAppsListsTheRecommendedAppsInBothLayouts()
	{
		using TestGame game = TestGame.BootToMenu(server: true, network: Wifi);
		game.Click("BtnMoreApp");
		Assert.Null(Host.FindActive("Content1"));
		// The layout depends on how many apps there are: with five apps only Content2 is used.
		// After RemoveRange(3, 2) leaves three apps, only Content1 is used.
		Assert.Equal(5, ActiveChildren(game, "Content2"));
		Assert.Equal("更多好玩的学习应用", game.Text("MoreAppTitle"));
		game.Click("BtnMoreAppClose");
		Assert.Null(game.Screen<UIMoreApp>());

		ProxyNetData.Instance.appRecommend.apps.RemoveRange(3, 2);
		game.Click("BtnMoreApp");
		Assert.Null(Host.FindActive("Content2"));
		Assert.Equal(3, ActiveChildren(game, "Content1"));
	}

	[Fact]
	public void PopUpAdShowsTheFeatureTipOnceThenThePictureWithinItsDailyNumber()
	{
		using TestGame game = TestGame.Boot(server: true, beforeStart: g => PlayerPrefs.SetInt("showDownLoadTimesKey" + TestGame.Today, 3));
		// The preset count of 3 for today uses up the day's normal update prompts (see the
		// three-a-day test below), so no update tip comes up and the pop-up ad is the first screen
		// shown.
		Assert.True(game.WaitUntil(() => game.Screen<UITipAd>() != null, 20));
		// On its first showing the ad screen shows the feature tip, not the picture.
		Assert.NotNull(Host.FindActive("CharacteristicRoot"));
		game.Click("BtnCloseFeatureTip");
		Assert.Null(game.Screen<UITipAd>());

		// Each opening shows the downloaded picture and closes by itself after PopAdInfo.time
		// seconds. Once the screen has been opened PopAdInfo.number times (3 here), the next
		// opening closes at once.
		for (int shown = 0; shown < ProxyNetData.Instance.PopAdInfo.number; shown++)
		{
			UIManager.Instance.OpenUI(EUITYPE.TipAd);
			game.Wait(1);
			Assert.True(game.Find("FrameImage").GetComponent<RawImage>().texture.width > 0);
			game.Wait(ProxyNetData.Instance.PopAdInfo.time);
			Assert.Null(game.Screen<UITipAd>());
		}
		UIManager.Instance.OpenUI(EUITYPE.TipAd);
		game.Wait(1);
		Assert.Null(game.Screen<UITipAd>());
	}

	/// <summary>
	/// The same files the server hands out, read directly so a download can be compared with its
	/// source.
	/// </summary>
	static string ServerFile(string name) => Path.Combine(AppContext.BaseDirectory, "data", "files", name);

	/// <summary>
	/// The update is saved as SaveFolder/Apk/&lt;version&gt;.apk, here for version 1.1.0.
	/// </summary>
	string ApkPath(TestGame game) => Path.Combine(game.SaveFolder, "Apk", "1.1.0.apk");

	[Fact]
	public void VersionUpdateAsksDownloadsInstallsAndAForcedOneCannotBeSkipped()
	{
		using (TestGame game = TestGame.Boot(server: true))
		{
			// With no preset count, the server's 1.1.0 is newer than the running version, so the
			// update tip appears during boot.
			Assert.True(game.WaitUntil(() => game.Top is UITipWindow, 20));
			Assert.Equal("有新版本了，来更新吧！", game.Text("MainTips"));
			game.Click("BtnTipOk");
			Assert.True(game.WaitUntil(() => game.Top is UIMainMenu || game.Top is UITipAd));
			Assert.Contains("InstallApk(" + ApkPath(game) + ")", Log);
			// Equal lengths show the whole file was downloaded before InstallApk was called.
			Assert.Equal(new FileInfo(ServerFile("update_1.1.0.apk")).Length, new FileInfo(ApkPath(game)).Length);
		}
		using (TestGame game = TestGame.Boot(server: true))
		{
			Assert.True(game.WaitUntil(() => game.Top is UITipWindow, 20));
			// Closes the normal tip, marks the version as forced and asks again. The forced tip
			// has no cancel button, and Back leaves it open.
			UIManager.Instance.CloseUI(EUITYPE.TipWindow);
			VerUpInfo ver = ProxyNetData.Instance.verUpInfo;
			ver.Force = true;
			UIDownloadApk.AskForUpdate(UIDownloadApk.CheckNeedUpdate(ver.Version, ver.Force));
			game.Wait(1);
			Assert.Equal("发现新版本", game.Text("MainTips"));
			Assert.Null(Host.FindActive("BtnTipCancel"));
			game.Back();
			Assert.True(game.Top is UITipWindow);

			// Only output after this point is searched, so the Single assert counts just the
			// installs started by this click; exactly one is expected. The download screen then
			// stays at 100% and the main menu is never opened.
			int logged = Log.Length;
			game.Click("BtnTipOk", 2);
			Assert.True(game.WaitUntil(() => Log.Contains("InstallApk(")));
			game.Wait(1);
			Assert.Single(Regex.Matches(Log.Substring(logged), @"InstallApk\("));
			Assert.True(game.Top is UIDownloadApk);
			Assert.Equal("100%", game.Text("ProgressValue"));
			Assert.Null(game.Screen<UIMainMenu>());
		}
	}

	[Fact]
	public void VersionUpdateShowsTheNoNetworkAndMobileDataTips()
	{
		using (TestGame game = TestGame.Boot(server: true))
		{
			Assert.True(game.WaitUntil(() => game.Top is UITipWindow, 20));
			// The network is lost after the tip is shown, so OK leads to the failure tip, and OK
			// there goes to the main menu without opening the download screen.
			Host.InternetReachability = NetworkReachability.NotReachable;
			game.Click("BtnTipOk");
			Assert.Equal("更新不成功，请检查网络是否正常哦~", game.Text("MainTips"));
			game.Click("BtnTipOk");
			Assert.Null(game.Screen<UIDownloadApk>());
			Assert.NotNull(game.Screen<UIMainMenu>());
		}
		using (TestGame game = TestGame.Boot(server: true, network: NetworkReachability.ReachableViaCarrierDataNetwork))
		{
			Assert.True(game.WaitUntil(() => game.Top is UITipWindow, 20));
			game.Click("BtnTipOk");
			// On carrier data, a data-usage warning comes first; confirming it goes on to the
			// download and install.
			Assert.Equal("流量提醒", game.Text("MainTips"));
			game.Click("BtnTipOk", 2);
			Assert.True(game.WaitUntil(() => Log.Contains("InstallApk(" + ApkPath(game) + ")")));
		}
		// a download that fails says so and installs nothing
		using (TestGame game = TestGame.Boot(server: true))
		{
			Assert.True(game.WaitUntil(() => game.Top is UITipWindow, 20));
			// Points the update at a file the server does not have; the failed download brings
			// back a tip window with the failure text.
			ProxyNetData.Instance.verUpInfo.URL = TestGame.ServerUrl + "/files/missing.apk";
			game.Click("BtnTipOk");
			Assert.True(game.WaitUntil(() => game.Top is UITipWindow));
			Assert.Equal("更新不成功，请检查网络是否正常哦~", game.Text("MainTips"));
		}
	}

	/// <summary>Opens the promotion screen on a new device and returns the code it shows.</summary>
	string PromotionCodeOfANewDevice()
	{
		using TestGame game = TestGame.BootToMenu(network: Wifi);
		// Boots without a server of its own; the caller starts one so that two boots in a row
		// share it. The UUID asked from the bridge identifies the device, and copying puts the
		// code in the system clipboard.
		UIManager.Instance.OpenUI(EUITYPE.ADiscountActivity);
		Assert.True(game.WaitUntil(() => game.Text("CodeText") != "Z币领取码生成中"));
		string code = game.Text("CodeText");
		Assert.Contains("GetDeviceUuid()", Log);

		game.Click("BtnCopyCode");
		Assert.NotNull(Host.FindActive("GetCodeSuccessTip"));
		Assert.Equal(code, GUIUtility.systemCopyBuffer);
		return code;
	}

	[Fact]
	public void PromotionCodeIsAskedForThisDeviceShownAndCopiedAndASecondDeviceGetsItsOwn()
	{
		// A fresh temporary mail folder for this server run. Each helper call boots as a new
		// device, so the two codes must differ.
		string mail = Path.Combine(Path.GetTempPath(), "abc-test-mail-" + Guid.NewGuid().ToString("N"));
		using (TestGame.StartServer(mail))
		{
			Assert.NotEqual(PromotionCodeOfANewDevice(), PromotionCodeOfANewDevice());
		}
	}

	[Fact]
	public void SharingFromSettingsAndTheResultScreenHandsTheShareDataToTheDevice()
	{
		using TestGame game = TestGame.BootToMenu(server: true, network: Wifi);
		ShareInfo share = ProxyNetData.Instance.ShareData;
		// The expected bridge call, with {0} filled in with the platform name for each share
		// button.
		string handed = "ShareWeb({0}, 英语字母乐学, 和宝宝一起认识26个英文字母, " + TestGame.ServerUrl + "/page/share, " + share.ImagePath() + ")";

		UIManager.Instance.OpenUI(EUITYPE.Setting);
		game.Wait(1);
		game.Click("BtnRecFriend");
		game.Click("BtnShareWeChat");
		Assert.Contains(string.Format(handed, "WeChat"), Log);
		// With no network, the QQ share shows a toast and makes no ShareWeb call.
		Host.InternetReachability = NetworkReachability.NotReachable;
		game.Click("BtnShareQQ");
		Assert.Contains("MakeToast(好像没有网络了？)", Log);
		Assert.DoesNotContain(string.Format(handed, "QQ"), Log);
		UIManager.Instance.CloseUI(EUITYPE.Setting);
		game.Wait(1);

		// Reaches the result screen by creating a GM in the practice step, broadcasting entry into
		// letter A and finishing the step. QZone sharing offline shows a tip window; once the
		// network is back, OK hands the share to the device.
		GM gm = new GameObject("GM").AddComponent<GM>();
		gm.step = EGAMESTEP.Practice;
		BroadcastManager.Broadcast<LetterData>(ALetterManager.EnterAsynWord, AllLetter.GetLetterData(ELETTER.A));
		game.Wait(3);
		GameStepControl.Instance.StepFinish();
		game.Wait(1);
		game.Click("BtnShare");
		game.Click("BtnResultQZone");
		Assert.Equal("网络连接失败", game.Text("MainTips"));
		Host.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		game.Click("BtnTipOk");
		Assert.Contains(string.Format(handed, "QZone"), Log);
	}

	[Fact]
	public void FeedbackWarnsUnderThreeCharactersAndSendsARealMessageToTheMailServer()
	{
		using TestGame game = TestGame.BootToMenu(server: true, network: Wifi);
		UIManager.Instance.OpenUI(EUITYPE.Setting);
		game.Wait(1);
		game.Click("BtnFeedBack");
		// Two characters is below the minimum of three, so a warning is shown and nothing is sent.
		game.Type("InputMessage", "ab");
		game.Click("BtnSubmitFeedBack", 0.1f);
		Assert.Equal("请输入3-100字", game.Text("FeedBackTips"));

		game.Type("InputMessage", "字母歌很好听");
		game.Type("InputAddress", "parent@example.com");
		game.Click("BtnSubmitFeedBack", 0.1f);
		// The message goes over a real socket, so this waits in real time; the server saves it as
		// a single .eml file in SaveFolder/mail, and the body is decoded before it is checked.
		Assert.True(WaitReal(game, () => Host.FindActive("FeedBackTips")?.GetComponent<Text>().text == "提交成功"));
		string mailFolder = Path.Combine(game.SaveFolder, "mail");
		string body = MailText(Directory.GetFiles(mailFolder, "*.eml").Single());
		Assert.Contains("反馈：字母歌很好听", body);
		Assert.Contains("联系方式：parent@example.com", body);
	}

	// The rules and branches the jobs above rest on.

	[Fact]
	public void FailedOrBadAnswersLeaveTheDataUnsetWithoutThrowing()
	{
		using TestGame game = TestGame.BootToMenu(network: Wifi);
		// With no server, every fetch fails, each field stays null, and the failure is logged with
		// the startAD request URL.
		ProxyNetData data = ProxyNetData.Instance;
		Assert.True(data.StartAd == null && data.DiscoveryAd == null && data.ShareData == null && data.PopAdInfo == null);
		Assert.True(data.verUpInfo == null && data.AboutusInfo == null && data.appRecommend == null && data.navigation == null);
		Assert.Contains("Error: HTTP " + ConfigManager.Instance.HttpURLHead + "ac=startAD&version=1.0.0", Log);

		using (TestGame.StartServer(Path.Combine(game.SaveFolder, "mail")))
		{
			HttpHandle bad = null;
			// An unknown "ac" value gets an answer that all three decoders must accept without
			// throwing; the handle's state ends as FAILED.
			NetworkManager.Instance.HttpStrAction(ConfigManager.Instance.HttpURLHead + "ac=nothing", h =>
			{
				CmdRequestData.DecodeVerUpdate(h);
				CmdRequestData.DecodeParentCenterShow(h);
				CmdRequestData.DecodeDiscoverList(h);
				bad = h;
			});
			Assert.True(game.WaitUntil(() => bad != null));
			Assert.Equal(EHTTPHANDLESTATE.FAILED, bad.State);
			HttpHandle missing = null;
			// A missing picture ends FAILED and leaves no file behind under its name.
			NetworkManager.Instance.HttpLoadFileAction(TestGame.ServerUrl + "/files/none.png", Define_Path.NetPicSavePath, "none.png", false, h => missing = h);
			Assert.True(game.WaitUntil(() => missing != null));
			Assert.Equal(EHTTPHANDLESTATE.FAILED, missing.State);
			Assert.False(File.Exists(Define_Path.NetPicSavePath + "none.png"));
		}
		// DiscoveryValue stays an empty list, not null, when nothing was decoded, and no exception
		// text reached the log.
		Assert.True(data.verUpInfo == null && data.navigation == null && data.DiscoveryValue.Count == 0);
		Assert.DoesNotContain("Exception: ", Log);
		Assert.True(game.Top is UIMainMenu);
	}

	[Fact]
	public void WithoutNetworkAtStartTheDataArrivesWhenTheNetworkReturns()
	{
		using TestGame game = TestGame.Boot(server: true, network: NetworkReachability.NotReachable);
		// Offline boot: the menu comes up without server data, and CheckNetStage reports no
		// network.
		Assert.True(game.WaitUntil(() => game.Top is UIMainMenu || game.Top is UITipAd, 20));
		Assert.False(CmdNetStageWarring.CheckNetStage());
		Assert.Null(ProxyNetData.Instance.navigation);

		ENETWORKTYPE[] changed = null;
		// Switching to carrier data broadcasts Protocal.Network with the previous and current
		// types (None, then SPNet), and the data is then fetched without a restart.
		BroadcastManager.AddListener<ENETWORKTYPE, ENETWORKTYPE>(Protocal.Network, (last, current) => changed = new[] { last, current });
		Host.InternetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
		game.Wait(0.1f);
		Assert.Equal(new[] { ENETWORKTYPE.None, ENETWORKTYPE.SPNet }, changed);
		Assert.True(game.WaitUntil(() => ProxyNetData.Instance.navigation != null && ProxyNetData.Instance.verUpInfo != null));
	}

	[Fact]
	public void DownloadsResumeFromTheBytesOnDiskAndAFinishedOneNeverCallsBack()
	{
		using TestGame game = TestGame.BootToMenu(server: true, network: Wifi);
		// Each download below is checked against the bytes of this server file.
		string url = TestGame.ServerUrl + "/files/update_1.1.0.apk";
		byte[] whole = File.ReadAllBytes(ServerFile("update_1.1.0.apk"));
		string dir = Path.Combine(game.SaveFolder, "Download");
		Directory.CreateDirectory(dir);
		// Starts a download, waits for its callback, and requires SUCCESS and the exact expected
		// bytes on disk.
		HttpHandle Load(string name, bool resume, byte[] expected)
		{
			HttpHandle done = null;
			NetworkManager.Instance.HttpLoadFileAction(url, dir, name, resume, h => done = h);
			Assert.True(game.WaitUntil(() => done != null));
			Assert.Equal(EHTTPHANDLESTATE.SUCCESS, done.State);
			Assert.Equal(expected, File.ReadAllBytes(Path.Combine(dir, name)));
			return done;
		}

		// The part on disk (zeros here) is kept and only the rest is fetched.
		byte[] resumedBytes = new byte[1000].Concat(whole.Skip(1000)).ToArray();
		// Resuming keeps the 1000 bytes already on disk and appends from offset 1000. TotalLength
		// and ReadLength both equal the full size, even when a resume finds the file already
		// complete.
		File.WriteAllBytes(Path.Combine(dir, "part"), new byte[1000]);
		HttpHandle resumed = Load("part", true, resumedBytes);
		Assert.Equal(whole.Length, resumed.TotalLength);
		Assert.Equal(whole.Length, resumed.ReadLength);
		Assert.Equal(whole.Length, Load("part", true, resumedBytes).ReadLength);
		File.WriteAllBytes(Path.Combine(dir, "stale"), new byte[1000]);
		// With resume off, the stale bytes are replaced by the whole file.
		Load("stale", false, whole);

		bool called = false;
		// Finish is called on the returned handle straight away, and no callback arrives in the
		// following 2 s.
		NetworkManager.Instance.HttpLoadFileAction(url, dir, "finished", true, h => called = true).Finish();
		game.Wait(2);
		Assert.False(called);
	}

	[Fact]
	public void UpdateIsAskedOnlyForANewerVersionAndANormalOneThreeTimesADay()
	{
		using TestGame game = TestGame.BootToMenu(server: true, network: Wifi);
		PlayerPrefs.DeleteKey("showDownLoadTimesKey" + TestGame.Today);
		Assert.Equal(UIDownloadApk.EAPKUPDATESTATE.none, UIDownloadApk.CheckNeedUpdate("1.0.0", false));
		Assert.Equal(UIDownloadApk.EAPKUPDATESTATE.none, UIDownloadApk.CheckNeedUpdate("0.10.0", true));
		Assert.Equal(UIDownloadApk.EAPKUPDATESTATE.normalUpdate, UIDownloadApk.CheckNeedUpdate("1.0.10", false));
		Assert.Equal(UIDownloadApk.EAPKUPDATESTATE.normalUpdate, UIDownloadApk.CheckNeedUpdate("1.0.0.1", false));
		// Three prompts cancelled on the same day use up the day's allowance, so a normal 1.1.0 is
		// then not offered but a forced one still is.
		for (int i = 0; i < 3; i++)
		{
			UIDownloadApk.AskForUpdate(UIDownloadApk.EAPKUPDATESTATE.normalUpdate);
			game.Wait(1);
			game.Click("BtnTipCancel");
		}
		Assert.Equal(UIDownloadApk.EAPKUPDATESTATE.none, UIDownloadApk.CheckNeedUpdate("1.1.0", false));
		Assert.Equal(UIDownloadApk.EAPKUPDATESTATE.forceUpdate, UIDownloadApk.CheckNeedUpdate("1.1.0", true));
	}

	[Fact]
	public void PromotionCodeRequestIsResentUntilTheServerAnswersAndKeptForTheDevice()
	{
		using TestGame game = TestGame.BootToMenu(network: Wifi);
		// No server yet: the code keeps its placeholder text. Once the server starts, the request
		// is sent again and the code arrives. After the server is gone, reopening the screen shows
		// the same code, so it was stored locally.
		UIManager.Instance.OpenUI(EUITYPE.ADiscountActivity);
		game.Wait(1);
		Assert.Equal("Z币领取码生成中", game.Text("CodeText"));
		string code;
		using (TestGame.StartServer(Path.Combine(game.SaveFolder, "mail")))
		{
			Assert.True(game.WaitUntil(() => game.Text("CodeText") != "Z币领取码生成中"));
			code = game.Text("CodeText");
		}
		UIManager.Instance.CloseUI(EUITYPE.ADiscountActivity);
		game.Wait(1);
		UIManager.Instance.OpenUI(EUITYPE.ADiscountActivity);
		game.Wait(1);
		Assert.Equal(code, game.Text("CodeText"));
	}

	/// <summary>Runs frames until the condition holds or 20 s of real time pass (the mail goes over
	/// a real socket).</summary>
	static bool WaitReal(TestGame game, Func<bool> done)
	{
		// game.Wait only runs frames, so Thread.Sleep lets real time pass for the socket. The
		// final done() call counts a condition met on the last pass.
		DateTime end = DateTime.Now.AddSeconds(20);
		while (!done() && DateTime.Now < end)
		{
			game.Wait(0.1f);
			System.Threading.Thread.Sleep(20);
		}
		return done();
	}

	/// <summary>The mail's headers and its body (base64) decoded.</summary>
	static string MailText(string file)
	{
		// Normalizes CRLF and splits at the first blank line into headers and body. The body is
		// stripped of everything outside the base64 alphabet, such as line breaks, and decoded as
		// UTF-8. A file with no blank line makes parts[1] throw.
		string[] parts = File.ReadAllText(file).Replace("\r\n", "\n").Split("\n\n", 2);
		string body = System.Text.RegularExpressions.Regex.Replace(parts[1], "[^A-Za-z0-9+/=]", "");
		return parts[0] + "\n" + Encoding.UTF8.GetString(Convert.FromBase64String(body));
	}
}
