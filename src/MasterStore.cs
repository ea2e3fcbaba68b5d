/*
 * Shows a store order that the player fills by handing in items one unit at a time. refresh(index)
 * lays out the order from UserData.instance.ORDER: requested rows, owned rows with current stock,
 * stars and rewards. A click on an owned row goes to evt_sell, which caps hand-ins at the
 * requested count through memory. sellItem then removes one unit from stock and flies its icon to
 * the basket. Once every row is met, the static onLanded hook makes the next landing run selled,
 * which completes the order, grants gold and exp and closes the dialog.
 */
using System.Collections.Generic;
using libs;
using UnityEngine;
using UnityEngine.UI;
using entity;
using LitJson;
using DG.Tweening;
using common;

public partial class MasterStore : UIDialogBase
{
	public static MasterStore instance = null;
	public GameObject __go_main;
	public MasterStoreList __ms_order_list;
	public GameObject[] __have_item;
	public GameObject[] __sell_item;
	public GameObject[] __go_star;
	public GameObject __go_basket;
	public Text __txt_gold;
	public Text __txt_exp;
	public Button __btn_openList;
	#region 属性
	/// <summary>
	/// Position in UserData.instance.ORDER of the order on show; evt_sell and sellItem read the
	/// order back through it.
	/// </summary>
	public int index = 0;
	/// <summary>
	/// Id of the order on show; refresh compares it to keep or clear memory, and selled passes it
	/// to Order.
	/// </summary>
	public int orderId;
	#endregion

	/// <summary>
	/// Per order, how many of each item id have been handed in; reset when refresh() shows another order.
	/// </summary>
	private Dictionary<int, int> memory = new Dictionary<int, int>();
	public GameObject __go_money;
	public GameObject __go_gold;
	public Text __go_money_val;
	public Text __go_gold_val;
	/// <summary>
	/// One-shot hook run when a flying icon reaches the basket; it is set only once an order is
	/// full and is cleared by its own call.
	/// </summary>
	static private EventTriggerListener.VoidDelegate onLanded = null;

	void Awake()
	{
		instance = this;
		// 关闭
		Util.o(__btn_close).press(evt_hide_window, "UI_DIALOG_MAIN_STORE");
		Util.o(__btn_openList).press(evt_open_list);
		for(int i = 0 ; i < __have_item.Length ; i ++)
		{
			// Each owned-item button passes its row index to evt_sell as the string args.
			Util.o(__have_item[i].GetComponent<Button>()).press(evt_sell, i.ToString());
		}
	}

	void evt_hide_window(GameObject go, string args)
	{
		evt_hide_dialog(go, args);
		Guide.instance.CloseMaster();
	}

	public void refresh(int _index)
	{
		__go_main.SetActive(true);
		__go_money.SetActive(false);
		__go_gold.SetActive(false);

		index = _index;
		OrderRole order = UserData.instance.ORDER[index];
		// Reopening the same order keeps its progress, though the basket counts below are hidden
		// again until the next hand-in.
		if (orderId != order.orderId)
		{
			memory.Clear();
		}
		orderId = order.orderId;
		JsonData items = order.item;
		for(int i = 0 ; i < __sell_item.Length ; i ++)
		{
			if (items.Count > i)
			{
				__sell_item[i].SetActive(true);
				Image icon = __sell_item[i].transform.FindChild("icon").GetComponent<Image>();
				Text num = __sell_item[i].transform.FindChild("num").GetComponent<Text>();
				Image done = __sell_item[i].transform.FindChild("complete").GetComponent<Image>();
				Image basket = __sell_item[i].transform.FindChild("basket").GetComponent<Image>();
				Text basketVal = __sell_item[i].transform.FindChild("basketVal").GetComponent<Text>();
				basket.gameObject.SetActive(false);
				basketVal.gameObject.SetActive(false);
				// Requested row i and owned row i both describe order item i.
				int itemId = int.Parse(items[i]["itemId"].ToString());
				Atlas.setName(icon, Conf.item(itemId).icon, 80);
				num.text = "x" +items[i]["num"].ToString();
				num.enabled = true;
				done.gameObject.SetActive(false);
			}
			else
			{
				__sell_item[i].SetActive(false);
			}
		}

		for(int i = 0 ; i < __have_item.Length ; i ++)
		{
			if (items.Count > i)
			{
				__have_item[i].SetActive(true);
				Image icon = __have_item[i].transform.FindChild("icon").GetComponent<Image>();
				Text num = __have_item[i].transform.FindChild("num").GetComponent<Text>();
				Image question = __have_item[i].transform.FindChild("question").GetComponent<Image>();
				int itemId = int.Parse(items[i]["itemId"].ToString());
				int owned = UserData.instance.itemNum(itemId, 999);
				if (owned > 0)
				{
					question.gameObject.SetActive(false);
					// itemId is declared inside the loop body, so each closure keeps its own row's
					// id. The handler is reassigned on every refresh, so it follows the current
					// order's item and stock.
					EventTriggerListener.Get(question.transform).onClick = (GameObject go) => { 
						return ;
					};
				}
				else
				{
					EventTriggerListener.Get(question.transform).onClick = (GameObject go) => { 
						evt_question(itemId);
					};
					question.gameObject.SetActive(true);
				}
				Atlas.setName(icon, Conf.item(itemId).icon, 80);
				num.text = owned.ToString();
			}
			else
			{
				__have_item[i].SetActive(false);
			}
		}

		for(int i = 0 ; i < __go_star.Length ; i ++)
		{
			// Shows order.star stars; e.g. star 2 lights stars 0 and 1.
			if (order.star > i)
			{
				__go_star[i].SetActive(true);
			} 
			else
			{
				__go_star[i].SetActive(false);
			}
		}
		__txt_gold.text = order.gold.ToString();
		__txt_exp.text = order.exp.ToString();
	}

	void evt_question(int itemId)
	{
		UIDialog.instance.show("UI_DIALOG_UNENOUGH");
		Dictionary<int, int> lack = new Dictionary<int, int>();
		lack.Add(itemId, 1);
		Unenough.instance.setData(1, lack);
	}

	void evt_open_list(GameObject go, string args)
	{
		__ms_order_list.show();
	}

	void evt_sell(GameObject go, string args)
	{
		// Checks stock first: with none, the lack dialog opens with 3 as its first argument, where
		// the question marker passes 1. After that, a hand-in is counted only while memory is
		// below the asked count; e.g. with 3 asked and 3 given, the click is ignored.
		int asked = int.Parse(UserData.instance.ORDER[index].item[int.Parse(args)]["num"].ToString());
		int itemId = int.Parse(UserData.instance.ORDER[index].item[int.Parse(args)]["itemId"].ToString());
		if (UserData.instance.itemNum(itemId) <= 0)
		{
			UIDialog.instance.show("UI_DIALOG_UNENOUGH");
			Dictionary<int, int> lack = new Dictionary<int, int>();
			lack.Add(itemId, 1);
			Unenough.instance.setData(3, lack);
			return ;
		}
		if (memory.ContainsKey(itemId))
		{
			if (memory[itemId] >= asked)
			{
				return ;
			}
			else
			{
				// memory is raised before sellItem runs, so sellItem reads a count that includes
				// this unit.
				memory[itemId] ++;
			}
		}
		else
		{
			memory.Add(itemId, 1);
		}
		sellItem(go.GetComponent<RectTransform>().position, itemId);
	}

	/// <summary>
	/// Takes the unit from storage, flies it into the basket and marks its line; once every line
	/// is filled the rewards show and the order completes when the last unit lands.
	/// </summary>
	void sellItem(Vector3 pos, int itemId)
	{
		// Stock drops by one at once, before the icon lands.
		UserData.instance.addItem(itemId, -1);
		OrderRole order = UserData.instance.ORDER[index];
		bool full = true;
		// full stays true only if every line's given count reaches its requested count, and lines
		// never handed in count as 0. E.g. with 3 asked, the 2nd unit shows basket 2 and keeps the
		// count; the 3rd shows the complete mark and hides the count.
		for(int i = 0 ; i < order.item.Count ; i ++)
		{
			int id = int.Parse(order.item[i]["itemId"].ToString());
			int num = int.Parse(order.item[i]["num"].ToString());
			int got = memory.ContainsKey(id) ? memory[id] : 0;
			if (id == itemId)
			{
				__have_item[i].transform.FindChild("num").GetComponent<Text>().text = UserData.instance.itemNum(id, 999).ToString();
				Text basketVal = __sell_item[i].transform.FindChild("basketVal").GetComponent<Text>();
				basketVal.text = got.ToString();
				basketVal.gameObject.SetActive(true);
				__sell_item[i].transform.FindChild("basket").gameObject.SetActive(true);
				__sell_item[i].transform.FindChild("complete").gameObject.SetActive(got >= num);
				__sell_item[i].transform.FindChild("num").GetComponent<Text>().enabled = got < num;
			}
			full = full && got >= num;
		}
		GameObject flying = new GameObject();
		RectTransform trans = flying.AddComponent<RectTransform>();
		trans.SetParent(this.transform);
		trans.localScale = new Vector3(1, 1, 1);
		Atlas.setName(flying.AddComponent<Image>(), Conf.item(itemId).icon, 80f);
		trans.position = pos;
		// The icon reaches the basket in 0.5 s and is destroyed before onLanded is called.
		trans.DOMove(__go_basket.transform.position, 0.5f).OnComplete(() => {
			Destroy(flying);
			if (onLanded != null)
			{
				onLanded(__go_basket);
			}
		});
		if (full)
		{
			__go_money.SetActive(true);
			__go_gold.SetActive(true);
			__go_money_val.text = "+" + order.gold;
			__go_gold_val.text = "+" + order.exp;
			// onLanded is cleared before selled runs, so the completion happens once.
			onLanded = (GameObject go) => { onLanded = null; selled(order); };
		}
	}

	/// <summary>
	/// Completes the order through Order.gotoBack, redraws with order 0, raises the order task
	/// event, closes the dialog and hides the guide hand. It then grants the gold and exp of the
	/// order captured in sellItem.
	/// </summary>
	private void selled(OrderRole data)
	{
		Order.instance.gotoBack(orderId, 1);
		refresh(0);
		UserData.instance.SetEvent(Task.TAG_ORDER, 1);
		UIDialog.instance.hide("UI_DIALOG_MAIN_STORE");
		Guide.instance.__ui_hand.SetActive(false);
		UserData.instance.addGold(data.gold);
		UserData.instance.addExp(data.exp);
	}
}
