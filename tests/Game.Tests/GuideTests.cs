/*
 * Walks a new account through the whole tutorial as one ordered table of rows, each holding the
 * commands to type, the tutorial step expected afterwards and a text the guide must then show.
 * Rows depend on each other: each starts from the farm, dialogs and step the previous row left. A
 * command equal to the restart marker saves the player's data and logs in again on the same data
 * folder, so the step must survive a reload mid-tutorial. Every other command must print nothing.
 * After the last row the guide must stay hidden and stderr must hold no exception.
 */
using Xunit;

// J30: the tutorial walked by a new account as the helper and the pointer ask, from step 0 to 100, with the
// step-backs of a bubble, a speed-up and a factory left too early, a stray tap and two restarts (on a dialogue
// step and on a waiting one). T presses the helper's text box.
public class GuideTests
{
	[Fact]
	public void ANewAccountWalksTheTutorialToItsEnd()
	{
		Game.Login();
		// Kept so that a restart logs in again on this same folder and reads back the saved
		// progress, rather than starting a new account.
		string dir = UnityEngine.EngineHost.PersistentDataPath;
		// D, F and Give are path prefixes that rows extend with a child name; Give ends with a
		// slash so the task's name and its give button can follow.
		const string Restart = "restart", T = "click Guide/__go_txt", D = "click Canvas/UIDialog/", F = "click Canvas/Factory/", Shop = "click Canvas/UIMain/__btn_shop",
			Speed = D + "__go_speed_up/__btn_submit", Task = "click Canvas/UIMain/__btn_task", Give = D + "__go_task/__go_content/", Reward = D + "__go_reward/__btn_submit";
		// Rows run in this order and cannot be reordered: the step numbers are checked after each
		// row's commands, and a row whose step is lower than the previous one checks a step-back
		// (closing a bubble, a dialog or a factory too early).
		foreach (var (commands, step, shows) in new (string[], int, string)[] {
			(new[] { "type Canvas/UIDialog/__go_set_nickname/__txt_nickname 小明", D + "__go_set_nickname/__btn_submit" }, 1001, "\"嗨，亲爱的小明先生，欢迎来到龙猫岛！\""),
			(new[] { T, T }, 2, "__st_arrow  on plant_nongtian-x18y6"),
			(new[] { "tapcell 20 6", "tapcell 12 12" }, 2, "__st_arrow"),   // the bubble closed: reset
			(new[] { "tapcell 18 6", "dragcell Canvas/Bubble/__go_content0/Item1 18 6", Restart }, 1003, "\"就是这样，比想象中的简单多了吧~\""),
			(new[] { T, T, "tapcell 18 6", Speed }, 6, "__ui_arrow"),
			(new[] { D + "__go_speed_up_confirm/__btn_close" }, 4, "__st_arrow  on plant_nongtian-x18y6"),   // closeDialog
			(new[] { "tapcell 18 6", Speed, D + "__go_speed_up_confirm/__btn_submit2", "tapcell 18 6" }, 1005, "时间就是金钱"),
			(new[] { T, T, Restart, Task, Give + "收获小麦/__btn_give", Reward, D + "__go_levelup/__btn_close" }, 1007, "打开商城"),
			(new[] { T, Shop, D + "__go_shop/__tr_toggle_group/Menu04", D + "__go_shop/__go_content/4001", "swipecell 22 8 28 12 0.1", "click Build/__ui_move_bar/__btn_submit" }, 1008, "面包房瞧起来"),
			(new[] { T, T }, 10, "__st_arrow  on mianbaofang(Clone)"),
			(new[] { "tapcell 29 13", F + "__btn_close" }, 10, "__st_arrow"),   // CloseFactory
			(new[] { "tapcell 29 13", F + "__go_list/1006" }, 12, "__ui_arrow"),
			(new[] { F + "__go_detail/__btn_dowork" }, 1010, "面包就开始烘焙了"),
			(new[] { T, T, F + "__go_rank/__btn_speed", D + "__go_speed_up_confirm/__btn_submit1" }, 1012, "面包生产好啦"),
			(new[] { T, "tapcell 29 13" }, 1701, "__go_guide\n__ui_guide"),   // on when level 3 is reached
			(new[] { Task, Give + "建造面包房/__btn_give", Reward, Give + "烘焙面包/__btn_give", Reward, D + "__go_levelup/__btn_close" }, 1013, "又解锁了什么新的农作物"),
			(new[] { T, T, "tapcell 18 6" }, 18, "__ui_hand"),
			(new[] { "dragcell Canvas/Bubble/__go_content1/Item2 18 6", T, T, "tapcell 18 6", Speed, D + "__go_speed_up_confirm/__btn_submit2", "tapcell 18 6" }, 1017, "玉米很重要"),
			(new[] { T, T, Shop, D + "__go_shop/__tr_toggle_group/Menu04", D + "__go_shop/__go_content/4002", "swipecell 19 7 28 8 0.1", "click Build/__ui_move_bar/__btn_submit" }, 1019, "饲料厂真的是"),
			(new[] { T, T, "tapcell 29 9", F + "__go_list/1019", F + "__go_detail/__btn_dowork", F + "__go_rank/__btn_speed", D + "__go_speed_up_confirm/__btn_submit1", "tapcell 29 9" }, 1021, "有了鸡饲料"),
			(new[] { T, T, Shop, D + "__go_shop/__tr_toggle_group/Menu03", D + "__go_shop/__go_content/3001", "swipecell 19 7 22 11 0.1", "click Build/__ui_move_bar/__btn_submit" }, 1023, "庄园的味道"),
			(new[] { T, T, Shop, D + "__go_shop/__tr_toggle_group/Menu03", D + "__go_shop/__go_content/3002", D + "__go_buy_confirm/__btn_submit" }, 1025, "这只鸡这么健康"),
			(new[] { T, T, "tapcell 21 10", "tapcell 23 12", "dragcell Canvas/Bubble/__go_content0/Item1 23 12" }, 1027, "小鸡吃的有多开心"),
			(new[] { T, T, "tapcell 23 12", Speed, D + "__go_speed_up_confirm/__btn_submit2", "tapcell 23 12" }, 1029, "新的物品——鸡蛋"),
			(new[] { T, Task, Give + "建造饲料厂/__btn_give", Reward, Give + "收获玉米/__btn_give", Reward }, 1030, "排着队伍来买"),   // level 4
			(new[] { T, T, D + "__go_levelup/__btn_close", D + "__go_task/__btn_close" }, 42, "__st_arrow  on shangdian1(Clone)"),
			(new[] { "tapcell 26 7" }, 43, "__ui_hand"),
			(new[] { D + "__go_main_store/__go_main/__have_item0", "wait 5" }, 1032, "我们的小岛会越来越强大哒"),
			(new[] { T }, 100, "Guide") })
		{
			// A row's commands run in order; one row may restart the game in the middle and
			// continue on the reloaded farm.
			foreach (var c in commands)
				if (c == Restart) { Recv.time_save(); Game.Login(dir); }
				else Assert.Equal("", Game.Do(c));
			Assert.Equal(step, UserData.instance.step);
			// Both the helper object and the canvas pointer are dumped in one string, so the
			// expected text may come from either.
			Assert.Contains(shows, Game.Do("show Guide", "show Canvas/__ui_guide"));
		}
		// After step 100 a tap anywhere on the map must not bring the guide back.
		Assert.Contains("Guide is not active", Game.Do("tapcell 10 10", "show Guide"));
		Game.NoErrors();
	}
}
