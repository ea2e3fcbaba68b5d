/*
 * Shows one berthed boat from UserData.BERTH. setData reads the entry's ids and start time, loads
 * the boat config for the name and icon, and calls update to fill in yield per second, time
 * berthed and time left. If the viewed user is the current user, the expel button appears;
 * otherwise the take-back button appears only when the entry's userId matches the current user.
 * Both buttons pass the stored ids on to UIBoat.
 */
using UnityEngine;
using UnityEngine.UI;



public class BoatBerth : UIDialogBase
{
	public static BoatBerth instance = null;
	void Awake()
	{
		instance = this;
		Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_BOAT_BERTH");
		Util.o(__btn_expel).press(evt_expel);
		Util.o(__btn_takeback).press(evt_takeback);
	}

	public Image __img_icon;
	public Text __txt_gold;
	public Text __txt_exp;
	public Text __txt_name;
	public Text __txt_btime;
	public Text __txt_stime;
	public Button __btn_expel;
	public Button __btn_takeback;
	private string id;
	private int boatId;
	private int boatSid;
	private int stime = 0;
	private int userId = 0;

	public void update()
	{
		entity.BoatVo cfg = Conf.boat(boatSid);
		// Per-second yield is floored, so gold 100 with cdtime 30 shows 3.
		__txt_gold.text = Mathf.FloorToInt((float)cfg.gold / (float)cfg.cdtime).ToString();
		__txt_exp.text = Mathf.FloorToInt((float)cfg.exp / (float)cfg.cdtime).ToString();

		__txt_btime.text = Util.sec2cd(Util.dt2time() - stime);
		// Time left is cdtime minus the seconds elapsed; once that is zero or less, sec2cd shows
		// 00:00:00.
		__txt_stime.text = Util.sec2cd(cfg.cdtime - (Util.dt2time() - stime));
	}

	public void setData(string _id)
	{
		id = _id;

		LitJson.JsonData data = UserData.instance.BERTH[id];
		boatId = int.Parse(data["boatId"].ToString());
		boatSid = int.Parse(data["boatSid"].ToString());
		userId = int.Parse(data["userId"].ToString());
		
		entity.BoatVo cfg = Conf.boat(boatSid);
		__txt_name.text = cfg.name;
		stime = int.Parse(data["stime"].ToString());
		common.Atlas.setName(__img_icon, cfg.iconphoto, 120);
		__btn_expel.gameObject.SetActive(false);
		__btn_takeback.gameObject.SetActive(false);

		update();
		if(Const.Session.userId == Const.Session.viewId)
		{
			__btn_expel.gameObject.SetActive(true);
		}
		else if(int.Parse(data["userId"].ToString()) == Const.Session.userId)
		{
			__btn_takeback.gameObject.SetActive(true);
		}
	}

	void evt_expel(GameObject go, string args)
	{
		UIBoat.instance.expel(userId, boatId);
	}

	void evt_takeback(GameObject go, string args)
	{
		UIBoat.instance.leave(boatId);
	}
}
