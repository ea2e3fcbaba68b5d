/*
 * Tests factory queues, the shop, storage, customer orders and the market, each on a farm prepared
 * by Game.Farm with buildings placed through Add. Buildings added this way get the next ids after
 * the new farm's own, which is why the tests read BUILD["8"] or BUILD["9"]. Commands mix map taps
 * by cell, clicks on UI paths and waits in seconds that let timers and walking workers finish.
 * Each test checks both the dumped UI text and the UserData fields that should have moved. The
 * factory and market tests each call Game.Farm twice, the second time on a fresh account against
 * the same server.
 */
using LitJson;
using Xunit;

// Factory, shop, storage, orders and market (J20-J24) on a new account's farm: plots at (18..22,6..8), the shop
// building at (25,6).
public class TradeTests
{
	const string D = "Canvas/UIDialog/", F = "Canvas/Factory/";
	/// <summary>
	/// Show dumps one object path; Tip dumps the shared tip text of the dialog layer.
	/// </summary>
	static string Show(string path) => Game.Do("show " + path);
	static string Tip => Show(D + "__go_txt_tips");
	/// <summary>
	/// Places building id at cell (x,y) with status 1 and the default data: a queue size of 3 in
	/// args1, then empty learn, work, complete and helper lists.
	/// </summary>
	static void Add(UserData u, int id, int x, int y, string data = "3|{\"learn\":[],\"work\":[],\"complete\":[],\"helper\":[]}") =>
		Game.Build(u, id + "|1|0|" + x + "|" + y + "|1|0|" + data + "|0");

	[Fact]
	public void FactoryQueuesProductsAWorkerMakesThem()
	{
		// Level 2 to open the bakery's products, 7 wheat, and a bakery at (28,10) that gets
		// building id 8.
		Game.Farm(u => { u.level = 2; u.ITEM[1001] = 7; Add(u, 4001, 28, 10); });
		Game.Do("tapcell 29 11");
		var list = Show(F + "__go_list");
		// Product 1007 is shown locked at lv.5, while 1008 is not listed at all.
		Assert.Contains("1007  [button]\n    Icon\n    Mask\n      Level  \"lv.5\"", list);
		Assert.DoesNotContain("1008", list);
		Game.Do("click " + F + "__go_list/1006");
		// Bread takes one minute and needs 3 wheat, of which 7 are owned.
		Assert.Contains("__txt_name  \"面包\"\n  __txt_time  \"01:00\"", Show(F + "__go_detail"));
		Assert.Contains("Num  \"7/3\"", Show(F + "__go_detail/__go_detailItem1"));
		Game.Do("click " + F + "__go_detail/__btn_dowork");
		// 7 − 3 = 4 wheat left once the worker is sent.
		Assert.Equal(4, UserData.instance.itemNum(1001));
		Assert.Contains("__txt_role_num  \"1\"", Show("Canvas/UIMain/__rect_left_up"));
		// One of the workers is left idle after the first job.
		Assert.Single(Worker.instance.roleDict, r => !r.doWork);
		Game.Do("click " + F + "__go_detail/__btn_dowork");
		// The second job fills slot 1; slots 2 and 3 show only their icons.
		Assert.Contains("__go_rankItem2\n    Icon\n  __go_rankItem3\n", Show(F + "__go_rank"));
		Game.Do("click " + F + "__go_rank/__btn_speed");
		Assert.Contains("__txt_submit1  \"1\"", Show(D + "__go_speed_up_confirm"));
		// Speeding up costs 1 diamond; 56 seconds more lets the sped-up bread finish.
		Game.Do("click " + D + "__go_speed_up_confirm/__btn_submit1", "wait 56");
		// 50 − 1 = 49 diamonds; one bread complete, the second still in work.
		Assert.Equal((49, 1, 1), (UserData.instance.diamond, UserData.instance.BUILD["8"].complete.Count, UserData.instance.BUILD["8"].work.Count));
		Assert.DoesNotContain("anim:run", Show("Build/Worker"));
		Assert.Contains("Donghua  anim:z_mianbaofang ", Show("Build/mianbaofang(Clone)"));
		// Two taps on the bakery after the factory closes collect the finished bread.
		Game.Do("wait 5", "click " + F + "__btn_close", "tapcell 29 11", "tapcell 29 11");
		// Both breads collected and 8 exp gained.
		Assert.Equal((2, 8), (UserData.instance.itemNum(1006), UserData.instance.exp));
		// The collected jobs free both workers.
		Assert.Contains("__txt_role_num  \"2\"", Show("Canvas/UIMain/__rect_left_up"));
		Assert.Contains("Donghua  anim:z_mianbaofang2", Show("Build/mianbaofang(Clone)"));
		// a pen in front of the open bridge cuts the far bank off: the worker, bought on this bank, cannot reach the
		// bakery there and wanders on; the queue, emptied by its timer, frees it and brings no second one
		Game.Farm(u => { u.level = 2; u.bridge["status"] = "2"; u.workerCount = 0; Add(u, 3001, 17, 14, "0|[]"); Add(u, 4001, 20, 22); });
		// Buy one worker, open the far bakery, queue bread and close it, then wait past its
		// one-minute time.
		Game.Do("click Canvas/UIMain/__btn_shop", "click " + D + "__go_shop/__tr_toggle_group/Menu05", "click " + D + "__go_shop/__go_content/5001",
			"click " + D + "__go_buy_confirm/__btn_submit", "wait 5", "tapcell 21 23", "click " + F + "__go_list/1006", "click " + F + "__go_detail/__btn_dowork",
			"click " + F + "__btn_close", "wait 62");
		// The timer emptied the queue even though no worker reached the building.
		Assert.Empty(UserData.instance.BUILD["9"].work);
		Assert.Equal("Worker\n  ROLE  anim:yidong  skin:01\n", Show("Build/Worker"));
		// Only the one bought worker exists, and it is not working.
		Assert.False(Assert.Single(Worker.instance.roleDict).doWork);
		Game.NoErrors();
	}

	[Fact]
	public void FactoryTipsUnenoughAndQueueSlots()
	{
		// Level 3, one worker, 12 diamonds, no wheat, 8 of item 1002, a bakery (id 8) and a second
		// factory (id 9) at (28,6).
		Game.Farm(u => { u.level = 3; u.workerCount = 1; u.diamond = 12; u.ITEM[1001] = 0; u.ITEM[1002] = 8; Add(u, 4001, 28, 10); Add(u, 4002, 28, 6); });
		// Queuing product 1019 in the second factory takes the only worker.
		Game.Do("tapcell 29 7", "click " + F + "__go_list/1019", "click " + F + "__go_detail/__btn_dowork", "click " + F + "__btn_close");
		// Bread needs 3 wheat and none is owned, so the shortage dialog opens.
		Game.Do("tapcell 29 11", "click " + F + "__go_list/1006", "click " + F + "__go_detail/__btn_dowork");
		var lack = Show(D + "__go_unenough");
		Assert.Contains("ItemName  \"小麦<color=#990000>x3</color>\"", lack);
		// The 3 missing wheat cost 3 diamonds.
		Assert.Contains("__txt_m2_price  \"3\"", lack);
		Game.Do("click " + D + "__go_unenough/__go_mode2/__btn_submit");
		Assert.Contains("没有空闲的工人了呀", Tip);
		// 12 − 3 = 9 diamonds and 3 wheat bought, but with no free worker nothing joins the
		// bakery's queue.
		Assert.Equal((9, 3, 0), (UserData.instance.diamond, UserData.instance.itemNum(1001), UserData.instance.BUILD["8"].work.Count));
		// Three more attempts at 1019 on top of the one queued meet the queue of 3.
		Game.Do("click " + F + "__btn_close", "tapcell 29 7", "click " + F + "__go_list/1019", "click " + F + "__go_detail/__btn_dowork",
			"click " + F + "__go_detail/__btn_dowork", "click " + F + "__go_detail/__btn_dowork");
		Assert.Contains("生产队列满了", Tip);
		// Adding a slot costs 5 diamonds (9 → 4), raises args1 to 4 and lets the fourth job in.
		Game.Do("click " + F + "__go_rank/__btn_addRank", "click " + D + "__go_add_rank/__btn_submit", "click " + F + "__go_detail/__btn_dowork");
		Assert.Equal((4, 4, 4), (UserData.instance.diamond, UserData.instance.BUILD["9"].args1, UserData.instance.BUILD["9"].work.Count));
		// The next slot costs 50, more than the 4 diamonds left.
		Assert.Contains("PriceVal  \"50\"", Show(F + "__go_rank/__btn_addRank"));
		Game.Do("click " + F + "__go_rank/__btn_addRank", "click " + D + "__go_add_rank/__btn_submit");
		Assert.Contains("钻石不足", Tip);
		// A failed purchase leaves the queue size at 4.
		Assert.Equal(4, UserData.instance.BUILD["9"].args1);
		Game.NoErrors();
	}

	[Fact]
	public void ShopSellsItemsWorkersAndPetsThroughBuyConfirm()
	{
		const string S = D + "__go_shop/", B = D + "__go_buy_confirm/";
		// Gold 510 buys the 10-gold seeds, the 400-gold worker and the 100-gold pet, ending at
		// exactly 0; a pen at (28,10) becomes building 8.
		Game.Farm(u => { u.level = 3; u.gold = 510; u.diamond = 2; Add(u, 3001, 28, 10, "0|[]"); });
		var farm = Game.Do("click Canvas/UIMain/__btn_shop", "show " + S + "__go_content");
		// Items above the level show their unlock level and cannot be bought.
		Assert.Contains("1002\n    __go_unlock\n      UnlockVal  \"4级解锁\"\n    __txt_title  \"苹果树\"", farm);
		Assert.Contains("1003\n    __go_unlock\n      UnlockVal  \"6级解锁\"\n    __txt_title  \"樱桃树\"", farm);
		Assert.Contains("4级解锁", Game.Do("click " + S + "__go_content/1002", "show " + D + "__go_txt_tips"));
		// Two clicks on add take the quantity from 1 to 3.
		Game.Do("click " + S + "__tr_toggle_group/Menu05", "click " + S + "__go_content/5007", "click " + B + "__go_item/__btn_add",
			"click " + B + "__go_item/__btn_add");
		// 3 units cost 15 shown, 5 gold each.
		Assert.Contains("__txt_price  \"15\"\n  __txt_num  \"3\"", Show(B + "__go_item"));
		Game.Do("click " + B + "__go_item/__btn_reduce", "click " + B + "__btn_submit");
		// After one reduce, 2 units: 510 − 10 = 500 gold and 6 + 2 = 8 wheat.
		Assert.Equal((500, 8), (UserData.instance.gold, UserData.instance.itemNum(1001)));
		// Item 5002 is priced in diamonds, more than the 2 owned.
		Assert.Contains("您的钻石不足", Game.Do("click " + S + "__go_content/5002", "click " + B + "__btn_submit", "show " + D + "__go_txt_tips"));
		Game.Do("click " + B + "__btn_close", "click " + S + "__go_content/5001");
		Assert.Contains("__txt_rolePrice  \"400\"", Show(B + "__go_role"));
		Game.Do("click " + B + "__btn_submit");
		// The new worker appears with its arrival animation, and it joins the others after 5
		// seconds.
		Assert.Contains("anim:1xingongren", Show("Build/Worker"));
		Game.Do("wait 5");
		// Three workers counted both in the data and as ROLE lines in the dump.
		Assert.Equal((3, 3), (UserData.instance.workerCount, Show("Build/Worker").Split("ROLE").Length - 1));
		Assert.Contains("__txt_role_num  \"3\"", Show("Canvas/UIMain/__rect_left_up"));
		Game.Do("click Canvas/UIMain/__btn_shop", "click " + S + "__tr_toggle_group/Menu03", "click " + S + "__go_content/3002");
		Assert.Contains("__txt_rolePrice  \"100\"", Show(B + "__go_role"));
		Game.Do("click " + B + "__btn_submit");
		// 500 − 400 − 100 = 0 gold; the pet is kept on the pen, building 8.
		Assert.Equal((0, 1), (UserData.instance.gold, UserData.instance.BUILD["8"].pet.Count));
		// A second worker at 400 gold fails with nothing left.
		Assert.Contains("您的金币不足", Game.Do("click Canvas/UIMain/__btn_shop", "click " + S + "__tr_toggle_group/Menu05",
			"click " + S + "__go_content/5001", "click " + B + "__btn_submit", "show " + D + "__go_txt_tips"));
		Game.NoErrors();
	}

	[Fact]
	public void StorageListsSellsAndIsExtended()
	{
		const string S = "Canvas/UIMain/__rect_storage/", C = D + "__go_sell_confirm/", E = D + "__go_storage_extend/";
		// Diamonds 8, enough for two 3-diamond purchases with 2 over; items 3001, 3004 and 3005
		// are owned for the extension.
		Game.Farm(u => { u.diamond = 8; u.ITEM[3001] = 1; u.ITEM[3004] = 1; u.ITEM[3005] = 1; });
		var list = Game.Do("click " + S + "__btn_storage", "show " + S);
		Assert.Contains("__txt_num  \"6\"", list);
		// Five slots used of 50.
		Assert.Contains("__txt_capacity  \"5/50\"", list);
		// The first slot opens the sell dialog; two adds make the quantity 3.
		Game.Do("click " + S + "__go_content/__go_item(Clone)", "click " + C + "__btn_add", "click " + C + "__btn_add");
		var sell = Show(D + "__go_sell_confirm");
		// 2 gold each, 3 units: 6 in total.
		Assert.Contains("__txt_name  \"小麦\"\n  __txt_sPrice  \"2\"\n  __txt_total  \"6\"\n  __txt_tPrice  \"6\"", sell);
		Assert.Contains("__txt_num  \"3\"", sell);
		Game.Do("click " + C + "__btn_submit");
		// 1000 + 6 = 1006 gold; 6 − 3 = 3 wheat.
		Assert.Equal((1006, 3), (UserData.instance.gold, UserData.instance.itemNum(1001)));
		Assert.Contains("__txt_num  \"3\"", Show(S + "__go_content/__go_item(Clone)"));
		// A second click on the storage button closes the list.
		Assert.Contains("is not active", Game.Do("click " + S + "__btn_storage", "show " + S + "__go_content"));
		Game.Do("click " + S + "__btn_extend", "click " + E + "__btn_extend");
		// The extension lacks materials, so it only gives a tip.
		Assert.Contains("扩充包裹的材料不足", Tip);
		// The first material is owned, so buying it is refused.
		Assert.Contains("材料满足，不需要购买", Game.Do("click " + E + "__go_items0", "show " + D + "__go_txt_tips"));
		Assert.Contains("Num  \"0/1\"\n  Price\n    PriceVal  \"3\"", Show(E + "__go_items1"));
		// Items 1 and 2 are bought for 3 diamonds each, then the extension goes through.
		Game.Do("click " + E + "__go_items1", "click " + E + "__go_items2", "click " + E + "__btn_extend");
		// 8 − 6 = 2 diamonds; the bought 3002 was used up; one extension made.
		Assert.Equal((2, 0, 1), (UserData.instance.diamond, UserData.instance.itemNum(3002), UserData.instance.PACK_EXTEND));
		// The extension adds 3 slots (50 → 53); two slots are in use after the wheat and 3002
		// leave the list.
		Assert.Contains("__txt_capacity  \"2/53\"", Show(S + "__txt_capacity"));
		Assert.Contains("__txt_now  \"当前容量：53\"", Game.Do("click " + S + "__btn_extend", "show " + E + "__txt_now"));
		// A further purchase at 3 diamonds is refused with 2 left.
		Assert.Contains("您的钻石不足哟", Game.Do("click " + E + "__go_items0", "show " + D + "__go_txt_tips"));
		// Sells all of the second slot's item (three adds), then reopens the storage after a
		// second.
		Game.Do("click " + E + "__btn_close", "click " + S + "__btn_storage", "click " + S + "__go_content/__go_item(Clone)#2", "click " + C + "__btn_add",
			"click " + C + "__btn_add", "click " + C + "__btn_add", "click " + C + "__btn_submit", "click " + S + "__btn_storage", "wait 1", "click " + S + "__btn_storage");
		Assert.Equal("__go_item(Clone)\n  __img_bg\n", Show(S + "__go_content/__go_item(Clone)#2"));   // the slot of the sold-out item is empty
		// The empty slot no longer opens the sell dialog.
		Assert.Contains("is not active", Game.Do("click " + S + "__go_content/__go_item(Clone)#2", "show " + C));
		Game.NoErrors();
	}

	/// <summary>
	/// Builds a 2-star customer order of num of itemId that pays 30 gold and 5 exp.
	/// </summary>
	static OrderRole Order(int id, int itemId, int num) => new OrderRole { orderId = id, star = 2, style = 1, exp = 5, gold = 30,
		item = JsonMapper.ToObject("[{\"itemId\":" + itemId + ",\"num\":" + num + "}]") };

	[Fact]
	public void CustomersOrderItemsForGoldAndExp()
	{
		const string M = D + "__go_main_store/", L = M + "__ms_order_list/__go_content/__go_item(Clone)";
		// Two orders: the first wants the 2 wheat owned, the second 3 of an item with none owned.
		Game.Farm(u => { u.level = 3; u.ITEM[1001] = 2; u.ITEM[1002] = 0; u.orderCount = 2; u.ORDER.Add(Order(1, 1001, 2)); u.ORDER.Add(Order(2, 1002, 3)); });
		// Each order stands at the shop as one idle customer.
		Assert.Equal(2, Show("Build/Order").Split("anim:zhanli").Length - 1);
		// Tapping the shop building at (26,7) opens the first order.
		Game.Do("tapcell 26 7");
		var order = Show(M + "__go_main");
		Assert.Contains("__have_item0  [button]\n    icon\n    num  \"2\"", order);
		Assert.Contains("__sell_item0\n    icon\n    num  \"x2\"", order);
		Assert.Contains("__txt_gold  \"30\"\n  __txt_exp  \"5\"", order);
		// Two hand-ins give the 2 wheat; the order is done, paying 30 gold and 5 exp.
		Game.Do("click " + M + "__go_main/__have_item0", "click " + M + "__go_main/__have_item0");
		Assert.Equal((1030, 5, 0), (UserData.instance.gold, UserData.instance.exp, UserData.instance.itemNum(1001)));
		Assert.DoesNotContain("__go_main_store", Show("Canvas/UIDialog"));
		// The finished order leaves the list and a new order, id 4, joins at its end.
		Assert.Equal(new[] { 2, 3, 4 }, UserData.instance.ORDER.ConvertAll(o => o.orderId));
		var list = Game.Do("click Canvas/UIMain/__btn_order", "show " + M + "__ms_order_list");
		Assert.Contains("__go_detial", list);
		// The new order shows a countdown before its customer arrives.
		Assert.Contains("__txt_cdtime  \"00:0", list);
		// Opens order 2 from the list and tries to hand in an item that is not owned.
		Game.Do("click " + L + "/__go_detial/__btn_submit", "click " + M + "__go_main/__have_item0");
		Assert.Contains("ItemName  \"玉米<color=#990000>x1</color>\"", Show(D + "__go_unenough/__go_mode2"));
		string buy = "click " + D + "__go_unenough/__go_mode2/__btn_submit", hand = "click " + M + "__go_main/__have_item0";
		Game.Do(buy, hand, hand, buy, hand);   // each bought unit handed in stays in the basket when the order is drawn again
		// Two bought units were handed in and stay in the basket.
		Assert.Contains("basketVal  \"2\"", Show(M + "__go_main/__sell_item0"));
		// Cancelling order 2 and waiting 10 seconds lets a replacement arrive.
		Game.Do("click " + M + "__go_main/__btn_openList", "click " + L + "/__go_detial/__btn_cancel", "wait 10");
		Assert.Equal(new[] { 3, 4, 5 }, UserData.instance.ORDER.ConvertAll(o => o.orderId));
		// The new first order has its customer shown and placed.
		Assert.True(UserData.instance.ORDER[0].show && UserData.instance.ORDER[0].init);
		// Its customer runs in with the skin of its style.
		Assert.Contains("anim:run  skin:xfz_" + UserData.instance.ORDER[0].style + "\n", Show("Build/Order"));
		Game.NoErrors();
	}

	[Fact]
	public void MarketListsBuysPostsAndWithdrawsGoods()
	{
		const string M = D + "__go_market/", S = M + "__go_sell/";
		// Opens the market, switches to the selling tab and picks the third item slot.
		string[] open = { "click Build/UIBoat/__go_market", "click " + M + "__tr_toggle_group/Menu02", "click " + S + "__go_item_content/__go_item_item(Clone)#3" };
		// Five breads to sell.
		Game.Farm(u => u.ITEM[1006] = 5);
		string seller = UserData.instance.nickname;
		Game.Do(open);
		// Nine is more than the five owned; empty quantity and empty price each have their own
		// tip.
		Assert.Contains("您拥有的数量不足", Game.Do("type " + S + "__txt_num 9", "click " + S + "__btn_submit", "show " + D + "__go_txt_tips"));
		Assert.Contains("数量不能为空", Game.Do("type " + S + "__txt_num", "click " + S + "__btn_submit", "show " + D + "__go_txt_tips"));
		Assert.Contains("价格不能为空", Game.Do("type " + S + "__txt_num 3", "type " + S + "__txt_price", "click " + S + "__btn_submit", "show " + D + "__go_txt_tips"));
		// Price 20 with the "12" option, whose listing later shows 12:00:00.
		Game.Do("type " + S + "__txt_price 20", "click " + S + "12", "click " + S + "__btn_submit");
		Assert.Contains("__txt_price  \"20\"\n    __txt_num  \"x3\"", Show(S + "__go_items0"));
		// Posting takes the 3 breads at once: 5 − 3 = 2.
		Assert.Equal(2, UserData.instance.itemNum(1006));
		// A further post is refused at the posting limit.
		Assert.Contains("您不能发布更多的货物了", Game.Do("type " + S + "__txt_num 1", "click " + S + "__btn_submit", "show " + D + "__go_txt_tips"));

		// A second account, with 50 gold and level 10, buys from the first account's listing.
		Game.Farm(u => { u.gold = 50; u.level = 10; });
		var row = Game.Do("click Build/UIBoat/__go_market", "click " + M + "__go_list/2", "show " + M + "__go_list/__go_list_content");
		Assert.Contains("__txt_name  \"面包\"\n    __txt_num  \"3\"\n    __txt_cdtime  \"12:00:00\"\n    __txt_price  \"20\"\n    __txt_nickname  \"" + seller, row);
		Game.Do("click " + M + "__go_list/__go_list_content/__go_list_item(Clone)", "click " + D + "__go_buy_confirm/__go_item/__btn_add", "click " + D + "__go_buy_confirm/__go_item/__btn_add");
		// Quantity raised to 3 by two adds: 60 gold needed, only 50 owned.
		Assert.Contains("您的金币不足", Game.Do("click " + D + "__go_buy_confirm/__btn_submit", "show " + D + "__go_txt_tips"));   // 3 × 20 > 50
		Game.Do("click " + D + "__go_buy_confirm/__go_item/__btn_reduce");
		Assert.Contains("__txt_price  \"40\"", Show(D + "__go_buy_confirm/__go_item"));
		Game.Do("click " + D + "__go_buy_confirm/__btn_submit");
		// 2 × 20 = 40, leaving 10 gold; the 2 breads arrive at once.
		Assert.Equal((10, 2), (UserData.instance.gold, UserData.instance.itemNum(1006)));
		// One bread is left on the listing.
		Assert.Contains("__txt_num  \"1\"", Show(M + "__go_list/__go_list_content"));
		Game.Do(open);
		// The buyer posts one bread at price 10.
		Game.Do("type " + S + "__txt_price 10", "click " + S + "__btn_submit");
		Assert.Equal(1, UserData.instance.itemNum(1006));
		Game.Do("click " + S + "__go_items0");
		// Withdrawing the post returns the bread.
		Assert.Equal(2, UserData.instance.itemNum(1006));
		// The withdrawn slot is left empty.
		Assert.Equal("__go_items0\n", Show(S + "__go_items0"));
		Game.Do("click " + S + "__btn_submit", "click " + S + "__btn_submit", "click " + S + "__go_items0", "click " + S + "__go_items1");   // the last on the slot the withdrawal emptied
		Assert.Equal(1, UserData.instance.itemNum(1006));
		// The remaining post holds one bread.
		Assert.Contains("__txt_num  \"x1\"", Show(S + "__go_items0"));
		Game.NoErrors();
	}
}
