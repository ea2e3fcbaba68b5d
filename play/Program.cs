// The start: plays the engine's part (the scene table, the frame loop) and reads typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
	public static int Main(string[] args)
	{
		string server = "http://127.0.0.1:8988", data = null, platform = null, account = null;
		bool log = false;
		for (int i = 0; i < args.Length; i++)
			switch (args[i])
			{
				case "--server": server = args[++i]; break;
				case "--data": data = args[++i]; break;
				case "--platform": platform = args[++i]; break;
				case "--account": account = args[++i]; break;
				case "--log": log = true; break;
				default: Console.Error.WriteLine("usage: play --server URL --data FOLDER [--platform Android --account NAME] [--log]"); return 2;
			}
		if (data == null) { Console.Error.WriteLine("play: --data FOLDER is required"); return 2; }
		Console.Write(Play.Setup(server, data, platform, account, log));
		string line;
		while (!Play.Quit && (line = Console.ReadLine()) != null) Console.Write(Play.Command(line));
		return 0;
	}
}

// The start's commands, also driven in-process by the tests: Setup once, then Command per typed line.
public static class Play
{
	public static bool Quit;
	const float Step = 1f / 30;
	static GameObject pressed;
	static PointerEventData pressData;

	public static string Setup(string serverUrl, string dataDir, string platform = null, string account = null, bool log = false)
	{
		var uri = new Uri(serverUrl.TrimEnd('/') + "/");
		Const.NET.APP_IP = IPAddress.TryParse(uri.Host, out _) ? uri.Host
			: Dns.GetHostAddresses(uri.Host).First(a => a.AddressFamily == AddressFamily.InterNetwork).ToString();
		Const.NET.APP_HOST = uri.Scheme + "://" + uri.Host;
		Const.NET.APP_PORT = uri.Port.ToString();
		Const.NET.APP_RES = uri.AbsoluteUri + "res/";
		Const.NET.UPLOAD_FILE = uri.AbsoluteUri;
		Directory.CreateDirectory(dataDir);
		EngineHost.PersistentDataPath = Path.GetFullPath(dataDir);
		EngineHost.Platform = platform == "Android" ? RuntimePlatform.Android : RuntimePlatform.WindowsEditor;
		EngineHost.Account = account;
		EngineHost.Log = log;
		EngineHost.Reset();
		Quit = false;
		pressed = null;
		pressData = null;
		Scenes.Register();
		Safe(() => EngineHost.LoadScene("Check"));
		for (float t = 0; t < 60 && Scenes.Find("Canvas/Login/Enter") == null; t += Step) Frame();
		if (Scenes.Find("Canvas/Login/Enter") == null) return "error: the game did not reach the Login scene (is the server at " + serverUrl + " running?)\n";
		Run(1);
		return "";
	}

	public static string Command(string line)
	{
		var o = new StringBuilder();
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) return "";
		int sp = line.IndexOf(' ');
		string cmd = sp < 0 ? line : line.Substring(0, sp), rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
		string[] a = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (cmd)
			{
				case "click": if (Need(o, a, 1)) Click(o, a[0]); break;
				case "down": if (Need(o, a, 1)) Down(o, a[0]); break;
				case "up": if (Need(o, a, 1)) Up(o, a[0]); break;
				case "drag": if (Need(o, a, 3)) Drag(o, a[0], F(a[1]), F(a[2])); break;
				case "type": if (Need(o, a, 1)) Type(o, a[0], rest.Length > a[0].Length ? rest.Substring(a[0].Length + 1) : ""); break;
				case "tap": if (Need(o, a, 2)) Touch(o, new Vector3(F(a[0]), F(a[1]), 0), 2 * Step); break;
				case "hold": if (Need(o, a, 3)) Touch(o, new Vector3(F(a[0]), F(a[1]), 0), F(a[2])); break;
				case "tapcell": if (Need(o, a, 2) && Cell(o, (int)F(a[0]), (int)F(a[1])) is Vector3 c) Touch(o, c, 2 * Step); break;
				case "swipecell": if (Need(o, a, 5) && Cell(o, (int)F(a[0]), (int)F(a[1])) is Vector3 s0 && Cell(o, (int)F(a[2]), (int)F(a[3])) is Vector3 s1) Touch(o, s0, F(a[4]), s1); break;
				case "dragcell": if (Need(o, a, 3) && Cell(o, (int)F(a[1]), (int)F(a[2])) is Vector3 d) Drag(o, a[0], d.x, d.y); break;
				case "wait": if (Need(o, a, 1)) Run(F(a[0])); break;
				case "show": Show(o, a.Length > 0 ? a[0] : null); break;
				case "quit": Quit = true; break;
				default: o.AppendLine("error: unknown command " + cmd + " (click down up drag dragcell type tap hold tapcell swipecell wait show quit)"); break;
			}
		}
		catch (FormatException) { o.AppendLine("error: a number was expected: " + line); }
		return o.ToString();
	}

	static bool Need(StringBuilder o, string[] a, int n)
	{
		if (a.Length >= n) return true;
		o.AppendLine("error: missing arguments");
		return false;
	}
	static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	// Frames. Exceptions of the game's code are printed and the loop goes on, as in Unity.
	static void Frame()
	{
		try { EngineHost.Frame(); } catch (Exception e) { Report(e); }
	}
	static void Run(float seconds)
	{
		for (float t = 0; t < seconds - 1e-4f; t += Step) Frame();
	}
	static void Report(Exception e)
	{
		while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
		Console.Error.WriteLine(e);
	}
	static void Safe(Action a)
	{
		try { a(); } catch (Exception e) { Report(e); }
	}
	// After a command: at least 1.5 s of game time, and on until 0.5 s have passed without a scene change.
	static void Settle()
	{
		string last = Scene();
		float quiet = 0;
		for (float t = 0; t < 15; t += Step)
		{
			Frame();
			string now = Scene();
			if (now != last) { last = now; quiet = 0; } else quiet += Step;
			if (t >= 1.5f && quiet >= 0.5f) break;
		}
	}
	static string Scene() => string.Join("|", EngineHost.Roots().Select(r => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(r)));

	// Objects and the pointer
	static GameObject Target(StringBuilder o, string path, bool touch = false)
	{
		var g = Scenes.Find(path);
		string mask;
		if (g == null) o.AppendLine("error: no object " + path);
		else if (!g.activeInHierarchy) { o.AppendLine("error: " + path + " is not active"); g = null; }
		else if (touch && (mask = Cover(g.transform)) != null) { o.AppendLine("error: " + path + " is covered by " + mask); g = null; }
		return g;
	}
	// The masks drawn over the whole screen.
	static readonly string[] screenMasks = { "Canvas/UIDialog/__go_mask", "Canvas/UIDialog/__go_lottery/__go_mask", "Guide/__go_mask", "Canvas/Login/Enter/__go_login/__go_mask" };
	// An active screen mask drawn over the object: the world first, then the Canvas, then the Guide, each in
	// hierarchy order, later over earlier.
	static string Cover(Transform t)
	{
		var roots = EngineHost.Roots();
		var order = roots.Where(r => !Scenes.UiRoots.Contains(r.name) && r.name != "Guide").Concat(roots.Where(r => Scenes.UiRoots.Contains(r.name))).Concat(roots.Where(r => r.name == "Guide"))
			.SelectMany(r => r.GetComponentsInChildren<Transform>()).ToList();
		int at = order.IndexOf(t);
		var mask = order.Skip(at + 1).FirstOrDefault(m => screenMasks.Contains(PathOf(m)) && !Within(t, m));
		return mask == null ? null : PathOf(mask);
	}
	static bool Within(Transform t, Transform m) => t == m || t.parent != null && Within(t.parent, m);
	static bool Ui(GameObject g) => Scenes.UiRoots.Contains(PathOf(g.transform).Split('/')[0]);
	static Vector3 ScreenOf(GameObject g)
	{
		var p = g.transform.position;
		var cam = UICamera.currentCamera;
		return Ui(g) || cam == null ? new Vector3(p.x, p.y, 0) : cam.WorldToScreenPoint(p);
	}
	static PointerEventData Data(Vector3 screen, GameObject g) =>
		new PointerEventData { position = screen, pressEventCamera = g == null || Ui(g) ? null : UICamera.currentCamera };
	static GameObject Nearest<T>(GameObject g, Func<GameObject, bool> also = null)
	{
		for (var t = g.transform; t != null; t = t.parent)
			if (t.gameObject.GetComponents<T>().Length > 0 || also != null && also(t.gameObject)) return t.gameObject;
		return null;
	}
	static void Send<T>(GameObject g, Action<T> a)
	{
		if (g == null) return;
		foreach (var h in g.GetComponents<T>())
			if (!(h is Behaviour b) || b.isActiveAndEnabled) Safe(() => a(h));
	}
	// Where a press lands: the nearest object that takes pointer down (a uGUI Selectable does), else the
	// nearest click handler. The click goes to it when the click handler of the released object is the same.
	static GameObject PressTarget(GameObject g) =>
		Nearest<IPointerDownHandler>(g, x => x.GetComponent<Selectable>() != null) ?? Nearest<IPointerClickHandler>(g);
	static GameObject NguiTarget(GameObject g) => Nearest<UIEventListener>(g);

	static void Click(StringBuilder o, string path)
	{
		var g = Target(o, path, true);
		if (g == null) return;
		var press = PressTarget(g);
		var ngui = NguiTarget(g);
		if (press == null && ngui == null) { o.AppendLine("error: nothing at " + path + " takes a click"); return; }
		var data = Data(ScreenOf(g), g);
		Send<IPointerDownHandler>(press, h => h.OnPointerDown(data));
		Frame();   // a tap lasts a frame: what runs while the finger is down (e.g. a count held on +/-) shows it
		Send<IPointerUpHandler>(press, h => h.OnPointerUp(data));
		if (press != null && Nearest<IPointerClickHandler>(g) == press) Send<IPointerClickHandler>(press, h => h.OnPointerClick(data));
		if (ngui != null) Safe(() => ngui.GetComponent<UIEventListener>().onClick?.Invoke(ngui));
		Settle();
	}
	static void Down(StringBuilder o, string path)
	{
		var g = Target(o, path, true);
		if (g == null) return;
		var press = PressTarget(g);
		if (press == null) { o.AppendLine("error: nothing at " + path + " takes a press"); return; }
		pressed = press;
		pressData = Data(ScreenOf(g), g);
		EngineHost.SetPointer(pressData.position, true);
		Send<IPointerDownHandler>(press, h => h.OnPointerDown(pressData));
		for (int i = 0; i < 3; i++) Frame();
	}
	static void Up(StringBuilder o, string path)
	{
		var g = Target(o, path);
		if (g == null) return;
		var press = pressed ?? PressTarget(g);
		var data = pressData ?? Data(ScreenOf(g), g);
		pressed = null;
		pressData = null;
		Send<IPointerUpHandler>(press, h => h.OnPointerUp(data));
		EngineHost.SetPointer(data.position, false);
		if (press != null && Nearest<IPointerClickHandler>(g) == press) Send<IPointerClickHandler>(press, h => h.OnPointerClick(data));
		Settle();
	}
	// Press on the object, begin a drag, move to the screen point in ten frames and lift the finger there: as in uGUI,
	// pointer up, a click when the pressed object is still under the finger (a part of it that followed the finger),
	// then the end of the drag.
	static void Drag(StringBuilder o, string path, float x, float y)
	{
		var g = Target(o, path, true);
		if (g == null) return;
		var drag = Nearest<IBeginDragHandler>(g) ?? Nearest<IDragHandler>(g);
		if (drag == null) { o.AppendLine("error: nothing at " + path + " can be dragged"); return; }
		var press = PressTarget(g);
		Vector3 from = ScreenOf(g), to = new Vector3(x, y, 0);
		var data = Data(from, g);
		EngineHost.SetPointer(from, true);
		Send<IPointerDownHandler>(press, h => h.OnPointerDown(data));
		Send<IBeginDragHandler>(drag, h => h.OnBeginDrag(data));
		for (int i = 1; i <= 10; i++)
		{
			var p = from + (to - from) * (i / 10f);
			data.position = p;
			EngineHost.SetPointer(p, true);
			Send<IDragHandler>(drag, h => h.OnDrag(data));
			Frame();
		}
		Send<IPointerUpHandler>(press, h => h.OnPointerUp(data));
		if (press != null && press.GetComponentsInChildren<Transform>().Any(t => (ScreenOf(t.gameObject) - to).magnitude < 1) && Nearest<IPointerClickHandler>(press) == press)
			Send<IPointerClickHandler>(press, h => h.OnPointerClick(data));
		Send<IEndDragHandler>(drag, h => h.OnEndDrag(data));
		EngineHost.SetPointer(to, false);
		Settle();
	}
	static void Type(StringBuilder o, string path, string text)
	{
		var g = Target(o, path);
		if (g == null) return;
		var input = g.GetComponent<InputField>();
		var label = g.GetComponent<Text>();
		if (input != null) input.text = text;
		else if (label != null) label.text = text;
		else { o.AppendLine("error: " + path + " has no InputField or Text"); return; }
		for (int i = 0; i < 3; i++) Frame();
	}

	// A finger on the map: UITouchArea gets down and up, Build reads Input in the frames between; with `to`
	// the finger moves there in ten frames before it lifts.
	static void Touch(StringBuilder o, Vector3 screen, float seconds, Vector3? to = null)
	{
		var area = UnityEngine.Object.FindObjectOfType<UITouchArea>();
		if (area == null) { o.AppendLine("error: no map here (UITouchArea)"); return; }
		var mask = Cover(area.transform);
		if (mask != null) { o.AppendLine("error: the map is covered by " + mask); return; }
		var data = Data(screen, null);
		EngineHost.SetPointer(screen, true);
		Safe(() => area.OnPointerDown(data));
		Run(Math.Max(seconds, 2 * Step));
		for (int i = 1; to != null && i <= 10; i++)
		{
			EngineHost.SetPointer(screen = screen + (to.Value - screen) / (11 - i), true);
			Frame();
		}
		Safe(() => area.OnPointerUp(data));
		EngineHost.SetPointer(screen, false);
		Settle();
	}
	// Cell (cx,cy) as Build reads it (mx,my from Util.getMouse, the BUILD x,y): the middle of the cell from
	// Util.GridPoint.
	static Vector3? Cell(StringBuilder o, int cx, int cy)
	{
		var build = Build.instance;
		var cam = UICamera.currentCamera;
		if (build == null || cam == null) { o.AppendLine("error: no map here (Build)"); return null; }
		var local = Util.GridPoint(cx + 0.5f, cy + 0.5f, 1f, 1f);
		var s = cam.WorldToScreenPoint(build.__go_map.transform.TransformPoint(new Vector3(local.x, local.y, 0)));
		return new Vector3(s.x, s.y, 0);
	}

	// What the screen shows: the active objects as a tree with their texts, sprites, inputs and toggles.
	static Dictionary<GameObject, BuildDataVo> builds;
	static void Show(StringBuilder o, string path)
	{
		builds = new Dictionary<GameObject, BuildDataVo>();
		foreach (var vo in UserData.instance.BUILD.Values) if (vo.go != null) builds[vo.go] = vo;
		if (path == null) { foreach (var r in EngineHost.Roots()) Show(o, r.transform, 0); return; }
		var g = Target(o, path);
		if (g != null) Show(o, g.transform, 0);
	}
	static void Show(StringBuilder o, Transform t, int depth)
	{
		var g = t.gameObject;
		if (!g.activeInHierarchy) return;
		o.Append(' ', depth * 2).Append(g.name);
		foreach (var c in g.GetComponents<Component>())
			switch (c)
			{
				case Text x when x.enabled: o.Append("  \"").Append(x.text).Append('"'); break;
				case InputField x: o.Append("  input \"").Append(x.text).Append('"'); break;
				case Toggle x: o.Append(x.isOn ? "  [on]" : "  [off]"); break;
				case Button: o.Append("  [button]"); break;
				case Image x:
					if (x.sprite != null) o.Append("  img:").Append(x.sprite.name);
					if (x.fillAmount < 1) o.Append("  fill ").Append(x.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
					break;
				case SpriteRenderer x when x.sprite != null: o.Append("  sprite:").Append(x.sprite.name); break;
				case SkeletonAnimation x:
					if (!string.IsNullOrEmpty(x.AnimationName)) o.Append("  anim:").Append(x.AnimationName);
					if (!string.IsNullOrEmpty(x.initialSkinName)) o.Append("  skin:").Append(x.initialSkinName);
					break;
			}
		if (builds.TryGetValue(g, out var b)) o.Append("  cell ").Append(b.x).Append(',').Append(b.y);
		if (g.GetComponent<CoalGhost>() is CoalGhost cg) o.Append("  cell ").Append(cg.position.x).Append(',').Append(cg.position.y);
		// the guide's world arrow stands on a building (Guide.setPos): the nearest one
		if (t.parent?.GetComponent<Guide>() is Guide gd && g == gd.__st_arrow && builds.Keys.OrderBy(k => (k.transform.position - t.position).magnitude).FirstOrDefault() is GameObject on)
			o.Append("  on ").Append(on.name);
		// the atlas sprites are not here (Resources.LoadAll is empty): a plot's crop shows as its shape's name
		if (b != null && b.typeId == 1 && b.args1 > 0) o.Append("  shape ").Append(b.shape);
		var p = t.position;
		if (depth > 0 && Ui(g) && (p.x < 0 || p.x > 1280 || p.y < 0 || p.y > 720)) { o.AppendLine("  (off-screen)"); return; }
		o.AppendLine();
		for (int i = 0; i < t.childCount; i++) Show(o, t.GetChild(i), depth + 1);
	}
	static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
}
