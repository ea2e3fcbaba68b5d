/*
 * Confirms a purchase from either the store or the flea market, with a quantity picker for
 * stackable goods. One of the two setData overloads must run first. The store overload sets
 * BuyType 1 and reads price, currency and display from the store and role-price tables. The market
 * overload sets BuyType 2 with a listing id, a unit price and a stock cap. Holding add or reduce
 * raises a flag that Update uses to repeat the step ever faster, and evt_submit checks the balance
 * before passing the order to UserData or Market according to BuyType.
 */
using DG.Tweening;
using libs.util;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LitJson;

public class BuyConfirm : UIDialogBase
{
    public Image __img_icon;
    public Text __txt_price;
    public Text __txt_name;
    public Text __txt_num;
    public Button __btn_add;
    public Button __btn_reduce;
    public Button __btn_submit;
    public GameObject __go_item;
    public GameObject __go_role;
    public Text __txt_rolePrice;
    public Image __img_roleIcon;

    public GameObject __lbl_nickname;
    public Text __txt_nickname;

    private int itemId;
    /// <summary>
    /// Chosen quantity; every change clamps it to the range 1..total.
    /// </summary>
    private int itemNum;
    private int price;
    private int priceType;  //支付类型 2钻石 3金币
    private int storeId;
    private bool add;
    private bool reduce;
    /// <summary>
    /// Seconds accumulated since the last held repeat; Update compares it with step.
    /// </summary>
    private float updateDelay;
    /// <summary>
    /// Upper bound for itemNum: 99 for store goods, or the listing's stock for market goods.
    /// </summary>
    private int total = 99;
    /// <summary>
    /// Current repeat interval in seconds; each press or release resets it to 0.3, and it shrinks
    /// while a button is held.
    /// </summary>
    private float step = 0.3f;

    public static BuyConfirm instance = null;
    private int BuyType = 1;//1是商城 2是跳蚤市场
    /// <summary>
    /// Market listing id passed to Market.buy.
    /// </summary>
    int mid;
    void Awake()
    {
        instance = this;
        Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_BUY_CONFIRM");
        Util.o(__btn_submit).press(evt_submit);
        // The press changes the count once, and the held flag lets Update keep repeating until
        // onUp clears it.
        EventTriggerListener.Get(__btn_add.gameObject).onDown = (go) =>
        {
            itemNum = itemNum >= total ? total : itemNum + 1;
            add = true;
            updateDelay = 0;
            step = 0.3f;
        };
        EventTriggerListener.Get(__btn_add.gameObject).onUp = (go) =>
        {
            add = false;
            updateDelay = 0;
            step = 0.3f;
        };
        EventTriggerListener.Get(__btn_reduce.gameObject).onDown = (go) =>
        {
            itemNum = itemNum <= 1 ? 1 : itemNum - 1;
            reduce = true;
            updateDelay = 0;
            step = 0.3f;
        };
        EventTriggerListener.Get(__btn_reduce.gameObject).onUp = (go) =>
        {
            reduce = false;
            updateDelay = 0;
            step = 0.3f;
        };
    }

    /**
     * 提交订单
     */
    private void evt_submit(GameObject go, string args)
    {
        Sound.Play("ButtonOff");
        if (BuyType == 1)//商城购物
        {
            entity.StoreVo vo = Conf.store(storeId);

            // The guide is notified before the balance check, so this call happens even when the
            // purchase is refused.
            Guide.instance.ClickBuyItem();
            // Only gold (3) and diamond (2) prices are checked here; any other price type goes
            // straight to the purchase call.
            if (priceType == 3)
            {
                if (UserData.instance.gold < price)
                {
                    UIDialog.instance.tips("您的金币不足");
                    return;
                }
            }
            else if (priceType == 2)
            {
                if (UserData.instance.diamond < price)
                {
                    UIDialog.instance.tips("您的钻石不足");
                    return;
                }
            }

            // On success, roles and pets close the shop as well, while items close only this
            // dialog and leave the shop open.
            if (vo.typeId == 1)
            {
                if (UserData.instance.buyRole(price, priceType))
                {
                    UIDialog.instance.hide("UI_DIALOG_BUY_CONFIRM");
                    UIDialog.instance.hide("UI_DIALOG_SHOP");
                }
            }
            else if (vo.typeId == 3)
            {
                if (UserData.instance.buyItem(itemId, itemNum, price, priceType))
                {
                    UIDialog.instance.hide("UI_DIALOG_BUY_CONFIRM");
                }
            }
            else if (vo.typeId == 6)
            {
                if (UserData.instance.buyPet(vo.itemId, (int)price, priceType))
                {
                    UIDialog.instance.hide("UI_DIALOG_BUY_CONFIRM");
                    UIDialog.instance.hide("UI_DIALOG_SHOP");
                }
            }
        }
        else if (BuyType == 2)//跳蚤市场购物
        {
            // Market cost is the unit price times the quantity, e.g. 40 × 3 = 120 gold must be on
            // hand. This dialog stays open after the call.
            if (UserData.instance.gold < price * itemNum)
            {
                UIDialog.instance.tips("您的金币不足");
                return;
            }
            Market.instance.buy(mid, itemNum);
        }
    }

    void Update()
    {
        // Worked at 60 fps (about 0.0167 s a frame): step falls by 0.01 each frame while
        // updateDelay grows, so the first repeat lands about 12 frames after the press. step
        // reaches 0.03 after about 27 frames, and from then on a repeat comes every second or
        // third frame.
        if (updateDelay > step)
        {
            updateDelay = 0;
            if (add)
            {
                itemNum = itemNum >= total ? total : itemNum + 1;
            }
            if (reduce)
            {
                itemNum = itemNum <= 1 ? 1 : itemNum - 1;
            }
        }
        // Labels refresh only while a button is held. The press handler sets the flag, so its
        // change appears on the next frame.
        if (add || reduce)
        {
            step = step < 0.03f ? 0.03f : step - 0.01f;
            updateDelay += Time.deltaTime;
            __txt_num.text = itemNum.ToString();
            __txt_price.text = (itemNum * price).ToString();
        }
    }

    public void setData(int _mid, int itemId, int _price, int _total, string nickname)
    {
        // Market purchases are always paid in gold, and total caps the quantity at the listing's
        // stock.
        BuyType = 2;
        mid = _mid;
        price = _price;
        total = _total;
        priceType = 3;//跳蚤市场默认用金子购买
        __go_item.SetActive(true);
        __go_role.SetActive(false);
        __lbl_nickname.SetActive(true);
        __txt_nickname.text = nickname;
        // The itemId parameter is used here only to pick the icon and name.
        entity.ItemVo vo = Conf.item(itemId);
        common.Atlas.setName(__img_icon, vo.icon, 150);

        __txt_name.text = vo.name;
        itemNum = 1;
        __txt_num.text = itemNum.ToString();
        __txt_price.text = price.ToString();
    }
    /**
     * 设置商品数据
     */
    public void setData(int _storeId)
    {
        BuyType = 1;
        // Restores the store cap, because the market overload may have replaced it.
        total = 99;
        storeId = _storeId;
        __lbl_nickname.SetActive(false);
        __txt_nickname.text = string.Empty;
        entity.StoreVo vo = Conf.store(storeId);
        if (vo.typeId == 1 || vo.typeId == 6)
        {
            int petNum = UserData.instance.petNum(vo.itemId);
            if (petNum <= 0)
            {
                petNum = 1;
            }
            // Role and pet prices depend on how many the player owns. Store id 12 with 3 owned
            // reads role-price row 1203; with none owned, the count is raised to 1, giving row
            // 1201.
            int petId = vo.id * 100 + petNum;
            entity.RolepriceVo petVo = Conf.roleprice(petId);
            price = petVo.money;
        }
        else
        {
            price = vo.price;
        }
        priceType = vo.priceType;
        itemId = vo.itemId;
        itemNum = 1;//默认选择1个

        // Roles and pets show the role panel with a single price, and type 3 shows the item panel
        // with a quantity. Any other type leaves both panels as they were.
        if (vo.typeId == 1 || vo.typeId == 6)
        {
            __go_item.SetActive(false);
            __go_role.SetActive(true);
            entity.RoleVo role = Conf.role(itemId);
            common.Atlas.setName(__img_roleIcon, role.icon, 150);

            __txt_name.text = role.name;
            __txt_rolePrice.text = price.ToString();
        }
        else if (vo.typeId == 3)
        {
            __go_item.SetActive(true);
            __go_role.SetActive(false);
            entity.ItemVo item = Conf.item(itemId);
            common.Atlas.setName(__img_icon, item.icon, 100);

            __txt_name.text = item.name;
            __txt_num.text = itemNum.ToString();
            __txt_price.text = price.ToString();
        }
        Guide.instance.BuyItemConfirm();
    }
}
