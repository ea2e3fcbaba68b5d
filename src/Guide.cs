/*
 * Runs a tutorial as a state machine kept in UserData.instance.step. Values 1001 to 1032 are
 * dialogue pages. Small values such as 1 to 43, plus 801, 1701, 10291 and 10292, are action steps,
 * and 100 ends the tutorial. Tapping the text panel calls evt_next, which pages through dialogue
 * and hands off to an action step. Update polls about every 0.3 seconds to place a world or UI
 * pointer for the current action step and to advance steps that wait on level. Other game code
 * calls the public hooks as the player opens panels, taps items or finishes work; each hook moves
 * the step only from the values it tests, and reset rolls a half-done action back unless skipReset
 * was set first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using DG.Tweening;


public class Guide : MonoBehaviour
{
	/// <summary>
	/// UI object moved over whichever control the current step wants pressed; __ui_arrow and
	/// __ui_hand are toggled separately to choose the visible cue.
	/// </summary>
	public GameObject __ui_guide;
	public GameObject __ui_arrow;
	public GameObject __ui_hand;
	/// <summary>
	/// Shown for action steps whose target is a building in the world; Update places the target
	/// through setPos, which moves this component's own transform.
	/// </summary>
	public GameObject __st_arrow;
	public GameObject __st_hand;

	/// <summary>
	/// Active only while a dialogue page is up; showNpc turns it on and hideNpc turns it off.
	/// </summary>
	public GameObject __go_mask;
	public GameObject __go_npc;
	public GameObject __go_txt;
	/// <summary>
	/// Filled by showNpc with the page for the current step.
	/// </summary>
	public Text __txt_txt;
	/// <summary>
	/// Moved only by gotoPos.
	/// </summary>
	public Camera __go_camera;
	/// <summary>
	/// Turned off together with this GameObject when reset finds the tutorial finished or the
	/// session viewing another user.
	/// </summary>
	public GameObject __go_guide;

	/// <summary>
	/// Seconds added up since Update last ran its body.
	/// </summary>
	private float updateDelay = 0;

	/// <summary>
	/// One-shot flag set by several hooks as they advance, and by isPlant; the next reset call
	/// clears it and returns without changing the step, so each set absorbs exactly one reset.
	/// </summary>
	private bool skipReset = false;

	/// <summary>
	/// Everything starts hidden; showNpc and Update reveal parts as the step requires.
	/// </summary>
	void Start()
	{
		__ui_arrow.SetActive(false);
		__ui_hand.SetActive(false);
		__st_arrow.SetActive(false);
		__st_hand.SetActive(false);
		__go_mask.SetActive(false);
		__go_npc.SetActive(false);
		__go_txt.SetActive(false);

		// The text panel's Button is wired to evt_next here, which is how dialogue pages advance
		// on a tap.
		Util.o(__go_txt.GetComponent<Button>()).press(evt_next);

		// A dialogue step saved by an earlier start shows its text again.
		if(UserData.instance.step > 1000 && UserData.instance.step < 1100 && Const.Session.userId == Const.Session.viewId) {
			showNpc();
		}

		// instance is assigned last, so code that reads Guide.instance before this Start has run
		// sees null.
		instance = this;
	}
    /// <summary>
    /// 引导instance
    /// </summary>
    public static Guide instance = null;
	/// <summary>
	/// Works only when the session's userId equals viewId and after Build.instance.overEnter is
	/// true. Building-pointing steps rescan UserData.instance.BUILD on every tick, so the target is
	/// recomputed each time. Level-gated steps wait until UserData.instance.level reaches their
	/// threshold.
	/// </summary>
	void Update()
	{
		if(Const.Session.userId != Const.Session.viewId) {
			return;
		}

		if(!Build.instance.overEnter) {
			return;
		}

		// Throttle: at 60 frames per second about 18 frames add up to 0.3, so the step checks run
		// roughly every 19th frame.
		if(updateDelay < 0.3f) {
			updateDelay += Time.deltaTime;
			return;
		}
		updateDelay = 0;

		if(UserData.instance == null) {
			return;
		}

		// Any step of zero or below is treated as a fresh start: it jumps to page 1001 and shows
		// it.
		if(UserData.instance.step <= 0) {
			UserData.instance.step = 1001;
			showNpc();
		}

		else if(UserData.instance.step == 1) {
			// Only step 1 moves the camera. It targets the first typeId 1 building that has a
			// GameObject, raised 0.2 on Y, and advances to 2 only when one is found. If none
			// exists, toPos stays Vector3.zero, the step stays 1, and the marker and camera are
			// sent to the origin again on each tick.
			Vector3 toPos = Vector3.zero;
			foreach(var k in UserData.instance.BUILD.Keys)
			{
				if(UserData.instance.BUILD[k].typeId == 1 &&
				   UserData.instance.BUILD[k].go != null)
				{
					toPos = UserData.instance.BUILD[k].go.transform.position + new Vector3(0, 0.2f, 0);
					UserData.instance.step = 2;
					break;
				}
			}

			__st_arrow.SetActive(true);

			setPos(toPos);
			gotoPos(toPos);
		}
		else if(UserData.instance.step == 2) {
			// Step 2 keeps the marker on the same building without moving the camera and waits for
			// OpenBubble to advance it to 3.
			Vector3 toPos = Vector3.zero;
			foreach(var k in UserData.instance.BUILD.Keys)
			{
				if(UserData.instance.BUILD[k].typeId == 1 &&
				   UserData.instance.BUILD[k].go != null)
				{
					toPos = UserData.instance.BUILD[k].go.transform.position + new Vector3(0, 0.2f, 0);
					break;
				}
			}

			__st_arrow.SetActive(true);

			setPos(toPos);
		}
		else if(UserData.instance.step == 1701) {
			// 1701 waits for level 3 and then switches to page 1013 without showing it;
			// closeDialog shows that text the next time it runs at step 1013.
			if(UserData.instance.level >= 3) {
				UserData.instance.step = 1013;
			}
		}
		else if(UserData.instance.step == 17) {
			// Step 17 picks the first typeId 1 building whose args1 is 0; OpenBubble advances it
			// only once level is at least 3.
			Vector3 toPos = Vector3.zero;
			foreach(var k in UserData.instance.BUILD.Keys)
			{
				if(UserData.instance.BUILD[k].typeId == 1 &&
				   UserData.instance.BUILD[k].args1 == 0)
				{
					toPos = UserData.instance.BUILD[k].go.transform.position + new Vector3(0, 0.2f, 0);
					break;
				}
			}

			__st_arrow.SetActive(true);

			setPos(toPos);
		}
		else if(UserData.instance.step == 36 || UserData.instance.step == 38 || UserData.instance.step == 41) {
			// Steps 36, 38 and 41 all target the building with staticId 3001, raised 0.5.
			// OpenBubble advances 36, OpenSpeedUp advances 38 and PlantCollect advances 41.
			Vector3 toPos = Vector3.zero;
			foreach(var k in UserData.instance.BUILD.Keys)
			{
				if(UserData.instance.BUILD[k].staticId == 3001)
				{
					toPos = UserData.instance.BUILD[k].go.transform.position + new Vector3(0, 0.5f, 0);
					break;
				}
			}

			__st_arrow.SetActive(true);

			setPos(toPos);
		}
		else if(UserData.instance.step == 4 || UserData.instance.step == 19) {
			// Steps 4 and 19 point at the first typeId 1 building with args1 above 0; OpenSpeedUp
			// advances them to 5 and 20, and reset or closeDialog can return them here.
			Vector3 toPos = Vector3.zero;

			__st_arrow.SetActive(true);

			foreach(var k in UserData.instance.BUILD.Keys)
			{
				if(UserData.instance.BUILD[k].typeId == 1 &&
				   UserData.instance.BUILD[k].args1 > 0)
				{
					toPos = UserData.instance.BUILD[k].go.transform.position + new Vector3(0, 0.2f, 0);
					break;
				}
			}

			__st_arrow.SetActive(true);

			setPos(toPos);
		}
		else if(UserData.instance.step == 42) {
			// Step 42 targets the typeId 6 building raised 0.6. OpenMaster moves it to 43 and
			// CloseMaster returns it to 42.
			Vector3 toPos = Vector3.zero;

			__st_arrow.SetActive(true);

			foreach(var k in UserData.instance.BUILD.Keys)
			{
				if(UserData.instance.BUILD[k].typeId == 6)
				{
					toPos = UserData.instance.BUILD[k].go.transform.position + new Vector3(0, 0.6f, 0);
					break;
				}
			}

			__st_arrow.SetActive(true);

			setPos(toPos);
		}
		else if(UserData.instance.step == 7 || UserData.instance.step == 21 || UserData.instance.step == 22) {
			// Steps 7, 21 and 22 add etime == 0 to the args1 > 0 test. PlantCollect advances 7 and
			// 22, DoSpeed advances 21 to 22, and closeDialog returns 21 to 19.
			Vector3 toPos = Vector3.zero;

			__st_arrow.SetActive(true);

			foreach(var k in UserData.instance.BUILD.Keys)
			{
				if(UserData.instance.BUILD[k].typeId == 1 &&
				   UserData.instance.BUILD[k].etime == 0 &&
				   UserData.instance.BUILD[k].args1 > 0)
				{
					toPos = UserData.instance.BUILD[k].go.transform.position + new Vector3(0, 0.2f, 0);
					break;
				}
			}

			__st_arrow.SetActive(true);

			setPos(toPos);
		}
		else if(UserData.instance.step == 8) {
			// Step 8 waits for level 2 and then becomes page 1007; as with 1013, the text appears
			// when closeDialog next runs.
			if(UserData.instance.level >= 2) {
				UserData.instance.step = 1007;
			}
		}
		else if(UserData.instance.step == 10291) {
			// Step 10291 waits for level 4 and then calls evt_next directly at 10292, which opens
			// page 1030 without a tap.
			if(UserData.instance.level >= 4) {
				UserData.instance.step = 10292;
				evt_next(null, null);
			}
		}
		else if(UserData.instance.step == 801) {
			// Step 801 points in three stages. With the shop open on the Menu04 tab, it points at
			// the entry named 4001, offset by (120, 80), and hides the arrow if that entry is
			// missing or inactive. With the shop open on another tab, it points 40 above Menu04.
			// With the shop closed, it points 80 above the shop button, or above the menu toggle
			// when toggle_menu is false.
			if(UIDialog.instance.__go_shop.activeSelf && Shop.instance != null) {
				if(Shop.instance.__tr_toggle_group.FindChild("Menu04").GetComponent<Toggle>().isOn) {
					bool isFound = false;
					for(int i = 0; i < Shop.instance.elemList.Count; i++) {
						if(Shop.instance.elemList[i].name.Equals("4001") && Shop.instance.elemList[i].activeSelf) {
							__ui_guide.transform.position = Shop.instance.elemList[i].transform.position + new Vector3(120, 80, 0);
							isFound = true;
							break;
						}
					}
					if(isFound == false) {
						__ui_arrow.SetActive(false);
					}
					else {
						__ui_arrow.SetActive(true);
					}
				}
				else {
					__ui_arrow.SetActive(true);
					__ui_guide.transform.position = Shop.instance.__tr_toggle_group.FindChild("Menu04").transform.position + new Vector3(0, 40, 0);
				}
			}
			else {
				__ui_arrow.SetActive(true);
				if(UIMain.instance.toggle_menu) {
					__ui_guide.transform.position = UIMain.instance.__btn_shop.transform.position + new Vector3(0, 80, 0);
				}
				else {
					__ui_guide.transform.position = UIMain.instance.__btn_menu_toggle.transform.position + new Vector3(0, 80, 0);
				}
			}
		}

		else if(UserData.instance.step == 10 || UserData.instance.step == 14 || UserData.instance.step == 16) {
			// Steps 10, 14 and 16 point at the building with staticId 4001, raised 0.6.
			// OpenFactory handles 10 and 14, and PlantCollect handles 16.
			Vector3 toPos = Vector3.zero;

			__st_arrow.SetActive(true);

			foreach(var k in UserData.instance.BUILD.Keys)
			{
				if(UserData.instance.BUILD[k].staticId == 4001)
				{
					toPos = UserData.instance.BUILD[k].go.transform.position + new Vector3(0, 0.6f, 0);
					break;
				}
			}

			setPos(toPos);
		}

		else if(UserData.instance.step == 25 || UserData.instance.step == 29 || UserData.instance.step == 31) {
			// Steps 25, 29 and 31 do the same for staticId 4002. OpenFactory handles 25 and 29,
			// and PlantCollect handles 31.
			Vector3 toPos = Vector3.zero;

			__st_arrow.SetActive(true);

			foreach(var k in UserData.instance.BUILD.Keys)
			{
				if(UserData.instance.BUILD[k].staticId == 4002)
				{
					toPos = UserData.instance.BUILD[k].go.transform.position + new Vector3(0, 0.6f, 0);
					break;
				}
			}

			setPos(toPos);
		}

		else if(UserData.instance.step == 23) {
			// Same three-stage pointing as 801, for entry 4002 on Menu04, but only at level 3 or
			// more; below that the pointer is left where it was.
			if(UserData.instance.level >= 3) {
				if(UIDialog.instance.__go_shop.activeSelf && Shop.instance != null) {
					if(Shop.instance.__tr_toggle_group.FindChild("Menu04").GetComponent<Toggle>().isOn) {
						bool isFound = false;
						for(int i = 0; i < Shop.instance.elemList.Count; i++) {
							if(Shop.instance.elemList[i].name.Equals("4002") && Shop.instance.elemList[i].activeSelf) {
								__ui_guide.transform.position = Shop.instance.elemList[i].transform.position + new Vector3(120, 80, 0);
								isFound = true;
								break;
							}
						}
						if(isFound == false) {
							__ui_arrow.SetActive(false);
						}
						else {
							__ui_arrow.SetActive(true);
						}
					}
					else {
						__ui_arrow.SetActive(true);
						__ui_guide.transform.position = Shop.instance.__tr_toggle_group.FindChild("Menu04").transform.position + new Vector3(0, 40, 0);
					}
				}
				else {
					__ui_arrow.SetActive(true);
					if(UIMain.instance.toggle_menu) {
						__ui_guide.transform.position = UIMain.instance.__btn_shop.transform.position + new Vector3(0, 80, 0);
					}
					else {
						__ui_guide.transform.position = UIMain.instance.__btn_menu_toggle.transform.position + new Vector3(0, 80, 0);
					}
				}
			}
		}

		else if(UserData.instance.step == 32) {
			// Same pattern for entry 3001 on the Menu03 tab; buyBuild moves 32 to 33.
			if(UserData.instance.level >= 3) {
				if(UIDialog.instance.__go_shop.activeSelf && Shop.instance != null) {
					if(Shop.instance.__tr_toggle_group.FindChild("Menu03").GetComponent<Toggle>().isOn) {
						bool isFound = false;
						for(int i = 0; i < Shop.instance.elemList.Count; i++) {
							if(Shop.instance.elemList[i].name.Equals("3001") && Shop.instance.elemList[i].activeSelf) {
								__ui_guide.transform.position = Shop.instance.elemList[i].transform.position + new Vector3(120, 80, 0);
								isFound = true;
								break;
							}
						}
						if(isFound == false) {
							__ui_arrow.SetActive(false);
						}
						else {
							__ui_arrow.SetActive(true);
						}
					}
					else {
						__ui_arrow.SetActive(true);
						__ui_guide.transform.position = Shop.instance.__tr_toggle_group.FindChild("Menu03").transform.position + new Vector3(0, 40, 0);
					}
				}
				else {
					__ui_arrow.SetActive(true);
					if(UIMain.instance.toggle_menu) {
						__ui_guide.transform.position = UIMain.instance.__btn_shop.transform.position + new Vector3(0, 80, 0);
					}
					else {
						__ui_guide.transform.position = UIMain.instance.__btn_menu_toggle.transform.position + new Vector3(0, 80, 0);
					}
				}
			}
		}

		else if(UserData.instance.step == 34) {
			// Same pattern for entry 3002 on Menu03; BuyItemConfirm moves 34 to 35.
			if(UserData.instance.level >= 3) {
				if(UIDialog.instance.__go_shop.activeSelf && Shop.instance != null) {
					if(Shop.instance.__tr_toggle_group.FindChild("Menu03").GetComponent<Toggle>().isOn) {
						bool isFound = false;
						for(int i = 0; i < Shop.instance.elemList.Count; i++) {
							if(Shop.instance.elemList[i].name.Equals("3002") && Shop.instance.elemList[i].activeSelf) {
								__ui_guide.transform.position = Shop.instance.elemList[i].transform.position + new Vector3(120, 80, 0);
								isFound = true;
								break;
							}
						}
						if(isFound == false) {
							__ui_arrow.SetActive(false);
						}
						else {
							__ui_arrow.SetActive(true);
						}
					}
					else {
						__ui_arrow.SetActive(true);
						__ui_guide.transform.position = Shop.instance.__tr_toggle_group.FindChild("Menu03").transform.position + new Vector3(0, 40, 0);
					}
				}
				else {
					__ui_arrow.SetActive(true);
					if(UIMain.instance.toggle_menu) {
						__ui_guide.transform.position = UIMain.instance.__btn_shop.transform.position + new Vector3(0, 80, 0);
					}
					else {
						__ui_guide.transform.position = UIMain.instance.__btn_menu_toggle.transform.position + new Vector3(0, 80, 0);
					}
				}
			}
		}
	}

	// event

	private void evt_next(GameObject go, string args)
	{
		// Most pages come in pairs: the first tap shows the next page, and the second hides the
		// panel and enters an action step. Pages 1007, 1012, 1029 and 1032 hide on their first
		// tap. A tap on any other step does nothing. The arguments are never read, which lets
		// Update call it with nulls.
		if(UserData.instance.step == 1001) {
			UserData.instance.step = 1002;
			showNpc();
		}
		else if(UserData.instance.step == 1002) {
			// Update takes over at step 1 to find the building and move the camera.
			UserData.instance.step = 1;
			hideNpc();
		}

		else if(UserData.instance.step == 1003) {
			UserData.instance.step = 1004;
			showNpc();
		}
		else if(UserData.instance.step == 1004) {
			UserData.instance.step = 4;
			hideNpc();
		}

		else if(UserData.instance.step == 1005) {
			UserData.instance.step = 1006;
			showNpc();
		}
		else if(UserData.instance.step == 1006) {
			UserData.instance.step = 8;
			hideNpc();
		}

		else if(UserData.instance.step == 1007) {
			// UI_DIALOG_TASK is hidden before the shop pointing of step 801 begins.
			UserData.instance.step = 801;
			UIDialog.instance.hide("UI_DIALOG_TASK");
			hideNpc();
		}
		else if(UserData.instance.step == 1008) {
			UserData.instance.step = 1009;
			showNpc();
		}
		else if(UserData.instance.step == 1009) {
			UserData.instance.step = 10;
			hideNpc();
		}

		else if(UserData.instance.step == 1010) {
			UserData.instance.step = 1011;
			showNpc();
		}
		else if(UserData.instance.step == 1011) {
			UserData.instance.step = 13;
			// FactoryDoWork hid __ui_guide at step 12 after placing it over the speed button, so
			// it reappears there for step 13.
			__ui_guide.SetActive(true);
			hideNpc();
		}

		else if(UserData.instance.step == 1012) {
			UserData.instance.step = 16;
			// Factory.instance.hide() runs before step 16's building cue takes over.
			Factory.instance.hide();
			hideNpc();
		}

		else if(UserData.instance.step == 1013) {
			UserData.instance.step = 1014;
			UIDialog.instance.hide("UI_DIALOG_TASK");
			showNpc();
		}
		else if(UserData.instance.step == 1014) {
			// The camera goes to the first typeId 1 building with no Y offset, and then step 17
			// places the marker.
			Vector3 toPos = Vector3.zero;
			foreach(var k in UserData.instance.BUILD.Keys)
			{
				if(UserData.instance.BUILD[k].typeId == 1)
				{
					toPos = UserData.instance.BUILD[k].go.transform.position;
					break;
				}
			}
			gotoPos(toPos);
			UserData.instance.step = 17;
			hideNpc();
		}

		else if(UserData.instance.step == 1015) {
			UserData.instance.step = 1016;
			showNpc();
		}
		else if(UserData.instance.step == 1016) {
			UserData.instance.step = 19;
			hideNpc();
		}

		else if(UserData.instance.step == 1017) {
			UserData.instance.step = 1018;
			showNpc();
		}
		else if(UserData.instance.step == 1018) {
			UserData.instance.step = 23;
			hideNpc();
		}

		else if(UserData.instance.step == 1019) {
			UserData.instance.step = 1020;
			showNpc();
		}
		else if(UserData.instance.step == 1020) {
			UserData.instance.step = 25;
			hideNpc();
		}

		else if(UserData.instance.step == 1021) {
			UserData.instance.step = 1022;
			showNpc();
		}
		else if(UserData.instance.step == 1022) {
			UserData.instance.step = 32;
			hideNpc();
		}

		else if(UserData.instance.step == 1023) {
			UserData.instance.step = 1024;
			showNpc();
		}
		else if(UserData.instance.step == 1024) {
			UserData.instance.step = 34;
			hideNpc();
		}

		else if(UserData.instance.step == 1025) {
			UserData.instance.step = 1026;
			showNpc();
		}
		else if(UserData.instance.step == 1026) {
			// The marker is switched on at once rather than waiting up to 0.3 seconds for Update
			// at step 36.
			__st_arrow.SetActive(true);

			UserData.instance.step = 36;
			hideNpc();
		}

		else if(UserData.instance.step == 1027) {
			UserData.instance.step = 1028;
			showNpc();
		}
		else if(UserData.instance.step == 1028) {
			UserData.instance.step = 38;
			hideNpc();
		}

		else if(UserData.instance.step == 1029) {
			// 10291 has no page; it only waits in Update for level 4.
			UserData.instance.step = 10291;
			hideNpc();
		}

		else if(UserData.instance.step == 10292) {
			// The step changes before showNpc so the helper shows the text for 1030 and the camera
			// moves to the typeId 6 building.
			UserData.instance.step = 1030;
			Vector3 toPos = Vector3.zero;
			foreach(var k in UserData.instance.BUILD.Keys)
			{
				if(UserData.instance.BUILD[k].typeId == 6)
				{
					toPos = UserData.instance.BUILD[k].go.transform.position + new Vector3(0, 0.6f, 0);
					break;
				}
			}
			gotoPos(toPos);
			showNpc();
		}
		else if(UserData.instance.step == 1030) {
			UserData.instance.step = 1031;
			showNpc();
		}
		else if(UserData.instance.step == 1031) {
			UserData.instance.step = 42;
			hideNpc();
		}
		else if(UserData.instance.step == 1032) {
			// Step 100 is final: every hook returns at once, and reset turns the guide objects
			// off.
			UserData.instance.step = 100;
			hideNpc();
		}
	}

	/// <summary>
	/// Slides the helper and text off screen instead of deactivating them, so showNpc can slide
	/// them back. Only the mask is turned off, so clicks reach the game again.
	/// </summary>
	private void hideNpc()
	{
		__go_mask.SetActive(false);
		__go_npc.GetComponent<RectTransform>().DOAnchorPos(new Vector2(350, -270), 0.5f).SetEase(Ease.OutBack);
		// The text tween starts 0.2 seconds after the helper's, and each lasts 0.5 seconds with an
		// overshooting OutBack ease, so both have settled 0.7 seconds after the call.
		__go_txt.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-290, -225), 0.5f).SetDelay(0.2f).SetEase(Ease.OutBack);
	}

	/// <summary>
	/// Shows the mask, helper and text, slides them to (0, 0) and (-290, 20), reports the step and
	/// fills the text for it. The step must be set before the call because both the text and the
	/// report read it. A step without a page leaves the previous text in place.
	/// </summary>
	private void showNpc()
	{
		__go_mask.SetActive(true);
		__go_npc.SetActive(true);
		__go_txt.SetActive(true);

		__go_npc.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 0), 0.5f).SetEase(Ease.OutBack);
		__go_txt.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-290, 20), 0.5f).SetDelay(0.2f).SetEase(Ease.OutBack);

		// Reports the step with a G prefix each time the panel is shown, for example "G1003|4" for
		// step 1003; reshowing the same page from Start or closeDialog reports it again.
		Util.Call("_DATA_EYE_TASK_COMPLETE_", "G" + UserData.instance.step + "|4");

		if(UserData.instance.step == 1001) {
			// The default title is used unless gender is 2, and the nickname is placed just before
			// the title.
			var title = "先生";
			if(UserData.instance.gender == 2) {
				title = "女士";
			}
			__txt_txt.text = "嗨，亲爱的" + UserData.instance.nickname + title + "，欢迎来到龙猫岛！";
		}
		else if(UserData.instance.step == 1002) {
			__txt_txt.text = "我们先从最基础的事情做起，种植小麦，首先点击田地，然后将小麦拖动到田地中，来试试吧。";
		}
		else if(UserData.instance.step == 1003) {
			__txt_txt.text = "就是这样，比想象中的简单多了吧~";
		}
		else if(UserData.instance.step == 1004) {
			__txt_txt.text = "小麦还需要一些时间才能成熟，不过我们可以利用钻石，让小麦加速成熟，试试看~";
		}
		else if(UserData.instance.step == 1005) {
			__txt_txt.text = "没错~时间就是金钱！";
		}
		else if(UserData.instance.step == 1006) {
			__txt_txt.text = "收获了小麦，似乎有些得心应手了，点击左下角的任务，来完成任务吧。";
		}
		else if(UserData.instance.step == 1007) {
			__txt_txt.text = "等级提升后，会解锁更多的建筑与道具哦，打开商城，先让我们来建造一个面包房吧~";
		}
		else if(UserData.instance.step == 1008) {
			__txt_txt.text = "看啊！这个面包房瞧起来厉害极了。";
		}
		else if(UserData.instance.step == 1009) {
			__txt_txt.text = "面包房主要来烘焙各种食物，我们先从简单的做起吧，制作一个面包，让我来看看你的实力。";
		}
		else if(UserData.instance.step == 1010) {
			__txt_txt.text = "这样面包就开始烘焙了哦，顺便告诉你个小秘密：面包房中可以安排生产更多的东东哦。";
		}
		else if(UserData.instance.step == 1011) {
			__txt_txt.text = "生产面包也是可以加速的哦，来试试吧~";
		}
		else if(UserData.instance.step == 1012) {
			__txt_txt.text = "面包生产好啦！快点收获吧！";
		}
		else if(UserData.instance.step == 1013) {
			__txt_txt.text = "看看，我们又解锁了什么新的农作物。";
		}
		else if(UserData.instance.step == 1014) {
			__txt_txt.text = "玉米！这个我们以后一定会用到，让我看看你还记得怎样种植农作物么，种植玉米吧~";
		}
		else if(UserData.instance.step == 1015) {
			__txt_txt.text = "干得漂亮，看来我刚刚的口舌并没有白费。";
		}
		else if(UserData.instance.step == 1016) {
			__txt_txt.text = "时间宝贵，我们后面一定会用到玉米，不要吝啬你的钻石，加速这个玉米吧。";
		}
		else if(UserData.instance.step == 1017) {
			__txt_txt.text = "相信我，这个玉米很重要，现在就来告诉你这个玉米的用处。";
		}
		else if(UserData.instance.step == 1018) {
			__txt_txt.text = "首先我们需要建造一个饲料厂，你不会忘记怎样建造生产建筑了吧？提醒你，在商城中选择。这可是一个很主要的生产建筑。";
		}
		else if(UserData.instance.step == 1019) {
			__txt_txt.text = "相信我，饲料厂真的是一个很重要的生产建筑。";
		}
		else if(UserData.instance.step == 1020) {
			__txt_txt.text = "饲料厂内可以生产各种饲料，供给农场的小动物们使用，先生产一份鸡饲料试试吧。";
		}
		else if(UserData.instance.step == 1021) {
			__txt_txt.text = "既然有了鸡饲料，就肯定需要有鸡来喂啦。";
		}
		else if(UserData.instance.step == 1022) {
			__txt_txt.text = "别着急，先建造一个养鸡场。";
		}
		else if(UserData.instance.step == 1023) {
			__txt_txt.text = "怎么样？我们的小岛是不是更加有庄园的味道了。";
		}
		else if(UserData.instance.step == 1024) {
			__txt_txt.text = "光有养鸡场肯定是不行的咯，再去商城购买一只鸡来饲养吧~";
		}
		else if(UserData.instance.step == 1025) {
			__txt_txt.text = "瞧~这只鸡这么健康，一定可以下好多鸡蛋~";
		}
		else if(UserData.instance.step == 1026) {
			__txt_txt.text = "现在让我们去喂饱那些可爱的小鸡啵~";
		}
		else if(UserData.instance.step == 1027) {
			__txt_txt.text = "看看小鸡吃的有多开心~";
		}
		else if(UserData.instance.step == 1028) {
			__txt_txt.text = "不光是生产建筑可以加速哦，农场也是可以，加速鸡蛋试试看吧。";
		}
		else if(UserData.instance.step == 1029) {
			__txt_txt.text = "我们又收获了新的物品——鸡蛋！";
		}
		else if(UserData.instance.step == 1030) {
			__txt_txt.text = "小岛上附近的喵星人都听说这里有好吃的食物，排着队伍来买我们的食物啦！";
		}
		else if(UserData.instance.step == 1031) {
			__txt_txt.text = "点击我们地图上的商店，出售我们的物品吧。";
		}
		else if(UserData.instance.step == 1032) {
			__txt_txt.text = "实在是太棒啦！就是这样！我们的小岛会越来越强大哒~让我们共同努力吧~";
		}
	}

	/// <summary>
	/// Tweens the camera's position to pos over 1 second. pos is used as given, so the camera takes
	/// that point's Y as well.
	/// </summary>
	private void gotoPos(Vector3 pos)
	{
		__go_camera.transform.DOMove(
			pos,
			1.0f
		);
	}

	/// <summary>
	/// Moves this component's own GameObject in world space; Update calls it on each tick to keep
	/// the world cue on its target.
	/// </summary>
	private void setPos(Vector3 pos)
	{
		transform.position = pos;
	}

	///////////////////////////////////////////////////////////
	// module hook
	///////////////////////////////////////////////////////////

	public void OpenSpeedUp()
	{
		// Every hook begins with this guard: nothing happens once step is 100 or when userId
		// differs from viewId.
		if(UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}

		var before = UserData.instance.step;

		// These are separate ifs, but no step written here is tested by a later check in the same
		// method, so at most one branch runs per call. The same holds for each hook and for reset.
		// Each branch swaps the world marker for the UI arrow, 70 right and 30 up from SpeedUp's
		// submit button, and sets skipReset so the next reset leaves the new step alone.
		if(UserData.instance.step == 4) {
			skipReset = true;

			__st_arrow.SetActive(false);
			__ui_arrow.SetActive(true);
			__ui_guide.transform.position = SpeedUp.instance.__btn_submit.transform.position + new Vector3(70, 30, 0);
			UserData.instance.step = 5;
		}
		if(UserData.instance.step == 19) {
			skipReset = true;

			__st_arrow.SetActive(false);
			__ui_arrow.SetActive(true);
			__ui_guide.transform.position = SpeedUp.instance.__btn_submit.transform.position + new Vector3(70, 30, 0);
			UserData.instance.step = 20;
		}
		if(UserData.instance.step == 38) {
			skipReset = true;

			__st_arrow.SetActive(false);
			__ui_arrow.SetActive(true);
			__ui_guide.transform.position = SpeedUp.instance.__btn_submit.transform.position + new Vector3(70, 30, 0);
			UserData.instance.step = 39;
		}

		Debug.Log("OpenSpeedUp: " + before + " => " + UserData.instance.step);
	}

	public void OpenSpeedUpConfirm()
	{
		if(UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}

		var before = UserData.instance.step;

		// Only step 5 sets skipReset. It points 40 right of __btn_submit2, while the later
		// branches point 40 left of __btn_submit1 (13, 28) or __btn_submit2 (20, 39). Steps 13 and
		// 28 skip ahead by two, to 15 and 30, and steps 20 and 39 by one.
		if(UserData.instance.step == 5) {
			skipReset = true;

			__ui_guide.transform.position = SpeedUpConfirm.instance.__btn_submit2.transform.position + new Vector3(40, 0, 0);
			UserData.instance.step = 6;
		}

		if(UserData.instance.step == 13) {
			__ui_guide.transform.position = SpeedUpConfirm.instance.__btn_submit1.transform.position + new Vector3(-40, 0, 0);
			UserData.instance.step = 15;
		}

		if(UserData.instance.step == 20) {
			__ui_guide.transform.position = SpeedUpConfirm.instance.__btn_submit2.transform.position + new Vector3(-40, 0, 0);
			UserData.instance.step = 21;
		}

		if(UserData.instance.step == 28) {
			__ui_guide.transform.position = SpeedUpConfirm.instance.__btn_submit1.transform.position + new Vector3(-40, 0, 0);
			UserData.instance.step = 30;
		}

		if(UserData.instance.step == 39) {
			__ui_guide.transform.position = SpeedUpConfirm.instance.__btn_submit2.transform.position + new Vector3(-40, 0, 0);
			UserData.instance.step = 40;
		}

		Debug.Log("ClickSpeedUp: " + before + " => " + UserData.instance.step);
	}

	public void ClickFactoryItem()
	{
		if(UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}

		var before = UserData.instance.step;

		// Steps 11 and 26 set the pointer upright again, undoing OpenFactory's 90 degree turn, and
		// place it 60 above the dowork button.
		if(UserData.instance.step == 11) {
			__st_arrow.SetActive(false);

			__ui_arrow.SetActive(true);
			__ui_guide.transform.localEulerAngles = new Vector3(0, 0, 0);
			__ui_guide.transform.position = Factory.instance.__btn_dowork.transform.position + new Vector3(0, 60, 0);
			UserData.instance.step = 12;
		}

		if(UserData.instance.step == 26) {
			__st_arrow.SetActive(false);

			__ui_arrow.SetActive(true);
			__ui_guide.transform.localEulerAngles = new Vector3(0, 0, 0);
			__ui_guide.transform.position = Factory.instance.__btn_dowork.transform.position + new Vector3(0, 60, 0);
			UserData.instance.step = 27;
		}

		Debug.Log("ClickFactoryItem: " + before + " => " + UserData.instance.step);
	}

	public void FactoryDoWork()
	{
		if(UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}

		var before = UserData.instance.step;

		// The pointer is placed 50 above the speed button but hidden, so page 1011 can reveal it
		// already in place.
		if(UserData.instance.step == 12) {
			__ui_guide.transform.position = Factory.instance.__btn_speed.transform.position + new Vector3(0, 50, 0);
			__ui_guide.SetActive(false);
			UserData.instance.step = 1010;
			showNpc();
		}

		// Step 27 goes straight to 28 with the pointer still visible and no dialogue.
		if(UserData.instance.step == 27) {
			__ui_guide.transform.position = Factory.instance.__btn_speed.transform.position + new Vector3(0, 50, 0);
			UserData.instance.step = 28;
		}

		Debug.Log("FactoryDoWork: " + before + " => " + UserData.instance.step);
	}

	public void OpenFactory()
	{
		if(UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}

		var before = UserData.instance.step;

		// Steps 10 and 25 turn the pointer 90 degrees about Z and place it 20 left of the first
		// list item.
		if(UserData.instance.step == 10) {
			__st_arrow.SetActive(false);

			__ui_arrow.SetActive(true);
			__ui_guide.transform.localEulerAngles = new Vector3(0, 0, 90);
			__ui_guide.transform.position = Factory.instance.__go_listItem1.transform.position + new Vector3(-20, 0, 0);
			UserData.instance.step = 11;
		}
		// Steps 14 and 29 are the closed-factory forms of 13 and 28, so reopening the factory
		// returns to pointing at the speed button.
		if(UserData.instance.step == 14) {
			__st_arrow.SetActive(false);

			__ui_arrow.SetActive(true);
			__ui_guide.transform.position = Factory.instance.__btn_speed.transform.position + new Vector3(0, 50, 0);
			UserData.instance.step = 13;
		}

		if(UserData.instance.step == 25) {
			__st_arrow.SetActive(false);

			__ui_arrow.SetActive(true);
			__ui_guide.transform.localEulerAngles = new Vector3(0, 0, 90);
			__ui_guide.transform.position = Factory.instance.__go_listItem1.transform.position + new Vector3(-20, 0, 0);
			UserData.instance.step = 26;
		}
		if(UserData.instance.step == 29) {
			__st_arrow.SetActive(false);

			__ui_arrow.SetActive(true);
			__ui_guide.transform.position = Factory.instance.__btn_speed.transform.position + new Vector3(0, 50, 0);
			UserData.instance.step = 28;
		}

		Debug.Log("OpenFactory: " + before + " => " + UserData.instance.step);
	}

	public void CloseFactory()
	{
		if(UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}

		var before = UserData.instance.step;

		// Closing mid-selection (11 or 12, 26 or 27) drops back to the building step and restores
		// the upright rotation. Closing at 13 or 28 parks the step in 14 or 29, which OpenFactory
		// reverses.
		if(UserData.instance.step == 11 || UserData.instance.step == 12) {
			UserData.instance.step = 10;

			__ui_arrow.SetActive(false);
			__ui_guide.transform.localEulerAngles = new Vector3(0, 0, 0);
		}
		if(UserData.instance.step == 13) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 14;
		}

		if(UserData.instance.step == 26 || UserData.instance.step == 27) {
			UserData.instance.step = 25;

			__ui_arrow.SetActive(false);
			__ui_guide.transform.localEulerAngles = new Vector3(0, 0, 0);
		}
		if(UserData.instance.step == 28) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 29;
		}

		Debug.Log("CloseFactory: " + before + " => " + UserData.instance.step);
	}

	public void MoveBarCancel()
	{
		if(UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}

		var before = UserData.instance.step;

		// Cancelling placement returns to the shop-pointing step that led to the purchase.
		if(UserData.instance.step == 9) {
			UserData.instance.step = 801;
		}
		if(UserData.instance.step == 24) {
			UserData.instance.step = 23;
		}
		if(UserData.instance.step == 33) {
			UserData.instance.step = 32;
		}

		Debug.Log("MoveBarCancel: " + before + " => " + UserData.instance.step);
	}

	public void MoveBarSubmit()
	{
		if(UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}

		var before = UserData.instance.step;

		// Confirming placement opens the page that follows each purchase: 9 goes to 1008, 24 to
		// 1019 and 33 to 1023.
		if(UserData.instance.step == 9) {
			UserData.instance.step = 1008;
			showNpc();
		}
		if(UserData.instance.step == 24) {
			UserData.instance.step = 1019;
			showNpc();
		}
		if(UserData.instance.step == 33) {
			UserData.instance.step = 1023;
			showNpc();
		}

		Debug.Log("MoveBarCancel: " + before + " => " + UserData.instance.step);
	}

	public void OpenBubble()
	{
		if(UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}

		var before = UserData.instance.step;

		if(UserData.instance.step == 2) {
			__st_arrow.SetActive(false);

			// Tweens the first button icon toward grey (130/255, about 0.51 per channel, full
			// alpha) over 0.5 seconds and back, for 999 loops, about 8 minutes in all.
			Bubble.instance.__go_content[0].GetComponentsInChildren<Button>()[0].transform.FindChild("Icon").GetComponent<Image>().DOColor(new Color(130.0f/255, 130.0f/255, 130.0f/255, 1/1.0f), 0.5f).SetLoops(999, LoopType.Yoyo).SetEase(Ease.Linear);
			UserData.instance.step = 3;
		}

		// Step 17 advances only at level 3 or more; below that the world marker stays on.
		if(UserData.instance.step == 17 && UserData.instance.level >= 3) {
			__st_arrow.SetActive(false);

			__ui_hand.SetActive(true);
			__ui_guide.transform.position = Bubble.instance.__go_content[1].GetComponentsInChildren<Button>()[1].transform.position + new Vector3(20, 80, 0);
			UserData.instance.step = 18;
		}

		if(UserData.instance.step == 36) {
			skipReset = true;

			__st_arrow.SetActive(false);

			__ui_hand.SetActive(true);
			__ui_guide.transform.position = Bubble.instance.__go_content[0].GetComponentsInChildren<Button>()[0].transform.position + new Vector3(20, 80, 0);
			UserData.instance.step = 37;
		}

		Debug.Log("OpenBubble: " + before + " => " + UserData.instance.step);
	}

	public void ClickBubbleItem(int itemId)
	{
		if(UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}

		var before = UserData.instance.step;

		// Steps 3 and 18 need a specific itemId (1001 and 1002); step 37 accepts any item.
		if(UserData.instance.step == 3 && itemId == 1001) {
			__ui_hand.SetActive(false);
			UserData.instance.step = 1003;
			showNpc();
		}

		if(UserData.instance.step == 18 && itemId == 1002) {
			__ui_hand.SetActive(false);
			UserData.instance.step = 1015;
			showNpc();
		}

		if(UserData.instance.step == 37) {
			__ui_hand.SetActive(false);
			UserData.instance.step = 1027;
			showNpc();
		}

		Debug.Log("ClickBubbleItem: " + before + " => " + UserData.instance.step + " itemId: " + itemId);
	}

	public void PlantCollect()
	{
		if(UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}

		var before = UserData.instance.step;

		if(UserData.instance.step == 7) {
			__st_arrow.SetActive(false);
			UserData.instance.step = 1005;
			showNpc();
		}
		// Step 16 goes to 1701 rather than to a page, so the next text waits for Update's level
		// check.
		if(UserData.instance.step == 16) {
			__st_arrow.SetActive(false);
			UserData.instance.step = 1701;
		}
		if(UserData.instance.step == 22) {
			__st_arrow.SetActive(false);
			UserData.instance.step = 1017;
			showNpc();
		}
		if(UserData.instance.step == 31) {
			__st_arrow.SetActive(false);
			UserData.instance.step = 1021;
			showNpc();
		}
		if(UserData.instance.step == 41) {
			__st_arrow.SetActive(false);
			UserData.instance.step = 1029;
			showNpc();
		}

		Debug.Log("PlantCollect: " + before + " => " + UserData.instance.step);
	}

	public void DoSpeed()
	{
		if(UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}

		var before = UserData.instance.step;

		// Step 6 goes to 7 without dialogue, and Update then points at a building with etime 0.
		// Step 15 is the only branch that opens a page directly.
		if(UserData.instance.step == 6) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 7;
		}
		if(UserData.instance.step == 15) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 1012;
			showNpc();
		}

		if(UserData.instance.step == 21) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 22;
		}
		if(UserData.instance.step == 30) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 31;
		}

		if(UserData.instance.step == 30) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 31;
		}
		if(UserData.instance.step == 40) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 41;
		}

		Debug.Log("DoSpeed: " + before + " => " + UserData.instance.step);
	}

	public void buyBuild()
	{
		if(UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}

		var before = UserData.instance.step;

		// Each shop step moves to its placement step and hides the UI arrow; MoveBarSubmit or
		// MoveBarCancel decides what follows.
		if(UserData.instance.step == 801) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 9;
		}
		if(UserData.instance.step == 23) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 24;
		}

		if(UserData.instance.step == 32) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 33;
		}

		Debug.Log("buyBuild: " + before + " => " + UserData.instance.step);
	}

	public void OpenMaster()
	{
		if(UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}

		var before = UserData.instance.step;

		if(UserData.instance.step == 42) {
			__st_arrow.SetActive(false);

			__ui_hand.SetActive(true);
			// The hand sits 100 left and 200 up from the first held item.
			__ui_guide.transform.position = MasterStore.instance.__have_item[0].transform.position + new Vector3(-100, 200, 0);
			UserData.instance.step = 43;
		}

		Debug.Log("OpenMaster: " + before + " => " + UserData.instance.step);
	}

	public void CloseMaster()
	{
		if(UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}

		var before = UserData.instance.step;

		if(UserData.instance.step == 43) {
			__ui_hand.SetActive(false);

			UserData.instance.step = 42;
		}

		Debug.Log("CloseMaster: " + before + " => " + UserData.instance.step);
	}

	public void CompleteGuide()
	{
		if(UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}

		// Reachable from any unfinished step, it jumps straight to the final page 1032; if already
		// on 1032, it only hides the hand.
		if(UserData.instance.step == 100) {
			return;
		}
		else if(UserData.instance.step != 1032) {
			UserData.instance.step = 1032;
			showNpc();
			UIDialog.instance.hide("UI_DIALOG_MAIN_STORE");
		}
		__ui_hand.SetActive(false);

		Debug.Log("Complete guide !!!!!!");
	}

	public void isPlant()
	{
		if(UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}

		Debug.Log("isPlant: " + UserData.instance.step);

		// Only absorbs the next reset; the step itself is unchanged.
		skipReset = true;
	}

	public void BuyItemConfirm()
	{
		if(UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}

		var before = UserData.instance.step;

		// reset has no rollback for 35, so closeDialog is what returns it to 34.
		if(UserData.instance.step == 34) {
			skipReset = true;

			__ui_arrow.SetActive(true);
			__ui_guide.transform.position = BuyConfirm.instance.__btn_submit.transform.position + new Vector3(0, 60, 0);
			UserData.instance.step = 35;
		}

		Debug.Log("BuyItemConfirm: " + before + " => " + UserData.instance.step);
	}

	public void ClickBuyItem()
	{
		if(UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}

		var before = UserData.instance.step;

		// Step 36 then waits for closeDialog on UI_DIALOG_SHOP to show page 1025.
		if(UserData.instance.step == 35) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 36;
		}

		Debug.Log("ClickBuyItem: " + before + " => " + UserData.instance.step);
	}

	public void closeDialog(string name)
	{
		if(UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			return;
		}

		var before = UserData.instance.step;

		// Closing a panel mid-action returns to the step that prompted it: 6 to 4, 15 to 13, 21 to
		// 19, 30 to 28, 35 to 34 and 40 to 38. For 15 and 30 the pointer goes back over the
		// factory speed button.
		if(UserData.instance.step == 6) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 4;
		}

		if(UserData.instance.step == 15) {
			UserData.instance.step = 13;

			__st_arrow.SetActive(false);
			__ui_arrow.SetActive(true);

			__ui_guide.transform.position = Factory.instance.__btn_speed.transform.position + new Vector3(0, 50, 0);
		}

		if(UserData.instance.step == 21) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 19;
		}

		if(UserData.instance.step == 30) {
			UserData.instance.step = 28;

			__st_arrow.SetActive(false);
			__ui_arrow.SetActive(true);

			__ui_guide.transform.position = Factory.instance.__btn_speed.transform.position + new Vector3(0, 50, 0);
		}

		if(UserData.instance.step == 35) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 34;
		}

		if(UserData.instance.step == 40) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 38;
		}

		// Update sets pages 1007 and 1013 without showing them, so they appear here whenever a
		// dialog closes at those steps, and again on each later close.
		if(UserData.instance.step == 1007) {
			showNpc();
		}

		if(UserData.instance.step == 1013) {
			showNpc();
		}

		// Only closing the dialog named UI_DIALOG_SHOP ends step 36 with page 1025.
		if(UserData.instance.step == 36 && name.Equals("UI_DIALOG_SHOP")) {
			__st_arrow.SetActive(false);
			UserData.instance.step = 1025;
			showNpc();
		}

		Debug.Log("closeDialog: " + before + " => " + UserData.instance.step);
	}

	public void reset()
	{
		// When finished, or when viewing another user, this turns off __go_guide and this
		// GameObject, which also stops Update from running.
		if(UserData.instance.step == 100 || Const.Session.userId != Const.Session.viewId) {
			__go_guide.SetActive(false);

			gameObject.SetActive(false);

			return;
		}

		if(skipReset) {
			Debug.Log("reset ret");
			skipReset = false;
			return;
		}

		var before = UserData.instance.step;

		// Rolls a pending selection back one stage: 3 to 2, 5 or 6 to 4, 18 to 17, 20 to 19, 37 to
		// 36 and 39 to 38, hiding the pointer that stage showed. Step 3 also shows the world
		// marker again.
		if(UserData.instance.step == 3) {
			__st_arrow.SetActive(true);
			__ui_hand.SetActive(false);
			UserData.instance.step = 2;
		}

		if(UserData.instance.step == 5 || UserData.instance.step == 6) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 4;
		}

		if(UserData.instance.step == 18) {
			__ui_hand.SetActive(false);
			UserData.instance.step = 17;
		}

		if(UserData.instance.step == 20) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 19;
		}

		if(UserData.instance.step == 37) {
			__ui_hand.SetActive(false);
			UserData.instance.step = 36;
		}

		if(UserData.instance.step == 39) {
			__ui_arrow.SetActive(false);
			UserData.instance.step = 38;
		}

		Debug.Log("reset: " + before + " => " + UserData.instance.step);
	}
}
