/*
 * A single card in the boat list. setData loads a UserData.BOAT entry and its config, and
 * doDisplay and unDisplay switch between the selected and normal backgrounds and set the button
 * label. In the player's own view, a status above zero shows the berth marker and a shared label,
 * and otherwise the label differs between the two states; when visiting, both states use one fixed
 * label. Clicking the card or its button selects the boat through dialog.Boat in the own view, or
 * asks UIBoat to berth it when visiting.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using LitJson;

public class BoatItem : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{

	public Image __img_normalBg;

	public Image __img_activeBg;

	public Image __img_selected;

	public Image __img_icon;

	public Text __txt_name;
    
	public Text __txt_cdtime;

	public Text __txt_gold;

	public Text __txt_exp;

	public GameObject __bg_berth;

	public Button __btn_display;

	public Text __txt_display;

	public RectTransform __rect_content;

	private int id;
	
	private int boatId;


	public void setData(int _id)
	{
		id = _id;
		// id is the list key, while boatId is the config id stored in that entry and passed to
		// Conf.boat.
		boatId = int.Parse(UserData.instance.BOAT[id]["boatId"].ToString()); 
		entity.BoatVo cfg = Conf.boat(boatId);
		common.Atlas.setName(__img_icon, cfg.iconphoto, 150);
		__txt_name.text = cfg.name;
		__txt_cdtime.text = Util.sec2cd(cfg.cdtime);
		__txt_gold.text = cfg.gold.ToString();
		__txt_exp.text = cfg.exp.ToString();
		// press adds a listener on every call, so a second setData on the same card would fire the
		// handler twice.
		Util.o(__btn_display).press(evt_do_display);
	}

	public void doDisplay()
	{
        __img_selected.gameObject.SetActive(true);
		__img_normalBg.gameObject.SetActive(false);
        __img_activeBg.gameObject.SetActive(true);
		__bg_berth.SetActive(false);
		if(Const.Session.userId == Const.Session.viewId)
		{
			if(int.Parse(UserData.instance.BOAT[id]["status"].ToString()) > 0)
			{
				__txt_display.text = "追　踪";
				__bg_berth.SetActive(true);
			}
			else
			{
				__txt_display.text = "取　消";
			}
		}
		else
		{
			__txt_display.text = "停　船";
		}
	}

    public void unDisplay()
    { 
        __img_selected.gameObject.SetActive(false);
        __img_normalBg.gameObject.SetActive(true);
        __img_activeBg.gameObject.SetActive(false);
        __bg_berth.SetActive(false);
        if(Const.Session.userId == Const.Session.viewId)
		{
			if(int.Parse(UserData.instance.BOAT[id]["status"].ToString()) > 0)
			{
				__txt_display.text = "追　踪";
				__bg_berth.SetActive(true);
			}
			else
			{
				__txt_display.text = "展示船只";
			}
		}
		else
		{
			__txt_display.text = "停　船";
		}
	}
	
	void evt_do_display(GameObject go, string args)
	{
		if(Const.Session.userId == Const.Session.viewId)
		{
            dialog.Boat.instance.select(id);
		}
		else
		{
			UIBoat.instance.berth(id.ToString());
		}
	}

	public void OnPointerClick(PointerEventData data)
	{
		if(Const.Session.userId == Const.Session.viewId)
		{
			dialog.Boat.instance.select(id);
		}
		else
		{
			UIBoat.instance.berth(id.ToString());
		}
	}

	public void OnPointerDown(PointerEventData data)
	{
		// Pressing shrinks the content to 95% over 0.3 seconds, and OnPointerUp tweens it back to
		// full size.
		__rect_content.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 0.3f);
	}
	
	public void OnPointerUp(PointerEventData data)
	{
		__rect_content.DOScale(new Vector3(1f, 1f, 1f), 0.3f);
	}
}
