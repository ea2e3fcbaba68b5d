/*
 * Shows one storage slot. setData fills the icon and count from item config and remembers the item
 * id and click type, and clear empties the slot. Pointer down and up shrink and restore the icon,
 * and a click on a filled slot opens the sell confirmation when the type is 1, or passes the item
 * to the market for any other type.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Const;
using UnityEngine.EventSystems;
using entity;

public class StorageItem : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, ISelectHandler {

	public UnityEngine.UI.Image __img_bg;
	public UnityEngine.UI.Image __img_icon;
	public UnityEngine.UI.Text __txt_num;
	public UnityEngine.GameObject __go_num;

	/// <summary>
	/// A value of -1 marks an empty slot; setData replaces it and clear restores it.
	/// </summary>
	int itemId = -1;
	int type = 1;

	public void setData(int id, int num, int iconSize, int _type){
		this.itemId = id;
		this.type = _type;
		__go_num.SetActive(true);
		__img_icon.gameObject.SetActive(true);
		ItemVo vo = Conf.item(id);
		common.Atlas.setName(__img_icon, vo.icon, iconSize);
		// A count of zero or less is drawn red, and any positive count is drawn in brown.
		if(num <= 0){
			__txt_num.color = new Color(1.0f, 0, 0);
		}else{
			__txt_num.color = new Color(175.0f / 255, 95.0f / 255, 40.0f / 255);
		}
		__txt_num.text = num.ToString();
	}
	
	public void clear(){
		this.itemId = -1;
		__go_num.SetActive(false);
		__img_icon.gameObject.SetActive(false);
	}
	
	public void OnSelect(BaseEventData data){
		// Selecting the slot ends any drag in progress on the touch area.
		UITouchArea.instance.stopDrag();
	}

	public void OnPointerClick(PointerEventData data){
		// Only item ids above zero react; clear() resets the id to -1.
		if(itemId > 0){
			if(type == 1){
				UIDialog.instance.show(UIDialog.SELL_CONFIRM);
				SellConfirm.instance.setData(itemId);
			}else{
				Market.instance.setSell(itemId);
			}
		}
	}
	
	public void blink(){
		// Fades the background alpha toward 0.5 and back every half second; unblink stops it.
		this.__img_bg.DOFade(0.5f, 0.5f).SetLoops(9999, LoopType.Yoyo);
	}
	
	public void unblink(){
		this.__img_bg.color = new Color(0, 0, 0, 0);
		this.__img_bg.DOKill();
	}

	public void refresh(){
		// Only the number is updated here; the colour chosen by setData stays as it was.
		this.__txt_num.text = UserData.instance.itemNum(this.itemId).ToString();
	}

	public void OnPointerDown(PointerEventData data){
		this.__img_icon.transform.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 0.3f);
	}
	
	public void OnPointerUp(PointerEventData data){
		this.__img_icon.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f);
	}
}
