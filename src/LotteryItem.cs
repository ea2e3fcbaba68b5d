/*
 * A prize tile in the lottery preview row. setData fills the icon, name and "x" count from the
 * prize's config through Lottery.instance.getIcon, so Lottery's Awake must have run first.
 * Pressing shrinks the content to 0.95 over 0.3 seconds, and releasing restores full size.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using entity;

public class LotteryItem : MonoBehaviour, IPointerUpHandler, IPointerDownHandler {

    public Image __img_icon;
    public Text __txt_name;
    public Text __txt_num;
    public RectTransform __rect_content;


    
    public void setData(int id)
    {
        LotteryVo vo = Conf.lottery(id);
        string icon = Lottery.instance.getIcon(vo);


        common.Atlas.setName(__img_icon, icon,110);
        __txt_name.text = vo.itemName;
        __txt_num.text = "x" + vo.itemNum;
    }


    #region IPointerDownHandler implementation

    public void OnPointerDown(PointerEventData data)
    {
        __rect_content.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 0.3f);
    }

    #endregion

    #region IPointerUpHandler implementation

    public void OnPointerUp(PointerEventData data)
    {
        __rect_content.DOScale(new Vector3(1f, 1f, 1f), 0.3f);      
    }
    #endregion
}
