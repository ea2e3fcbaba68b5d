/*
 * Runs a market dialog with two tabs: a list of listings browsed by type, and a sell panel with
 * the player's own listing slots and a grid of owned items. Every server exchange goes through
 * Recv.send with an op code and string fields encoded as JSON. Its callback acts on the first
 * response whose op matches: 4001 lists an item, 4002 withdraws one, 4003 buys and 4004 queries.
 * The own-listings query refills mylist, then update() redraws the slots and sets total, the cap
 * that evt_itemUp checks. setSell picks itemId, which the count limits and submit read.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using libs;
using common;
using DG.Tweening;
using entity;

public class Market : UIDialogBase
{
	/// <summary>
	/// Set in Awake; MarketMyItem reaches evt_itemDown through it.
	/// </summary>
	public static Market instance = null;
	public Transform __tr_toggle_group;
	public GameObject __go_list;
	public GameObject __go_sell; 
	/// <summary>
	/// Awake renames each toggle's GameObject to its 1-based position, and display sends that name
	/// as the listing type.
	/// </summary>
	public Toggle[] __btn_menu;
	public Button __btn_search;
	public Text __txt_keyword;
	public GameObject __go_list_scroll;
	public GameObject __go_list_item;
	public GameObject __go_list_content;
	public GameObject __go_item_scroll;
	public GameObject __go_item_item;
	public GameObject __go_item_content;
	public Image __img_icon;
	public Text __txt_price;
	public Text __txt_fees;
	public Text __txt_num;
	/// <summary>
	/// selectExpire copies the clicked toggle's GameObject name into expire, so these names must be
	/// the values to send.
	/// </summary>
	public Toggle[] __btn_time;
	public Button __btn_add;
	public Button __btn_duce;
	public Button __btn_submit;
	public GameObject __go_loading;
	public GameObject __go_tips;
	public GameObject[] __go_items;
	#region 属性
	/// <summary>
	/// Starts at 1, so the browse tab is active and select ignores a repeat pick of it.
	/// </summary>
	private int focusLabelId = 1;

	/// <summary>
	/// Held-button flags for repeat counting: set on press, cleared on release.
	/// </summary>
	private bool add = false;
	private bool reduce = false;
	/// <summary>
	/// Count to list, kept between 1 and the stock of itemId by the button handlers and Update.
	/// </summary>
	private int itemNum = 0;
	#endregion

	/// <summary>
	/// Own listings as (listing id, listing JSON) in the order of the server's keys; slot i in
	/// update() shows entry i.
	/// </summary>
	private List<KeyValuePair<int,JsonData>> mylist = new List<KeyValuePair<int,JsonData>>();
	/// <summary>
	/// Grid cell per owned item id, so refresh(itemId) can redraw one cell instead of rebuilding
	/// the grid.
	/// </summary>
	private Dictionary<int, StorageItem> myitem = new Dictionary<int,StorageItem>();

	/// <summary>
	/// Seconds between repeats while a count button is held; shrinks each frame.
	/// </summary>
	private float step = 0.3f;
	#region 属性
	private float updateDelay = 0f;
	/// <summary>
	/// Last type shown by display, reused to reload the list after a purchase.
	/// </summary>
	private string selectType = null;
	/// <summary>
	/// Duration sent with a new listing; MarketListItem multiplies a listing's expire by 3600 to
	/// get seconds.
	/// </summary>
	private string expire = "3";
	/// <summary>
	/// Unlocked slot count from update(); evt_itemUp refuses a new listing when mylist already
	/// holds this many.
	/// </summary>
	private int total = 0;
	public int itemId;
	#endregion

	void Awake()
	{
		instance = this;
		// 关闭
		Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_MARKET");
		Util.o(__btn_submit).press(evt_itemUp);
		// tab切换
		Toggle[] toggles = __tr_toggle_group.GetComponentsInChildren<Toggle>();
		for (int i = 0; i < toggles.Length; i++)
		{
			TabItem tab = toggles[i].gameObject.AddComponent<TabItem>();
			tab.index = i + 1;
			tab.selectCallback = select;
			if (tab.index == focusLabelId)
			{
				tab.selected();
			}
		}

		for (int i = 0; i < __btn_menu.Length; i++)
		{
			__btn_menu[i].name = (i + 1).ToString();
			EventTriggerListener.Get(__btn_menu[i].transform).onClick = selectMenu;
		}

		for (int i = 0; i < __btn_time.Length; i++)
		{
			EventTriggerListener.Get(__btn_time[i].transform).onClick = selectExpire;
		}

		__img_icon.gameObject.SetActive(false);
		__txt_price.text = "1";
		__txt_fees.text = "0";
		__txt_num.text = "1";

		// A press applies one step at once, and Update writes the value to __txt_num while the
		// flag is set. Resetting updateDelay and step restarts repeats at the slow pace. When
		// itemNum already exceeds the stock, it is pulled down to the stock.
		EventTriggerListener.Get(__btn_add.gameObject).onDown = (GameObject go) => {
			itemNum = itemNum >= UserData.instance.itemNum(itemId) ? UserData.instance.itemNum(itemId) : itemNum + 1 ;
			add = true;
			updateDelay = 0f;
			step = 0.3f;
		};

		EventTriggerListener.Get(__btn_add.gameObject).onUp  = (GameObject go) => {
			add = false;
			updateDelay = 0f;
			step = 0.3f;
		};

		EventTriggerListener.Get(__btn_duce.gameObject).onDown = (GameObject go) => {
			itemNum = itemNum <= 1 ? 1 : itemNum - 1;
			reduce = true;
			updateDelay = 0f;
			step = 0.3f;
		};

		EventTriggerListener.Get(__btn_duce.gameObject).onUp  = (GameObject go) => {
			reduce = false;
			updateDelay = 0f;
			step = 0.3f;
		};

		// Loads type 1 listings for the browse tab shown first.
		display("1");
	}

	/// <summary>
	/// While a button is held, step drops by 0.01 per frame and updateDelay gains the frame time,
	/// so repeats speed up. At 60 fps (about 0.0167 s a frame), the first repeat comes after about
	/// 12 frames, and step reaches its floor near 0.03 after about 27.
	/// </summary>
	void Update()
	{
		if (updateDelay > step)
		{
			updateDelay = 0;
			if (add)
			{ 
				itemNum = itemNum >= UserData.instance.itemNum(itemId) ? UserData.instance.itemNum(itemId) : itemNum + 1;
			}

			if (reduce)
			{ 
				itemNum = itemNum <= 1 ? 1 : itemNum - 1;
			}
		}

		if (add || reduce)
		{
			// Keeps step from shrinking below about 0.03 s, which bounds the repeat rate.
			if (step < 0.03f)
			{
				step = 0.03f;
			} 
			else
			{
				step -= 0.01f;
			}
			updateDelay += Time.deltaTime;
			__txt_num.text = itemNum.ToString();
		}
	}

	void selectMenu(GameObject go)
	{
		display(go.name);
	}

	void selectExpire(GameObject go)
	{
		expire = go.name;
	}

	void select(int labelId)
	{
		// Re-picking the current tab does nothing.
		if (focusLabelId == labelId) return;
		if (labelId == 1)
		{
			__go_list.SetActive(true);
			__go_sell.SetActive(false);

			// Both tabs reload own listings; only the sell tab also rebuilds the owned-item grid.
			refreshMyList();
		} 
		else
		{
			__go_list.SetActive(false);
			__go_sell.SetActive(true);

			refreshMyList();
			myItemList();
		}
		focusLabelId = labelId;
	}

	/// <summary>
	/// Asks for page 1 of up to 100 listings of a type with uid -1, whereas refreshMyList sends the
	/// session user id with type -1.
	/// </summary>
	private void display(string type)
	{
		selectType = type;
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("perpage", "100");
		dic.Add("page", "1");
		dic.Add("type", type);
		dic.Add("uid", "-1");

		__go_loading.SetActive(true);
		__go_tips.SetActive(false);

		Recv.send(4004, libs.util.Json.encode(dic), (res) => {
			foreach(string _res in res) {
				Parse ret = libs.util.Json.parse(_res);
				if (ret.op.Equals("4004")) {
					// 删除孩子游戏对象，将未被回收的，滚出界面导致 position.y 为 0 的，Destroy，GC内存 
					for (int i = 0; i < __go_list_content.transform.childCount; i++)
					{
						// Unity defers Destroy, so children are not removed during this loop and
						// GetChild(i) reaches each of them.
						Destroy(__go_list_content.transform.GetChild(i).gameObject); 
					}
					// A list that is not a JSON object counts as no results and shows the tips
					// panel.
					if (ret.msg["list"].IsObject == false)
					{
						__go_tips.SetActive(true);
					} 
					else
					{
						// 设置content总高度
						float unit_h = __go_list_item.GetComponent<RectTransform>().rect.height;
						// One row per listing; e.g. a 100-unit row and 7 listings give a content
						// height of 700, with row 3 placed at y = -300.
						__go_list_content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, unit_h * ret.msg["list"].Count);
						int row = 0;
						foreach (string key in ret.msg["list"].Inst_Object.Keys)
						{
							GameObject itm = UnityEngine.Object.Instantiate(__go_list_item);
							itm.SetActive(true);
							MarketListItem com = itm.GetComponent<MarketListItem>();
							com.setData(key, ret.msg["list"][key]);
							itm.transform.SetParent(__go_list_content.transform);
							itm.transform.localPosition = new Vector3(0, row * unit_h * (-1), 0);
							// Transform clone bug
							itm.transform.localScale = __go_list_item.transform.localScale;
							row ++;
						}
					}
					// The loading panel hides only once a 4004 response arrives.
					__go_loading.SetActive(false);
					break;
				}
			}
		});
	}

	/// <summary>
	/// The reply's itemId, num and price, not these arguments, decide what is added to stock and
	/// charged.
	/// </summary>
	public void buy(int id, int num)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("id", id.ToString());
		dic.Add("num", num.ToString());

		Recv.send(4003, libs.util.Json.encode(dic), (res) => {
			foreach(string _res in res) {
				Parse ret = libs.util.Json.parse(_res);
				if (ret.op.Equals("4003") && ret.msg.Inst_Object.ContainsKey("itemId"))
				{
					int itemId = int.Parse(ret.msg["itemId"].ToString());
					int count = int.Parse(ret.msg["num"].ToString());
					int price = int.Parse(ret.msg["price"].ToString());
					UserData.instance.addItem(itemId, count);
					Storage.instance.refresh(itemId);
					// Abs then negate means gold always goes down by the price, whatever its sign
					// in the reply.
					UserData.instance.addGold(Mathf.Abs(price) * -1);
					UIDialog.instance.hide("UI_DIALOG_BUY_CONFIRM");
					display(selectType);
					break;
				}
			}
		});
	}

	/// <summary>
	/// Rebuilds mylist from scratch from the session user's listings, then redraws the slots
	/// through update().
	/// </summary>
	private void refreshMyList()
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("perpage", "100");
		dic.Add("page", "1");
		dic.Add("type", "-1");
		dic.Add("uid", Const.Session.userId.ToString());

		Recv.send(4004, libs.util.Json.encode(dic), (res) => {
			foreach(string _res in res) {
				Parse ret = libs.util.Json.parse(_res);
				if (ret.op.Equals("4004")) {
					mylist.Clear();
					if (ret.msg["list"].IsObject == true)
					{
						foreach (string key in ret.msg["list"].Inst_Object.Keys)
						{
							// Listing keys are parsed with int.Parse, so they must be numeric.
							mylist.Add(new KeyValuePair<int, JsonData>(int.Parse(key), ret.msg["list"][key]));
						}
					}
					update();
					break;
				}
			}
		});
	}

	/// <summary>
	/// Lays out a 3-column grid whose cell pitch is the prototype size minus 2, so neighbours
	/// overlap by 2. E.g. 7 items give ceil(7/3) = 3 rows, and the 4th item wraps to column 0, row
	/// 1.
	/// </summary>
	private void myItemList()
	{
		// 删除孩子游戏对象，将未被回收的，滚出界面导致 position.y 为 0 的，Destroy，GC内存 
		for (int i = 0; i < __go_item_content.transform.childCount; i++)
		{
			Destroy(__go_item_content.transform.GetChild(i).gameObject); 
		}

		// 设置content总高度
		float unit_h = __go_item_item.GetComponent<RectTransform>().rect.height - 2;
		float unit_w = __go_item_item.GetComponent<RectTransform>().rect.width - 2;
		__go_item_content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, unit_h * (Mathf.CeilToInt(UserData.instance.ITEM.Count / 3.0f)));
		int row = 0, cellsInRow = 0, column = 0;
		myitem.Clear();
		foreach (int key in UserData.instance.ITEM.Keys)
		{
			GameObject itm = UnityEngine.Object.Instantiate(__go_item_item);
			itm.SetActive(true);
			StorageItem com = itm.GetComponent<StorageItem>();
			com.setData(key, UserData.instance.ITEM[key], 70, 2);
			myitem.Add(key, com);
			itm.transform.SetParent(__go_item_content.transform);
			itm.transform.localPosition = new Vector3(unit_w * column, row * unit_h * (-1), 0);
			// Transform clone bug
			itm.transform.localScale = __go_item_item.transform.localScale;
			column ++;
			cellsInRow ++;
			if (cellsInRow == 3)
			{
				row ++;
				cellsInRow = 0;
				column = 0;
			}
		}
	}

	/// <summary>
	/// Slot i unlocks at level i*10: at level 25, slots 0 to 2 unlock, total is 3 and slot 3 reads
	/// Lv.30. unlock() blanks a slot before setData fills it, so this order matters, and unlocked
	/// slots past the end of mylist stay empty.
	/// </summary>
	public void update()
	{
		total = 0;
		for (int i = 0; i < __go_items.Length; i++)
		{
			MarketMyItem com = __go_items[i].GetComponent<MarketMyItem>();
			if (UserData.instance.level >= (i * 10))
			{
				total ++;
				com.unlock();
				if (mylist.Count > i)
				{
					com.setData(mylist[i].Key, mylist[i].Value);
				}
			}
			else
			{
				com.locked("Lv." + (i * 10));
			}
		}
	}

	/// <summary>
	/// On success, the listing is looked up in mylist to return its items to stock before
	/// refreshMyList clears and refills mylist.
	/// </summary>
	public void evt_itemDown(int id)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("id", id.ToString());

		Recv.send(4002, libs.util.Json.encode(dic), (res) => {
			foreach(string _res in res) {
				Parse ret = libs.util.Json.parse(_res);
				if (ret.op.Equals("4002") && ret.msg.ToString().Equals("succeed"))
				{
					for (int i = 0; i < mylist.Count; i++)
					{
						if (mylist[i].Key == id)
						{
							int _itemId = int.Parse(mylist[i].Value["itemId"].ToString());
							int _num = int.Parse(mylist[i].Value["num"].ToString());
							UserData.instance.addItem(_itemId, _num);
							Storage.instance.refresh(_itemId);
							break;
						}
					}
					refreshMyList();
					break;
				}
			}
		});
	}

	/// <summary>
	/// Checks run in order: empty count, count above stock, empty price, no free slot. The first
	/// that fails shows a tip and stops.
	/// </summary>
	private void evt_itemUp(GameObject go, string args)
	{
		if (__txt_num.text.Trim().Equals(string.Empty))
		{
			UIDialog.instance.tips("数量不能为空");
			return;
		}
		if (int.Parse(__txt_num.text) > UserData.instance.itemNum(itemId))
		{
			UIDialog.instance.tips("您拥有的数量不足");
			return;
		}
		if (__txt_price.text.Trim().Equals(string.Empty))
		{
			UIDialog.instance.tips("价格不能为空");
			return;
		}
		if (mylist.Count >= total)
		{
			UIDialog.instance.tips("您不能发布更多的货物了");
			return;
		}

		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("itemId", itemId.ToString());
		// Count and price are sent as the shown text; __txt_num is only reset to 1 or written from
		// itemNum.
		dic.Add("num", __txt_num.text);
		dic.Add("price", __txt_price.text);
		dic.Add("expire", expire);

		Recv.send(4001, libs.util.Json.encode(dic), (res) => {
			foreach(string _res in res) {
				Parse ret = libs.util.Json.parse(_res);
				if (ret.op.Equals("4001") && ret.msg.ToString().Equals("succeed"))
				{
					// Stock is deducted only after the server confirms, by the item and count that were sent.
					UserData.instance.addItem(int.Parse(dic["itemId"]), (int.Parse(dic["num"]) * -1));
					refreshMyList();
					Storage.instance.refresh(int.Parse(dic["itemId"]));
					break;
				}
			}
		});
	}

	/// <summary>
	/// Redraws one cell when the id already has one; an id new to the grid rebuilds the whole grid.
	/// </summary>
	public void refresh(int itemId)
	{
		if (myitem.ContainsKey(itemId))
		{
			myitem[itemId].refresh();
		} 
		else
		{
			myItemList();
		}
	}

	/// <summary>
	/// Chooses the item to sell and resets the count to 1; the count limits and submit use this
	/// itemId.
	/// </summary>
	public void setSell(int _itemId)
	{
		itemId = _itemId;
		__txt_num.text = "1";
		itemNum = 1;
		ItemVo itm = Conf.item(itemId);
		__img_icon.gameObject.SetActive(true);
		Atlas.setName(__img_icon, itm.icon, 120);
	}
}
