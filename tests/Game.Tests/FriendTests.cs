/*
 * Plays several accounts against one server. Each Account call makes a fresh account through
 * Game.Farm and returns its data folder, which Game.Login later takes to switch back to that
 * account. Const.Session.userId is read right after each Account call, because the next call
 * replaces the session. Friends are made either through search and invite in the friend dialog or
 * directly with op 7003 in Befriend. Visits go through the friend dialog or the friend strip, and
 * checks read scene dumps, UserData, the session's view id and the user JSON saved under
 * Game.ServerData.
 */
using System;
using System.IO;
using LitJson;
using Xunit;

// J31-J36: friends, visits and likes, guestbook, mail, boats, berths; two accounts in their own data folders.
public class FriendTests
{
	/// <summary>
	/// Path prefixes: D is the dialog root, F is the friend dialog, and Main is the HUD.
	/// </summary>
	const string D = "Canvas/UIDialog/", F = D + "__go_friend/", Main = "Canvas/UIMain/";

	// A new account at its farm; returns its data folder.
	static string Account(Action<UserData> change = null)
	{
		Game.Farm(change);
		return UnityEngine.EngineHost.PersistentDataPath;
	}

	/// <summary>
	/// Returns the whole dialog dump, so both the tip and the user card can be checked.
	/// </summary>
	static string Search(string id) => Game.Do("type " + F + "__txt_keyword " + id, "click " + F + "__btn_search", "show " + D);

	// Through the friend dialog to the detail card of a friend, then onto their farm.
	static void VisitFromCard(int id) =>
		Game.Do("click " + Main + "__btn_friend", "click " + F + "__go_content/" + id, "click " + D + "__go_user_detail/__btn_visit", "wait 2");

	static void Befriend(int id)
	{
		// Sends op 7003 with the friend's id as JSON and no callback. The 1 s wait gives the reply
		// time to arrive.
		Recv.send(7003, "{\"toId\":\"" + id + "\"}", null);
		Game.Do("wait 1");
	}

	[Fact]
	public void FriendsSearchInviteRaiseTheLimitAndTheStrip()
	{
		var b = Account();
		int bId = Const.Session.userId;
		var a = Account();
		int aId = Const.Session.userId;
		Assert.Contains("__txt_num  \"0/20\"", Game.Do("click " + Main + "__btn_friend", "show " + F));
		// Confirms the first raise of the limit. The 11 s wait lets a timed save run before the
		// relogin.
		Game.Do("click " + F + "__btn_add", "click " + D + "__go_tips/__btn_submit", "wait 11");
		Game.Login(a);   // with no friends yet the list still brings the raised limit and its price
		Assert.Contains("__txt_num  \"0/25\"", Game.Do("click " + Main + "__btn_friend", "show " + F));
		// An empty id, the account's own id and the unknown id 99 each get their own tip.
		Assert.Contains("\"请输入好友的ID\"", Search(""));
		Assert.Contains("\"不能查找自己\"", Search(aId.ToString()));
		Assert.Contains("\"没有查找到该用户\"", Search("99"));
		var card = Search(bId.ToString());
		Assert.Contains("__txt_nickname  \"农夫" + bId + "\"", card);
		var list = Game.Do("click " + D + "__go_user_detail/__btn_invite", "show " + F);
		// The invited account joins the list at once, under an entry named by its id.
		Assert.Contains("__go_content\n    " + bId, list);
		Assert.Contains("__txt_num  \"1/25\"", list);
		Search(bId.ToString());
		// A second invite to the same friend is refused.
		Assert.Contains("\"你们已经是好友了啊\"", Game.Do("click " + D + "__go_user_detail/__btn_invite", "show " + D + "__go_txt_tips"));
		Game.Do("click " + D + "__go_user_detail/__btn_close", "click " + F + "__btn_add");
		// After the first raise the price is 10 diamonds for 5 more places. 25 + 5 = 30, and 35
		// diamonds remain.
		Assert.Contains("10钻石</color>增加好友数量的上限（+5）", Game.Do("show " + D + "__go_tips"));
		Assert.Contains("__txt_num  \"1/30\"", Game.Do("click " + D + "__go_tips/__btn_submit", "show " + F));
		Assert.Equal(35, UserData.instance.diamond);
		Game.Login(b);   // the friend's list and strip show the inviter
		Assert.Contains("__txt_nickname  \"农夫" + aId + "\"", Game.Do("show " + Main + "__go_friend/__go_content/" + aId));
		Account();   // no friends, on a farm that has one: the dialog's empty list counts none
		Game.Do("click " + Main + "__btn_friend");
		Search(aId.ToString());
		// The fresh account visits the farm of a, which has a friend. Its own friend dialog still
		// shows its own count of 0/20, not the count of a.
		Assert.Contains("__txt_num  \"0/20\"", Game.Do("click " + D + "__go_user_detail/__btn_visit", "wait 2", "click " + Main + "__btn_friend", "show " + F));
		Game.NoErrors();
	}

	[Fact]
	public void VisitLikeOnceAndComeHomeUnchanged()
	{
		var b = Account(u => u.level = 20);
		int bId = Const.Session.userId;
		Account();
		Befriend(bId);
		var u = UserData.instance;
		// Snapshot of the home farm's save and HUD, compared after each return.
		string farm = u.save("USER_DATA_MODE_BUILD"), hud = Game.Do("show " + Main + "__rect_left_up");
		VisitFromCard(bId);
		// While visiting, the session's view id is the friend's id.
		Assert.Equal(bId, Const.Session.viewId);
		var main = Game.Do("show " + Main);
		Assert.Contains("__txt_nickname  \"农夫" + bId + "\"", main);
		Assert.Contains("__btn_goback", main);
		// A visit shows a back button and hides the lottery and storage.
		Assert.DoesNotContain("__btn_lottery", main);
		Assert.DoesNotContain("__rect_storage", main);
		Assert.Contains("2\n    Boat\n    Active", Game.Do("show Build/UIBoat"));   // level 20: two berths
		// Two clicks on the like button count as one like for the day.
		var good = Game.Do("click " + Main + "__go_right_down_friend/__btn_good", "click " + Main + "__go_right_down_friend/__btn_good",
			"show " + Main + "__go_right_down_friend");
		Assert.Contains("__txt_good  \"1\"\n  __img_gooded", good);
		Game.Do("wait 11", "click " + Main + "__go_right_up_friend/__btn_goback", "wait 2");   // a timed save ran on the friend's farm
		// After the return, the HUD and the farm save match the snapshots, so nothing from the
		// friend's farm was carried home.
		Assert.Equal(hud, Game.Do("show " + Main + "__rect_left_up"));
		Assert.Equal(farm, UserData.instance.save("USER_DATA_MODE_BUILD"));
		u = UserData.instance;
		u.gold += 500;   // earned since the last save: the strip's visit saves it first
		Game.Do("click " + Main + "__go_friend/__go_content/" + bId, "wait 2");   // from the strip: liked already today
		Assert.Contains("__txt_good  \"1\"\n  __img_gooded", Game.Do("show " + Main + "__go_right_down_friend"));
		Game.Do("wait 11", "click " + Main + "__go_right_up_friend/__btn_goback", "wait 2");
		// The gold raised before the visit survives the round trip.
		Assert.Equal(u.gold, UserData.instance.gold);
		Game.Login(b);   // the friend's farm, from its own files, saves and keeps the like
		Game.Do("wait 11");
		// The "sec" entry "2001" is itself a JSON string, so it is parsed a second time to read
		// "good".
		var saved = JsonMapper.ToObject(File.ReadAllText(Path.Combine(Game.ServerData, "user_" + bId + ".json")));
		Assert.Equal("1", JsonMapper.ToObject(saved["sec"]["2001"].ToString())["good"].ToString());
		Game.NoErrors();
	}

	[Fact]
	public void GuestbookPostsOnBothFarmsAndDeletes()
	{
		Account();
		int bId = Const.Session.userId;
		Account();
		const string G = D + "__go_guestbook/";
		// An empty post is refused with a tip.
		Game.Do("click " + Main + "__btn_sguestbook", "click " + G + "__btn_submit");
		Assert.Contains("\"您的内容不能为空。\"", Game.Do("show " + D + "__go_txt_tips"));
		var own = Game.Do("type " + G + "__txt_content 自己的留言", "click " + G + "__btn_submit", "show " + G + "__go_content");
		Assert.Contains("__txt_content2  \"自己的留言\"", own);
		Game.Do("click " + G + "__btn_close", "click " + Main + "__btn_friend");
		Search(bId.ToString());
		Game.Do("click " + D + "__go_user_detail/__btn_visit", "wait 2", "click " + Main + "__go_right_down_friend/__btn_guestbook");
		// Posts on the friend's guestbook, reached from the friend's panel during the visit.
		var theirs = Game.Do("type " + G + "__txt_content 你好", "click " + G + "__btn_submit", "show " + G + "__go_content");
		Assert.Contains("__txt_content2  \"你好\"", theirs);
		// Each farm has its own book, so the post on the home farm does not show here.
		Assert.DoesNotContain("自己的留言", theirs);
		// The second dump line is the first entry's node name, which is used as its id in the
		// delete path.
		var id = theirs.Split('\n')[1].Trim();
		Assert.DoesNotContain("你好", Game.Do("click " + G + "__go_content/" + id + "/__go_content2/__btn_del2", "show " + G + "__go_content"));
		Game.NoErrors();
	}

	[Fact]
	public void MailListsNewOnesAndOpensOneWithItsGold()
	{
		Account();
		const string M = D + "__go_email/";
		var list = Game.Do("click " + Main + "__btn_email", "show " + M);
		// A new account starts with mails 1 and 2, both marked new.
		Assert.Contains("1\n        __img_new\n        __txt_name  \"欢迎来到农场\"", list);
		Assert.Contains("2\n        __img_new\n        __txt_name  \"码头开放\"", list);
		var mail = Game.Do("click " + M + "__go_mail_list/__go_content/1", "show " + M + "__go_mail_content");
		Assert.Contains("__txt_content  \"亲爱的农场主，欢迎来到我们的农场！送上一点金币，祝您玩得开心。\"", mail);
		// Mail 1 carries 200 gold and a button to take it.
		Assert.Contains("num  \"200\"", mail);
		Assert.Contains("__btn_give", mail);
		Assert.DoesNotContain("__img_new", Game.Do("click " + M + "__go_mail_content/__btn_back", "show " + M));   // seen now
		Game.NoErrors();
	}

	[Fact]
	public void BoatsFromTheLotteryShowDocksAndLimit()
	{
		var a = Account();
		const string B = D + "__go_boat/";
		// No boats yet, with a limit of 2.
		Assert.Contains("__txt_num  \"0/2\"", Game.Do("click " + Main + "__btn_boat", "show " + B));
		// The boat button leads to the lottery, which draws, waits, collects and closes before the
		// boat list opens again.
		Game.Do("click " + B + "__btn_get_newBoat", "click " + D + "__go_lottery/__btn_submit2", "wait 5",
			"click " + D + "__go_lottery/__btn_submit", "click " + D + "__go_lottery/__btn_close", "click " + Main + "__btn_boat");
		var list = Game.Do("show " + B);   // ten draws fill the luck meter: the bound boat
		Assert.Contains("__txt_name  \"小木船\"", list);
		// The limit is still 2, and the count equals however many boats the draws gave.
		Assert.Contains("__txt_num  \"" + UserData.instance.BOAT.Count + "/2\"", list);
		// Displaying boat 1 changes its button text and puts a boat on the dock.
		Assert.Contains("__txt_display  \"取　消\"", Game.Do("click " + B + "__go_content/1/__btn_display", "show " + B + "__go_content/1"));
		Assert.Contains("boat", Game.Do("show Build/UIBoat/__go_boat"));
		// 16 diamonds pay for one dock and one limit purchase and leave 1. That is too few for
		// another, so the count stays 4 and the limit 3.
		UserData.instance.diamond = 16;
		Game.Do("click " + B + "__btn_count", "click " + D + "__go_tips/__btn_submit", "click " + B + "__btn_num", "click " + D + "__go_tips/__btn_submit");
		var bought = Game.Do("show " + B);
		Assert.Contains("__txt_count  \"4\"", bought);
		Assert.Contains("/3\"", bought);
		Game.Do("click " + B + "__btn_count", "click " + D + "__go_tips/__btn_submit");
		Assert.Contains("\"您的钻石不足\"", Game.Do("show " + D + "__go_txt_tips"));
		Assert.Equal(1, UserData.instance.diamond);
		Game.Login(a);   // the server kept the shown boat, the dock and the limit
		Assert.Contains("boat", Game.Do("show Build/UIBoat/__go_boat"));
		// BOAT_COUNT and BOAT_TOTAL come back from the server as 4 and 3.
		Assert.Equal((4, 3), (UserData.instance.BOAT_COUNT, UserData.instance.BOAT_TOTAL));
		Game.NoErrors();
	}

	[Fact]
	public void BerthsUnlockByLevelDockTakeBackAndExpel()
	{
		// The friend's level 20 opens both berths. Level 10 leaves the home farm's berth 2 locked.
		var b = Account(u => u.level = 20);
		int bId = Const.Session.userId;
		Account(u => u.level = 10);
		Befriend(bId);
		// Gives the home account boat 101, so it has a boat to dock.
		UIBoat.instance.addBoat(101);
		Game.Do("wait 1");
		Assert.Contains("\"20级解锁\"", Game.Do("click Build/UIBoat/2", "show " + D + "__go_txt_tips"));
		// The home farm's berth 1 is empty, so tapping it gives a tip.
		Assert.Contains("\"还没有好友来停船呀！\"", Game.Do("click Build/UIBoat/1", "show " + D + "__go_txt_tips"));
		VisitFromCard(bId);
		const string Dock = "click Build/UIBoat/2", Boat1 = "click " + D + "__go_boat/__go_content/1";
		// On the friend's farm, berth 2 takes the home account's boat 1.
		Assert.Contains("boat", Game.Do(Dock, Boat1, "show Build/UIBoat/2/Boat"));
		Assert.Contains("__btn_takeback", Game.Do(Dock, "show " + D + "__go_boatberth"));
		// Take back empties the berth again. The boat is then docked once more for the friend to
		// find.
		Assert.DoesNotContain("boat", Game.Do("click " + D + "__go_boatberth/__btn_takeback", "wait 2", "show Build/UIBoat/2/Boat"));
		Game.Do(Dock, Boat1);
		Game.Login(b);   // the friend sees the boat at home and sends it away
		Assert.Contains("boat", Game.Do("show Build/UIBoat/2/Boat"));
		UIBoat.instance.addBoat(101);   // showing a boat of the friend's own draws the berths again
		// Displays the friend's own boat 1 and closes the boat dialog.
		Game.Do("wait 1", "click " + Main + "__btn_boat", Boat1 + "/__btn_display", "click " + D + "__go_boat/__btn_close");
		var berth = Game.Do("click Build/UIBoat/2", "show " + D + "__go_boatberth");
		Assert.Contains("__txt_name  \"小木船\"", berth);
		// The berth shows the visitor's boat name and an expel button.
		Assert.Contains("__btn_expel", berth);
		Assert.DoesNotContain("boat", Game.Do("click " + D + "__go_boatberth/__btn_expel", "wait 2", "show Build/UIBoat/2/Boat"));
		// Expelling clears berth 2's userId to 0.
		Assert.Equal(0, int.Parse(UserData.instance.BERTH["2"]["userId"].ToString()));
		Game.NoErrors();
	}
}
