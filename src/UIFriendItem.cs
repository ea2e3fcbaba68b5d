/*
 * A friend-list entry: setData fills its labels and icons from the friend's record in
 * UserData.instance.FRIEND and keeps the id. Pressing shrinks the content to 0.95 and releasing
 * restores it. A click calls Recv.time_save, then Util.Go with the id parsed as an int.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using UnityEngine.EventSystems;
using libs.util;

public class UIFriendItem : MonoBehaviour, IPointerClickHandler
, IPointerDownHandler
, IPointerUpHandler
, ISelectHandler
{
	public RectTransform __rect_content;
	private string userId;
    public Image __img_vip;
    public Image __img_avatar;
    public Image __img_gender;
    public Text __txt_lv;
    public Text __txt_nickname;
    public void setData(string id) {
        this.userId = id;        
		__txt_nickname.text = UserData.instance.FRIEND[id]["nickname"].ToString();
		__txt_lv.text = UserData.instance.FRIEND[id]["level"].ToString();
		// vip and gender go through int.Parse, so a non-numeric value throws before any icon is
		// set; gender picks both gender icon and avatar.
		int vip = int.Parse(UserData.instance.FRIEND[id]["vip"].ToString());
		int gender = int.Parse(UserData.instance.FRIEND[id]["gender"].ToString());
		Tools.setVip(__img_vip, vip);
		Tools.setGender(__img_gender, gender);
		Tools.setAvatar(__img_avatar, gender);
    }

	public void OnSelect(BaseEventData data)
	{
		UITouchArea.instance.stopDrag();
	}

	public void OnPointerClick(PointerEventData data) {
        Recv.time_save();
        Util.Go (int.Parse (userId));
	}

	public void OnPointerDown(PointerEventData data)
	{
		__rect_content.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 0.3f);
	}
	
	public void OnPointerUp(PointerEventData data)
	{
		__rect_content.DOScale(new Vector3(1,1,1), 0.3f);
	}
}
