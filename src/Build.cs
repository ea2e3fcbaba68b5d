/*
 * Runs the farm map: it creates a display object for every record in UserData.instance.BUILD, then
 * turns pointer input into taps, long-press moves, planting, feeding and harvesting. touchDown
 * records the camera position, Update turns the held pointer into a grid cell each frame, and
 * touchUp treats the press as a tap only if the camera stayed near the recorded position. The
 * fields sBuildId, oBuildId, anchorX/anchorY and moveToX/moveToY carry state across these three
 * calls, and touchUp clears most of them. Roughly once a second Update also ticks every building
 * record and several singleton panels, and a coroutine calls Recv.time_save every ten seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using LitJson;
using common;
using entity;

public class Build : MonoBehaviour {

	public GameObject __go_adorn;
	public GameObject __go_map;
	public UIMoveBar __ui_move_bar;
	public GameObject __go_pet;
	public Camera __go_camera;
	public GameObject __tx_light_star;
	/// <summary>
	/// Set to true when a building enters move mode, by long press or create. While true, taps no
	/// longer flip or act on buildings; nothing in this class sets it back to false.
	/// </summary>
	public bool isMove=false;
    /// <summary>
    /// Id of the building being moved. create uses the key "-1" for a record that has not been
    /// placed yet.
    /// </summary>
    public string oBuildId;
    /// <summary>
    /// Set when a building with staticId 6001 to 6005 is built, giving 1 to 5.
    /// </summary>
    public int master;

	private bool isDown = false;
	/// <summary>
	/// Seconds the pointer has been held in plain pick mode; after more than 0.5 an owned building
	/// enters move mode.
	/// </summary>
	private float delay = 0;
	/// <summary>
	/// Camera local position at touchDown. Later comparisons allow 3 units on each axis to tell a
	/// tap from a camera drag.
	/// </summary>
	private float sx = 0;
	private float sy = 0;
	/// <summary>
	/// Grid cell under the pointer from Util.getMouse; -1 on either axis means the pointer is off
	/// the grid.
	/// </summary>
	private int mx = 0;
	private int my = 0;
	private float px = 0;
	private float py = 0;
	private GameObject tempBox;

    /// <summary>
    /// Target cell of the moving building. -1 means no move is pending, and touchUp only writes x
    /// and y into the record when it is not -1.
    /// </summary>
    private int moveToX=-1;
    private int moveToY=-1;
	/// <summary>
	/// Building picked on the first on-grid frame of a press. Cleared by touchUp, and also when a
	/// ripe crop switches the press to harvest mode.
	/// </summary>
	private string sBuildId;
    /// <summary>
    /// First cell touched during a move. It is -1 until beginMove sets it, and touchDown and
    /// touchUp both reset it, so each press measures its own offset.
    /// </summary>
    private int anchorX=-1;
    private int anchorY = 0;

    private int oBuildX;
    private int oBuildY;
    /// <summary>
    /// True until the first on-grid frame of a press, so picking and flipping a building run once
    /// per press.
    /// </summary>
    private bool isFirst = true;
    /// <summary>
    /// Adds up deltaTime for the slower tick in Update.
    /// </summary>
    private float updateDelay = 0;
    public bool feedorplant;

    /// <summary>
    /// When above zero, pressing or dragging over a building calls plant with this id.
    /// </summary>
    public int crop_plant_id = 0;
    /// <summary>
    /// When above zero and farm_build_id is set, the held pointer feeds that building at the cell
    /// under it, every frame.
    /// </summary>
    public int farm_feed_id = 0;
    public string farm_build_id;
    /// <summary>
    /// Set when a press starts on an owned typeId 1 building with status 4. Until touchUp clears
    /// it, each building dragged over is collected.
    /// </summary>
    public bool harvest;
    public static Build instance = null;

    private GameObject tmpCreateGo;

    /// <summary>
    /// Distance between the two touches on the previous pinch frame.
    /// </summary>
    private float lastDist;

    /// <summary>
    /// Camera orthographic size, kept between 0.5 and 1.5.
    /// </summary>
    private float distance = 1;
   
    /// <summary>
    /// Sets instance first, because CoalGhost reads the camera through Build.instance. Then it
    /// places the camera at a fixed start point, builds every stored record and starts the save
    /// loop.
    /// </summary>
    void Awake () {
        instance = this;
		__go_camera.transform.localPosition = new Vector3(-974f, 1018f, 0f);
		init();
        StartCoroutine(auto_save());
	}

    /// <summary>
    /// Starts a press. It records the camera position for the tap test and clears the move anchor
    /// so that a move measures from the cell under the pointer.
    /// </summary>
    public void touchDown () {
		delay = 0f;
        anchorX = -1;
		isDown = true;
		sx = __go_camera.transform.localPosition.x;
		sy = __go_camera.transform.localPosition.y;
	}

    /// <summary>
    /// Each run waits ten seconds, saves, and then starts a new copy of itself, so saving repeats
    /// every ten seconds.
    /// </summary>
    IEnumerator auto_save() {
        yield return new WaitForSeconds(10f);
        Recv.time_save();
        StartCoroutine(auto_save());
    }

	/// <summary>
	/// Ends a press. A tap on a lawn or bridge cell is handled first and returns early. Otherwise a
	/// tap on the picked building runs the action for its typeId, a pending move is written to the
	/// record, a coal ghost on the released cell is clicked, and the press state is reset.
	/// </summary>
	public void touchUp(){
		// A tap only if the camera moved less than 3 units on both axes.
		if(Mathf.Abs(__go_camera.transform.localPosition.x - sx)< 3 && Mathf.Abs(__go_camera.transform.localPosition.y - sy)< 3){
			// Lawn and bridge keys are built as "x" + column + "y" + row, so cell (3, 7) is
			// "x3y7". When userId differs from viewId, only the sound plays.
			if(Adorn.instance.lawn.ContainsKey("x"+mx+"y"+my)){
				Sound.Play("ButtonOn");
				if(Const.Session.userId != Const.Session.viewId){
					return;
				}
				if(UserData.instance.level < 5){
					UIDialog.instance.tips("需要达到5级解锁");
				}else{
					evt_expand_land(Adorn.instance.lawn["x"+mx+"y"+my]);
				}
				return;
			}else if(Adorn.instance.bridge.Contains("x"+mx+"y"+my)){
				Sound.Play("ButtonOn");
				if(Const.Session.userId != Const.Session.viewId){
					return;
				}
				if (UserData.instance.level < 20) {
					UIDialog.instance.tips("需要达到20级解锁");
				} else {
					// A bridge status of 2 skips the extension dialog; any other status opens it
					// with type "e".
					if (int.Parse(UserData.instance.bridge["status"].ToString()) != 2){
						UIDialog.instance.show("UI_DIALOG_TIPS_EXTEND");
						TipsExtend.instance.setData("e", 0);
					}
				}
				return;
			}
		}

        // The tap test is repeated here because the lawn and bridge block only returns when the
        // cell matched. unflip runs after any press that picked a building, whether it was a tap
        // or a drag.
        if ((sBuildId != null) && (!sBuildId.Equals(string.Empty)) && (!isMove)){
            if(Mathf.Abs(__go_camera.transform.localPosition.x - sx) < 3 && Mathf.Abs(__go_camera.transform.localPosition.y - sy) < 3){
                Sound.Play("ButtonOn");
                // typeId 6 opens the store only when Order.instance.isGuest is true, there is at
                // least one order and the level is at least 3; every other case shows a tip.
                if (UserData.instance.BUILD[sBuildId].typeId == 6){
                    if(Const.Session.userId == Const.Session.viewId){
                        if (!Order.instance.isGuest){
                            UIDialog.instance.tips("还没有喵星人来买东西哟！");
                        } else if (UserData.instance.ORDER.Count > 0 && UserData.instance.level >= 3){
                            UIDialog.instance.show("UI_DIALOG_MAIN_STORE");
                            MasterStore.instance.refresh(0);
                            Guide.instance.OpenMaster();
                        } else {
                            UIDialog.instance.tips("达到3级解锁");
                        }
                    }                    
                } else if (UserData.instance.BUILD[sBuildId].typeId == 4) {
                    if(Const.Session.userId == Const.Session.viewId){
                        Factory.instance.show(sBuildId);
                    }
				} else if (UserData.instance.BUILD[sBuildId].typeId == 3) {
                    if(Const.Session.userId == Const.Session.viewId){
                        // A pet status of 1 shows a bubble, 2 opens speed-up and 3 collects; any
                        // other value shows a tip.
                        if (UserData.instance.BUILD[sBuildId].getPetStatus() == 1) {
                            Bubble.instance.show(sBuildId);
                        } else if (UserData.instance.BUILD[sBuildId].getPetStatus() == 2) {
                            UIDialog.instance.show("UI_DIALOG_SPEED_UP");
                            SpeedUp.instance.setData(sBuildId);
                        } else if (UserData.instance.BUILD[sBuildId].getPetStatus() == 3) {
                            UserData.instance.BUILD[sBuildId].collect();
                            Guide.instance.PlantCollect();
                        } else {
                            UIDialog.instance.tips("需要购买");
                        }
                    }
				} else if (UserData.instance.BUILD[sBuildId].typeId == 2) {
                    if(Const.Session.userId == Const.Session.viewId){
    					// At status 4 the "tx" child is destroyed only if collect returns true; at
    					// status 3 the speed-up dialog opens.
    					if (UserData.instance.BUILD[sBuildId].status == 4) {
    						if (UserData.instance.BUILD[sBuildId].collect()) {
    							Destroy(UserData.instance.BUILD[sBuildId].go.transform.FindChild("tx").gameObject);
    						}
    					}else if(UserData.instance.BUILD[sBuildId].status == 3){
                            UIDialog.instance.show("UI_DIALOG_SPEED_UP");
                            SpeedUp.instance.setData(sBuildId);
                        }
                        
                    }
				} else if (UserData.instance.BUILD[sBuildId].typeId == 1 && Const.Session.userId == Const.Session.viewId) {
                    if (UserData.instance.BUILD[sBuildId].args1 == 0) {
						Bubble.instance.show(sBuildId);
                    } else if (UserData.instance.BUILD[sBuildId].status == 3) {
                        UIDialog.instance.show("UI_DIALOG_SPEED_UP");
                        SpeedUp.instance.setData(sBuildId);
					}
                    Guide.instance.isPlant();
                }
                    
            } 
			UserData.instance.BUILD[sBuildId].unflip();
        }


        // Writes the last target from beginMove into the record, including the "-1" record made by
        // create.
        if (moveToX != -1 &&
            oBuildId != null && !oBuildId.Equals(string.Empty)) {

            UserData.instance.BUILD[oBuildId].x=moveToX;
            UserData.instance.BUILD[oBuildId].y=moveToY;
        }

        if (Const.Session.userId == Const.Session.viewId) {
            // Only the first ghost whose position equals the released cell is clicked.
            for (int i = 0; i < Adorn.instance.coalGhost.Count; i++) {
                if (Adorn.instance.coalGhost[i].position.Equals(new Vector2(mx,my))) {
                    Adorn.instance.coalGhost[i].click();
                    break;
                }
            }
        }

       

        // Resets the per-press state, so the next press starts with no pick, no pending move and
        // no anchor.
        harvest = false;

		isDown = false;
		isFirst = true;
		sBuildId = null;
        moveToX = -1;
        moveToY = -1;
        delay = 0;
		anchorX = -1;
        Guide.instance.reset();
	}

	/// <summary>
	/// Each frame: a slower tick, then pinch zoom with two touches, then, unless a dialog is open,
	/// pointer handling while pressed, and last the move tracking.
	/// </summary>
	void Update () {
        // The block runs on the first frame after updateDelay passes 1, and then the count
        // restarts from 0.
        if (updateDelay > 1) {
            updateDelay = 0;
            foreach (string id in UserData.instance.BUILD.Keys) {
                UserData.instance.BUILD[id].update();
            }
            Factory.instance.update(false);
            if (SpeedUpConfirm.instance != null) {
                SpeedUpConfirm.instance.update();
            }
            if (SpeedUp.instance != null) {
                SpeedUp.instance.update();
            }

            if (Order.instance != null) {
                Order.instance.update();
            }

            if (Lottery.instance != null) {
                Lottery.instance.update();
            }

            if (dialog.Role.instance != null) {
                dialog.Role.instance.update();
            }

            if (UIBoat.instance != null) {
                UIBoat.instance.update();
            }

            if (BoatBerth.instance != null) {
				BoatBerth.instance.update();
            }

            if (MasterStoreList.instance != null) {
                foreach (int id in MasterStoreList.instance.itemList.Keys) {
                    MasterStoreList.instance.itemList[id].update();
                }
            }
            // Month and day are not zero padded.
            Util.TADAY = Util.RealTime.Year + "-" + Util.RealTime.Month + "-" + Util.RealTime.Day;

            if (UserData.instance != null) {
                bool landCleared = false;
                // Each obstruct entry is split on '|' into four fields. An entry with third field
                // 3 whose fourth field is more than 18000 below Util.dt2time() becomes status 0
                // with the current time, and if its second field is below 5, the next entry
                // becomes that field plus one with status 1 and time 0. For example, "L|2|3|1000"
                // at time 20000 becomes "L|2|0|20000", and the next entry becomes "L|3|1|0". At
                // most one entry changes per tick.
                for (int i = 0; i < UserData.instance.obstruct.Count; i++) {
                    string[] param = UserData.instance.obstruct[i].ToString().Split('|');
                    if (int.Parse(param[2]) == 3) {
                        if (Util.dt2time() - int.Parse(param[3]) > 18000) {

                            UserData.instance.obstruct[i] = param[0] + "|" + param[1] + "|0|" + Util.dt2time();
                            if (int.Parse(param[1]) < 5) {
                                UserData.instance.obstruct[i + 1] = param[0] + "|" + (int.Parse(param[1]) + 1) + "|1|0";
                            }
                            landCleared = true;
                            break;
                        }
                    }
                }
                if (landCleared) {
                    Adorn.instance.refresh();
                }
            }

            // The integer Range(1, 5) returns 1 to 4, so ghosts refresh on about one tick in four.
            if (UnityEngine.Random.Range(1, 5) == 1 && Adorn.instance!=null) {
                Adorn.instance.RefreshCoalGhost();
            }

            // firstPurdah runs only once, on the first slower tick.
            if (!firstEnter) {
                firstEnter = true;
                firstPurdah();
            }
        }
        updateDelay += Time.deltaTime;

        // Each frame the size changes by the gap between the two touch deltas divided by 150. For
        // example, deltas (10,0) and (-10,0) give 20/150, about 0.13. Moving the touches apart
        // lowers the orthographic size, so more zoom.
        if (Input.touchCount == 2) {
            Vector2 touch1 = Input.GetTouch(0).position;
            Vector2 touch2 = Input.GetTouch(1).position;
            float dist = Vector2.Distance(touch1, touch2);
            if (dist > lastDist) {
                //Check the touch delta to see if they are moving apart
                distance -= Vector2.Distance(Input.GetTouch(0).deltaPosition, 
                                             Input.GetTouch(1).deltaPosition) / 150;
            } else {
                distance += Vector2.Distance(Input.GetTouch(0).deltaPosition,
                                             Input.GetTouch(1).deltaPosition) / 150;
            }
            if (distance > 1.5f) {
                distance = 1.5f;
            }
            if (distance < 0.5f) {
                distance = 0.5f;
            }
            __go_camera.GetComponent<Camera>().orthographicSize = distance;
            lastDist = dist;
        }


		// Pinch zoom above still runs while a dialog is open; only the press handling is skipped.
		if(UIDialog.DIALOG_IS_OPEN){
            return; 
        }
        
        if(isDown){
            // The pointer goes from screen to world through the UI camera, then into __go_map's
            // local space, then the map offset is taken off before Util.getMouse finds the cell.
            Vector3 temp = UICamera.currentCamera.ScreenToWorldPoint(Input.mousePosition);
            temp = __go_map.transform.InverseTransformPoint(temp);
            // The map offset must match the offset used in create.
            px = temp.x-Const.MAP.OFFSET_X;
            py = temp.y-Const.MAP.OFFSET_Y;
            Vector2 cell = Util.getMouse(px,py);
			mx = (int)cell.x;
			my = (int)cell.y;
			// Returning here also skips the move tracking at the end of Update for this frame.
			if(mx == -1 || my == -1){
				return; 
			}
            // The modes are checked in order: feeding, then planting or harvesting, then plain
            // pick and move.
            if (farm_feed_id > 0 && farm_build_id != null) {
                if (Const.Session.userId == Const.Session.viewId) {
                    UserData.instance.BUILD[farm_build_id].feeding(farm_feed_id, mx, my);
                }
            } else if (crop_plant_id > 0 || harvest) {
                if(Const.Session.userId == Const.Session.viewId) {
                    string buildId = UserData.instance.TouchBuild(mx, my);
                    if (buildId != null) {
                        // Only a typeId 1 building whose collect returns true is harvested. Any
                        // other building, or a failed collect, falls through to plant with
                        // crop_plant_id, which can be 0 in harvest mode.
                        if (harvest && UserData.instance.BUILD[buildId].typeId == 1 && UserData.instance.BUILD[buildId].collect()) {
                            Sound.Play("FarmHarvest");
                            Guide.instance.PlantCollect();
                            Destroy(UserData.instance.BUILD[buildId].go.transform.FindChild("plant").gameObject);
                            Destroy(UserData.instance.BUILD[buildId].go.transform.FindChild("tx").gameObject);
                        } else {
                            UserData.instance.BUILD[buildId].plant(crop_plant_id);
                        }
                    }
                }
            } else {
                // The building already being moved is picked first if the cell lies in its w by h
                // footprint. For example, x 4 and w 2 cover columns 4 and 5. Otherwise TouchBuild
                // looks up the cell.
                if(isFirst){
					if(oBuildId != null && !oBuildId.Equals(string.Empty)){
						BuildDataVo bvo = UserData.instance.BUILD[oBuildId];
						if(mx >= bvo.x && mx < (bvo.x+bvo.w) &&
						   my >= bvo.y && my < (bvo.y+bvo.h)){
							sBuildId = oBuildId;
						}
					}
					
					if(sBuildId == null || sBuildId.Equals(string.Empty)){
						sBuildId = UserData.instance.TouchBuild(mx, my);
						
					}


                    // A press that starts on an owned ripe crop stops camera drag and switches to
                    // harvest mode, so the rest of the press collects crops under the pointer.
                    if (sBuildId != null && UserData.instance.BUILD[sBuildId].typeId == 1 && UserData.instance.BUILD[sBuildId].status == 4 && Const.Session.userId == Const.Session.viewId) {
                        UITouchArea.instance.stopDrag();

                        harvest = true;
						sBuildId = null;

                        return;
                    }

					if ((sBuildId != null) && (!sBuildId.Equals(string.Empty)) && (!isMove)) {
						UserData.instance.BUILD[sBuildId].flip();
                    } 
						
				} 
				
				isFirst = false;
				
                delay += Time.deltaTime;
                // Long press: after more than 0.5 seconds, with the camera within 3 units of its
                // start, an owned building that is not typeId 6 becomes oBuildId and enters move
                // mode.
                if (Const.Session.userId == Const.Session.viewId&& sBuildId != null && (!sBuildId.Equals(string.Empty)) && delay > 0.5f && !isMove && UserData.instance.BUILD[sBuildId].typeId != 6) {
                    if(Mathf.Abs(__go_camera.transform.localPosition.x - sx) < 3 && Mathf.Abs(__go_camera.transform.localPosition.y - sy) < 3){
                            Debug.Log("name: " + UserData.instance.BUILD[sBuildId].name + " - " + sBuildId);
                            UserData.instance.BUILD[sBuildId].unflip();
                            oBuildId = sBuildId;
                            __ui_move_bar.show(UserData.instance.BUILD[sBuildId],"UI_MOVE_BAR_MOVE");
                            isMove = true;
                        
                    }  
                }
            }            
        }

        // Only the building being moved follows the pointer; a press that picked a different
        // building does nothing here.
        if (isDown && isMove && sBuildId != null && (!sBuildId.Equals(string.Empty))){
            if(sBuildId.Equals(oBuildId)){
                beginMove();     
            }            
        }
	}
    /// <summary>
    /// The drag offset is measured from the first grid cell touched. anchorX == -1 marks that no anchor
    /// is set yet.
    /// </summary>
    void beginMove(){
        // Camera drag is stopped so the pointer moves the building instead. The target is the
        // record's stored cell plus the offset from the anchor, and the record is not written
        // until touchUp. For example, a record at (10,4) with anchor (12,6) and pointer (14,6)
        // gives a target of (12,4).
        UITouchArea.instance.stopDrag();

        if(anchorX == -1){
            anchorX = mx;
            anchorY = my;
        }
        int dx = mx-anchorX;
        int dy = my-anchorY;
        moveToX=UserData.instance.BUILD[oBuildId].x+dx;
        moveToY=UserData.instance.BUILD[oBuildId].y+dy;
        Vector3 m = UserData.instance.BUILD[oBuildId].move(dx,dy);
        // The move bar sits 32 units below the point returned by move, at z -150.
        __ui_move_bar.setPosition(moveToX,moveToY,new Vector3(m.x,m.y-32,-150));
	}

    public StoreVo storeCreate;

	//使用买来的物品
    public void create( StoreVo store) {
        storeCreate = store;
		BuildVo bvo = Conf.build(store.itemId);
        float x = __go_camera.transform.localPosition.x - Const.MAP.OFFSET_X;
        float y = __go_camera.transform.localPosition.y - Const.MAP.OFFSET_Y;
        Vector2 cell = Util.getMouse(x,y);
        oBuildId = "-1";
        oBuildX = (int)cell.x;
		oBuildY = (int)cell.y;
        moveToX = (int)cell.x;
        moveToY = (int)cell.y;
        string data = "";
        // typeId 4 records get 3 and an object holding empty learn, work, complete and helper
        // lists in two of the '|' fields; other types get 0 and an empty array.
        if (bvo.typeId == 4) {
            data = store.itemId + "|1|" + Util.dt2time() + "|" + oBuildX + "|" + oBuildY + "|1|" + Util.dt2time() + "|3|{\"learn\":[],\"work\":[],\"complete\":[],\"helper\":[]}|"+Util.dt2time();
        } else {
            data = store.itemId + "|1|" + Util.dt2time() + "|" + oBuildX + "|" + oBuildY + "|1|" + Util.dt2time() + "|0|[]|" + Util.dt2time();
        }
        
        BuildDataVo vo = new BuildDataVo(this.oBuildId, data);
        if (UserData.instance.BUILD.ContainsKey(this.oBuildId)) {
            UserData.instance.BUILD[this.oBuildId] = vo;
        } else {
            UserData.instance.BUILD.Add(this.oBuildId, vo);
        }
        setting(vo);
        __ui_move_bar.show(vo, "UI_MOVE_BAR_CREATE");
        isMove = true;
        // Update has set anchorX back to -1 on release, so this call anchors to the last mx/my
        // Update computed.
        beginMove();
    }
    void evt_expand_land(string args) {
        // args is split on '_'. Only types "a" and "c", or any type once the bridge status is 2,
        // respond. A third field of "3" opens speed-up with the fourth field parsed as a number;
        // otherwise the extension dialog gets the first and second fields.
        string[] param=args.Split('_');
        if (param[0] == "a" || param[0] == "c" || int.Parse(UserData.instance.bridge["status"].ToString()) == 2) {
            if (param[2] == "3") {
                UIDialog.instance.show("UI_DIALOG_SPEED_UP");
                SpeedUp.instance.setDataByOther(1, int.Parse(param[3]), param);
            } else {
                UIDialog.instance.show("UI_DIALOG_TIPS_EXTEND");
                TipsExtend.instance.setData(param[0], int.Parse(param[1]));
            }
        }
        
    }
    private void init() {
		foreach(string id in UserData.instance.BUILD.Keys)  {
            setting(UserData.instance.BUILD[id]);
        }
    }
    private bool firstEnter = false;
    public bool overEnter = false;

    void firstPurdah() {
        // Tweens the camera y to 218 over one second. Afterwards, when firstLogin is 0 and the
        // user is viewing their own map, the nickname dialog opens; otherwise overEnter is set.
        __go_camera.transform.DOLocalMoveY(205f + 13f, 1f).OnComplete(() => {
            UIMain.instance.firstPurdah();
            if (UserData.instance.firstLogin == 0&&Const.Session.userId == Const.Session.viewId) {
                UIDialog.instance.show(UIDialog.SET_NICKNAME);
            } else {
                overEnter = true;
            }
        });
    }
    /// <summary>
    /// Builds the display object for one record at Util.GridPoint of its cell and size. typeIds 2,
    /// 3, 4 and 6 load a prefab from a folder chosen by type and call vo.init. typeId 5 wraps a
    /// decoration prefab in a named container. typeId 1 clones __go_adorn with the icon sprite and
    /// sets status to 3. Other typeIds get no object.
    /// </summary>
    void setting(BuildDataVo vo) {
        Vector3 pos = Util.GridPoint(vo.x, vo.y, vo.w, vo.h);
        if (vo.typeId == 2 || vo.typeId == 3 || vo.typeId == 4 || vo.typeId == 6) {
            string typ = "build";
            if (vo.typeId == 2) {
                typ = "shu";
            } else if (vo.typeId == 3) {
                typ = "farm";
            }
            string prefabPath = "Builds/Production/" + typ + "/" + vo.icon;
           
            GameObject go = Instantiate(Resources.Load<GameObject>(prefabPath));
            vo.go = go;
            go.transform.SetParent(this.transform);
            go.transform.localScale = new Vector3(1f, 1f, 1f);
            go.transform.localPosition = pos;
            vo.init();
            if (vo.staticId >= 6001 && vo.staticId <= 6005) {
                this.master = vo.staticId - 6000;
            }
            return;
        }else if (vo.typeId == 5) {
            GameObject container = new GameObject();
            vo.go = container;
            container.name = "widget_" + vo.icon + "-x" + vo.x + "y" + vo.y;
            container.transform.SetParent(this.transform);
            Util.o(container).pos(pos.x, pos.y, pos.z);
            Util.o(container).scale(1, 1, 1);

            string prefabPath = "Builds/Decoration/" + vo.icon;
            GameObject widget = Instantiate(Resources.Load<GameObject>(prefabPath));
            widget.name = "Build";
            widget.SetActive(true);
            widget.transform.SetParent(container.transform);
            Util.o(widget).pos(0, 0, 0);
            Util.o(widget).scale(1, 1, 1);
            vo.rotate();

            // Only this piece's own backgrounds are switched on here: Background1 when the same
            // staticId is at x+1, Background2 when it is at y+1.
            if (vo.continuous == 2) {
                if (getNeighbour(vo.x + 1, vo.y, vo.staticId) != null) {
                    widget.transform.FindChild("Background1").gameObject.SetActive(true);
                }
                if (getNeighbour(vo.x, vo.y + 1, vo.staticId) != null) {
                    widget.transform.FindChild("Background2").gameObject.SetActive(true);
                }
                
            }

        } else if (vo.typeId == 1) {

            GameObject container = new GameObject();
            vo.go = container;
            container.name = "plant_" + vo.icon + "-x" + vo.x + "y" + vo.y;
            container.transform.SetParent(this.transform);
            Util.o(container).pos(pos.x, pos.y, pos.z + 5f);
            Util.o(container).scale(1, 1, 1);

            GameObject plant = Instantiate(__go_adorn);
            plant.SetActive(true);

            common.Atlas.setName(plant.GetComponent<SpriteRenderer>(), vo.icon);

            plant.name = "Build";
            plant.SetActive(true);
            plant.transform.SetParent(container.transform);
            Util.o(plant).pos(0, 0, 0);
            Util.o(plant).scale(100, 100, 100);

            vo.status = 3;
        }
  
    }

    public string getNeighbour(int x, int y, int staticId) {
        // Linear search that returns the first key found at exactly (x, y) with the given
        // staticId, or null if none matches.
        foreach (string key in UserData.instance.BUILD.Keys) {
            if (UserData.instance.BUILD[key].x == x && UserData.instance.BUILD[key].y == y && UserData.instance.BUILD[key].staticId == staticId) {
                return key;
            }
        }
        return null;
    }
}
