/*
 * Walks a fresh account through the main farm screen: HUD numbers and the profile card, the
 * first-login nickname box, buying and moving buildings with the move bar, opening land and the
 * bridge, coal ghosts, the HUD buttons and the sound toggle. Each step is a Game.Do command, and
 * results are read from the "show" dumps, the UserData singleton and its save strings, and the
 * collections of the Adorn singleton. Gold and diamond checks follow from the new account's 1000
 * gold and the prices asserted along the way.
 */
using System.Linq;
using UnityEngine;
using DG.Tweening;
using Xunit;

public class FarmTests
{
	/// <summary>
	/// Path prefixes shared by the tests: the dialog root and the HUD's top-left panel.
	/// </summary>
	const string Dialog = "Canvas/UIDialog/", Hud = "Canvas/UIMain/__rect_left_up";

	[Fact]
	public void HudShowsTheAccountAndTheInfoButtonItsProfileCard()
	{
		// With exp 15 of 30 the slider fill reads 0.50. Happiness is shown with a % sign, and the
		// default nickname is a fixed prefix followed by the user id.
		Game.Farm(u => { u.level = 3; u.exp = 15; u.gold = 4321; u.diamond = 12; u.happy = 45; u.workerCount = 3; });
		var hud = Game.Do("show " + Hud);
		foreach (var s in new[] { "__txt_lv  \"3\"", "__txt_exp_next  \"15\"", "__txt_exp_full  \"30\"", "__img_exp_slider  fill 0.50",
			"__txt_gold  \"4321\"", "__txt_diamond  \"12\"", "__txt_happy  \"45%\"", "__txt_role_num  \"3\"", "__txt_nickname  \"农夫" + UserData.instance.userId })
			Assert.Contains(s, hud);
		var card = Game.Do("click Canvas/UIMain/__btn_info", "show " + Dialog + "__go_info");
		Assert.Contains("__txt_userId  \"" + UserData.instance.userId + "\"", card);
		Assert.Contains("__txt_lv  \"3\"", card);
		Assert.Contains("__txt_happy  \"45%\"", card);
		Assert.Contains("__txt_complete  \"26\"", card); // six plots (1) and the shop (20)
		Game.Do("click " + Dialog + "__go_info/__btn_close");
		Assert.DoesNotContain("__go_info", Game.Do("show Canvas/UIDialog"));
		Game.NoErrors();
	}

	[Fact]
	public void FirstEntryAsksForANicknameThatNoOtherAccountHas()
	{
		const string box = Dialog + "__go_set_nickname/";
		// The new account has no nickname yet, so the nickname box opens at entry.
		Game.Login();
		// Submitting an empty name is refused with a tip.
		Game.Do("click " + box + "__btn_submit");
		Assert.Contains("需要输入一个响亮的昵称哟！", Game.Do("show " + Dialog + "__go_txt_tips"));
		Game.Do("click " + box + "__btn_gender2", "type " + box + "__txt_nickname 岛主阿花", "click " + box + "__btn_submit");
		Assert.Contains("__txt_nickname  \"岛主阿花\"", Game.Do("show " + Hud));
		Assert.DoesNotContain("__go_set_nickname", Game.Do("show Canvas/UIDialog"));
		// Gender button 2 stores gender 2, and a successful submit sets firstLogin to non-zero.
		Assert.Equal(2, UserData.instance.gender);
		Assert.NotEqual(0, UserData.instance.firstLogin);
		// A second new account tries the name the first one took. The server refuses it, and the
		// nickname stays empty.
		Game.Login();
		Game.Do("type " + box + "__txt_nickname 岛主阿花", "click " + box + "__btn_submit");
		Assert.Contains("这个响亮的昵称已经被别人使用啦！", Game.Do("show " + Dialog + "__go_txt_tips"));
		Assert.Equal("", UserData.instance.nickname);
		Game.NoErrors();
	}

	[Fact]
	public void ABuildingFromTheShopIsPlacedPaidOrCancelled()
	{
		Game.Farm(u => u.level = 3);
		const string bar = "Build/__ui_move_bar/";
		// Opens the shop on tab Menu04 and picks item 4001, which brings up the move bar.
		Game.Do("click Canvas/UIMain/__btn_shop", "click " + Dialog + "__go_shop/__tr_toggle_group/Menu04", "click " + Dialog + "__go_shop/__go_content/4001");
		// it comes out on the camera's cell, over a plot
		Assert.Contains("该位置无法放置物体", Game.Do("click " + bar + "__btn_submit", "show " + Dialog + "__go_txt_tips"));
		Assert.DoesNotContain("\"-1\"", UserData.instance.save(UserData.M_BUILD));   // the save holds no unpaid building
		Assert.Contains("该位置无法放置物体", Game.Do("swipecell 23 9 29 16 0.1", "click " + bar + "__btn_submit", "show " + Dialog + "__go_txt_tips"));   // over the river
		// Refused placements cost nothing: gold is still the starting 1000.
		Assert.Equal(1000, UserData.instance.gold);
		// The building is dropped at 29,13, rotated and confirmed. It is stored as record "8" at
		// 28,12 with angle 2, and it costs 200 gold.
		Game.Do("swipecell 29 16 29 13 0.1", "click " + bar + "__btn_rotate", "click " + bar + "__btn_submit");
		var b = UserData.instance.BUILD["8"];
		Assert.Equal((4001, 28, 12, 2), (b.staticId, b.x, b.y, b.angle));
		Assert.Contains("__txt_gold  \"800\"", Game.Do("show " + Hud));
		Assert.Contains("mianbaofang(Clone)  cell 28,12", Game.Do("show Build"));
		// Cancelling the second purchase (4002) returns to the shop. No building, no "-1" record
		// and no charge remain.
		Game.Do("click Canvas/UIMain/__btn_shop", "click " + Dialog + "__go_shop/__go_content/4002", "click " + bar + "__btn_cancel");
		Assert.Contains("__go_shop", Game.Do("show Canvas/UIDialog"));
		Assert.DoesNotContain("siliaochang", Game.Do("show Build"));
		Assert.False(UserData.instance.BUILD.ContainsKey("-1"));
		Assert.Equal(800, UserData.instance.gold);
		Game.NoErrors();
	}

	[Fact]
	public void ALongPressMovesABuildingThatConfirmKeepsAndCancelRestores()
	{
		Game.Farm();
		const string bar = "Build/__ui_move_bar/";
		// A 1 s swipe acts as a long press: it picks up the plot at 18,6 and carries it to 28,12
		// with the move bar open.
		Game.Do("swipecell 18 6 28 12 1");
		Assert.Contains("__btn_submit", Game.Do("show " + bar.TrimEnd('/')));
		Game.Do("click " + bar + "__btn_submit");
		Assert.Contains("plant_nongtian-x18y6  cell 28,12", Game.Do("show Build"));
		Game.Do("swipecell 20 6 22 6 1");
		// The plot at 22,6 already holds that cell, so the move from 20,6 is refused.
		Assert.Contains("该位置无法放置物体", Game.Do("click " + bar + "__btn_submit", "show " + Dialog + "__go_txt_tips"));
		Assert.Contains("|20|6|", UserData.instance.save(UserData.M_BUILD));   // the save holds the confirmed cell
		Game.Do("click " + bar + "__btn_cancel");
		// Cancel puts the plot back on its confirmed cell and closes the bar.
		Assert.Contains("plant_nongtian-x20y6  cell 20,6", Game.Do("show Build"));
		Assert.Contains("error: Build/__ui_move_bar is not active", Game.Do("show " + bar.TrimEnd('/')));
		Game.Do("swipecell 22 6 22 6 1", "click " + bar + "__btn_submit");   // a new move on the cell where the last one ended
		// Confirming in place is accepted, so the bar closes.
		Assert.Contains("error: Build/__ui_move_bar is not active", Game.Do("show " + bar.TrimEnd('/')));
		Game.NoErrors();
	}

	[Fact]
	public void LandOpensAtLevel5ForGoldAndClearsAfterItsTimeOrForDiamonds()
	{
		// Level 4 is one short of the land's level 5. 1200 gold covers the first land's 500 but
		// not the next one's 1000 once 500 is paid.
		Game.Farm(u => { u.level = 4; u.gold = 1200; });
		string tips = "show " + Dialog + "__go_txt_tips", extend = Dialog + "__go_tips_extend/";
		// a finger that pans the map sideways (the camera moves along x only) over the land is no tap
		Build.instance.__go_camera.transform.DOLocalMove(Build.instance.__go_camera.transform.localPosition + new Vector3(20, 0, 0), 0.1f);
		Assert.DoesNotContain("需要达到5级解锁", Game.Do("tapcell 0 0", tips));
		Assert.Contains("需要达到5级解锁", Game.Do("tapcell 0 0", tips));
		UserData.instance.level = 5;
		// Raising the level directly on UserData is enough for the next tap to offer the land for
		// 500 gold.
		Assert.Contains("500金币", Game.Do("tapcell 0 0", "show " + extend + "__txt_tips"));
		Game.Do("click " + extend + "__btn_submit");
		// 1200 - 500 = 700.
		Assert.Contains("__txt_gold  \"700\"", Game.Do("show " + Hud));
		// Paying turns the first obstruct entry into a string that starts "a|1|3|".
		Assert.StartsWith("a|1|3|", UserData.instance.obstruct[0].ToString());
		// the next land costs 1000
		Assert.Contains("金币不足", Game.Do("tapcell 4 0", "click " + extend + "__btn_submit", tips));
		// Tapping the paid land at 0,1 opens the speed-up dialog for it.
		Game.Do("click " + extend + "__btn_close", "tapcell 0 1", "click " + Dialog + "__go_speed_up/__btn_submit");
		Assert.Contains("__txt_submit1  \"20\"", Game.Do("show " + Dialog + "__go_speed_up_confirm"));
		Game.Do("click " + Dialog + "__go_speed_up_confirm/__btn_submit1");
		// The one-land option costs 20 diamonds, leaving 30.
		Assert.Equal(30, UserData.instance.diamond);
		// Clearing the land changes entry 0 to "a|1|0|…", opens entry 1 as "a|2|1|0" and removes
		// the lawn at x0y0.
		Assert.StartsWith("a|1|0|", UserData.instance.obstruct[0].ToString());
		Assert.Equal("a|2|1|0", UserData.instance.obstruct[1].ToString());
		Assert.False(Adorn.instance.lawn.ContainsKey("x0y0"));
		// a land paid five hours ago clears on the clock
		UserData.instance.obstruct[10] = "c|1|3|" + (Util.dt2time() - 18000);
		Game.Do("wait 2");
		// Entries 10 and 11 go through the same change as entries 0 and 1 did for diamonds.
		Assert.StartsWith("c|1|0|", UserData.instance.obstruct[10].ToString());
		Assert.Equal("c|2|1|0", UserData.instance.obstruct[11].ToString());
		Game.NoErrors();
	}

	[Fact]
	public void TheBridgeOpensAtLevel20For500000Gold()
	{
		// Level 19 is one short of the bridge. 500100 gold leaves 100 after the 500000 price.
		Game.Farm(u => { u.level = 19; u.gold = 500100; });
		Assert.Contains("需要达到20级解锁", Game.Do("tapcell 18 17", "show " + Dialog + "__go_txt_tips"));
		// While the bridge is closed, the land across it at 0,21 opens no extend dialog.
		Assert.DoesNotContain("__go_tips_extend", Game.Do("tapcell 0 21", "show Canvas/UIDialog"));
		UserData.instance.level = 20;
		Assert.Contains("500000金币", Game.Do("tapcell 18 18", "show " + Dialog + "__go_tips_extend"));
		Game.Do("click " + Dialog + "__go_tips_extend/__btn_submit");
		// Paying sets the bridge status to "2" and empties the Adorn collection for the bridge.
		Assert.Equal("2", UserData.instance.bridge["status"].ToString());
		Assert.Contains("__txt_gold  \"100\"", Game.Do("show " + Hud));
		Assert.Empty(Adorn.instance.bridge);
		// the land across the bridge now answers
		Assert.Contains("500金币", Game.Do("tapcell 0 21", "show " + Dialog + "__go_tips_extend"));
		Game.NoErrors();
	}

	[Fact]
	public void CoalGhostsAppearOverTimeAndATapGivesExp()
	{
		Game.Farm();
		// Waits up to 30 s, one second at a time, and stops as soon as a ghost appears. If none
		// came, indexing [0] fails the test.
		for (int i = 0; i < 30 && Adorn.instance.coalGhost.Count == 0; i++) Game.Do("wait 1");
		var ghost = Adorn.instance.coalGhost[0];
		Vector2 at = ghost.position;
		Assert.Contains("__go_ghost(Clone)  cell " + at.x + "," + at.y, Game.Do("show Build/Adorn"));
		// A tap on the ghost's cell, followed by 3 s, gives 1 exp and removes that ghost from the
		// collection.
		Game.Do("tapcell " + at.x + " " + at.y, "wait 3");
		Assert.Contains("__txt_exp_next  \"1\"", Game.Do("show " + Hud));
		Assert.DoesNotContain(ghost, Adorn.instance.coalGhost);
		Game.NoErrors();
	}

	[Fact]
	public void EveryHudButtonOpensItsDialogAndTheSoundButtonMutesTheGame()
	{
		Game.Farm();
		// Pairs of HUD button suffix and dialog suffix. Several differ: player opens role, order
		// opens main_store, and sguestbook opens guestbook.
		foreach (var (button, dialog) in new[] { ("info", "info"), ("player", "role"), ("task", "task"), ("order", "main_store"), ("notice", "notice"),
			("role", "role"), ("shop", "shop"), ("boat", "boat"), ("friend", "friend"), ("setting", "setting"), ("lottery", "lottery"),
			("email", "email"), ("sguestbook", "guestbook"), ("giftcode", "giftcode") })
		{
			Assert.Contains("__go_" + dialog, Game.Do("click Canvas/UIMain/__btn_" + button, "show Canvas/UIDialog"));
			// The close click must give no output at all.
			Assert.Equal("", Game.Do("click " + Dialog + "__go_" + dialog + "/__btn_close"));
			Assert.DoesNotContain("__go_", Game.Do("show Canvas/UIDialog"));
		}
		// The pay button only shows a tip. No pay dialog opens, and the tip is gone after 1 s.
		Assert.Contains("充值暂未开启", Game.Do("click Canvas/UIMain/__btn_pay", "show Canvas/UIDialog"));
		Assert.DoesNotContain("__go_pay", Game.Do("show Canvas/UIDialog"));
		Assert.DoesNotContain("__go_txt_tips", Game.Do("wait 1", "show Canvas/UIDialog"));
		// Counts the lines of Game.Errors that start with "sound:".
		int Sounds() => Game.Errors.Split('\n').Count(l => l.StartsWith("sound:"));
		Game.Do("click Canvas/UIMain/__btn_setting", "click " + Dialog + "__go_setting/__btn_sound");
		Assert.True(Sound.isPause);
		// n is taken after muting. While paused, opening and closing dialogs must add no "sound:"
		// lines.
		int n = Sounds();
		Game.Do("click " + Dialog + "__go_setting/__btn_close", "click Canvas/UIMain/__btn_shop", "click " + Dialog + "__go_shop/__btn_close", "click Canvas/UIMain/__btn_setting");
		Assert.Equal(n, Sounds());
		Game.Do("click " + Dialog + "__go_setting/__btn_sound", "click " + Dialog + "__go_setting/__btn_close");
		Assert.False(Sound.isPause);
		// Unmuting adds exactly one "sound:" line.
		Assert.Equal(n + 1, Sounds());
		Game.NoErrors();
	}
}
