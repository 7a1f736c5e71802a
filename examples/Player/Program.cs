// The start: does Unity's part for the game's scripts. It sets the screen and the save folder,
// creates the boot object with GameManager, runs frames at 60 per second of virtual time and
// takes typed commands from its standard input (see README.md). Log lines print as they happen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

static class Program
{
	const string Usage = "? commands: wait S, click NAME, type NAME TEXT, drag NAME DX DY, tap X Y, back, send OBJECT METHOD ARG, network none|wifi|mobile, ui, quit";

	// The arguments each command needs.
	static readonly Dictionary<string, int> Arguments = new Dictionary<string, int>
	{
		{ "wait", 1 }, { "click", 1 }, { "type", 1 }, { "drag", 3 }, { "tap", 2 }, { "send", 2 }, { "network", 1 },
	};

	static void Main(string[] args)
	{
		string save = args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "save");
		Host.Init(Path.GetFullPath(save));
		new GameObject("GameManager").AddComponent<GameManager>();
		Host.Step();

		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
		{
			// At most four words; the fourth keeps the rest of the line. For example, "type Box
			// hello big world" gives type, Box, hello and "big world".
			string[] words = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			try
			{
				// Run returns false only for quit. End of input or the host's quit request also
				// ends the loop.
				if (!Run(words)) break;
			}
			catch (Exception e)
			{
				// ArgumentException, such as an unknown object name from Named, prints only its
				// message. Any other error prints in full.
				Console.WriteLine("! " + (e is ArgumentException ? e.Message : e.ToString()));
			}
		}
	}

	/// <summary>
	/// The invariant culture makes "0.5" parse the same whatever the machine's locale.
	/// </summary>
	static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	static GameObject Named(string name) => Host.FindActive(name) ?? throw new ArgumentException("no active object " + name);

	static bool Run(string[] words)
	{
		// Counts exclude the command word. For example, "drag Btn 10" has 3 words against 3
		// needed, so it prints the usage. Commands missing from the table need nothing.
		if (Arguments.TryGetValue(words[0], out int needed) && words.Length <= needed)
		{
			Console.WriteLine(Usage);
			return true;
		}
		switch (words[0])
		{
			case "wait": Host.Wait(Number(words[1])); break;
			case "click": Host.Click(Named(words[1])); break;
			// With only a name, for example "type Field", the text is empty.
			case "type": Host.Type(Named(words[1]), words.Length > 2 ? string.Join(" ", words.Skip(2)) : ""); break;
			case "drag": Host.Drag(Named(words[1]), Number(words[2]), Number(words[3])); break;
			case "tap": Host.Tap(Number(words[1]), Number(words[2])); break;
			case "back": Host.Back(); break;
			// The argument is optional and goes as null when absent.
			case "send": Host.Send(words[1], words[2], words.Length > 3 ? words[3] : null); break;
			case "network":
				// Any word other than none or mobile, a typo included, sets local network.
				Host.InternetReachability = words[1] == "none" ? NetworkReachability.NotReachable
					: words[1] == "mobile" ? NetworkReachability.ReachableViaCarrierDataNetwork
					: NetworkReachability.ReachableViaLocalAreaNetwork;
				Host.Step();
				break;
			case "ui": Console.Write(Describe()); break;
			case "quit": return false;
			default: Console.WriteLine(Usage); break;
		}
		return true;
	}

	// The open screens, bottom to top, and under each the active objects with their texts.
	static string Describe()
	{
		var sb = new StringBuilder();
		foreach (UIBase ui in UIManager.Instance.OpenedUIs)
		{
			sb.Append("screen ").AppendLine(ui.GetType().Name);
			Walk(ui.transform, 1, sb);
		}
		return sb.ToString();
	}

	static void Walk(Transform t, int depth, StringBuilder sb)
	{
		for (int i = 0; i < t.childCount; i++)
		{
			Transform c = t.GetChild(i);
			// activeSelf checks only the child's own flag, and skipping the child also skips
			// everything under it.
			if (!c.gameObject.activeSelf) continue;
			InputField input = c.GetComponent<InputField>();
			// An input field's own text wins over a Text component on the same object.
			string text = input != null ? input.text : c.GetComponent<Text>()?.text;
			// Only one tag shows, checked in the order button, then toggle, then input.
			string kind = c.GetComponent<Button>() != null ? " [button]" : c.GetComponent<Toggle>() != null ? " [toggle]"
				: input != null ? " [input]" : "";
			// Two spaces per level, so a screen's direct children get 2 spaces and their children
			// 4.
			sb.Append(' ', depth * 2).Append(c.name).Append(kind);
			if (!string.IsNullOrEmpty(text)) sb.Append(" \"").Append(text).Append('"');
			sb.AppendLine();
			Walk(c, depth + 1, sb);
		}
	}
}
