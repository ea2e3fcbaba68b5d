/*
 * Dialog for selling a chosen quantity of one inventory item. setData loads the item's sell price
 * and owned count and resets the quantity to 1. Holding the add or reduce button steps the
 * quantity at once, and Update keeps stepping it faster while the button stays down, clamped to
 * 1..owned. Submit checks the count again, removes the items, adds gold and refreshes the status
 * bar.
 */
using libs.util;
using DG.Tweening;
using entity;
using UnityEngine;
using UnityEngine.UI;
using common;

public class SellConfirm : UIDialogBase
{
    public static SellConfirm instance;
    public Image __img_icon;
    public Text __txt_name;
    public Text __txt_sPrice;
    public Text __txt_total;
    public Text __txt_tPrice;
    public Button __btn_add;
    public Text __txt_num;
    public Button __btn_reduce;
    public Button __btn_submit;
    private int itemId;
    private int price;
    private int itemTotal;
    /// <summary>
    /// Held-button flags set by the pointer-down handlers and cleared on pointer-up; Update repeats
    /// the step only while one is true.
    /// </summary>
    private bool add;
    private bool reduce;
    /// <summary>
    /// updateDelay collects time since the last repeat and step is the current repeat interval.
    /// Both reset to 0 and 0.3 seconds on every press and release.
    /// </summary>
    private float updateDelay = 0f;
    private float step = 0.3f;
    private int itemNum = 1;
    void Awake()
    {
        instance = this;
        Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_SELL_CONFIRM");
        Util.o(__btn_submit).press(evt_submit);

        EventTriggerListener.Get(__btn_add.gameObject).onDown = delegate(GameObject go)
        {
            // The first step happens right on press, and the quantity never goes above the owned
            // count.
            itemNum = itemNum >= itemTotal ? itemTotal : itemNum + 1;
            add = true;
            updateDelay = 0f;
            step = 0.3f;
        };
        EventTriggerListener.Get(__btn_add.gameObject).onUp = delegate(GameObject go)
        {
            add = false;
            updateDelay = 0f;
            step = 0.3f;
        };

        EventTriggerListener.Get(__btn_reduce.gameObject).onDown = delegate(GameObject go)
        {
            itemNum = itemNum <= 1 ? 1 : itemNum - 1;
            reduce = true;
            updateDelay = 0f;
            step = 0.3f;
        };
        EventTriggerListener.Get(__btn_reduce.gameObject).onUp = delegate(GameObject go)
        {
            reduce = false;
            updateDelay = 0f;
            step = 0.3f;
        };
    }
    void Update()
    {
        // A repeat fires only once the collected time passes the current interval.
        if (updateDelay > step)
        {
            updateDelay = 0f;
            if (add)
            {
                itemNum = itemNum >= itemTotal ? itemTotal : itemNum + 1;
            }
            if (reduce)
            {
                itemNum = itemNum <= 1 ? 1 : itemNum - 1;
            }
        }
        if (add || reduce)
        {
            // The interval shrinks by 0.01 every frame while held and settles near 0.03 seconds.
            // For example, after 10 frames it is 0.2, so holding speeds up the count. The labels
            // refresh each held frame, showing price × quantity.
            step = step < 0.03f ? 0.03f : step - 0.01f;
            updateDelay += Time.deltaTime;
            __txt_num.text = itemNum.ToString();
            __txt_tPrice.text = (price * itemNum).ToString();
        }
    }
    public void setData(int _itemId)
    {
        itemId = _itemId;
        itemNum = 1;
        ItemVo vo = Conf.item(itemId);
        price = vo.sell;
        itemTotal = UserData.instance.itemNum(itemId);
        __txt_name.text = vo.name;
        __txt_sPrice.text = price.ToString();
        __txt_total.text = itemTotal.ToString();
        Atlas.setName(__img_icon, vo.icon,100);
        __txt_num.text = itemNum.ToString();
        __txt_tPrice.text = (price * itemNum).ToString();
    }
    private void evt_submit(GameObject go, string args)
    {
        // The owned count is read again at submit time because it may have changed since setData.
        if (itemNum > UserData.instance.itemNum(itemId))
        {
            UIDialog.instance.tips("数量错误");
            return;
        }
        // Stock is taken away as a negative add, and gold is credited as quantity × unit price.
        // For example, 4 items at 25 give 100.
        UserData.instance.addItem(itemId, itemNum * -1);
        UserData.instance.addGold(itemNum * price);
        UIDialog.instance.hide("UI_DIALOG_SELL_CONFIRM");
        UIStatus.instance.update();
    }

}
