/*
 * Fills one shop tile from a store entry and handles taps on it. setData branches on the entry's
 * typeId to read role, building or item config. From that it sets the icon, the stat labels, the
 * unlock-level overlay, the owned marker and the price. The level still needed is kept in unlock,
 * and OnPointerClick uses it to refuse the purchase. Otherwise the tap either starts building
 * placement for building types or opens BuyConfirm for roles, items and pets.
 */
using libs.util;
using DG.Tweening;
using libs.core;
using entity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ShopItem : MonoBehaviour,IPointerClickHandler,IPointerDownHandler,IPointerUpHandler{
    public Text __txt_title;
    public Image __img_icon;
    public Text __txt_happy;
    public Text __txt_time;
    public Text __txt_size;
    public Text __txt_complete;
    public Image __img_price;
    public Text __txt_price;
    public GameObject __go_unlock;
    public Text __txt_unlock;
    public GameObject __go_row1;
    public GameObject __go_row2;
    public GameObject __go_row3;
    public GameObject __go_row4;
    public GameObject __go_exists;
    public RectTransform __rect_content;
    private int storeId;
    private int buildId;
    /// <summary>
    /// This is 0 when the entry can be bought now, or else the player level that is still needed.
    /// OnPointerClick blocks purchases while it is above zero.
    /// </summary>
    private int unlock;
    public void setData(int id)
    {
        StoreVo vo = Conf.store(id);
        
        storeId = id;
        // Tiles are clones that can be reused, so unlock and the overlay are reset before every
        // fill.
        unlock = 0;
        __txt_title.text = vo.name;
        string icon = string.Empty;
        
        buildId = vo.itemId;
        // The overlay starts shown and each branch hides it only when the config's unlock level is
        // at or below the player's level.
        __go_unlock.SetActive(true);
        // Types 1 and 6 take role config, have no building stats, and show zeros in the four stat
        // labels.
        if (vo.typeId == 1 || vo.typeId == 6)
        {
            icon = Conf.role(vo.itemId).icon;
            RoleVo role = Conf.role(vo.itemId);
            if (role.unlock <= UserData.instance.level)
            {
                __go_unlock.SetActive(false);
            }
            else
            {

                __go_unlock.transform.FindChild("UnlockVal").GetComponent<Text>().text = role.unlock + "级解锁";
                unlock = role.unlock;
            }
            // Type 6 is capped at 5 owned. Shop and OnPointerClick use the same limit.
            if (vo.typeId == 6 && UserData.instance.petNum(buildId)>=5)
            {
                __go_exists.SetActive(true);
            }else
            {
                __go_exists.SetActive(false);
            }
            __txt_happy.text = "0";
            __txt_time.text = "0";
            __txt_size.text = "0";
            __txt_complete.text = "0";
        }
        else if (vo.typeId == 2 || vo.typeId == 4 || vo.typeId == 5 || vo.typeId == 7 || vo.typeId == 8 || vo.typeId == 9)
        {
            BuildVo build = Conf.build(vo.itemId);
            icon = build.icon;
            if (build.unlock <= UserData.instance.level)
            {
                __go_unlock.SetActive(false);
            }
            else
            {
                __go_unlock.transform.FindChild("UnlockVal").GetComponent<Text>().text = build.unlock + "级解锁";
                unlock = build.unlock;
            }
            if (vo.typeId == 2)
            {
                // Type 2 buildings are limited to twice the player level. Example: at level 3 with
                // 6 owned, the tile locks with unlock = 4.
                if ((UserData.instance.level* 2 <= UserData.instance.buildNum(vo.itemId)))
                {
                    __go_unlock.SetActive(true);
                    unlock = UserData.instance.level + 1;
                    __go_unlock.transform.FindChild("UnlockVal").GetComponent<Text>().text = unlock + "级解锁";
                }
            }


            // Type 9 shows happiness gained per hour from hatime, and every other building type
            // shows happiness lost per hour from hstime.
            if (vo.typeId == 9)
            {
                __txt_happy.text = "+" + build.hatime + "/小时";
            }
            else
            {
                __txt_happy.text = "-" + build.hstime + "/小时";
            }
            __txt_time.text = Util.sec2cd(build.ctime);
            __txt_size.text = build.sx + "x" + build.sy;
            __txt_complete.text = build.complete.ToString();
            // Types 7 and 8 can be owned once, so owning any of them shows the owned marker.
            if (vo.typeId == 7 || vo.typeId == 8)
            {
                if (UserData.instance.buildNum(buildId) > 0)
                {
                    __go_exists.SetActive(true);
                }
                else
                {
                    __go_exists.SetActive(false);
                }
            }else
            {
                __go_exists.SetActive(false);
            }
        }
        else if (vo.typeId == 3)
        {
            ItemVo item = Conf.item(vo.itemId);
            icon = item.icon;
            if (item.unlock <= UserData.instance.level)
            {
                __go_unlock.SetActive(false);
            }
            else
            {
                __go_unlock.transform.FindChild("UnlockVal").GetComponent<Text>().text = item.unlock + "级解锁";
                unlock = item.unlock;
            }
            __txt_happy.text = "0";
            __txt_time.text = Util.sec2cd(item.ctime);
            __txt_size.text = "1x1";
            __txt_complete.text = "0";
        }
        common.Atlas.setName(__img_icon, icon,120);
        // Role and pet prices come from a per-count table. The key is entry id × 100 + the owned
        // count, with 0 treated as 1. Example: id 12 with 3 owned gives 1203.
        if (vo.typeId == 1 || vo.typeId == 6)
        {
            int num = UserData.instance.petNum(vo.itemId);
            if (num <= 0) num = 1;
            int priceId = vo.id * 100 + num;
            int price = Conf.roleprice(priceId).money;
            __txt_price.text = price.ToString();
        }else
        {
            __txt_price.text = vo.price.ToString();
        }
    }
    public void OnPointerClick(PointerEventData data){
		Sound.Play("ButtonOff");
		// Level locks, including the type 2 count cap expressed as a level, stop every purchase
		// here.
		if(unlock>0)
		{
			UIDialog.instance.tips(unlock + "级解锁");
			return;
		}
        StoreVo vo = Conf.store(storeId);
		// Building types need a currency check and then placement. priceType 3 is checked against
		// gold and 2 against diamonds, and any other price type skips the check.
		if(vo.typeId==2 || vo.typeId == 5 || vo.typeId==7 || vo.typeId==8 || vo.typeId==9){
            if (vo.typeId == 7 || vo.typeId == 8)
            {
                if (UserData.instance.buildNum(buildId) > 0)
                {
                    UIDialog.instance.tips("该建筑只能购买1次");
                    return;
                }
            }
            if (vo.priceType == 3)
            {
                if (UserData.instance.gold < vo.price)
                {
                    UIDialog.instance.tips("金币不足");
                    return;
                }
            }
            else if (vo.priceType == 2)
            {
                if (UserData.instance.diamond < vo.price)
                {
                    UIDialog.instance.tips("钻石不足");
                    return;
                }
            }
			// The shop closes before placement starts, and the guide is told a building was
			// bought.
			UIDialog.instance.hide("UI_DIALOG_SHOP");
			Build.instance.create(vo);
            Guide.instance.buyBuild();
		}else if(vo.typeId == 4){
		}else if(vo.typeId==1 || vo.typeId==3 || vo.typeId == 6){
            if (vo.typeId == 6 && UserData.instance.petNum(buildId)>=5)
            {
                UIDialog.instance.tips("只能购买5只");
                return;
            }
            // The dialog is shown before setData so that BuyConfirm.instance is available.
            UIDialog.instance.show("UI_DIALOG_BUY_CONFIRM");
            BuyConfirm.instance.setData(storeId);
		}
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
