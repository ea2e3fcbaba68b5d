/*
 * Shows one row of the browse list: setData fills it from a listing's JSON and keeps the listing
 * id and item id. A click opens the buy confirmation with those ids and the price and count read
 * back from the row's text. The row content shrinks to 0.95 while pressed and returns to full size
 * on release, each over 0.3 s.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LitJson;
using DG.Tweening;
using common;
using entity;

public class MarketListItem : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
	public Image __img_icon;
	public Text __txt_name;
	public Text __txt_num;
	public Text __txt_cdtime;
	public Text __txt_price;
	public Text __txt_nickname;
	public RectTransform __rect_content;
	private string id;
	private int itemId;

	public void setData(string _id, JsonData data)
	{
		id = _id;
		itemId = int.Parse(data["itemId"].ToString());
		ItemVo itm = Conf.item(itemId);
		__txt_name.text = itm.name;
		__txt_num.text = data["num"].ToString();
		// Expire times 3600 gives seconds; e.g. 3 becomes 10800.
		__txt_cdtime.text = Util.sec2cd(int.Parse(data["expire"].ToString()) * 3600);
		__txt_price.text = data["price"].ToString();
		__txt_nickname.text = data["nickname"].ToString();
		Atlas.setName(__img_icon, itm.icon, 120);
	}

	public void OnPointerClick(PointerEventData data)
	{
		UIDialog.instance.show("UI_DIALOG_BUY_CONFIRM");
		BuyConfirm.instance.setData(int.Parse(id), itemId, int.Parse(__txt_price.text), int.Parse(__txt_num.text), __txt_nickname.text);
	}

	public void OnPointerDown(PointerEventData data)
	{
		__rect_content.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 0.3f);
	}

	public void OnPointerUp(PointerEventData data)
	{
		__rect_content.DOScale(new Vector3(1f, 1f, 1f), 0.3f);
	}
}
