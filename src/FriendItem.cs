/*
 * Shows one friend in the friend grid and, on click, opens the user detail dialog with the values
 * cached here. setData must run first: it stores the fields and fills the level, nickname, VIP
 * mark, gender and an avatar chosen by gender. Pointer down and up tween the row's scale to 0.95
 * and back over 0.3 s.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FriendItem : MonoBehaviour,IPointerClickHandler,IPointerDownHandler, IPointerUpHandler{
    public Text __txt_lv;
    public Text __txt_nickname;
    public Image __img_gender;
    public Image __img_avatar;
    public Image __img_vip;

    private int userId;
    private int gender;
    private int lv;
    private int vip;
    /// <summary>
    /// Passed unchanged to UserDetail; the friend list fills it from buildCount.
    /// </summary>
    private int comp;
    private string nickname;
    private string sign;

    public RectTransform __rect_content;

    public void setData(int id, int _gender, int _lv, int _vip, int _comp, string _nickname, string _sign) {
        this.userId = id;
        this.gender = _gender;
        this.lv = _lv;
        this.vip = _vip;
        this.comp = _comp;
        this.nickname = _nickname;
        this.sign = _sign;

        this.__txt_nickname.text = this.nickname;
        this.__txt_lv.text = this.lv.ToString();
        Tools.setVip(this.__img_vip, this.vip);
        Tools.setGender(this.__img_gender, this.gender);
        Tools.setAvatar(this.__img_avatar, this.gender);
    }

    public void OnPointerClick(PointerEventData data)
    {
        // The detail dialog is shown first, and UserDetail.instance is then filled with the cached
        // values.
        UIDialog.instance.show("UI_DIALOG_USER_DETAIL");
        UserDetail.instance.setData(userId, gender, lv, vip, comp, nickname, sign);        
    }

    public void OnPointerDown(PointerEventData data)
    {
        Debug.Log("OnPointerDown");
        __rect_content.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 0.3f);
    }

    public void OnPointerUp(PointerEventData data)
    {
        Debug.Log("OnPointerUp");
        __rect_content.DOScale(new Vector3(1f, 1f, 1f), 0.3f);
    }
}
