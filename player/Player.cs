// The start's input device and screen: boots to the title, feeds typed lines to the game and prints the labels that changed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using FENVIBEX.Common;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Player
{
	// Frames in a row with nothing moving after which the game counts as settled.
	const int kQuietFrames = 40;
	// Frames with nothing on screen changing after which the game counts as settled even while a coroutine waits on time (20 s of game time).
	const int kStillFrames = 400;

	static readonly Regex s_Handler = new Regex(@"^(\w+)(?:#(\d+))?\.(\w+)(?:\s+(.*))?$");
	static readonly Dictionary<UILabel, string> s_Shown = new Dictionary<UILabel, string>();

	// Where the screen prints (the console by default).
	public static System.IO.TextWriter Out = Console.Out;

	// Loads "Start" and runs frames until the game has opened the title screen; prints what is on it.
	public static bool Boot()
	{
		s_Shown.Clear();
		AssetBundles.AssetBundleManager.Reset();
		Scenes.Install();
		SceneManager.LoadScene("Start");
		bool reached = Host.RunUntil(() => SceneManager.GetActiveScene().name == FENVIBEX.MoM.MoM_Globals.SCENE_NAME_TITLESCREEN);
		Settle();
		if (reached)
		{
			IEnumerable<Scenario> scenarios = MoMDBManager.DB.GetAvailableScenarios(false);
			Note(string.Format("[player] Title screen reached: {0} scenarios, language {1}, {2} in-app scenario(s) in the store, unpaid",
				scenarios.Count(), Localization.language, MoMDBManager.DB.GetIAPSKUs().Count()));
		}
		else
		{
			Note("[player] The title screen was not reached");
		}
		Show();
		return reached;
	}

	// One typed line: `Component.Method [args]` presses the button wired to that handler of the loaded scene's component (or calls the public handler),
	// anything else goes to the game's command line. Then runs until the game settles and prints the labels that changed.
	public static string Type(string line)
	{
		line = line.Trim();
		if (line.Length == 0)
		{
			return string.Empty;
		}
		StringBuilder printed = new StringBuilder();
		Match m = s_Handler.Match(line);
		Type type = m.Success ? FindComponentType(m.Groups[1].Value) : null;
		if (type != null)
		{
			printed.Append(CallHandler(type, m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 1, m.Groups[3].Value, m.Groups[4].Success ? m.Groups[4].Value : string.Empty));
		}
		else
		{
			printed.Append(CommandLine(line));
		}
		Settle();
		printed.Append(Show());
		return printed.ToString();
	}

	// Runs frames until nothing moves (no tween playing, no coroutine waiting on time or loading, labels unchanged) for a while.
	public static void Settle(int maxFrames = 20000)
	{
		int quiet = 0;
		int still = 0;
		string before = Snapshot();
		for (int i = 0; i < maxFrames && quiet < kQuietFrames && still < kStillFrames; i++)
		{
			Host.Step();
			string now = Snapshot();
			// A coroutine that keeps waiting on time (a periodic check) no longer counts once nothing has changed for a while.
			still = (now == before && !Tweening()) ? still + 1 : 0;
			quiet = (still > 0 && !Waiting()) ? quiet + 1 : 0;
			before = now;
		}
	}

	// Prints the text of the active labels that changed since the last time, and returns it.
	public static string Show()
	{
		StringBuilder sb = new StringBuilder();
		foreach (UILabel label in Labels())
		{
			string text = label.text ?? string.Empty;
			string old;
			if (s_Shown.TryGetValue(label, out old) ? old != text : text.Length > 0)
			{
				sb.AppendLine("  " + PathOf(label.gameObject) + ": " + text.Replace("\r\n", "\n").Replace("\n", " / "));
			}
			s_Shown[label] = text;
		}
		Out.Write(sb.ToString());
		return sb.ToString();
	}

	// A line from the start itself (scene changes, results).
	public static void Note(string text)
	{
		Out.WriteLine(text);
	}

	// `Component#N.Method` presses the handler of the N-th such component (active ones first, in the order they were made), e.g. the second investigator slot.
	// The button wired to that handler is clicked as a tap would click it (a hidden or disabled one refuses); a public handler with no button is called directly.
	static string CallHandler(Type type, int index, string methodName, string argText)
	{
		string[] args = argText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		Component target = Live(type).OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1).Skip(index - 1).FirstOrDefault();
		if (target == null)
		{
			return Print("[player] No " + type.Name + " in the loaded scenes");
		}
		Component button = args.Length == 0 ? WiredButton(target, methodName) : null;
		if (button != null)
		{
			if (!button.gameObject.activeInHierarchy || (button.GetComponent<UIButton>() != null && !button.GetComponent<UIButton>().isEnabled))
			{
				return Print("[player] " + button.name + " is not available");
			}
			UICamera.HostClick(button.gameObject);
			return string.Empty;
		}
		MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(mi => mi.Name == methodName && mi.GetParameters().Length == args.Length);
		if (method == null)
		{
			return Print("[player] " + type.Name + " has no public " + methodName + " taking " + args.Length + " argument(s)");
		}
		ParameterInfo[] parameters = method.GetParameters();
		object[] values = new object[args.Length];
		for (int i = 0; i < args.Length; i++)
		{
			Type p = parameters[i].ParameterType;
			// A GameObject argument names an object of the loaded scenes (as the button's inspector argument would).
			values[i] = p == typeof(GameObject) ? Live(typeof(Transform)).Select(t => t.gameObject).FirstOrDefault(g => g.name == args[i])
				: p.IsEnum ? Enum.Parse(p, args[i], true) : Convert.ChangeType(args[i], p, CultureInfo.InvariantCulture);
		}
		try
		{
			object result = method.Invoke(target, values);
			return method.ReturnType == typeof(void) || result == null ? string.Empty : Print("  = " + result);
		}
		catch (TargetInvocationException e)
		{
			Debug.LogException(e.InnerException);
			return string.Empty;
		}
	}

	// The button wired to a component's handler (private ones too): a UIButton whose onClick calls it, or a GameViewButton whose Clicked does; shown ones first.
	static Component WiredButton(Component target, string methodName)
	{
		EventDelegate wired = new EventDelegate(target as MonoBehaviour, methodName);
		return Live(typeof(UIButton)).Where(b => ((UIButton)b).onClick.Contains(wired))
			.Concat(Live(typeof(FENVIBEX.MoM.GameViewButton)).Where(b => SceneKit.Get(b, "Clicked") is Delegate d && d.GetInvocationList().Any(h => h.Target == target && h.Method.Name == methodName)))
			.OrderBy(b => b.gameObject.activeInHierarchy ? 0 : 1).FirstOrDefault();
	}

	// The command line's input field submits the line; with no command line loaded, its command runs as the field would run it.
	static string CommandLine(string line)
	{
		UICommandLine commandLine = Live(typeof(UICommandLine)).Cast<UICommandLine>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
		if (commandLine != null)
		{
			UIInput input = (UIInput)SceneKit.Get(commandLine, "_input");
			input.value = line;
			input.Submit();
			return string.Empty;
		}
		string outcome = UICommandLine.ExecuteCommand(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
		return Print("  > " + (outcome ?? "done"));
	}

	static string Print(string text)
	{
		Out.WriteLine(text);
		return text + Environment.NewLine;
	}

	static Type FindComponentType(string name)
	{
		foreach (Assembly assembly in new[] { typeof(GameData).Assembly, typeof(GameObject).Assembly })
		{
			Type type = assembly.GetTypes().FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
			if (type != null)
			{
				return type;
			}
		}
		return null;
	}

	// Scene objects' components of a type (not prefabs, not destroyed), active or not.
	static IEnumerable<Component> Live(Type type)
	{
		foreach (GameObject go in Engine.Objects().ToArray())
		{
			if (go != null && !go.transform.root.gameObject.m_Prefab)
			{
				foreach (Component c in go.m_Components.Where(type.IsInstanceOfType).ToArray())
				{
					yield return c;
				}
			}
		}
	}

	static IEnumerable<UILabel> Labels()
	{
		return Live(typeof(UILabel)).Cast<UILabel>().Where(l => l.gameObject.activeInHierarchy);
	}

	static string Snapshot()
	{
		StringBuilder sb = new StringBuilder(SceneManager.GetActiveScene().name);
		foreach (UILabel label in Labels())
		{
			sb.Append('\n').Append(label.GetHashCode()).Append(':').Append(label.text);
		}
		return sb.ToString();
	}

	static bool Waiting()
	{
		return Coroutines.s_Running.Any(c => !c.m_Done && c.m_Wait != Coroutine.Wait.Frame && c.m_Wait != Coroutine.Wait.Routine);
	}

	static bool Tweening()
	{
		return Live(typeof(UITweener)).Any(t => ((UITweener)t).enabled && t.gameObject.activeInHierarchy);
	}

	static string PathOf(GameObject go)
	{
		string path = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent)
		{
			path = t.gameObject.name + "/" + path;
		}
		return path;
	}
}
