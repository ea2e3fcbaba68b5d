/*
 * Main screen HUD: Awake publishes the component as UIMain.instance, wires entry buttons to open
 * named dialogs through UIDialog.instance.show, and switches the corner panels between an own-home
 * layout and a visitor layout by comparing Const.Session.userId with viewId. Only the visitor
 * layout registers the go-back, guestbook and like handlers, and the like handler sends request
 * 7007 and updates the counter on success. The other public methods are tweens driven from
 * elsewhere: the corner panels' intro slide, the collapsible bottom menu, and short-lived icons
 * that fly toward the storage button or experience panel and destroy themselves.
 */
using UnityEngine;
using UnityEngine.UI;
using libs.util;
using DG.Tweening;
using common;

public class UIMain : MonoBehaviour {

    public Button __btn_info;
    public Button __btn_player;

	public Button __btn_happy; // 快乐值入口
	public Button __btn_pay; // 充值入口
	public Button __btn_task; // 任务入口
	public Button __btn_order; // 订单入口
	
	public Button __btn_notice;
    public Button __btn_role;
    public Button __btn_shop;
    public Button __btn_boat;
    public Button __btn_friend;
    public Button __btn_setting;
    public Button __btn_lottery;
    public Button __btn_email;
	public Button __btn_sguestbook; // 留言板
	public Image __img_floor;
	public GameObject __go_task_new;

	public Toggle __btn_menu_toggle;

	public RectTransform __rect_right_up;
	public RectTransform __rect_right_down;
	public RectTransform __rect_left_up;
	public RectTransform __rect_left_down;
	
	public GameObject __go_right_up_self;
	public GameObject __go_right_up_friend;
	public GameObject __go_right_down_self;
	public GameObject __go_right_down_friend;
	public GameObject __go_left_down_self;
	public GameObject __go_left_down_friend;
	public GameObject __go_happyAdd; //  快乐值增加按钮  领取、增长
	public Button __btn_giftcode; // 礼品码	

	public Text __txt_debug;
	public Button __btn_goback;

	public Button __btn_good; // 点赞
	public Button __btn_guestbook; // 留言板
	public Toggle __tog_friend;
	public GameObject __go_friend;
	public Text __txt_good;
	public Image __img_good;
	public Image __img_gooded;

	// 仓库
	public RectTransform __rect_storage;
    
	/// <summary>
	/// Set in Awake and overwritten by each later Awake, so it refers to the last main screen
	/// created; getExp reads the top-left panel through it.
	/// </summary>
	public static UIMain instance = null;

	/// <summary>
	/// The inverse of the menu toggle: evt_toggle_menu sets it false when the toggle reports isOn
	/// (collapsing) and true otherwise (expanding).
	/// </summary>
	public bool toggle_menu = false;

	void Awake() {
		instance = this;
		EventTriggerListener.Get (__btn_menu_toggle.transform).onClick = evt_toggle_menu;
		EventTriggerListener.Get (__tog_friend.transform).onClick = evt_toggle_friend;

		// Each button's string is the dialog name that evt_open_dialog passes to
		// UIDialog.instance.show; __btn_role and __btn_player open the same dialog, and the order
		// button goes to evt_open_mstore instead.
		Util.o(__btn_notice).press(evt_open_dialog, "UI_DIALOG_NOTICE");
		Util.o(__btn_role).press(evt_open_dialog, "UI_DIALOG_ROLE");
		Util.o(__btn_shop).press(evt_open_dialog, "UI_DIALOG_SHOP");
		Util.o(__btn_boat).press(evt_open_dialog, "UI_DIALOG_BOAT");
		Util.o(__btn_friend).press(evt_open_dialog, "UI_DIALOG_FRIEND");
		Util.o(__btn_setting).press(evt_open_dialog, "UI_DIALOG_SETTING");
		Util.o(__btn_lottery).press(evt_open_dialog, "UI_DIALOG_LOTTERY");
		Util.o(__btn_email).press(evt_open_dialog, "UI_DIALOG_EMAIL");
		Util.o(__btn_sguestbook).press(evt_open_dialog, "UI_DIALOG_GUESTBOOK");
		Util.o(__btn_task).press(evt_open_dialog, "UI_DIALOG_TASK");
		Util.o(__btn_order).press(evt_open_mstore);
		Util.o (__btn_happy).press(evt_open_dialog, "UI_DIALOG_HAPPY");
		Util.o (__btn_pay).press(evt_open_dialog, "UI_DIALOG_PAY");
        Util.o(__btn_info).press(evt_open_dialog, "UI_DIALOG_INFO");
        Util.o(__btn_player).press(evt_open_dialog, "UI_DIALOG_ROLE");
        Util.o(__btn_giftcode).press(evt_open_dialog, "UI_DIALOG_GIFTCODE");

		// Equal ids mean the player is at their own home; otherwise they are visiting viewId,
		// friend-side panels replace self-side ones, and lottery, happiness-add and storage are
		// hidden.
		if (Const.Session.userId == Const.Session.viewId) {
			__go_right_up_self.SetActive(true);
			__go_right_up_friend.SetActive(false);
			__go_right_down_self.SetActive(true);
			__go_right_down_friend.SetActive(false);
			__go_left_down_self.SetActive(true);
			__go_left_down_friend.SetActive(false);
            __btn_lottery.gameObject.SetActive(true);
			__go_happyAdd.SetActive(true);
			// 仓库
			__rect_storage.gameObject.SetActive (true);
		} else {
			__go_right_up_self.SetActive(false);
			__go_right_up_friend.SetActive(true);
			__go_right_down_self.SetActive(false);
			__go_right_down_friend.SetActive(true);
			__go_left_down_self.SetActive(false);
			__go_left_down_friend.SetActive(true);
            __btn_lottery.gameObject.SetActive(false);
			__go_happyAdd.SetActive(false);
			__rect_storage.gameObject.SetActive (false);
			Util.o(__btn_goback).press(evt_goback);
			// 留言板
			Util.o(__btn_guestbook).press(evt_open_dialog, "UI_DIALOG_GUESTBOOK");
			// 点赞
			__img_good.gameObject.SetActive(false);
			__img_gooded.gameObject.SetActive(false);
			Debug.Log("UserData.instance.isGood: " + UserData.instance.isGood);
			// A positive isGood shows only the liked icon and leaves the like button without a
			// handler; zero or below registers evt_click_good and shows the unliked icon.
			if(UserData.instance.isGood > 0) {
				__img_gooded.gameObject.SetActive(true);
			} else {
				Util.o(__btn_good).press(evt_click_good);
				__img_good.gameObject.SetActive(true);
			}
			__txt_good.text = UserData.instance.good.ToString();
		}
    }

	void evt_click_good(GameObject go, string args) {
		// An active liked icon marks a like that already succeeded, so clicks after success send
		// nothing.
		if (__img_gooded.gameObject.activeSelf)
			return;
		// The body is a JSON object whose uid is the viewed player's id; the callback may receive
		// several replies and acts on each whose op is 7007 and msg is succeed.
		Recv.send(7007, @"{""uid"":""" + Const.Session.viewId + @"""}", (res) => {
			foreach(var reply in res) {
				var parse = Json.parse(reply);
				if(parse.op.Equals("7007") && parse.msg.Equals("succeed")) {
					__img_good.gameObject.SetActive(false);
					__img_gooded.gameObject.SetActive(true);
					// The counter advances from its own displayed text, not from
					// UserData.instance.good, e.g. "12" becomes "13"; int.Parse throws if the text
					// is not a plain integer.
					__txt_good.text = (int.Parse(__txt_good.text)+1).ToString();

					UserData.instance.SetEvent(Task.TAG_GOOD, 1); // 设置任务
					UserData.instance.save(@"USER_DATA_MODE_TASK");
				}
			}
		});
	}

	void evt_goback(GameObject go, string args) {
		// Leaves the visited home by passing the player's own id to Util.Go.
		Util.Go(Const.Session.userId);
	}

	void evt_open_mstore(GameObject go, string args) {
		UIDialog.instance.show ("UI_DIALOG_MAIN_STORE");
		// The store opens straight onto the order list: its main page is hidden and mainOpen is
		// set before show() runs, so show() sees the flag already set.
		MasterStore.instance.__go_main.SetActive (false);
		MasterStore.instance.__ms_order_list.mainOpen = true;
		MasterStore.instance.__ms_order_list.show();
	}

	/// <summary>
	/// Slides the four corner panels to anchored (0,0) and storage to (62,0) over 0.5 s; OutBack
	/// overshoots slightly before settling.
	/// </summary>
	public void firstPurdah() {
		this.__rect_right_up.DOAnchorPos (new Vector2 (0f, 0f), 0.5f).SetEase (Ease.OutBack);
		this.__rect_right_down.DOAnchorPos (new Vector2 (0f, 0f), 0.5f).SetEase (Ease.OutBack);
		this.__rect_left_up.DOAnchorPos (new Vector2 (0f, 0f), 0.5f).SetEase (Ease.OutBack);
		this.__rect_left_down.DOAnchorPos (new Vector2 (0f, 0f), 0.5f).SetEase (Ease.OutBack);
		this.__rect_storage.DOAnchorPos (new Vector2 (62f, 0f), 0.5f).SetEase (Ease.OutBack);
	}

	void evt_open_dialog(GameObject go, string args) {
		Sound.Play ("ButtonOn");
		UIDialog.instance.show (args);
	}

	void evt_toggle_friend(GameObject go) {
		// Only y changes, x is kept: raised to 85 when the toggle is on, lowered to -100 when off,
		// over 0.2 s.
		if (go.GetComponent<Toggle> ().isOn) {
			__go_friend.GetComponent<RectTransform> ().DOAnchorPos (new Vector2(__go_friend.GetComponent<RectTransform>().anchoredPosition.x, 85f), 0.2f);
		} else {
			__go_friend.GetComponent<RectTransform> ().DOAnchorPos (new Vector2(__go_friend.GetComponent<RectTransform>().anchoredPosition.x, -100f), 0.2f);
		}
	}

	void evt_toggle_menu(GameObject go) {
		// isOn collapses the menu: the floor image shrinks to 150 wide and the six buttons drop to
		// y -120 with staggered 0.2 to 0.4 s durations; off widens the floor to 790 and raises
		// them to y 5 with an OutBack overshoot.
		if (go.GetComponent<Toggle> ().isOn) {
			Sound.Play("ButtonOff");
			DOTween.To(()=> __img_floor.GetComponent<RectTransform>().sizeDelta, x => __img_floor.GetComponent<RectTransform>().sizeDelta = x, new Vector2(150f, 33f), 0.3f);
			__btn_notice.GetComponent<RectTransform>().DOAnchorPos(new Vector2(__btn_notice.GetComponent<RectTransform>().anchoredPosition.x, -120f), 0.2f);
			__btn_role.GetComponent<RectTransform>().DOAnchorPos(new Vector2(__btn_role.GetComponent<RectTransform>().anchoredPosition.x, -120f), 0.3f);
			__btn_shop.GetComponent<RectTransform>().DOAnchorPos(new Vector2(__btn_shop.GetComponent<RectTransform>().anchoredPosition.x, -120f), 0.3f);
			__btn_boat.GetComponent<RectTransform>().DOAnchorPos(new Vector2(__btn_boat.GetComponent<RectTransform>().anchoredPosition.x, -120f), 0.2f);
			__btn_friend.GetComponent<RectTransform>().DOAnchorPos(new Vector2(__btn_friend.GetComponent<RectTransform>().anchoredPosition.x, -120f), 0.3f);
			__btn_setting.GetComponent<RectTransform>().DOAnchorPos(new Vector2(__btn_setting.GetComponent<RectTransform>().anchoredPosition.x, -120f), 0.4f);
			toggle_menu = false;
		} else {
			Sound.Play("ButtonOn");
			DOTween.To(()=> __img_floor.GetComponent<RectTransform>().sizeDelta, x => __img_floor.GetComponent<RectTransform>().sizeDelta = x, new Vector2(790f, 33f), 0.3f);
			__btn_notice.GetComponent<RectTransform>().DOAnchorPos(new Vector2(__btn_notice.GetComponent<RectTransform>().anchoredPosition.x, 5f), 0.4f).SetEase(Ease.OutBack);
			__btn_role.GetComponent<RectTransform>().DOAnchorPos(new Vector2(__btn_role.GetComponent<RectTransform>().anchoredPosition.x, 5f), 0.3f).SetEase(Ease.OutBack);
			__btn_shop.GetComponent<RectTransform>().DOAnchorPos(new Vector2(__btn_shop.GetComponent<RectTransform>().anchoredPosition.x, 5f), 0.2f).SetEase(Ease.OutBack);
			__btn_boat.GetComponent<RectTransform>().DOAnchorPos(new Vector2(__btn_boat.GetComponent<RectTransform>().anchoredPosition.x, 5f), 0.3f).SetEase(Ease.OutBack);
			__btn_friend.GetComponent<RectTransform>().DOAnchorPos(new Vector2(__btn_friend.GetComponent<RectTransform>().anchoredPosition.x, 5f), 0.2f).SetEase(Ease.OutBack);
			__btn_setting.GetComponent<RectTransform>().DOAnchorPos(new Vector2(__btn_setting.GetComponent<RectTransform>().anchoredPosition.x, 5f), 0.4f).SetEase(Ease.OutBack);
			toggle_menu = true;
		}
	}

	/// <summary>
	/// Spawns a temporary icon at begin that flies to the storage button: x moves for 2 s while y
	/// rises to 150 above the button in 0.8 s and then settles onto it in 1.2 s, so both axes
	/// arrive together at 2 s.
	/// </summary>
	public void getItem(Vector2 begin, int itemId) {
		GameObject icon = new GameObject ();
		RectTransform trans = icon.AddComponent<RectTransform> ();
		trans.SetParent (this.transform);
		trans.localScale = new Vector3 (1, 1, 1);
		Image img = icon.AddComponent<Image>();
		common.Atlas.setName(img, Conf.item(itemId).icon, 80f);
		trans.anchoredPosition = begin;
		trans.DOMoveX (Storage.instance.__btn_storage.transform.position.x, 2f).SetEase (Ease.Unset);
		trans.DOMoveY(Storage.instance.__btn_storage.transform.position.y + 150, 0.8f).SetEase (Ease.Unset).OnComplete (() => {
			trans.DOMoveY(Storage.instance.__btn_storage.transform.position.y, 1.2f).SetEase (Ease.Unset);
		});
		// The spin is 99 loops of 0.5 s, far longer than the icon's life; the scale tween, delayed
		// 1 s and lasting 1 s, ends at 2 s and destroys the icon.
		trans.DOLocalRotate (new Vector3 (0, 0, 359f), 0.5f, RotateMode.FastBeyond360).SetEase (Ease.Linear).SetLoops (99);
		trans.DOScale(new Vector3(0.2f, 0.2f, 0.2f), 1f).SetDelay (1f).OnComplete (() => {
			Destroy(icon);});
	}

	/// <summary>
	/// Same flight as getItem with the experience icon, aimed 270 right of the top-left panel; y
	/// peaks 270 above it at 0.8 s and ends 70 below at 2 s, when the icon is destroyed and GetExp
	/// plays.
	/// </summary>
	public void getExp(Vector3 begin) {
		GameObject icon = new GameObject ();
		RectTransform trans = icon.AddComponent<RectTransform> ();
		trans.SetParent (this.transform);
		trans.localScale = new Vector3 (1, 1, 1);
		Image img = icon.AddComponent<Image>();
		common.Atlas.setName(img, "Icon_exp", 80f);
		trans.anchoredPosition = begin;
		trans.DOMoveX (UIMain.instance.__rect_left_up.transform.position.x + 270f, 2f).SetEase (Ease.Unset);
		// The first vertical target is built from the panel's y position.
		trans.DOMoveY(UIMain.instance.__rect_left_up.transform.position.y + 270f, 0.8f).SetEase (Ease.Unset).OnComplete (() => {
			trans.DOMoveY(UIMain.instance.__rect_left_up.transform.position.y - 70f, 1.2f).SetEase (Ease.Unset);
		});
		trans.DOLocalRotate (new Vector3 (0, 0, 359f), 0.5f, RotateMode.FastBeyond360).SetEase (Ease.Linear).SetLoops (99);
		trans.DOScale(new Vector3(0.2f, 0.2f, 0.2f), 1f).SetDelay (1f).OnComplete (() => {
			Destroy(icon);
			Sound.Play("GetExp");
		});
	}

	/// <summary>
	/// Gold variant: the path dips 150 below the storage button before rising onto it, and the icon
	/// shrinks to 0.1 instead of 0.2 before being destroyed at 2 s.
	/// </summary>
	public void getGold(Vector3 begin) {
		GameObject icon = new GameObject ();
		RectTransform trans = icon.AddComponent<RectTransform> ();
		trans.SetParent (this.transform);
		trans.localScale = new Vector3 (1, 1, 1);
		Image img = icon.AddComponent<Image>();
		common.Atlas.setName(img, "gold", 80f);
		trans.anchoredPosition = begin;
		trans.DOMoveX (Storage.instance.__btn_storage.transform.position.x, 2f).SetEase (Ease.Unset);
		trans.DOMoveY(Storage.instance.__btn_storage.transform.position.y - 150, 0.8f).SetEase (Ease.Unset).OnComplete (() => {
			trans.DOMoveY(Storage.instance.__btn_storage.transform.position.y, 1.2f).SetEase (Ease.Unset);
		});
		trans.DOLocalRotate (new Vector3 (0, 0, 359f), 0.5f, RotateMode.FastBeyond360).SetEase (Ease.Linear).SetLoops (99);
		trans.DOScale(new Vector3(0.1f, 0.1f, 0.1f), 1f).SetDelay (1f).OnComplete (() => {
			Destroy(icon);});
	}

	public void Callback(string msg) {
		__txt_debug.text = msg;
	}

	/// <summary>
	/// Drops an item sprite in the world under Build.instance rather than on the canvas, on layer
	/// 13 with a 100x scale and icon size 45.
	/// </summary>
	public void SeedItem(Vector3 begin, int itemId) {
		GameObject icon = new GameObject ();		
		icon.layer = 13;
		SpriteRenderer img = icon.AddComponent<SpriteRenderer>();
		icon.transform.SetParent (Build.instance.transform);	
		icon.transform.localScale = new Vector3 (100, 100, 100);
		common.Atlas.setName(img, Conf.item(itemId).icon, 45f);
		// Subtracting (0,-0.25,0.1) starts it 0.25 above and 0.1 lower in z than begin; e.g. begin
		// (2,1,0) starts at (2,1.25,-0.1) and moves to y 1.1 over 1 s, then is destroyed.
		icon.transform.position = begin - new Vector3(0f, -0.25f, 0.1f);
		icon.transform.DOMoveY (begin.y + 0.1f, 1f).OnComplete (() => {
			Destroy (icon);
		});
	}
}
