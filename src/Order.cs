/*
 * Keeps the customer order queue in UserData.instance.ORDER and the figures that show each order.
 * orderList tops the queue up to Build.instance.master*2+1 entries, each with random items, a
 * weighted star roll and rewards. update is called from outside and, every few calls, sends in at
 * most one order whose wait has run out. init creates figures for orders that are already due, and
 * isGuest reports a due order that is shown but not yet initialised. gotoBack removes an order by
 * id and refills the queue.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System.Runtime.CompilerServices;
using LitJson;
using entity;
using Spine.Unity;

public class Order : MonoBehaviour
{
	public GameObject __go_spine;

	private int updateDelay;

	/// <summary>
	/// Set in Awake, so the Order that woke last is the one other scripts reach.
	/// </summary>
	public static Order instance = null;
	
	void Awake () {
		instance = this;
	}

	public void init(){
		int now = Util.dt2time ();
		for (int i = 0; i < UserData.instance.ORDER.Count; i++) {
			// An order is due once more seconds than its delay have passed since stime; each due
			// order gets a new figure from __go_spine, placed at its queue index.
			if(now - UserData.instance.ORDER[i].stime > UserData.instance.ORDER[i].delay){
				GameObject go = Instantiate(__go_spine);
				go.SetActive(true);
				go.transform.SetParent(transform); 
				go.transform.localScale = new Vector3(100,100,1);
				OrderRole order = UserData.instance.ORDER[i];
				order.skeleton = go.GetComponent<SkeletonAnimation>();
				order.setPos(i);
			}
		}
	}

	public bool isGuest{
		get{
			int now = Util.dt2time ();
			for (int i = 0; i < UserData.instance.ORDER.Count; i++) {
				// True only for an order that is due, has show set and has init still false.
				if(now - UserData.instance.ORDER[i].stime > UserData.instance.ORDER[i].delay  && UserData.instance.ORDER[i].show && !UserData.instance.ORDER[i].init){
					return true;
				}
			}
			return false;
		}
	}

	public void update(){
		// Acts on one call in four. The counter is reset to 0 and then raised to 1, so it passes
		// again after three more calls. The break lets only the first due order that is not yet
		// shown move in each pass.
		if (updateDelay > 3) {
			updateDelay = 0;
			int now = Util.dt2time();	
			for (int i = 0; i < UserData.instance.ORDER.Count; i++) {
				if(now - UserData.instance.ORDER[i].stime > UserData.instance.ORDER[i].delay && !UserData.instance.ORDER[i].show){
					OrderRole order = UserData.instance.ORDER[i];
					// A figure is created from Worker.instance.__go_spine only if the order has
					// none yet.
					if(order.skeleton == null) {
						GameObject go = Instantiate(Worker.instance.__go_spine);
						go.SetActive(true);
						go.transform.SetParent(transform); 
						go.transform.localScale = new Vector3(100,100,1);
						order.skeleton = go.GetComponent<SkeletonAnimation>();
					}
					order.gotoPos(i);
					break;
				}
			}
		}
		updateDelay++;
	}

	public void flushRank(){
		for (int i = 0; i < UserData.instance.ORDER.Count; i++) {
			UserData.instance.ORDER[i].resetIndex(i);
		}
	}

	public void gotoBack(int orderId,int type){
		for (int i = 0; i < UserData.instance.ORDER.Count; i++) {
			if(UserData.instance.ORDER[i].orderId == orderId){
				OrderRole order = UserData.instance.ORDER[i];
				UserData.instance.ORDER.RemoveAt(i);
				order.gotoBack(type);
			}
		}
		// Refills the queue: after type 1 the new orders wait 5 seconds, after any other type 20.
		if (type == 1) {
			orderList(5);
		}else{
			orderList(20);	
		}
	}

	public void DestroyOrderRole(GameObject go){
		Destroy (go);
	}

	public void orderList(int delay){
		Dictionary<int, OrderVo> dict = OrderVo.list;
		// Capacity is master*2+1; for example, master 2 gives 5 slots, so with 3 orders queued, 2
		// are made.
		int maxOrder = Build.instance.master * 2 + 1;
		int level = UserData.instance.level;
		int count = UserData.instance.ORDER.Count;
		if (maxOrder > count) {
			maxOrder = maxOrder - count;
			Debug.Log("生成"+maxOrder+"个订单");
			// Star weights passed to Util.rand: 1 star 55, 2 stars 20, 3 stars 15, 4 stars 7, 5
			// stars 3.
			Dictionary<int, int> rate = new Dictionary<int, int>();
			rate.Add(1, 55);
			rate.Add(2, 20);
			rate.Add(3, 15);
			rate.Add(4, 7);
			rate.Add(5, 3);
			for (int i = 0; i < maxOrder ; i++) {                            
				Dictionary<int, int> candidates = new Dictionary<int, int>();
				foreach(int key in dict.Keys){
					// Candidates are the order configs whose unlock..uplock range holds the player
					// level, with both ends included.
					if(level >= dict[key].unlock && level <= dict[key].uplock){
						candidates.Add(key, 1);
					}
				}
				int star = Util.rand(rate);
				int max = 0;
				// Random.Range with ints excludes its upper bound, so max is 1 up to level 10, 1
				// or 2 up to level 30, and 1 to 3 beyond that.
				if(level <= 10){
					max = UnityEngine.Random.Range(1,2);
				}else if(level <= 30){
					max = UnityEngine.Random.Range(1,3);
				}else{
					max = UnityEngine.Random.Range(1,4);
				}
				int exp = 0;
				int gold = 0;
				List<int> list = Util.rands(candidates, max, true);
				// The picked items are written as a JSON array of {itemId, num} objects and parsed
				// back into order.item.
				JsonWriter p = new JsonWriter();
				p.WriteArrayStart();
				for (int j = 0; j < list.Count; j++) {
					int num = 1;
					// Each picked item is asked for once, or once or twice above level 10.
					if(level > 10){
						num = UnityEngine.Random.Range(1,3);
					}
					int itemId = Conf.order(list[j]).itemId;
					p.WriteObjectStart();
					p.WritePropertyName("itemId"); 
					p.Write(itemId); 
					p.WritePropertyName("num"); 
					p.Write(num); 
					p.WriteObjectEnd();
					// Rewards add the config's exp and gold for the rolled star, times num. For
					// example, star 2 with items of exp2 10 and 15, asked 1 and 2 times, gives exp
					// 10+30 = 40.
					switch(star){
					case 1:
						exp += Conf.order(list[j]).exp1 * num;
						gold += Conf.order(list[j]).gold1 * num;
						break;
					case 2:
						exp += Conf.order(list[j]).exp2 * num;
						gold += Conf.order(list[j]).gold2 * num;
						break;
					case 3:
						exp += Conf.order(list[j]).exp3 * num;
						gold += Conf.order(list[j]).gold3 * num;
						break;
					case 4:
						exp += Conf.order(list[j]).exp4 * num;
						gold += Conf.order(list[j]).gold4 * num;
						break;
					case 5:
						exp += Conf.order(list[j]).exp5 * num;
						gold += Conf.order(list[j]).gold5 * num;
						break;
					}
				}
				p.WriteArrayEnd();
				OrderRole order = new OrderRole();
				// orderCount is raised before use, so each new order gets an id above the one
				// before.
				UserData.instance.orderCount ++;
				order.orderId = UserData.instance.orderCount;
				order.item = JsonMapper.ToObject(p.ToString());
				order.star = star;
				// The int bound is exclusive, so style is 1 to 12.
				order.style = UnityEngine.Random.Range(1,13);
				order.exp = exp;
				order.gold = gold;
				// The wait starts now and uses the delay passed in by the caller.
				order.stime = Util.dt2time();
				order.delay = delay;
				order.atIndex = UserData.instance.ORDER.Count-1;

				// A figure is created at once for each new order, before it is added to the queue.
				GameObject go = Instantiate(Worker.instance.__go_spine);
				go.SetActive(true);
				go.transform.SetParent(transform); 
				go.transform.localScale = new Vector3(100,100,1);
				order.skeleton = go.GetComponent<SkeletonAnimation>();

				UserData.instance.ORDER.Add(order); 
			}
		}
	}
}
