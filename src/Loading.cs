/*
 * Runs in the loading scene. Start checks the static scenesName, and load decides how to fill
 * UserData before loading that scene asynchronously. When the player opens their own main scene,
 * the six cached .dy files under Util.DATA_PATH are used if all exist and info.dy holds the same
 * userId. Friends, boats and berths still come from request 1000. Otherwise every section comes
 * from request 1000, whose replies are routed by op code to the init_ methods. Each init_ method
 * clears its UserData collection before refilling it, and Update shows load progress once show has
 * started.
 */
using libs.util;
using libs.core;
using entity;

using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class Loading : MonoBehaviour {

	/// <summary>
	/// Must be set before this scene starts; while it is null, Start shows an error text and
	/// nothing is loaded.
	/// </summary>
	public static string scenesName = null;
	public Text     __txt_status;
	/// <summary>
	/// Stays null until show starts the scene load, so Update writes no progress before then.
	/// </summary>
	private AsyncOperation async;
	
	void Start () {
		__txt_status.text = "0%";
		if (scenesName != null) {
            StartCoroutine (load ());
		} else {
			__txt_status.text = "Scene Error!";
		}
	}
	
	IEnumerator load() {
		// Waiting one frame lets the scene display its 0% text before the file reads and requests
		// begin.
		yield return null;
		if (scenesName.Equals (Const.SCENES.MAIN)) {
			// userId equals viewId when the player enters their own main scene; a different viewId
			// means another user's data is shown, and that data is always fetched from the server.
			if(Const.Session.userId==Const.Session.viewId){
				// count tallies how many of the six cache files exist; userId is read from info.dy
				// so that a cache written for another account is not used.
				int count = 0, userId = 0;
	            if (File.Exists(Util.DATA_PATH + "/build.dy")) {
					count++;
				}
				if (File.Exists(Util.DATA_PATH + "/info.dy")) {
					string info = Util.load(Util.DATA_PATH + "/info.dy");
					JsonData data = JsonMapper.ToObject (info);
					userId = int.Parse(data["userId"].ToString());
					count++;
				}
				if (File.Exists(Util.DATA_PATH + "/item.dy")) {
					count++;
				}
				if (File.Exists(Util.DATA_PATH + "/task.dy")) {
					count++;
				}
				if (File.Exists(Util.DATA_PATH + "/role.dy")) {
					count++;
				}
				if (File.Exists(Util.DATA_PATH + "/order.dy")) {
					count++;
				}
				// Example: all six files present and an info.dy userId of 1234 with Session.userId
				// 1234 takes the local path; five files, or a userId of 99, goes to the server.
				if(count==6 && Const.Session.userId==userId) {

					localLoadData();

				} else {

					ServerLoadData();
				}
			} else ServerLoadData();

		} else {
			StartCoroutine(show());
		}
	}
	// loading data from local
	void localLoadData() {

		// Each cached file is parsed and passed to the same init_ method the server path uses, so
		// both paths fill UserData the same way.
		string buildTmp = Util.load(Util.DATA_PATH + "/build.dy");
		init_build (JsonMapper.ToObject(buildTmp));

		string infoTmp = Util.load(Util.DATA_PATH + "/info.dy");
		init_info (JsonMapper.ToObject(infoTmp));
		
		string itemTmp = Util.load(Util.DATA_PATH + "/item.dy");
		init_item (JsonMapper.ToObject(itemTmp));
		
		string taskTmp = Util.load(Util.DATA_PATH + "/task.dy");
		init_task (JsonMapper.ToObject(taskTmp));
		
		string roleTmp = Util.load(Util.DATA_PATH + "/role.dy");
		init_role (JsonMapper.ToObject(roleTmp));
		
		string orderTmp = Util.load(Util.DATA_PATH + "/order.dy");
		init_order (JsonMapper.ToObject(orderTmp));
		// friends, boats and berths are kept by the server only
		Recv.send(1000, "{\"uid\":"+ Const.Session.viewId +"}", (string[] res)=>{
			for (int i=0; i<res.Length; i++) {
				Parse parse = Json.parse (res [i]);
				// Op codes are matched with Contains, so any op string holding one of these codes
				// selects that handler; replies matching none are ignored.
				if (parse.op.Contains("7001")) {
					init_friend (parse.msg);
				} else if (parse.op.Contains("9001")) {
					init_boat (parse.msg);
				} else if (parse.op.Contains("9003")) {
					init_berth (parse.msg);
				}
			}
			StartCoroutine (show());
		});
	}
	// loading data from net.
	void ServerLoadData() {

		// request all data..
		Recv.send(1000, "{\"uid\":"+ Const.Session.viewId +"}", (string[] res)=>{
			#region "handle response"
			// Each element of res is a separate reply. The if-chain tests the codes in order, and
			// the first one found picks the handler.
			for (int i=0; i<res.Length; i++) {
                Parse parse = Json.parse (res [i]);
				Debug.Log(parse.op + " - " + res[i]);
				if (parse.op.Contains("2001")) {
					init_info (parse.msg);
				} else if (parse.op.Contains("2008")) {
					init_role (parse.msg);
				} else if (parse.op.Contains("3001")) {
					init_build (parse.msg);
				} else if (parse.op.Contains("6001")) {
					init_order (parse.msg);
				} else if (parse.op.Contains("6003")) {
					init_item (parse.msg);
				} else if (parse.op.Contains("7001")) {
					init_friend (parse.msg);
				} else if (parse.op.Contains("8001")) {
					init_task(parse.msg);
				} else if (parse.op.Contains("9001")) {
					init_boat (parse.msg);
				} else if (parse.op.Contains("9003")) {
					init_berth (parse.msg);
				}
			}
			// 自己计算完朋友等级木船，重置自己后，再加载自己的任务列表 (刷新一次)
			if(Const.Session.userId!=Const.Session.viewId) {
				Debug.Log("访问好友..加载自己的任务列表..");
				string taskTmp = Util.load(Util.DATA_PATH + "/task.dy");
				init_task (JsonMapper.ToObject(taskTmp));
			}
			StartCoroutine(show());
			#endregion
	    });
	}
	
	/// <summary>
	/// Each top-level key becomes a BuildDataVo built from the key and the value's JSON text.
	/// </summary>
	void init_build(JsonData data) {
		UserData.instance.BUILD.Clear ();
		foreach(string key in data.Inst_Object.Keys) {
			UserData.instance.BUILD.Add (key, new BuildDataVo (key, data [key].ToString()));
		}
	}
	
	// berth user id building id
	void init_berth(JsonData data) {
		
		UserData.instance.BERTH.Clear ();
		foreach(string key in data.Inst_Object.Keys) {
			UserData.instance.BERTH.Add(key, data[key]);
		}
	}
	
	// boat count
	void init_boat(JsonData data) {
		UserData.instance.BOAT.Clear ();
		// A list that is not an object leaves BOAT empty, while total, extend and count are read
		// either way.
		if(data["list"].IsObject) {
			foreach(string key in data["list"].Inst_Object.Keys) {
				UserData.instance.BOAT.Add(int.Parse(key), data["list"][key]);
			}
		}
		UserData.instance.BOAT_TOTAL = int.Parse(data ["total"].ToString ());
		UserData.instance.BOAT_EXTEND = int.Parse(data ["extend"].ToString ());
		UserData.instance.BOAT_COUNT = int.Parse(data ["count"].ToString ());
	}
	
	public void init_friend(JsonData data) {
		UserData.instance.FRIEND.Clear ();		
		// Keys stay strings, which UserDetail relies on when it looks up userId+"".
		IDictionary<string, JsonData> friends = data ["list"].Inst_Object;
		foreach(string key in friends.Keys) {
			UserData.instance.FRIEND.Add(key, friends[key]);
		}
	}

	void init_task(JsonData data) {
		UserData.instance.TASK.Clear ();
		UserData.instance.TASK_COMPLETE.Clear ();
		UserData.instance.TASK_TADAY = "0000-00-00";
		// If record is not an object, both task collections stay empty and TASK_TADAY keeps the
		// value set above.
		if(data["record"].IsObject) {
			foreach(string key in data["record"].Inst_Object.Keys) {
				int status = int.Parse(data["record"][key]["status"].ToString());
				if(status==3) { // 已领取的，记入已完成的，避免等级无法更新
					UserData.instance.TASK_COMPLETE.Add(int.Parse(key));
				}
				else {
					// Status 2 counts as complete but, unlike status 3, also stays in TASK. For
					// example, statuses 5:3, 6:2 and 7:1 give TASK_COMPLETE {5, 6} and TASK keys
					// {6, 7}.
					if(status==2) {
						UserData.instance.TASK_COMPLETE.Add(int.Parse(key));
					}
					UserData.instance.TASK.Add(int.Parse(key), data["record"][key]);
				}
			}
			UserData.instance.TASK_TADAY = data["taday"].ToString();
		}
		Debug.Log ("UserData.instance.TASK: "+UserData.instance.TASK.Count);
		Debug.Log ("UserData.instance.TASK_COMPLETE: "+UserData.instance.TASK_COMPLETE.Count);
	}

	void init_order(JsonData data) {
		UserData.instance.ORDER.Clear ();
		// data is a JSON array. Each element becomes one OrderRole, with item kept as raw JsonData
		// and the other fields parsed as int.
		for(int i=0; i<data.Count; i++) {
			OrderRole vo = new OrderRole ();
			vo.orderId	= int.Parse(data[i]["orderId"].ToString());
			vo.item		= (data [i]["item"]);
			vo.star		= int.Parse(data[i]["star"].ToString());
			vo.style	= int.Parse(data[i]["style"].ToString());
			vo.exp		= int.Parse(data[i]["exp"].ToString());
			vo.gold		= int.Parse(data[i]["gold"].ToString());
			vo.stime	= int.Parse(data[i]["stime"].ToString());
			vo.delay	= int.Parse(data[i]["delay"].ToString());
			UserData.instance.ORDER.Add(vo);
		}
	}
	
	void init_item(JsonData data) {
		UserData.instance.ITEM.Clear ();
		// list maps numeric string keys to integer values, and both are parsed into ITEM.
		UserData.instance.PACK_TOTAL 	= int.Parse(data ["total"].ToString ());
		UserData.instance.PACK_EXTEND 	= int.Parse(data ["extend"].ToString ());
		foreach(string key in data["list"].Inst_Object.Keys)  {
			UserData.instance.ITEM.Add(int.Parse(key), int.Parse(data["list"][key].ToString()));
		}
	}
	
	void init_role(JsonData data) {
		UserData.instance.ROLE.Clear ();
		foreach(string key in data.Inst_Object.Keys)  {
			UserData.instance.ROLE.Add(int.Parse(key), data[key]);
		}
	}

	// 本人和别人进来共用接口
	void init_info(JsonData data) {
		UserData.instance.userId 		= int.Parse(data ["userId"].ToString ());
		UserData.instance.nickname 		= (data ["nickname"].ToString ());
		UserData.instance.gender 		= int.Parse(data ["gender"].ToString ());
		UserData.instance.sign 			= (data ["sign"].ToString ());
		UserData.instance.level 		= int.Parse(data ["level"].ToString ());
		UserData.instance.exp 			= int.Parse(data ["exp"].ToString ());
		UserData.instance.fullexp 		= int.Parse(data ["exp"].ToString ());
		UserData.instance.vip 			= (data ["vip"]);
		UserData.instance.happy 		= int.Parse(data ["happy"].ToString ());
		UserData.instance.happyCount 	= int.Parse(data ["happyCount"].ToString ());
		UserData.instance.workerCount 	= int.Parse(data ["workerCount"].ToString ());
		UserData.instance.friendCount 	= int.Parse(data ["friendCount"].ToString ());
		UserData.instance.buildCount 	= int.Parse(data ["buildCount"].ToString ());
		UserData.instance.gold 			= int.Parse(data ["gold"].ToString ());
		UserData.instance.diamond 		= int.Parse(data ["diamond"].ToString ());
		UserData.instance.good 			= int.Parse(data ["good"].ToString ());
		UserData.instance.orderCount 	= int.Parse(data ["orderCount"].ToString ());
		UserData.instance.bridge 		= (data ["bridge"]);
		UserData.instance.obstruct 		= (data ["obstruct"]);
		UserData.instance.firstLogin 	= int.Parse(data ["firstLogin"].ToString ());
		// roleStyle, lastTime and isGood are optional and keep their earlier UserData values when
		// absent. lotteryLuck is optional too but is cleared first. The other fields are read
		// without a presence check.
		if(data.Inst_Object.ContainsKey("roleStyle"))
		{
			UserData.instance.roleStyle 	= int.Parse(data ["roleStyle"].ToString ());
		}
		UserData.instance.lotteryLuck.Clear ();
		if(data.Inst_Object.ContainsKey("lotteryLuck") && data["lotteryLuck"].IsObject) {
			foreach(string key in data["lotteryLuck"].Inst_Object.Keys) {
				UserData.instance.lotteryLuck.Add(int.Parse(key), int.Parse(data["lotteryLuck"][key].ToString()));
			}
		}
		if(data.Inst_Object.ContainsKey("lastTime")) {
			UserData.instance.lastTime =  int.Parse(data["lastTime"].ToString());
		}
		if(data.Inst_Object.ContainsKey("isGood")) {
			UserData.instance.isGood =  int.Parse(data["isGood"].ToString());
		}
		UserData.instance.step 			= int.Parse(data ["step"].ToString ());
	}
	
	IEnumerator show() {
		// The operation is stored so Update can read its progress every frame.
		async = Application.LoadLevelAsync (scenesName);
		yield return async;
	}
	void Update() {
		if (async != null) {
			// progress runs from 0 to 1, and 85% or more is shown as 100. For example, 0.5 shows
			// 50.00% and 0.9 shows 100.00%.
			float percent = async.progress * 100;
			if (percent >= 85) {
				percent = 100;
			}
			__txt_status.text = string.Format("{0:F}", percent)+"%";
		}
	}
}
