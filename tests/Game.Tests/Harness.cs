using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: Game.FreshServer]

// Runs the jobs as the start joins the game: the server stand-in in-process on a free loopback
// port, the scenes from play's scene table, and the start's typed commands.
public static class Game
{
	static GameServer server;
	static StringWriter errors;
	public static string Repo = FindRepo();
	public static string ServerData;

	static string FindRepo([CallerFilePath] string file = null)
	{
		var dir = Path.GetDirectoryName(file);
		while (!File.Exists(Path.Combine(dir, "Game.sln"))) dir = Path.GetDirectoryName(dir);
		return dir;
	}

	public static string NewDir(string name)
	{
		var dir = Path.Combine(Path.GetTempPath(), "game-tests", name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
		Directory.CreateDirectory(dir);
		return dir;
	}

	// Each test has a server stand-in of its own: the quick login's passports (the minute and two
	// random numbers) of the many tests run in one minute would clash on one server.
	public sealed class FreshServer : Xunit.Sdk.BeforeAfterTestAttribute
	{
		public override void After(MethodInfo test)
		{
			server?.Stop();
			server = null;
		}
	}

	// A fresh start on its own data folder (or the given one), against the test's server.
	public static string Start(string dataDir = null, string platform = null, string account = null)
	{
		if (server == null)
		{
			ServerData = NewDir("server");
			server = new GameServer();
			server.Start(0, Path.Combine(Repo, "res"), ServerData);
		}
		errors = new StringWriter();
		Console.SetError(errors);
		// The game keeps its statics from the first start in this process: its paths, the session, the player's data.
		dataDir ??= NewDir("client");
		UnityEngine.EngineHost.PersistentDataPath = Path.GetFullPath(dataDir);
		Util.RES_PATH = Util.assetsPath + "/json/";
		Util.LOG_PATH = Util.assetsPath + "/logs/";
		Util.COOKIE_PATH = Util.assetsPath + "/cookie.dy";
		Util.DATA_PATH = Util.assetsPath + "/data/";
		Const.Session.userId = Const.Session.viewId = Const.Session.level = -1;
		UserData.instance = null;
		Sound.isPause = false;
		var r = Play.Setup(server.Url, dataDir, platform, account);
		Assert.Equal("", r);
		return dataDir;
	}

	// A new account through the quick login, at its farm.
	public static void Login(string dataDir = null)
	{
		Start(dataDir);
		Do("click Canvas/Login/Enter/__btn_quick", "wait 4");
	}

	// A new account past its first entry (nickname set, tutorial done), with `change` made to the
	// player's data, saved by the game's own save (op 1013 and the local files) and loaded again.
	public static void Farm(Action<UserData> change = null)
	{
		Login();
		var u = UserData.instance;
		u.nickname = "农夫" + u.userId;
		u.step = 100;
		u.firstLogin = Util.dt2time();
		change?.Invoke(u);
		Recv.time_save();
		Util.Go("NMain");
		Do("wait 3");
	}

	// A building of the player's, "staticId|status|etime|x|y|angle|ctime|args1|json|htime" as the game
	// stores it ("T" = now), under the next building id.
	public static BuildDataVo Build(UserData u, string s)
	{
		var vo = new BuildDataVo((++u.buildCount).ToString(), s.Replace("T", Util.dt2time().ToString()));
		u.BUILD[vo.id.ToString()] = vo;
		return vo;
	}

	// Typed commands, one a line; returns what they printed.
	public static string Do(params string[] lines)
	{
		var o = new StringBuilder();
		foreach (var l in lines) o.Append(Play.Command(l));
		return o.ToString();
	}

	// What the game wrote to stderr: exceptions and errors.
	public static string Errors => errors.ToString();

	public static void NoErrors() => Assert.DoesNotContain("Exception", Errors);
}
