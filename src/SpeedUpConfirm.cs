/*
 * Confirmation dialog for spending diamonds to finish a countdown early, either on a building
 * (SpeedType 1) or on a land or bridge clearing timer (SpeedType 2). A caller first picks the mode
 * with setData or setDataByOther, which store the target, set the icon and call update to fill the
 * remaining-time text, progress bar and price labels. Both submit buttons lead to evt_speed_up.
 * For a building it hands the work to the build record's speedup; for a clearing it computes the
 * price itself, rewrites the matching obstruct entry and takes the diamonds.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using entity;
using LitJson;
using common;
using Const;

public class SpeedUpConfirm : UIDialogBase
{

	public Button __btn_submit1;
	public Button __btn_submit2;
	public Text __txt_submit1;
	public Text __txt_submit2;
	public Image __img_icon;

	public Text __txt_cdtime;
	public Image __img_slider;

	/// <summary>
	/// Set in Awake, so callers can reach the open dialog to call setData or setDataByOther.
	/// </summary>
	public static SpeedUpConfirm instance = null;

	/** 需要加速的建筑ID **/
	private string buildId;
	public Sprite __spr_extend_land;
	public Sprite __spr_extend_bridge;

	/** 加速类型 1建筑 2地面垦荒桥梁清理 **/
	private int SpeedType;

	/// <summary>
	/// Clearing-timer inputs from setDataByOther: total is the full duration and ctime the start,
	/// in the same time units as Util.dt2time; types picks the clearing kind.
	/// </summary>
	private int total;
	private int ctime;
	private int types;

	void Awake ()
	{
		SpeedUpConfirm.instance = this;
		// Both submit buttons share one handler, and the string argument tells it which speedup to
		// request.
		Util.o (__btn_close).press (evt_hide_dialog, "UI_DIALOG_SPEED_UP_CONFIRM");
		Util.o (__btn_submit1).press (evt_speed_up, "sig");
		Util.o (__btn_submit2).press (evt_speed_up, "all");
	}
	/** 使用钻石进行加速 **/
	private void evt_speed_up (GameObject go, string args)
	{
		Sound.Play ("ButtonOn");
		bool spedUp = false;
		if (SpeedType == 1) {
			// For buildings, "sig" asks the build record for speedup(false) and any other argument
			// for speedup(true). The record reports whether it happened, and only then is the
			// guide advanced.
			if (args.Equals ("sig")) {
				spedUp = UserData.instance.BUILD [buildId].speedup (false);
			} else {
				spedUp = UserData.instance.BUILD [buildId].speedup (true);
			}
			if (spedUp) {
				Guide.instance.DoSpeed();
			}
		} else if (SpeedType == 2 && types == 1) {
			// The price is one diamond per started 900 units of remaining time: with total 3600
			// and 900 elapsed, remaining is 2700 and pay is ceil(2700/900) = 3, while 2701 left
			// would cost 4.
			int remaining = total - (Util.dt2time () - ctime);
			int pay = Mathf.CeilToInt (remaining / 900.0f);
			if (UserData.instance.diamond < pay) {
				UIDialog.instance.tips ("钻石不足");
				return;
			}
			for (int i = 0; i < UserData.instance.obstruct.Count; i++) {
				string[] item = UserData.instance.obstruct [i].ToString ().Split ('|');
				// Entries are strings "area|number|status|time". The one matching SpeedUp's area
				// and number gets status 0 and the current time. For numbers below 5, the list
				// entry right after it is overwritten with the same area, the next number, status
				// 1 and time 0.
				if (item [0].Equals (SpeedUp.instance.infos [0]) && item [1].Equals (SpeedUp.instance.infos [1])) {
					UserData.instance.obstruct [i] = item [0] + "|" + item [1] + "|" + 0 + "|" + Util.dt2time ();
					if (int.Parse (item [1]) < 5) {
						UserData.instance.obstruct [i + 1] = item [0] + "|" + (int.Parse (item [1]) + 1) + "|" + 1 + "|" + 0;
					}
					break;
				}
			}
			UserData.instance.addDiamond (pay * -1);
			UIStatus.instance.update ();
			Adorn.instance.refresh ();

			spedUp = true;
		}
		// A failed building speedup, or SpeedType 2 with a types value other than 1, leaves the
		// dialog open.
		if (spedUp) {
			UIDialog.instance.hide ("UI_DIALOG_SPEED_UP_CONFIRM");
		}
	}
	/** 建筑加速调用的方法 **/
	public void setData(string _buildId){
		SpeedType = 1;
		buildId = _buildId;
		BuildDataVo build = UserData.instance.BUILD[buildId];
		int itemId = 0;
		// The icon comes from an item tied to the building: the first work entry for type 4, args1
		// for type 1, otherwise the configured itemId1 of its static record.
		if (build.typeId == 4) {
			itemId = build.work [0];
		} else if (build.typeId == 1) {
			itemId = build.args1;
		} else {
			itemId =Conf.build(build.staticId).itemId1;
		}
		ItemVo item = Conf.item (itemId);
		Atlas.setName (__img_icon, item.icon, 80);

		update ();
		Guide.instance.OpenSpeedUpConfirm();
	}
	/** 地块和桥梁清理调用的方法 **/
	public void setDataByOther(int _types,int _total,int _ctime){
		SpeedType = 2;
		types = _types;
		total = _total;
		ctime = _ctime;

		__img_icon.sprite = __spr_extend_land;
		__img_icon.GetComponent<RectTransform> ().sizeDelta = new Vector2 (80, 80);

		update ();
	}

	public void update(){
		if (SpeedType == 1) {
			__txt_cdtime.text = UserData.instance.BUILD [buildId].cdtime;
			__txt_submit1.text = UserData.instance.BUILD[buildId].sPrice().ToString();
			__txt_submit2.text = UserData.instance.BUILD[buildId].aPrice().ToString();
			__img_slider.fillAmount = UserData.instance.BUILD [buildId].fillAmount;
		} else if (SpeedType == 2) {
			int remaining = total - (Util.dt2time () - ctime);

			__txt_cdtime.text = Util.sec2cd (remaining);
			// Progress is elapsed over total, e.g. 900 of 3600 gives 0.25. Both buttons show the
			// same price, which evt_speed_up charges whichever button is pressed.
			__img_slider.fillAmount =(float) (Util.dt2time () - ctime)/total;

			string price = Mathf.CeilToInt (remaining / 900.0f).ToString ();
			__txt_submit2.text = __txt_submit1.text = price;
		}
	}

}
