using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

public class StartTests
{
	// J1: the tables come down into json/ once; a second start fetches only the one whose version changed; a table
	// that fails to come down keeps its copy and stays due.
	[Fact]
	public void CheckDownloadsTheTablesThenOnlyAChangedOne()
	{
		var dir = Game.NewDir("res");
		Game.Start(dir);
		string json = Path.Combine(dir, "json"), ver = Path.Combine(json, "version.dy");
		var names = File.ReadAllLines(Path.Combine(Game.Repo, "res", "version.dy")).Where(l => l.Contains(';')).Select(l => l.Split(';')[0]).ToList();
		Assert.Contains("item.json", names);
		foreach (var n in names) File.SetLastWriteTime(Path.Combine(json, n), new DateTime(2000, 1, 1));
		File.WriteAllLines(ver, File.ReadAllLines(ver).Select(l => l.Contains("item.json;") ? l.Substring(0, l.LastIndexOf(';')) + ";old" : l));
		var res = Game.NewDir("res-noitem");
		foreach (var f in Directory.GetFiles(Path.Combine(Game.Repo, "res")).Where(f => !f.EndsWith("item.json"))) File.Copy(f, Path.Combine(res, Path.GetFileName(f)));
		var other = new GameServer();
		other.Start(0, res, Game.NewDir("server"));
		Play.Setup(other.Url, dir);
		other.Stop();
		Assert.Equal(File.ReadAllText(Path.Combine(Game.Repo, "res", "item.json")).Trim(), File.ReadAllText(Path.Combine(json, "item.json")).Trim());
		Assert.Contains(";old", File.ReadAllText(ver));
		Game.NoErrors();
		Game.Start(dir);
		foreach (var n in names) Assert.Equal(n == "item.json", File.GetLastWriteTime(Path.Combine(json, n)).Year > 2000);
		Assert.Equal(File.ReadAllText(Path.Combine(Game.Repo, "res", "item.json")).Trim(), File.ReadAllText(Path.Combine(json, "item.json")).Trim());
		Assert.DoesNotContain(";old", File.ReadAllText(ver));
		Game.NoErrors();
	}

	// J3: the Login panel signs in with passport and password; a wrong password shows the server's tip; with
	// remember me turned off the device keeps no passport and password, nor the ones it kept before.
	[Fact]
	public void AccountLoginWithPasswordAndTheWrongPasswordTip()
	{
		Game.Login();
		int id = Const.Session.userId;
		string passport = Util.cookie()[0];
		Game.Start(UnityEngine.EngineHost.PersistentDataPath);   // the device that kept this login
		Game.Do("click Canvas/Login/Enter/__btn_login", "type Canvas/Login/Login/__ipt_passport " + passport,
			"type Canvas/Login/Login/__ipt_password wrong", "click Canvas/Login/Login/__btn_login");
		Assert.Contains("__txt_tips  \"密码错误\"", Game.Do("show Canvas/Login"));
		Game.Do("click Canvas/Login/Login/__btn_close");
		Assert.Contains("Enter\n    __", Game.Do("show Canvas/Login").Replace("\r", ""));
		Game.Do("click Canvas/Login/Enter/__btn_login", "click Canvas/Login/Login/__btn_rememberme", "type Canvas/Login/Login/__ipt_password " + passport,
			"click Canvas/Login/Login/__btn_login", "wait 1");
		Assert.Contains("__txt_gold  \"1000\"", Game.Do("show Canvas/UIMain/__rect_left_up"));
		Assert.Equal(id, UserData.instance.userId);
		Assert.False(File.Exists(Util.COOKIE_PATH));
		Game.NoErrors();
	}

	// J4: the Register panel opens an account (op 1001); a taken passport gets the server's tip.
	[Fact]
	public void RegisterANewPassportAndTheTakenTip()
	{
		Game.Login();
		string taken = Util.cookie()[0], fresh = "reg" + Guid.NewGuid().ToString("N").Substring(0, 8);
		Game.Start();
		Game.Do("click Canvas/Login/Enter/__btn_login", "click Canvas/Login/Login/__btn_register",
			"type Canvas/Login/Register/__ipt_passport " + taken, "type Canvas/Login/Register/__ipt_password pw", "click Canvas/Login/Register/__btn_submit");
		Assert.Contains("__txt_tips  \"账号已存在\"", Game.Do("show Canvas/Login"));
		Game.Do("type Canvas/Login/Register/__ipt_passport " + fresh, "click Canvas/Login/Register/__btn_submit", "wait 2");
		Assert.Contains("__txt_lv  \"1\"", Game.Do("show Canvas/UIMain/__rect_left_up"));
		Assert.Equal(new[] { fresh, "pw" }, Util.cookie());
		Assert.Equal(Const.Session.userId, (int)JsonMapper.ToObject(File.ReadAllText(Path.Combine(Game.ServerData, "global.json")))["passports"][fresh]);
		Game.NoErrors();
	}

	// J5: on the phone the sign-in answers Enter.Callback and op 1014 signs in; no account gives the phone's error.
	[Fact]
	public void PhoneQuickLoginThroughTheSignInAndItsError()
	{
		string account = "mi" + Guid.NewGuid().ToString("N").Substring(0, 8);
		Game.Start(null, "Android", account);
		Watch.On();
		Assert.DoesNotContain("__btn_login", Game.Do("show Canvas/Login/Enter"));
		Game.Do("click Canvas/Login/Enter/__btn_quick", "wait 4");
		Assert.Equal(new[] { "正在使用小米账户登录..", "正在读取角色信息.." }, Watch.Seen.Where(s => s.StartsWith("正在")));
		Assert.Equal(Const.Session.userId, (int)JsonMapper.ToObject(File.ReadAllText(Path.Combine(Game.ServerData, "global.json")))["passports"][account]);
		Game.Do("type Canvas/UIDialog/__go_set_nickname/__txt_nickname 米" + account, "click Canvas/UIDialog/__go_set_nickname/__btn_submit");
		Assert.Contains("Statistics: _DATA_EYE_", Game.Errors);
		Game.NoErrors();
		Game.Start(null, "Android");
		Game.Do("click Canvas/Login/Enter/__btn_quick");
		Assert.Contains("__go_txt_tips  \"login failed\"", Game.Do("show Canvas/UIDialog"));
		Assert.Contains("__btn_quick", Game.Do("show Canvas/Login/Enter"));
		Game.NoErrors();
	}

	// J6 (and J2 with the cookie): isfrst 0 plays the movie and enters on its Complete, a later login enters
	// at once as the same user; the skip button, covered by the login panel until then, enters at once during the movie.
	[Fact]
	public void FirstLoginPlaysTheMovieLaterLoginsAndSkipEnterAtOnce()
	{
		var dir = Game.NewDir("movie");
		int first = 0;
		foreach (bool isNew in new[] { true, false })
		{
			Game.Start(dir);
			Watch.On();
			int done = 0;
			Enter.instance.__ske_movie.state.Complete += (s, t, n) => done++;
			Game.Do("click Canvas/Login/Enter/__btn_quick", "wait 2");
			Assert.Equal(isNew, Watch.Seen.Contains("movie"));
			Assert.Equal(isNew ? 1 : 0, done);
			var shown = Game.Do("show Canvas/UIMain/__rect_left_up");
			Assert.Contains("__txt_lv  \"1\"", shown);
			Assert.Contains("__txt_gold  \"1000\"", shown);
			Assert.Equal(UserData.instance.userId, Const.Session.userId);
			if (isNew) first = Const.Session.userId; else Assert.Equal(first, Const.Session.userId);
			Game.NoErrors();
		}
		Game.Start();
		Assert.Contains("__btn_skip is covered by Canvas/Login/Enter/__go_login/__go_mask", Game.Do("click Canvas/Login/Enter/__btn_skip"));
		int ended = 0;
		Enter.instance.__ske_movie.state.Complete += (s, t, n) => ended++;
		Assert.Equal("", Game.Do("click Canvas/Login/Enter/__btn_quick", "click Canvas/Login/Enter/__btn_skip"));
		Assert.Contains("__txt_lv  \"1\"", Game.Do("show Canvas/UIMain/__rect_left_up"));
		var hud = Scenes.Find("Canvas/UIMain");
		Game.Do("wait 3");
		Assert.Equal((0, hud), (ended, Scenes.Find("Canvas/UIMain")));
		Game.NoErrors();
	}

	// J7: the farm comes from op 1000, or from the six local files when they are this user's; progress to 100%.
	[Fact]
	public void LoadingReadsTheServerOrThisUsersLocalFiles()
	{
		Game.Farm();
		string device = EngineHost.PersistentDataPath, passport = Util.cookie()[0];
		UserData.instance.gold = 4321;
		UserData.instance.save(UserData.M_INFO);   // on this device only
		Util.Go("NMain");
		Game.Do("wait 2");
		Assert.Contains("__txt_gold  \"4321\"", Game.Do("show Canvas/UIMain/__rect_left_up"));
		Game.NoErrors();
		Game.Start();
		Watch.On();
		Game.Do("click Canvas/Login/Enter/__btn_login", "type Canvas/Login/Login/__ipt_passport " + passport,
			"type Canvas/Login/Login/__ipt_password " + passport, "click Canvas/Login/Login/__btn_login", "wait 1");
		Assert.Equal(new[] { "0%", "30.00%", "60.00%", "100.00%" }, Watch.Seen.Where(s => s.EndsWith("%")));
		Assert.Contains("__txt_gold  \"1000\"", Game.Do("show Canvas/UIMain/__rect_left_up"));
		Game.NoErrors();
		Game.Start(device);   // another account on this device: its own farm from the server
		Game.Do("click Canvas/Login/Enter/__btn_login", "click Canvas/Login/Login/__btn_register", "type Canvas/Login/Register/__ipt_passport r" + passport,
			"type Canvas/Login/Register/__ipt_password pw", "click Canvas/Login/Register/__btn_submit", "wait 2");
		Assert.Contains("__txt_gold  \"1000\"", Game.Do("show Canvas/UIMain/__rect_left_up"));
		Game.NoErrors();
	}

	// J8: logout saves (op 1013 ×6), sends op 1003 and goes back to Login; logging in again works.
	[Fact]
	public void LogoutSavesAndReturnsToLogin()
	{
		Game.Farm();
		Game.Do("tapcell 18 6", "click Canvas/Bubble/__go_content0/Item1");
		int id = Const.Session.userId, seeds = UserData.instance.ITEM[1001];
		Assert.Equal(5, seeds);
		Game.Do("click Canvas/UIMain/__btn_setting", "click Canvas/UIDialog/__go_setting/__btn_logout");
		Assert.Contains("__btn_quick", Game.Do("show Canvas/Login/Enter"));
		Assert.Equal(seeds, (int)Section(id, "6003")["list"]["1001"]);
		Game.Do("click Canvas/Login/Enter/__btn_quick", "wait 1");
		Assert.Contains("__txt_lv", Game.Do("show Canvas/UIMain/__rect_left_up"));
		Assert.Equal((id, seeds), (UserData.instance.userId, UserData.instance.ITEM[1001]));
		Game.NoErrors();
	}

	// J9: every 10 s the six sections go to the server (ke checked) and to the local files; the next start has
	// the same gold, items and buildings.
	[Fact]
	public void SavingEveryTenSecondsAndLoadingItBack()
	{
		Game.Farm(u => u.gold = 2500);
		string passport = Util.cookie()[0];
		int id = Const.Session.userId;
		Game.Do("tapcell 18 6", "click Canvas/Bubble/__go_content0/Item1");
		Assert.Equal(6, (int)Section(id, "6003")["list"]["1001"]);
		Game.Do("wait 7");
		string farm = Farm();
		Assert.Equal(5, (int)Section(id, "6003")["list"]["1001"]);
		Assert.Equal(2500, (int)Section(id, "2001")["gold"]);
		Assert.Equal(UserData.instance.BUILD["1"].json(), (string)Section(id, "3001")["1"]);
		Assert.Contains("\"1001\":5", Util.load(Util.DATA_PATH + "/item.dy"));
		Game.NoErrors();
		Game.Start();
		Game.Do("click Canvas/Login/Enter/__btn_login", "type Canvas/Login/Login/__ipt_passport " + passport,
			"type Canvas/Login/Login/__ipt_password " + passport, "click Canvas/Login/Login/__btn_login", "wait 1");
		Assert.Equal(farm, Farm());
		Assert.Matches("x18y6  cell 18,6.*\n    Build\n    plant", Game.Do("show Build").Replace("\r", ""));
		Game.NoErrors();
	}

	static JsonData Section(int id, string op) =>
		JsonMapper.ToObject((string)JsonMapper.ToObject(File.ReadAllText(Path.Combine(Game.ServerData, "user_" + id + ".json")))["sec"][op]);

	static string Farm()
	{
		var u = UserData.instance;
		return u.gold + " " + string.Join(",", u.ITEM.OrderBy(i => i.Key)) + " " + string.Join(",", u.BUILD.OrderBy(b => b.Key).Select(b => b.Key + "=" + b.Value.json()));
	}

	// Sees twice a frame what the commands pass over: Enter's result line, the movie starting (Enter.__go_login
	// hidden), Loading's progress.
	class Watch : MonoBehaviour
	{
		public static List<string> Seen = new();

		public static void On()
		{
			Seen.Clear();
			var g = new GameObject("Watch");
			DontDestroyOnLoad(g);
			g.AddComponent<Watch>();
		}

		void Update() => LateUpdate();
		void LateUpdate()
		{
			var e = FindObjectOfType<Enter>();
			var l = FindObjectOfType<Loading>();
			if (e != null) Note(e.__txt_result.text);
			if (e != null && !e.__go_login.activeSelf) Note("movie");
			if (l != null) Note(l.__txt_status.text);
		}

		static bool Note(string s)
		{
			if (Seen.Contains(s)) return false;
			Seen.Add(s);
			return true;
		}
	}
}
