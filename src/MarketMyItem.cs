/*
 * Shows one own-listing slot in the market sell panel, driven by Market.update(). locked shows a
 * mask with the unlock level, unlock leaves an empty slot, and setData fills the slot with a
 * listing's icon, price and count. A click on a filled slot asks Market to withdraw that listing,
 * and the slot scales to 0.95 while pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LitJson;
using DG.Tweening;
using common;
using entity;

public class MarketMyItem : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
	public Image __img_icon;
	public Button __btn_del;
	public Text __txt_price;
	public Text __txt_unlevel;
	public Text __txt_num;
	public GameObject __go_mask;
	public GameObject __go_item;
	private int itemId;
	private int id;

	public void setData(int _id, JsonData data)
	{
		id = _id;
		itemId = int.Parse(data["itemId"].ToString());
		ItemVo itm = Conf.item(itemId);
		__img_icon.gameObject.SetActive(true);
		__go_item.SetActive(true);
		Atlas.setName(__img_icon, itm.icon, 70);
		__txt_price.text = data["price"].ToString();
		__txt_num.text = "x" + data["num"].ToString();
	}

	/// <summary>
	/// Also hides the mask, so a slot that was locked becomes usable once the level allows.
	/// </summary>
	public void unlock()
	{
		__img_icon.gameObject.SetActive(false);
		__go_item.SetActive(false);
		__go_mask.SetActive(false);
	}

	public void locked(string lv)
	{
		__img_icon.gameObject.SetActive(false);
		__go_item.SetActive(false);
		__go_mask.SetActive(true);
		__txt_unlevel.text = lv;
	}

	public void OnPointerClick(PointerEventData data)
	{
		// Empty and locked slots keep the last id set on this slot but hide __go_item, so only a
		// listing shown in the slot is withdrawn.
		if (__go_item.activeSelf)
		{
			Market.instance.evt_itemDown(id);
		}
	}

	public void OnPointerDown(PointerEventData data)
	{
		transform.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 0.3f);
	}

	public void OnPointerUp(PointerEventData data)
	{
		transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f);
	}
}
