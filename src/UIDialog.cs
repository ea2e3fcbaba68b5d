/*
 * Keeps a registry of dialog windows keyed by the string constants below, filled in Start. show
 * opens a window with a pop-in scale, turns on the shared mask and sets DIALOG_IS_OPEN, which
 * other scripts check before reacting to clicks. hide deactivates the window, runs and drops its
 * close callback and tells Guide. 0.05 s later it recomputes the mask and the flag from whichever
 * windows are still active. tips shows a short text line that hides itself after 2 s.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public partial class UIDialog : MonoBehaviour {

	public Dictionary<string, GameObject> dict = new Dictionary<string, GameObject>();
	/// <summary>
	/// Holds at most one close callback per tag; registering a second one before hide runs makes
	/// Dictionary.Add throw.
	/// </summary>
	private Dictionary<string, DIALOG_CLOSE_EVENT> callbackDict = new Dictionary<string, DIALOG_CLOSE_EVENT>();

	public GameObject __go_mask;
	
	public GameObject __go_friend;
	public GameObject __go_boat;
	public GameObject __go_role;
	public GameObject __go_notice;
	public GameObject __go_setting;
	public GameObject __go_task;
	public GameObject __go_pay;
	public GameObject __go_tips;
	public GameObject __go_shop;
	public GameObject __go_market;
	public GameObject __go_info;
	public GameObject __go_main_store;
	public GameObject __go_reward;
	public GameObject __go_levelup;
	public GameObject __go_lottery;
	public GameObject __go_boatberth;
	public GameObject __go_email;
	public GameObject __go_guestbook;
	public GameObject __go_unenough;
	public GameObject __go_giftcode;
	public GameObject __go_set_nickname;
	public GameObject __go_storage_extend;
	public GameObject __go_tips_extend;
	public GameObject __go_buy_confirm;
	public GameObject __go_sell_confirm;
	public GameObject __go_user_detail;
	public GameObject __go_speed_up_confirm;
	public GameObject __go_speed_up;
	public GameObject __go_add_rank;

	public static bool DIALOG_IS_OPEN = false;
	/// <summary>
	/// Set in Start, so it is null until this object's Start has run.
	/// </summary>
	public static UIDialog instance = null;

	public GameObject __go_txt_tips;

	public const string FRIEND = "UI_DIALOG_FRIEND";
	public const string BOAT = "UI_DIALOG_BOAT";
	public const string ROLE = "UI_DIALOG_ROLE";
	public const string NOTICE = "UI_DIALOG_NOTICE";
	public const string SETTING = "UI_DIALOG_SETTING";
	public const string TASK = "UI_DIALOG_TASK";
	public const string PAY = "UI_DIALOG_PAY";
	public const string INFO = "UI_DIALOG_INFO";
	public const string TIPS = "UI_DIALOG_TIPS";
	public const string SHOP = "UI_DIALOG_SHOP";
	public const string MARKET = "UI_DIALOG_MARKET";
	public const string MSTORE = "UI_DIALOG_MAIN_STORE";
	public const string REWARD = "UI_DIALOG_REWARD";
	public const string HAPPY = "UI_DIALOG_HAPPY";
	public const string LEVELUP = "UI_DIALOG_LEVELUP";
	public const string LOTTERY = "UI_DIALOG_LOTTERY";
	public const string BOATBERTH = "UI_DIALOG_BOAT_BERTH";
	public const string EMAIL = "UI_DIALOG_EMAIL";
	public const string UNENOUGH = "UI_DIALOG_UNENOUGH";
	public const string GIFTCODE = "UI_DIALOG_GIFTCODE";
	public const string SET_NICKNAME = "UI_DIALOG_SET_NICKNAME";
	public const string GUESTBOOK = "UI_DIALOG_GUESTBOOK";
	public const string STORAGE_EXTEND = "UI_DIALOG_STORAGE_EXTEND";
	public const string TIPS_EXTEND = "UI_DIALOG_TIPS_EXTEND";
	public const string BUY_CONFIRM = "UI_DIALOG_BUY_CONFIRM";
	public const string SELL_CONFIRM = "UI_DIALOG_SELL_CONFIRM";
	public const string USER_DETAIL = "UI_DIALOG_USER_DETAIL";
	public const string SPEED_UP = "UI_DIALOG_SPEED_UP";
	public const string SPEED_UP_CONFIRM = "UI_DIALOG_SPEED_UP_CONFIRM";
	public const string ADD_RANK = "UI_DIALOG_ADD_RANK";

	/// <summary>
	/// Each tag is added once; Dictionary.Add would throw if a key repeated.
	/// </summary>
	void Start () {
		instance = this;
		this.dict.Add(FRIEND, this.__go_friend);
		this.dict.Add(BOAT, this.__go_boat);
		this.dict.Add(ROLE, this.__go_role);
		this.dict.Add(NOTICE, this.__go_notice);
		this.dict.Add(SETTING, this.__go_setting);
		this.dict.Add(TASK, this.__go_task);
		this.dict.Add(PAY, this.__go_pay);
		this.dict.Add(TIPS, this.__go_tips);
		this.dict.Add(SHOP, this.__go_shop);
		this.dict.Add(MARKET, this.__go_market);
		this.dict.Add(INFO, this.__go_info);
		this.dict.Add(MSTORE, this.__go_main_store);
		this.dict.Add(REWARD, this.__go_reward);
		this.dict.Add(LEVELUP, this.__go_levelup);
		this.dict.Add(LOTTERY, this.__go_lottery);
		this.dict.Add(BOATBERTH, this.__go_boatberth);
		this.dict.Add(EMAIL, this.__go_email);
		this.dict.Add(GUESTBOOK, this.__go_guestbook);
		this.dict.Add(UNENOUGH, this.__go_unenough);
		this.dict.Add(GIFTCODE, this.__go_giftcode);
		this.dict.Add(SET_NICKNAME, this.__go_set_nickname);
		this.dict.Add(STORAGE_EXTEND, this.__go_storage_extend);
		this.dict.Add(TIPS_EXTEND, this.__go_tips_extend);
		this.dict.Add(BUY_CONFIRM, this.__go_buy_confirm);
		this.dict.Add(SELL_CONFIRM, this.__go_sell_confirm);
		this.dict.Add(USER_DETAIL, this.__go_user_detail);
		this.dict.Add(SPEED_UP_CONFIRM, this.__go_speed_up_confirm);
		this.dict.Add(SPEED_UP, this.__go_speed_up);
		this.dict.Add(ADD_RANK, this.__go_add_rank);
	}

	public void show(string tags){
		if(!this.dict.ContainsKey(tags)){
			Debug.LogError("Dialog " + tags + " not exists.");
			return ;
		}

		// Another player's info never opens, and the call returns without an error.
		if(tags == UIDialog.INFO){
			if(Const.Session.userId != Const.Session.viewId){
				return ;
			}
		}

		// A tag whose window reference is null is ignored without a log.
		if(this.dict[tags] == null){
			return ;
		}

		if(tags.Equals(UIDialog.PAY)){
			UIDialog.instance.tips("充值暂未开启", true);
			return ;
		}

		// The speed-up window opens without the mask behind it.
		if(tags != UIDialog.SPEED_UP){
			this.__go_mask.SetActive(true);
		}
		if(tags == UIDialog.TASK){
			UIMain.instance.__go_task_new.SetActive(false);
		}
		DIALOG_IS_OPEN = true;

		UITouchArea.instance.stopDrag();
		// A window that has been destroyed raises MissingReferenceException; it is logged and the
		// open is abandoned.
		try{
			this.dict[tags].SetActive(true);
			// The window starts at half scale and grows to full size over 0.3 s with an OutBack
			// ease.
			this.dict[tags].transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			this.dict[tags].transform.DOScale(new Vector3(1, 1, 1), 0.3f).SetEase(Ease.OutBack);
		}catch(MissingReferenceException ex){
			Debug.Log("tags: " + tags + " : " + ex);
		}
	}

	public void show(string tags, DIALOG_CLOSE_EVENT callback){
		this.show(tags);
		// Registered only when the dialog opened: the pay dialog, another player's info and a
		// missing window never open, so no hide would fire or remove their callback.
		if(this.dict.ContainsKey(tags) && this.dict[tags] != null && this.dict[tags].activeSelf){
			this.callbackDict.Add(tags, callback);
		}
	}

	public void hide(string tags){
		if(!this.dict.ContainsKey(tags)){
			Debug.LogError("Dialog " + tags + " not exists.");
			return ;
		}

		this.dict[tags].SetActive(false);
		// The callback runs once and is removed, so the next show with a callback can register
		// again.
		if(this.callbackDict.ContainsKey(tags)){
			this.callbackDict[tags]();
			this.callbackDict.Remove(tags);
		}

		Guide.instance.closeDialog(tags);
		// Hiding one window while others are open keeps the mask and the flag set, because
		// invoke_close checks every registered window.
		Invoke("invoke_close", 0.05f);
	}

	void invoke_close(){
		bool anyOpen = false;
		foreach(string key in this.dict.Keys){
			if(this.dict[key].activeSelf){
				anyOpen = true;
				break;
			}
		}
		this.__go_mask.SetActive(anyOpen);
		// The flag stays set while other dialogs remain open.
		DIALOG_IS_OPEN = anyOpen;
	}

	public delegate void DIALOG_CLOSE_EVENT();

	public void tips(string txt){
		this.tips(txt, false);
	}

	// pop: the tip answers a dialog request, so it pops in the way show() opens a dialog.
	public void tips(string txt, bool pop){
		this.__go_txt_tips.SetActive(true);
		this.__go_txt_tips.GetComponentInChildren<UnityEngine.UI.Text>().text = txt;
		if(pop){
			this.__go_txt_tips.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			this.__go_txt_tips.transform.DOScale(new Vector3(1, 1, 1), 0.3f).SetEase(Ease.OutBack);
		}
		// Cancelling first restarts the 2 s timer, so a tip shown at 0 s and another at 1.5 s
		// hides at 3.5 s.
		CancelInvoke("OnCloseTips");
		Invoke("OnCloseTips", 2f);
	}

	void OnCloseTips(){
		this.__go_txt_tips.SetActive(false);
	}
}
