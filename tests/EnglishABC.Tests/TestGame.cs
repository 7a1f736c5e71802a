using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using Xunit;

// The game keeps singletons and static state, so its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots the game as the player does (boot object with GameManager) in a fresh engine and save
/// folder, and drives it through the engine host's input.
/// </summary>
public sealed class TestGame : IDisposable
{
	public string SaveFolder { get; private set; }
	IDisposable _server;

	/// <summary>The tests' own Config.txt (Resources/ of the tests' output) puts the game and the
	/// tests' server on other ports than the README's server stand-in.</summary>
	static readonly JsonElement Config = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Config.txt"))).RootElement;

	/// <summary>"http://127.0.0.1:PORT" of the tests' server.</summary>
	public static readonly string ServerUrl = new Uri(Config.GetProperty("HttpURLHead").GetString()).GetLeftPart(UriPartial.Authority);

	public static IDisposable StartServer(string mailFolder)
	{
		return Server.ContentServer.Start(new Uri(ServerUrl).Port, Config.GetProperty("MailPort").GetInt32(), mailFolder);
	}

	/// <summary>server: start the content server stand-in; beforeStart: runs after the engine
	/// is reset and before the boot object exists (PlayerPrefs, network state...).</summary>
	public static TestGame Boot(bool server = false, NetworkReachability network = NetworkReachability.ReachableViaLocalAreaNetwork,
		Action<TestGame> beforeStart = null, float wait = 10f)
	{
		var game = new TestGame();
		game.SaveFolder = Path.Combine(Path.GetTempPath(), "abc-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(game.SaveFolder);
		ResetStatics();
		Host.Init(game.SaveFolder);
		Host.InternetReachability = network;
		if (server)
			game._server = StartServer(Path.Combine(game.SaveFolder, "mail"));
		beforeStart?.Invoke(game);
		new GameObject("GameManager").AddComponent<GameManager>();
		Host.Wait(wait);
		return game;
	}

	/// <summary>Boots to the main menu with the feature tip seen, the update and the pop-up ad
	/// already shown enough today. Without a network the start ad, the update check and the pop-up
	/// ad stay away.</summary>
	public static TestGame BootToMenu(bool server = false, NetworkReachability network = NetworkReachability.NotReachable,
		Action<TestGame> beforeStart = null)
	{
		TestGame game = Boot(server, network, g =>
		{
			PlayerPrefs.SetString("Knowledge", "1");
			PlayerPrefs.SetInt("showDownLoadTimesKey" + Today, 3);
			PlayerPrefs.SetInt("tipAdShowTimesKey" + Today, 99);
			beforeStart?.Invoke(g);
		}, wait: 1);
		Assert.True(game.WaitUntil(() => game.Top is UIMainMenu, 20));
		return game;
	}

	/// <summary>The day part of the game's daily counters' keys.</summary>
	public static string Today => DateTime.Now.ToShortDateString();

	public static bool Active(string name) => Host.FindActive(name) != null;

	public void Wait(float seconds) => Host.Wait(seconds);

	/// <summary>Runs frames until the condition holds, at most the given seconds of game time.</summary>
	public bool WaitUntil(Func<bool> done, float seconds = 10f)
	{
		for (float t = 0; t < seconds && !done(); t += 1f / 60f)
			Host.Step();
		return done();
	}

	public GameObject Find(string name) => Host.FindActive(name) ?? throw new Xunit.Sdk.XunitException("no active object " + name);

	public void Click(string name, float wait = 1f) { Host.Click(Find(name)); Host.Wait(wait); }
	public void Type(string name, string text) => Host.Type(Find(name), text);
	public void Drag(string name, float dx, float dy) => Host.Drag(Find(name), dx, dy);
	public void Tap(float x = 960, float y = 540) => Host.Tap(x, y);
	public void Back(float wait = 1f) { Host.Back(); Host.Wait(wait); }

	public T Screen<T>() where T : UIBase => UIManager.Instance.OpenedUIs.OfType<T>().LastOrDefault();
	public UIBase Top => UIManager.Instance.OpenedUIs.LastOrDefault();
	public string Text(string name) => Find(name).GetComponent<Text>().text;

	public void Dispose()
	{
		_server?.Dispose();
		try { Directory.Delete(SaveFolder, true); } catch (IOException) { }
	}

	static Dictionary<FieldInfo, object> _initial;

	/// <summary>Puts the game's static fields back as they were before the first boot:
	/// singletons and flags to their first values, static collections emptied.</summary>
	static void ResetStatics()
	{
		DG.Tweening.DOTween.KillAll();
		if (_initial == null)
		{
			_initial = new Dictionary<FieldInfo, object>();
			foreach (Type type in typeof(GameManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
				foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral)
						_initial[f] = f.GetValue(null);
			return;
		}
		foreach (var pair in _initial)
		{
			object first = pair.Value;
			if (first == null || first is string || first.GetType().IsValueType)
			{
				if (!pair.Key.IsInitOnly) pair.Key.SetValue(null, first);
			}
			else if (pair.Key.GetValue(null) is IDictionary dict) dict.Clear();
			else if (pair.Key.GetValue(null) is IList list && !list.IsFixedSize) list.Clear();
		}
	}
}
