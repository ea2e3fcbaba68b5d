/*
 * Tests tasks, level-up, lottery, gift codes and worker styles on a farm prepared through
 * Game.Farm, which applies a change to the player's data, saves it and reloads the farm. Each test
 * then types clicks and reads back dialog dumps with "show", checking both the shown text and the
 * matching UserData fields (gold, diamonds, items, roles, orders). The field checks pin down when
 * a reward is credited: some only when their dialog is closed, others at once.
 */
using System.Linq;
using System.Text.RegularExpressions;
using LitJson;
using Xunit;

// J25-J29: tasks, level-up, lottery, gift code, worker style.
public class ProgressTests
{
	/// <summary>
	/// Hud is the top-left panel whose dump carries the level and gold texts.
	/// </summary>
	const string D = "Canvas/UIDialog/", Hud = "Canvas/UIMain/__rect_left_up";

	// Wheat sown on the first plot (18,6) a minute ago: ripe at the farm's next timer pass.
	static void Sown(UserData u)
	{
		// Building "1" is the first plot; the fields are set before Game.Farm saves, so the
		// reloaded farm starts with the crop in the ground.
		var p = u.BUILD["1"];
		p.status = 3;
		p.args1 = 1001;
		// Sixty seconds in the past, so the crop's end time has already gone by when the farm
		// loads.
		p.etime = Util.dt2time() - 60;
	}

	[Fact]
	public void HarvestMovesTheTaskAndItsRewardLands()
	{
		Game.Farm(Sown);
		var u = UserData.instance;
		// Opening the task list and dumping its content in one Game.Do gives the whole list as one
		// string.
		var list = Game.Do("click Canvas/UIMain/__btn_task", "show " + D + "__go_task/__go_content");
		Assert.Contains("收获小麦（0/2）", list);
		Assert.Contains("每日收获（0/10）", list);
		Assert.DoesNotContain("建造面包房", list);   // a level-2 task
		Assert.DoesNotContain("__btn_give", list);
		// Closing the list and tapping the plot harvests the ripe wheat; the HUD then carries the
		// new-task marker.
		Assert.Contains("__go_task_new", Game.Do("click " + D + "__go_task/__btn_close", "tapcell 18 6", "show Canvas/UIMain"));
		Game.Do("click Canvas/UIMain/__btn_task");
		list = Game.Do("show " + D + "__go_task/__go_content");
		// The harvest counted 2 towards both the wheat task and the daily harvest task.
		Assert.Contains("收获小麦（2/2）", list);
		Assert.Contains("每日收获（2/10）", list);
		var reward = Game.Do("click " + D + "__go_task/__go_content/收获小麦/__btn_give", "show " + D + "__go_reward");
		// The reward rows are matched in this order; [\s\S]* lets any other dump lines sit between
		// them.
		Assert.Matches("num  \"10\"\\s+name  \"经验\"[\\s\\S]*num  \"20\"\\s+name  \"金币\"[\\s\\S]*num  \"1\"\\s+name  \"钻石\"[\\s\\S]*num  \"1\"\\s+name  \"木板\"", reward);
		// Still the starting 1000: the reward dialog is open but not yet submitted.
		Assert.Equal(1000, u.gold);   // credited when the dialog closes
		Game.Do("click " + D + "__go_reward/__btn_submit");
		// Gold 1000 + 20 from the task + 40 from the level-up = 1060; diamonds 50 + 1 + 1 = 52;
		// one of item 3001; level 2.
		Assert.Equal((1000 + 20 + 40, 50 + 1 + 1, 1, 2), (u.gold, u.diamond, u.itemNum(3001), u.level));   // exp 1+10 passes level 1 (+40 gold, +1 diamond)
		list = Game.Do("show " + D + "__go_task/__go_content");
		Assert.DoesNotContain("收获小麦", list);
		Assert.Contains("建造面包房（0/1）", list);
		// Task id 101 stays recorded as complete, which keeps it out of later lists.
		Assert.Contains(101, u.TASK_COMPLETE);
		// Set while the level-up dialog is still open, so the next reopen builds the list with the
		// daily task ready to claim.
		u.SetEvent(Task.TAG_COLLECT, 1001, 8);   // the daily task done and claimed: gone for today, back the next day
		string[] reopen = { "click " + D + "__go_task/__btn_close", "click Canvas/UIMain/__btn_task" };
		Game.Do("click " + D + "__go_levelup/__btn_close");
		Game.Do(reopen);
		// Claim and submit in one go; the reopened list no longer shows the daily task.
		Assert.DoesNotContain("每日收获", Game.Do("click " + D + "__go_task/__go_content/每日收获/__btn_give", "click " + D + "__go_reward/__btn_submit", "show " + D + "__go_task/__go_content"));
		// An older date makes the next opening rebuild the list, bringing the daily task back with
		// its count reset.
		u.TASK_TADAY = "2000-1-1";   // the list was last made on an earlier day
		// Append returns a new sequence, so reopen itself stays two commands long.
		Assert.Contains("每日收获（0/10）", Game.Do(reopen.Append("show " + D + "__go_task/__go_content").ToArray()));
		Game.NoErrors();
	}

	[Fact]
	public void ExpPastTheLevelOpensLevelUpAndBringsOrders()
	{
		// exp 9 puts the account one short of level 2; the harvest's 1 exp completes it.
		Game.Farm(u => { Sown(u); u.exp = 9; });
		var u = UserData.instance;
		Assert.Empty(u.ORDER);
		Game.Do("tapcell 18 6");
		var up = Game.Do("show " + D + "__go_levelup");
		Assert.Contains("\"恭喜你等级提升到2!\"", up);
		Assert.Contains("\"2级开启新功能\"", up);
		Assert.Contains("name  \"面包房\"", up);
		Assert.Contains("name  \"面包\"", up);
		Assert.Contains("__txt_lv  \"2\"", Game.Do("show " + Hud));
		// Exp starts over at 0; gold 1000 + 40 and diamonds 50 + 1 from the level-up; wheat 6 + 2
		// harvested + 5 from the level-up = 13.
		Assert.Equal((0, 1040, 51, 6 + 2 + 5), (u.exp, u.gold, u.diamond, u.itemNum(1001)));
		// Orders are made only at the level-up: the list was empty before the tap.
		Assert.Equal(3, u.ORDER.Count);   // master 1: 2*1+1 customers
		// Customers walk in only after the dialog closes and a few seconds pass, hence the wait
		// before dumping Build/Order.
		Game.Do("click " + D + "__go_levelup/__btn_close", "wait 5");
		Assert.Contains("skin:xfz_", Game.Do("show Build/Order"));
		Game.NoErrors();
	}

	/// <summary>
	/// Counts prize cards with the given name, since each card's dump has one Name line.
	/// </summary>
	static int Cards(string shown, string name) => Regex.Matches(shown, "Name  \"" + name + "\"").Count;

	[Fact]
	public void LotteryDrawsChargeLuckBindsAndPrizesLand()
	{
		// Diamond-lottery luck at 40 with a bar of 50, so a single diamond draw (+10) fills it;
		// one like pays for exactly one like-draw.
		Game.Farm(u => { u.lotteryLuck[2] = 40; u.good = 1; });
		var u = UserData.instance;
		const string L = D + "__go_lottery/";
		var shown = Game.Do("click Canvas/UIMain/__btn_lottery", "show " + L.TrimEnd('/'));
		Assert.Contains("txt  \"金币抽奖\"", shown);
		Assert.Contains("txt  \"钻石抽奖\"", shown);
		Assert.Contains("txt  \"点赞抽奖\"", shown);
		Assert.Contains("__txt_price2  \"900\"", shown);
		Assert.Contains("__txt_name  \"小木船\"", shown);
		// diamonds: ×10 costs 90 (short), ×1 costs 10 and fills the luck (40+10 of 50): the bound boat comes
		shown = Game.Do("click " + L + "__go_label1", "click " + L + "__btn_submit2", "show " + D + "__go_txt_tips");
		Assert.Contains("您的钻石不足", shown);
		// The ×1 draw costs 10 diamonds and fills luck to 50, which gives the bound boat and
		// resets the bar to 0.
		shown = Game.Do("click " + L + "__btn_submit1", "show " + L + "__tran_content", "show " + L + "__txt_luck");
		Assert.Equal(1, Cards(shown, "渔船"));
		Assert.Contains("\"0/50\"", shown);
		Assert.Equal(50 - 10, u.diamond);
		// The boat is checked in the player's boats by its boatId, not only on screen.
		Assert.Contains(u.BOAT.Values, b => (int)b["boatId"] == 102);   // op 9010
		// likes: ×1 costs 1, ×10 costs 9 (short)
		shown = Game.Do("click " + L + "__btn_submit", "click " + L + "__go_label2", "click " + L + "__btn_submit1", "click " + L + "__btn_submit",
			"click " + L + "__btn_submit2", "show " + D + "__go_txt_tips");
		Assert.Contains("您的赞数不足", shown);
		Assert.Equal(0, u.good);
		// gold ×10: 900, ten prizes, luck 10×10 of 100; then short
		Game.Do("click " + L + "__go_label0");
		// Gold is taken 900 lower in advance, so after the ×10 gold draw only the prizes explain
		// any difference.
		var before = (u.gold - 900, u.itemNum(1001), u.itemNum(3001));
		shown = Game.Do("click " + L + "__btn_submit2", "wait 3", "show " + L + "__tran_content", "show " + L + "__txt_luck");
		Assert.Equal(10, Regex.Matches(shown, "Name  ").Count);
		Assert.Contains("\"0/100\"", shown);
		// Each gold card adds 50 gold, each wheat card 5 wheat and each item-3001 card one item;
		// with two gold cards the expected gold is before + 100.
		Assert.Equal((before.Item1 + 50 * Cards(shown, "金币"), before.Item2 + 5 * Cards(shown, "小麦"), before.Item3 + Cards(shown, "木板")),
			(u.gold, u.itemNum(1001), u.itemNum(3001)));
		// Diamonds start from 40 (50 minus the ×1 draw) and each diamond card adds 2; each like
		// card adds one like to the zero left.
		Assert.Equal((40 + 2 * Cards(shown, "钻石"), Cards(shown, "赞")), (u.diamond, u.good));
		// The role is owned exactly when a warrior card came up, so the check holds whichever
		// prizes were drawn.
		Assert.Equal(Cards(shown, "战士") > 0, u.ROLE.ContainsKey(101));
		// Another ×10 needs 900 gold, which the account no longer has.
		shown = Game.Do("click " + L + "__btn_submit", "click " + L + "__btn_submit2", "show " + D + "__go_txt_tips");
		Assert.Contains("您的金币不足", shown);
		Game.NoErrors();
	}

	[Fact]
	public void GiftCodeGivesItsRewardOnce()
	{
		Game.Farm();
		var u = UserData.instance;
		const string G = D + "__go_giftcode/";
		// Each call reopens the gift-code panel, types the code (none at all for the empty
		// string), submits and dumps the whole dialog layer.
		string Redeem(string code) => Game.Do("click Canvas/UIMain/__btn_giftcode", "type " + G + "__ipt_code " + code, "click " + G + "__btn_submit", "show " + D.TrimEnd('/'));
		Assert.Contains("\"请输入电子卷。\"", Redeem(""));
		var shown = Redeem("NEWFARM");
		// A valid code closes its panel and shows the reward; gold and diamonds are credited
		// before the reward dialog closes.
		Assert.Matches("num  \"500\"\\s+name  \"金币\"[\\s\\S]*num  \"10\"\\s+name  \"钻石\"", shown);
		Assert.DoesNotContain("__go_giftcode", shown);
		Assert.Equal((1500, 60), (u.gold, u.diamond));
		Game.Do("click " + D + "__go_reward/__btn_submit");
		// Reusing, an expired code and an unknown code each give their own tip and leave gold and
		// diamonds at 1500 and 60.
		Assert.Contains("\"您输入的电子券使用\"", Redeem("NEWFARM"));
		Assert.Contains("\"您输入的电子券已过期\"", Redeem("SPRING2015"));
		Assert.Contains("\"您输入的电子券不存在\"", Redeem("NOSUCHCODE"));
		Assert.Equal((1500, 60), (u.gold, u.diamond));
		Game.NoErrors();
	}

	[Fact]
	public void PickingAnOwnedStyleChangesTheLook()
	{
		Game.Farm(u =>
		{
			// Role 101 owned, so its card is unlocked.
			u.ROLE[101] = JsonMapper.ToObject("{\"status\":0,\"view\":1,\"etime\":0,\"atime\":0}");
			// A bakery is added so a worker skin can also be seen inside a building after the
			// change.
			Game.Build(u, "4001|1|0|28|10|1|0|3|{\"learn\":[],\"work\":[],\"complete\":[],\"helper\":[]}|0");
		});
		const string R = D + "__go_role/__go_content/";
		Game.Do("click Canvas/UIMain/__btn_role");
		string Card(string id) => Game.Do("show " + R + id);
		Assert.Contains("\"打工仔\"", Card("100"));
		Assert.Contains("__img_selected", Card("100"));
		Assert.Contains("\"战士\"", Card("101"));
		Assert.DoesNotContain("__img_lock", Card("101"));
		Assert.Contains("\"学生\"", Card("102"));
		Assert.Contains("__img_lock", Card("102"));
		Assert.Contains("__img_lock", Card("103"));
		// A locked card cannot be picked: roleStyle stays at the default 100 and workers keep skin
		// 01.
		Game.Do("click " + R + "102");   // locked
		Assert.Equal(100, UserData.instance.roleStyle);
		Assert.Contains("skin:01", Game.Do("show Build/Worker"));
		Game.Do("click " + R + "101");
		Assert.Equal(101, UserData.instance.roleStyle);
		// The worker dump must hold two skin-02 matches after the pick, not just one.
		Assert.Equal(2, Regex.Matches(Game.Do("show Build/Worker"), "skin:02").Count);
		// The worker inside the bakery takes the new look too.
		Assert.Contains("skin:02", Game.Do("show Build/mianbaofang(Clone)"));
		Game.NoErrors();
	}
}
