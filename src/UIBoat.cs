/*
 * Runs the harbour view: the player's own boat on the dock (__go_boat) and the ports
 * (__go_gangkou) where other players' boats are berthed. Awake names each port after its position,
 * starts every port on the lock handler, and, when the player is viewing their own harbour, loads
 * the boat list into UserData.BOAT before drawing. update, when called, switches the ports
 * unlocked by the player's level to the select handler. Selecting a port stores its name in pos,
 * and berth, leave, expel and their reply handlers all act on that stored port. Berth state is
 * read from and written to UserData.BERTH, keyed by port name.
 */
using System.Collections.Generic;
using LitJson;
using libs.util;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Const;
using entity;
public class UIBoat : MonoBehaviour {

	/// <summary>
	/// A port's array index plus one is its name, its BERTH key and its unlock step; update expects
	/// at least five ports.
	/// </summary>
	public GameObject[] __go_gangkou;
	public GameObject __go_market;
	public GameObject __go_boat;
	
	/// <summary>
	/// The name of the last port picked in evt_select_port, such as "3"; int.Parse(pos) - 1 turns
	/// it back into an array index.
	/// </summary>
	private string pos;

	public static UIBoat instance = null;
	void Awake(){
		instance = this;
		// Clicks on the market are ignored while a dialog is open or while the player is viewing
		// another player's harbour.
		UIEventListener.Get(this.__go_market).onClick = delegate(GameObject go) {
			if(UIDialog.DIALOG_IS_OPEN){
				return ;
			}
			if(Const.Session.userId != Const.Session.viewId){
				return ;
			}
			UIDialog.instance.show(UIDialog.MARKET);
		};

		for(int i = 0; i < this.__go_gangkou.Length; i++){
			// Naming ports "1", "2", ... lets the click handlers read the port number from
			// go.name.
			this.__go_gangkou[i].name = (i + 1).ToString();
			UIEventListener.Get(this.__go_gangkou[i]).onClick = this.evt_lock_port;
		}

		if(Const.Session.userId != Const.Session.viewId){
			// When visiting, the boat list is not fetched again, and the dock is drawn from
			// whatever BOAT already holds.
			this.setBoat(0);
		}else{
			// The first S9001 reply rebuilds BOAT (keyed by the integer form of each list key),
			// sets the three counters and draws the dock; break skips any later replies.
			Recv.send(Proto.N9001, "{}", delegate(string[] res) {
				for(int i = 0; i < res.Length; i++){
					Parse parse = Json.parse(res[i]);
					if(parse.op.Equals(Proto.S9001)){
						JsonData entity = parse.msg;
						UserData.instance.BOAT.Clear();
						// When list is not a JSON object, BOAT stays empty, so no dock boat is
						// drawn.
						if(entity["list"].IsObject){
							foreach(string key in entity["list"].Inst_Object.Keys){
								UserData.instance.BOAT.Add(int.Parse(key), entity["list"][key]);
							}
						}
						UserData.instance.BOAT_TOTAL = int.Parse(entity["total"].ToString());
						UserData.instance.BOAT_EXTEND = int.Parse(entity["extend"].ToString());
						UserData.instance.BOAT_COUNT = int.Parse(entity["count"].ToString());
						this.setBoat(0);
						break;
					}
				}
			});
		}
	}

	// toId = 0 是检测已存在的船只显示
	// toId > 0 是切换船只显示
	public void setBoat(int toId){

		// With toId > 0, boats before the chosen one get display "0" and the chosen one gets "1"
		// and is redrawn. If the chosen boat already shows "1", break stops the loop, so later
		// boats keep their flags. With toId 0, the first boat whose display is above 0 is drawn
		// and the loop ends.
		foreach(int key in UserData.instance.BOAT.Keys){
			if(toId > 0){
				if(key == toId){
					if(int.Parse(UserData.instance.BOAT[key]["display"].ToString()) == 1){
						break;
					}
					// The dock holds one child named "boat", which is removed before the new one
					// is created.
					if(this.__go_boat.transform.FindChild("boat") != null){
						Destroy(this.__go_boat.transform.FindChild("boat").gameObject);
					}
					UserData.instance.BOAT[key]["display"] = "1";
					this.createBoat(key);
				}else{
					UserData.instance.BOAT[key]["display"] = "0";
				}
			}else{
				if(int.Parse(UserData.instance.BOAT[key]["display"].ToString()) > 0){
					this.createBoat(key);
					break;
				}
			}
		}

		// Every port is redrawn from BERTH: a port with userId above 0 gets a boat built from its
		// boatSid, and any other port is emptied.
		if(UserData.instance.BERTH.Count > 0){
			for(int i = 0; i < this.__go_gangkou.Length; i++){
				this.__go_gangkou[i].name = (i + 1).ToString();
				Transform trans_boat = this.__go_gangkou[i].transform.FindChild("Boat");
				// BERTH must hold an entry for each port name "1" to the number of ports, or this
				// lookup throws.
				JsonData row = UserData.instance.BERTH[this.__go_gangkou[i].name];
				if(int.Parse(row["userId"].ToString()) > 0){
					// The boat drawn before is replaced, so a berth holds one boat.
					if(trans_boat.FindChild("boat") != null){
						Destroy(trans_boat.FindChild("boat").gameObject);
					}
					BoatVo bvo = Conf.boat(int.Parse(row["boatSid"].ToString()));
					GameObject boatObj = GameObject.Instantiate(Resources.Load<GameObject>("Builds/Boat/" + bvo.photo));
					boatObj.name = "boat";
					boatObj.transform.SetParent(trans_boat);
					boatObj.transform.localPosition = Vector3.zero;
					boatObj.transform.localRotation = Quaternion.identity;
					boatObj.transform.localScale = new Vector3(1, 1, 1);
					Transform[] renders = boatObj.GetComponentsInChildren<Transform>();
					// Each transform in the boat, the root included, is pushed back by its index
					// along z; the first child (j = 1) moves to z - 1. createBoat offsets the
					// other way.
					for (int j = 0; j < renders.Length; j ++){
						renders[j].localPosition -= new Vector3(0, 0, j);
					}
				}else{
					if(trans_boat.FindChild("boat") != null){
						Destroy(trans_boat.FindChild("boat").gameObject);
					}
				}
			}
		}
	}

	private void createBoat(int _id){
		// _id is the key in BOAT; its boatId field is the config id passed to Conf.boat.
		BoatVo vo = Conf.boat(int.Parse(UserData.instance.BOAT[_id]["boatId"].ToString()));
		GameObject boatObj = GameObject.Instantiate(Resources.Load<GameObject>("Builds/Boat/" + vo.photo));
		boatObj.name = "boat";
		boatObj.transform.SetParent(this.__go_boat.transform);
		boatObj.transform.localPosition = Vector3.zero;
		boatObj.transform.localRotation = Quaternion.identity;
		boatObj.transform.localScale = new Vector3(1, 1, 1);
		Transform[] renders = boatObj.GetComponentsInChildren<Transform>();
		for (int j = 0; j < renders.Length; j ++){
			renders[j].localPosition += new Vector3(0, 0, j);
		}
	}

	/// <summary>
	/// Levels 10, 20, 30, 40 and 50 unlock ports one to five. An unlocked port shows Active, hides
	/// Bad and switches to evt_select_port. Nothing here locks a port again.
	/// </summary>
	public void update(){
		if(UserData.instance.level >= 10){
			this.__go_gangkou[0].transform.FindChild("Active").gameObject.SetActive(true);
			this.__go_gangkou[0].transform.FindChild("Bad").gameObject.SetActive(false);
			UIEventListener.Get(this.__go_gangkou[0]).onClick = this.evt_select_port;
		}

		if(UserData.instance.level >= 20){
			this.__go_gangkou[1].transform.FindChild("Active").gameObject.SetActive(true);
			this.__go_gangkou[1].transform.FindChild("Bad").gameObject.SetActive(false);
			UIEventListener.Get(this.__go_gangkou[1]).onClick = this.evt_select_port;
		}
		
		if(UserData.instance.level >= 30){
			this.__go_gangkou[2].transform.FindChild("Active").gameObject.SetActive(true);
			this.__go_gangkou[2].transform.FindChild("Bad").gameObject.SetActive(false);
			UIEventListener.Get(this.__go_gangkou[2]).onClick = this.evt_select_port;
		}
		
		if(UserData.instance.level >= 40){
			this.__go_gangkou[3].transform.FindChild("Active").gameObject.SetActive(true);
			this.__go_gangkou[3].transform.FindChild("Bad").gameObject.SetActive(false);
			UIEventListener.Get(this.__go_gangkou[3]).onClick = this.evt_select_port;
		}
		
		if(UserData.instance.level >= 50){
			this.__go_gangkou[4].transform.FindChild("Active").gameObject.SetActive(true);
			this.__go_gangkou[4].transform.FindChild("Bad").gameObject.SetActive(false);
			UIEventListener.Get(this.__go_gangkou[4]).onClick = this.evt_select_port;
		}
	}

	private void evt_select_port(GameObject go){
		if(go == null){
			return ;
		}

		if(UIDialog.DIALOG_IS_OPEN){
			return ;
		}

		// pos is set before the branches, so a later berth, leave or expel acts on this port.
		this.pos = go.name;

		// When visiting, an occupied port opens the berth detail. A free port first reloads the
		// player's own boats with N9001 and then opens the boat dialog.
		if(Const.Session.userId != Const.Session.viewId){
			if(int.Parse(UserData.instance.BERTH[go.name]["userId"].ToString()) > 0){
				UIDialog.instance.show(UIDialog.BOATBERTH);
				BoatBerth.instance.setData(go.name);
			}else{
				Recv.send(Proto.N9001, "{}", delegate(string[] res) {
					for(int i = 0; i < res.Length; i++){
						Parse parse = Json.parse(res[i]);
						if(parse.op.Equals(Proto.S9001)){
							JsonData entity = parse.msg;
							UserData.instance.BOAT.Clear();
							if(entity["list"].IsObject){
								foreach(string key in entity["list"].Inst_Object.Keys){
									UserData.instance.BOAT.Add(int.Parse(key), entity["list"][key]);
								}
							}
							UserData.instance.BOAT_TOTAL = int.Parse(entity["total"].ToString());
							UserData.instance.BOAT_EXTEND = int.Parse(entity["extend"].ToString());
							UserData.instance.BOAT_COUNT = int.Parse(entity["count"].ToString());
							UIDialog.instance.show(UIDialog.BOAT);
							break;
						}
					}
				});
			}
		}else{
			// In the player's own harbour, only an occupied port opens the berth detail;
			// otherwise, or when BERTH is empty, a tip is shown.
			if(UserData.instance.BERTH.Count > 0){
				if(int.Parse(UserData.instance.BERTH[go.name]["userId"].ToString()) > 0){
					UIDialog.instance.show(UIDialog.BOATBERTH);
					BoatBerth.instance.setData(go.name);
				}else{
					UIDialog.instance.tips("还没有好友来停船呀！");
				}
			}else{
				UIDialog.instance.tips("还没有好友来停船呀！");
			}
		}
	}

	private void evt_lock_port(GameObject go){
		if(UIDialog.DIALOG_IS_OPEN){
			return ;
		}
		
		if(Const.Session.userId != Const.Session.viewId){
			return ;
		}

		// The tip starts with the port number times ten, so port "2" reads 20 and matches the
		// level checked in update.
		UIDialog.instance.tips(int.Parse(go.name) * 10 + "级解锁");
	}

	/// <summary>
	/// Sends N9004 with the selected port, the viewed player as toId and the BOAT key id. On the
	/// S9003 reply, the boat is placed at (-180, -80) under the port and slides to the port's
	/// origin over 2 s. The BERTH entry is filled with this player, the boat and the time, and the
	/// boat dialog is closed.
	/// </summary>
	public void berth(string id){
		Recv.send(Proto.N9004, Json.encode(new Dictionary<string, string>() { { "posId" , this.pos}, {"toId", Const.Session.viewId.ToString()}, {"boatId", id}}), delegate(string[] res) {
			for(int i = 0; i < res.Length; i++){
				Parse parse = Json.parse(res[i]);
				if(parse.op.Equals(Proto.S9003)){
					// id is the BOAT key as a string; its boatId gives the config id that is also
					// stored as boatSid below.
					BoatVo bvo = Conf.boat(int.Parse(UserData.instance.BOAT[int.Parse(id)]["boatId"].ToString()));
					Transform trans_boat = this.__go_gangkou[int.Parse(this.pos) - 1].transform.FindChild("Boat");
					GameObject boatObj = GameObject.Instantiate(Resources.Load<GameObject>("Builds/Boat/" + bvo.photo));
					boatObj.name = "boat";
					boatObj.transform.SetParent(trans_boat);
					boatObj.transform.localPosition = new Vector3(-180.0f, -80.0f, 0);
					boatObj.transform.localRotation = Quaternion.identity;
					boatObj.transform.localScale = new Vector3(1, 1, 1);
					Transform[] renders = boatObj.GetComponentsInChildren<Transform>();
					for (int j = 0; j < renders.Length; j ++){
						renders[j].localPosition -= new Vector3(0, 0, j);
					}
					UserData.instance.BERTH[this.pos]["userId"] = Session.userId;
					UserData.instance.BERTH[this.pos]["boatId"] = id;
					UserData.instance.BERTH[this.pos]["boatSid"] = UserData.instance.BOAT[int.Parse(id)]["boatId"];
					UserData.instance.BERTH[this.pos]["stime"] = Util.dt2time();
					UIDialog.instance.hide(UIDialog.BOAT);
					
					boatObj.transform.DOLocalMove(new Vector3(0, 0, 0), 2.0f, false);
					break;
				}
			}
		} );
	}

	/// <summary>
	/// leave (N9007) and expel (N9006) both act on the port in pos, and each has its own reply
	/// handler below.
	/// </summary>
	public void leave(int boatId){
		Recv.send(Proto.N9007, Json.encode(new Dictionary<string, string>() { { "posId" , this.pos}, {"boatId", boatId.ToString()}}), callbackLeave);
	}
	public void expel(int toId, int boatId){
		Recv.send(Proto.N9006, Json.encode(new Dictionary<string, string>() { { "toId", toId.ToString()}, { "posId" , this.pos}, {"boatId", boatId.ToString()}}), callbackExpel);
	}
	/// <summary>
	/// Reloads the boat list and redraws the boat dialog once it has been opened.
	/// </summary>
	public void addBoat(int boatSid){
		// The request body is built by string concatenation, with boatSid sent as a string value;
		// the reply has the same S9001 shape as the list request in Awake.
		Recv.send(Proto.N9010, "{\"boatSid\":\""+ boatSid +"\"}", delegate(string[] res) {
			for(int i = 0; i < res.Length; i++){
				Parse parse = Json.parse(res[i]);
				if(parse.op.Equals(Proto.S9001)){
					JsonData entity = parse.msg;
					UserData.instance.BOAT.Clear();
					if(entity["list"].IsObject){
						foreach(string key in entity["list"].Inst_Object.Keys){
							UserData.instance.BOAT.Add(int.Parse(key), entity["list"][key]);
						}
					}
					UserData.instance.BOAT_TOTAL = int.Parse(entity["total"].ToString());
					UserData.instance.BOAT_EXTEND = int.Parse(entity["extend"].ToString());
					UserData.instance.BOAT_COUNT = int.Parse(entity["count"].ToString());
					if(dialog.Boat.instance != null){
						dialog.Boat.instance.display();
					}
					break;
				}
			}
		});
	}

	/// <summary>
	/// On S9003, the port's "Boat/boat" slides out to (-180, -80). Its BERTH fields are set to 0,
	/// so setBoat and evt_select_port treat the port as free, and the berth dialog is closed.
	/// </summary>
	private void callbackLeave(string[] res){
		for(int i = 0; i < res.Length; i++){
			Parse parse = Json.parse(res[i]);
			if(parse.op.Equals(Proto.S9003)){
				// The boat slides off and is destroyed when the tween completes.
				Transform boat = this.__go_gangkou[int.Parse(this.pos) - 1].transform.FindChild("Boat/boat");
				boat.DOLocalMove(new Vector3(-180.0f, -80.0f, 0), 2.0f, false).OnComplete(delegate() {
					Destroy(boat.gameObject);
				});
				UserData.instance.BERTH[this.pos]["userId"] = 0;
				UserData.instance.BERTH[this.pos]["boatId"] = 0;
				UserData.instance.BERTH[this.pos]["boatSid"] = 0;
				UserData.instance.BERTH[this.pos]["stime"] = 0;
				UIDialog.instance.hide(UIDialog.BOATBERTH);
				break;
			}
		}
	}
	/// <summary>
	/// Handles the expel reply exactly as callbackLeave handles the leave reply.
	/// </summary>
	private void callbackExpel(string[] res){
		for(int i = 0; i < res.Length; i++){
			Parse parse = Json.parse(res[i]);
			if(parse.op.Equals(Proto.S9003)){
				Transform boat = this.__go_gangkou[int.Parse(this.pos) - 1].transform.FindChild("Boat/boat");
				boat.DOLocalMove(new Vector3(-180.0f, -80.0f, 0), 2.0f, false).OnComplete(delegate() {
					Destroy(boat.gameObject);
				});
				UserData.instance.BERTH[this.pos]["userId"] = 0;
				UserData.instance.BERTH[this.pos]["boatId"] = 0;
				UserData.instance.BERTH[this.pos]["boatSid"] = 0;
				UserData.instance.BERTH[this.pos]["stime"] = 0;
				UIDialog.instance.hide(UIDialog.BOATBERTH);
				break;
			}
		}
	}
}
