/*
 * Plays plots, speed-ups, trees and pens on a fresh account by sending text commands through
 * Game.Do and reading the results back. Results come from the text dumps that "show" prints for a
 * scene path, and from the UserData singleton. Game.Farm starts each test, and its callback can
 * change the account before the farm loads. Game.NoErrors closes every test. The asserted counts
 * follow from the new account's stock and from the timings traced below, such as six of item 1001
 * and a plot that ripens in about 30 s.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Plots, speed-up, trees and pens (J12-J15), played on the map of a new account: plots at (18..22,6..8).
public class CropTests
{
	/// <summary>
	/// Returns the dump of one scene path. Expected strings must match it exactly, including the
	/// two spaces before a quoted value and the "\n" plus indent that start a child line.
	/// </summary>
	static string Show(string path) => Game.Do("show " + path);
	/// <summary>
	/// Finds the building whose area covers the cell through TouchBuild and returns its record.
	/// Status checks therefore read UserData, not the scene.
	/// </summary>
	static BuildDataVo At(int x, int y) => UserData.instance.BUILD[UserData.instance.TouchBuild(x, y)];

	[Fact]
	public void PlotsArePlantedGrowAndAreHarvested()
	{
		Game.Farm();
		Game.Do("tapcell 18 6");
		// The seed bubble opened by tapping the plot at 18,6 lists item 1 with a count of 6.
		Assert.Contains("Item1  [button]\n    Icon\n    Num  \"6\"", Show("Canvas/Bubble/__go_content0"));
		// The click plants the tapped plot. The drag starts from the bubble opened at 20,6 and
		// ends on 22,6, planting both of those plots.
		Game.Do("click Canvas/Bubble/__go_content0/Item1", "tapcell 20 6", "dragcell Canvas/Bubble/__go_content0/Item1 22 6");
		Assert.Contains("shape xiaomai_2", Show("Build/plant_nongtian-x22y6"));
		// Six seeds less three plantings leave 3.
		Assert.Equal(3, UserData.instance.itemNum(1001));
		// After 18 s the plots reach their third shape. After 14 s more, 32 s from planting, all
		// three are ripe.
		Game.Do("wait 18");
		Assert.Contains("shape xiaomai_3", Show("Build/plant_nongtian-x18y6"));
		Game.Do("wait 14");
		var ripe = Show("Build");
		// Splitting on a marker and subtracting one counts its occurrences. That gives three ripe
		// shapes and three "tx" child lines.
		Assert.Equal(3, ripe.Split("shape xiaomai_4").Length - 1);
		Assert.Equal(3, ripe.Split("\n    tx").Length - 1);
		// The tap harvests 18,6, and the 0.1 s swipe from 20,6 to 22,6 harvests the other two.
		Game.Do("tapcell 18 6", "swipecell 20 6 22 6 0.1");
		// "plant_" is stripped first so that the node's own name cannot match. Only a remaining
		// plant child fails the check.
		Assert.DoesNotContain("plant", Show("Build/plant_nongtian-x20y6").Replace("plant_", ""));
		// The count goes from the 3 left after planting to 9 once the three plots are harvested.
		Assert.Equal(9, UserData.instance.itemNum(1001));
		Assert.Contains("__txt_exp_next  \"3\"", Show("Canvas/UIMain/__rect_left_up"));
		Game.Do("click Canvas/UIMain/__rect_storage/__btn_storage");
		Assert.Contains("__txt_num  \"9\"", Show("Canvas/UIMain/__rect_storage/__go_content"));
		Game.NoErrors();
	}

	[Fact]
	public void SpeedUpPaysDiamondsForOneOrAll()
	{
		// The callback adds building 2001 at 22,11 and building 3001 at 18,11, gives two of item
		// 1019 and sets diamonds to 3 before the farm loads.
		Game.Farm(u => { Game.Build(u, "2001|3|T|22|11|1|T|0|[]|T"); Game.Build(u, "3001|1|T|18|11|1|T|0|[]|T"); u.ITEM[1019] = 2; u.diamond = 3; });
		// Two pets of kind 301 go straight into the pen through UserData, with no shop dialog
		// involved.
		UserData.instance.buyPet(301, 0, 3);
		UserData.instance.buyPet(301, 0, 3);
		// This plants 18,6 and 20,6, then feeds at 19,12, a cell inside the pen at 18,11, twice,
		// using both items 1019.
		Game.Do("tapcell 18 6", "click Canvas/Bubble/__go_content0/Item1", "tapcell 20 6", "click Canvas/Bubble/__go_content0/Item1",
			"tapcell 19 12", "click Canvas/Bubble/__go_content0/Item1", "tapcell 19 12", "click Canvas/Bubble/__go_content0/Item1");
		Game.Do("tapcell 18 6");
		Assert.Contains("__txt_cdtime  \"00:", Show("Canvas/UIDialog/__go_speed_up"));
		Game.Do("click Canvas/UIDialog/__go_speed_up/__btn_submit");
		// The first option on the confirm dialog costs 1 diamond.
		Assert.Contains("__txt_submit1  \"1\"", Show("Canvas/UIDialog/__go_speed_up_confirm"));
		Game.Do("click Canvas/UIDialog/__go_speed_up_confirm/__btn_submit1");
		// Only the sped-up plot moves on, to status 4, while 20,6 stays at 3.
		Assert.Equal((4, 3), (At(18, 6).status, At(20, 6).status));
		// The second confirm button finishes the tree and the pen and uses up the two diamonds
		// still left.
		foreach (var cell in new[] { "22 11", "19 12" })
			Game.Do("tapcell " + cell, "click Canvas/UIDialog/__go_speed_up/__btn_submit", "click Canvas/UIDialog/__go_speed_up_confirm/__btn_submit2");
		Assert.Contains("Guoshi", Show("Build/pingguoshu(Clone)"));
		Assert.Contains("Item2", Show("Build/jishe(Clone)/PutItemEff"));
		Assert.Contains("__txt_diamond  \"0\"", Show("Canvas/UIMain/__rect_left_up"));
		// With 0 diamonds the same one-plot speed-up on 20,6 is refused. A tip appears, the
		// confirm dialog stays open, and neither the plot nor the diamonds change.
		Game.Do("tapcell 20 6", "click Canvas/UIDialog/__go_speed_up/__btn_submit", "click Canvas/UIDialog/__go_speed_up_confirm/__btn_submit1");
		Assert.Contains("\"钻石不足\"", Show("Canvas/UIDialog"));
		Assert.Contains("__go_speed_up_confirm", Show("Canvas/UIDialog"));
		Assert.Equal((3, 0), (At(20, 6).status, UserData.instance.diamond));
		Game.NoErrors();
	}

	[Fact]
	public void TreeRipensOnTheClockAndIsCollected()
	{
		// The tree's start time is set 117 s back. The later changes to BUILD["6"] expect that
		// record to be this tree: status 3, args1 1001 and etime moved 100 s earlier. As a result
		// the tree is not ripe at load but ripens within the 8 s wait.
		Game.Farm(u => { Game.Build(u, "2001|3|" + (Util.dt2time() - 117) + "|22|11|1|T|0|[]|T"); u.BUILD["6"].status = 3; u.BUILD["6"].args1 = 1001; u.BUILD["6"].etime -= 100; });
		Assert.DoesNotContain("Guoshi", Show("Build/pingguoshu(Clone)"));
		Game.Do("wait 8");
		Assert.Contains("Guoshi\n  tx", Show("Build/pingguoshu(Clone)"));
		Game.Do("swipecell 22 8 22 11 0.1");   // a harvest swipe from the ripe plot over the tree takes the plot only
		Assert.Contains("Guoshi\n  tx", Show("Build/pingguoshu(Clone)"));
		Game.Do("tapcell 22 11");
		// After collection the tree node has no children left.
		Assert.Equal("pingguoshu(Clone)  cell 22,11\n", Show("Build/pingguoshu(Clone)"));
		// The tree drops back to status 3, ready for its next round.
		Assert.Equal((8, 1, 4, 3), (UserData.instance.itemNum(1001), UserData.instance.itemNum(1014), UserData.instance.exp, At(22, 11).status));
		Game.NoErrors();
	}

	[Fact]
	public void PenPetsAreBoughtFedAndGiveProduce()
	{
		// Level 3, an empty pen at 18,11 and three of feed item 1019.
		Game.Farm(u => { u.level = 3; Game.Build(u, "3001|1|T|18|11|1|T|0|[]|T"); u.ITEM[1019] = 3; });
		Game.Do("tapcell 19 12");
		Assert.Contains("\"需要购买\"", Show("Canvas/UIDialog"));
		// Each round buys shop item 3002 from tab Menu03. Two rounds take gold from the account's
		// 1000 down to 800.
		for (int i = 0; i < 2; i++)
			Game.Do("click Canvas/UIMain/__btn_shop", "click Canvas/UIDialog/__go_shop/__tr_toggle_group/Menu03",
				"click Canvas/UIDialog/__go_shop/__go_content/3002", "click Canvas/UIDialog/__go_buy_confirm/__btn_submit");
		// Each idle pet plays one "anim:jixiuxi" animation, so the count equals the hungry pets.
		Assert.Equal(2, Show("Build/jishe(Clone)").Split("anim:jixiuxi").Length - 1);
		Assert.Contains("__txt_gold  \"800\"", Show("Canvas/UIMain/__rect_left_up"));
		// Dragging item 1 onto the pen feeds one pet, and clicking it feeds the other, leaving one
		// of the three items 1019.
		Game.Do("tapcell 19 12", "dragcell Canvas/Bubble/__go_content0/Item1 19 12");
		Assert.Equal(1, Show("Build/jishe(Clone)").Split("anim:jixiuxi").Length - 1);
		Game.Do("tapcell 19 12", "click Canvas/Bubble/__go_content0/Item1");
		Assert.Equal((0, 1), (Show("Build/jishe(Clone)").Split("anim:jixiuxi").Length - 1, UserData.instance.itemNum(1019)));
		// After 60 s the produce marker Item2 shows over the pen.
		Game.Do("wait 60");
		Assert.Contains("Item2", Show("Build/jishe(Clone)/PutItemEff"));
		// Two taps collect the produce: two of item 1009, with exp rising to 6.
		Game.Do("tapcell 19 12", "tapcell 19 12");
		Assert.Equal((2, 6), (UserData.instance.itemNum(1009), UserData.instance.exp));
		Game.NoErrors();
	}

	// One clock (the stand-ins'): the time left on a growing plot goes on with the game's time since planting through
	// a server reply (gift code, op 2016) and a restart. Within 3 s: the commands run 1.5 s or more each, the game
	// counts whole seconds and refreshes the panel once a second.
	[Fact]
	public void GrowingTimeGoesOnThroughRepliesAndARestart()
	{
		Game.Farm();
		const string G = "Canvas/UIDialog/__go_giftcode/", S = "Canvas/UIDialog/__go_speed_up";
		string[] redeem = { "click Canvas/UIMain/__btn_giftcode", "type " + G + "__ipt_code NEWFARM", "click " + G + "__btn_submit" };
		Game.Do("tapcell 18 6");
		// The value starts as minus the clock at planting. Left() computes 30 - since - now, which
		// is 30 minus the seconds grown. For example, planted at 100 s and checked at 112 s: 30 +
		// 100 - 112 = 18.
		float since = -Time.realtimeSinceStartup;
		Game.Do("click Canvas/Bubble/__go_content0/Item1", "wait 3");
		// Redeems the code NEWFARM so that a server reply arrives while the plot grows.
		Game.Do(redeem);
		Game.Do("click Canvas/UIDialog/__go_reward/__btn_submit");
		void Left()
		{
			string shown = Game.Do("tapcell 18 6", "show " + S);
			// Captures the seconds of the "00:ss" timer and requires the slider fill, printed
			// right after it, to read 0.dd or 1.00.
			var m = Regex.Match(shown, "\"00:(\\d+)\"\\s+__img_slider  fill (0\\.\\d\\d|1\\.00)\\b");
			Assert.True(m.Success, shown);   // a fill within 0..1
			float left = 30 - since - Time.realtimeSinceStartup;
			Assert.InRange(int.Parse(m.Groups[1].Value), left - 3, left + 3);
			Game.Do("click " + S + "/__btn_close");
		}
		Left();
		Game.Do(redeem);
		// Redeeming the same code a second time brings a tip instead of another reward dialog.
		Assert.Contains("\"您输入的电子券使用\"", Game.Do("show Canvas/UIDialog/__go_txt_tips"));
		// Adding the clock now turns the value into the seconds grown before the restart. After
		// Game.Login the same formula adds the seconds counted from the new start.
		since += Time.realtimeSinceStartup;
		Game.Login(EngineHost.PersistentDataPath);
		Left();
		// By now well over 30 s have passed since planting, so the plot must be ripe.
		Game.Do("wait 12");
		Assert.Contains("shape xiaomai_4", Show("Build/plant_nongtian-x18y6"));
		Game.NoErrors();
	}
}
