/*
 * Presents one purchase pack from Conf.pay and grants its contents when the pay button is pressed.
 * setData stores the id and sets the price, bonus, badge and icon visuals. evt_do_pay re-reads the
 * same config by that id, credits diamonds or gold to UserData, then refreshes UIStatus. Press and
 * release scale the card as touch feedback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using entity;
using libs.core;
using UnityEngine.EventSystems;

public class PayItem : MonoBehaviour,IPointerDownHandler,IPointerUpHandler {

    public Button __btn_pay;
    public Text __txt_pay;
    public Image __img_recommend;
    public Image __img_firstdouble;
    public Image __img_timelimit;
    public Image __img_icon1;
    public Image __img_icon2;
    public Image __img_icon3;
    public Image __img_icon4;
    public Text __txt_price1;
    public Text __txt_price2;
    public Image __img_attach;
    public GameObject __go_tips;

    public RectTransform __rect_content;

    //data
    private int id;

    public void setData(int _id)
    {
        id = _id;
        PayVo paymoney = Conf.pay(id);
        __txt_price1.text = paymoney.getPrice.ToString();
        // The bonus tag and its "+n" text appear only for a positive giveNum; otherwise the text
        // is cleared.
        if (paymoney.giveNum > 0)
        {
            __img_attach.gameObject.SetActive(true);
            __txt_price2.text = "+" + paymoney.giveNum;
        }
        else
        {
            __img_attach.gameObject.SetActive(false);
            __txt_price2.text = string.Empty;
        }

        // The badge container shows if any flag is set. Each badge is then reset and enabled on
        // its own, so several can show together.
        if (paymoney.isRecommend > 0 || paymoney.firstDouble > 0 || paymoney.isLimit > 0)
        {
            __go_tips.SetActive(true);

            __img_recommend.gameObject.SetActive(false);
            __img_firstdouble.gameObject.SetActive(false);
            __img_timelimit.gameObject.SetActive(false);
            if (paymoney.isRecommend > 0)
                __img_recommend.gameObject.SetActive(true);
            if (paymoney.firstDouble > 0)
                __img_firstdouble.gameObject.SetActive(true);
            if (paymoney.isLimit > 0)
                __img_timelimit.gameObject.SetActive(true);
        }
        else
        {
            __go_tips.SetActive(false);
        }

        //icon
        __img_icon1.gameObject.SetActive(false);
        __img_icon2.gameObject.SetActive(false);
        __img_icon3.gameObject.SetActive(false);
        __img_icon4.gameObject.SetActive(false);
        // Exactly one icon shows when its name matches one of these four strings; any other name
        // leaves all four hidden.
        if (paymoney.icon.Equals("zuanshishouchong"))
            __img_icon1.gameObject.SetActive(true);
        else if (paymoney.icon.Equals("zuanshida"))
            __img_icon2.gameObject.SetActive(true);
        else if (paymoney.icon.Equals("zuanshi2"))
            __img_icon3.gameObject.SetActive(true);
        else if (paymoney.icon.Equals("zuanshi3"))
            __img_icon4.gameObject.SetActive(true);

        // The handler is registered here, so it is bound once the card has an id.
        Util.o(__btn_pay).press(evt_do_pay);
        // The button shows money, while getPrice is the amount credited.
        __txt_pay.text = paymoney.money.ToString();
    }

    private void evt_do_pay(GameObject go, string args)
    {
        PayVo temp = Conf.pay(id);
        // getPriceType 2 credits diamonds and 3 credits gold; any other type credits nothing here.
        if (temp.getPrice > 0)
        {
            if (temp.getPriceType == 2)
            { //2:black diamond
                UserData.instance.addDiamond(temp.getPrice);
            }
            else if (temp.getPriceType == 3)
            {
                UserData.instance.addGold(temp.getPrice);
            }
        }
        if (temp.giveNum > 0)
        {
            // giveType 0 follows getPriceType, while 2 and 3 name diamonds or gold directly.
            if (temp.giveType == 0)
            { //0:same
                if (temp.getPriceType == 2)
                { //2 black diamond
                    UserData.instance.addDiamond(temp.giveNum);
                }
                else if (temp.getPriceType == 3)
                {
                    UserData.instance.addGold(temp.giveNum);
                }
            }
            else if (temp.giveType == 2)
            {
                UserData.instance.addDiamond(temp.giveNum);
            }
            else if (temp.giveType == 3)
            {
                UserData.instance.addGold(temp.giveNum);
            }
        }

        // Gold of 50 per unit of getPrice is added on every press, whatever the type. For example,
        // getPrice 60 of type 2 plus giveNum 6 of type 0 yields 66 diamonds and 3000 gold.
        UserData.instance.addGold(temp.getPrice * 50);

        // Redraws the status bar so the new balances show.
        UIStatus.instance.update();
    }

    #region 点击按钮震动
    public void OnPointerDown(PointerEventData data)
    {
        // Shrinks the card to 95% over 0.3 s on press; OnPointerUp restores full size.
        __rect_content.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 0.3f);
    }
    public void OnPointerUp(PointerEventData data)
    {
        __rect_content.DOScale(new Vector3(1, 1, 1), 0.3f);
    }
    #endregion

}
