/*
 * Runs the lottery dialog: a row of label tabs, a scrolling preview of the focused label's prizes,
 * and draws of one or ten. On first enable, init builds the tabs from every LotlabelVo and calls
 * display. display sets focusId, refreshes the countdown and luck bar, and rebuilds the prize row.
 * A draw goes through begin, which checks and deducts the price, picks prizes by odds, advances
 * the label's luck counter, shows the results with tweens and credits them. Reward tiles stay in
 * dust under the mask until the submit button clears them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using libs.core;
using entity;

public class Lottery : UIDialogBase
{   
	public static Lottery instance;	
	public Button __btn_submit1;
	public Button __btn_submit2;
	public Text __txt_price1;
	public Text __txt_price2;	
	public Image __img_price1;
	public Image __img_price2;
	public Text __txt_luck;
	public Image __img_luck_slider;
	public Text __txt_cdtime;
	public GameObject __go_scroll;
	public GameObject __go_content;
	public GameObject __go_item;
	public GameObject __go_loading;
	public GameObject[] __go_label;
    public Transform __tran_content;
    public GameObject __go_mask;
    public GameObject __go_rewitem;

    public Button __btn_submit;

    /// <summary>
    /// RectTransform of the scroll view; Update uses it to decide which prize items are within
    /// view.
    /// </summary>
    private RectTransform rectTransform;
    /// <summary>
    /// Target local positions for up to ten reward tiles in a ten-draw: two rows of five, 150
    /// apart.
    /// </summary>
    private Dictionary<int,Vector3> pos = new Dictionary<int,Vector3>();
    
    /// <summary>
    /// Label id whose prizes, prices, countdown and luck are shown and used for draws.
    /// </summary>
    private int focusId;
    /// <summary>
    /// Seconds accumulated since Update last ran its visibility pass.
    /// </summary>
    private float updateDelay;
    /// <summary>
    /// Prize preview objects built by display; cleared and rebuilt on each label switch.
    /// </summary>
    List<GameObject> elemList = new List<GameObject>();
    /// <summary>
    /// Reward tiles created by begin and destroyed by evt_close_res.
    /// </summary>
    List<GameObject> dust = new List<GameObject>();

    private void Awake()
    {
        instance = this;
        Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_LOTTERY");
        // The argument string is the draw count, which evt_submit parses and passes to begin.
        Util.o(__btn_submit1).press(evt_submit, "1");
        Util.o(__btn_submit2).press(evt_submit, "10");
        Util.o(__btn_submit).press(evt_close_res);

        rectTransform = __go_scroll.GetComponent<RectTransform>();

        pos.Add(0, new Vector3(-300, 150, -1));
        pos.Add(1, new Vector3(-150, 150, -1));
        pos.Add(2, new Vector3(0, 150, -1));
        pos.Add(3, new Vector3(150, 150, -1));
        pos.Add(4, new Vector3(300, 150, -1));

        pos.Add(5, new Vector3(-300, -20, -1));
        pos.Add(6, new Vector3(-150, -20, -1));
        pos.Add(7, new Vector3(0, -20, -1));
        pos.Add(8, new Vector3(150, -20, -1));
        pos.Add(9, new Vector3(300, -20, -1));


    }

    void OnEnable()
    {
        // An active loading object means the dialog has not been initialized yet. init hides it,
        // so later enables just show the existing content again.
        if (__go_loading.activeSelf)
        {            
            __go_content.SetActive(false);
            init();
        }
        else
        {
            __go_content.SetActive(true);
        }
    }

    private void Update()
    {
        // Visibility is rechecked only once more than 0.1 seconds have accumulated, not on every
        // frame.
        if (updateDelay > 0.1f)
        {
            updateDelay = 0;
            for (int i = 0; i < elemList.Count; i++)
            {
                // An item stays active while its x offset in the scroll rect's local space is
                // smaller than the rect's width. With a width of 600, an item at x 700 is
                // deactivated and one at x -500 is shown.
                bool show = Mathf.Abs(rectTransform.InverseTransformPoint(elemList[i].transform.position).x) <
                        rectTransform.rect.width;

                if (show != elemList[i].activeSelf)
                {
                    elemList[i].SetActive(show);
                }
            }
        }

        updateDelay += Time.deltaTime;
    }

    public void update()
    {
        // The countdown is etime minus the difference between Util.dt2time() and the label's
        // parsed otime. With etime 3600 and a difference of 600, sec2cd gets 3000.
        int openTime = Util.str2time(Conf.lotlabel(focusId).otime);
        int secondsLeft = Conf.lotlabel(focusId).etime - (Util.dt2time() - openTime);
        __txt_cdtime.text = Util.sec2cd(secondsLeft);
        int luck = 0;
        // A label with no luck entry yet shows zero. Luck 30 with luckTotal 100 shows "30/100" and
        // fills the slider to 0.3.
        if (UserData.instance.lotteryLuck.ContainsKey(focusId))
        {
            luck = UserData.instance.lotteryLuck[focusId];
        }
        __txt_luck.text = luck + "/" + Conf.lotlabel(focusId).luckTotal;
        __img_luck_slider.fillAmount = (float)luck / Conf.lotlabel(focusId).luckTotal;
    }

    private void evt_select_label(GameObject go, string args)
    {
        display(int.Parse(args));
    }

    private void evt_submit(GameObject go, string args)
    {
        begin(focusId, int.Parse(args));
    }

    private void evt_close_res(GameObject go, string args)
    {      
        // Clears the last draw's tiles and hides the mask and close button, so the next draw
        // starts from an empty result area.
        for (int i = 0; i < dust.Count; i++)
        {
            Destroy(dust[i]);
        }
        dust.Clear();
        __go_mask.SetActive(false);
        __btn_submit.gameObject.SetActive(false);
               
    }

    private void init()
    {
        __go_loading.SetActive(false);
        for (int i = 0; i < __go_label.Length; i++)
        {
            __go_label[i].SetActive(false);
        }

        int index = 0;
        // Creates one tab per LotlabelVo in the order of the list's keys, so __go_label needs at
        // least as many entries. The first key becomes the initial focus.
        foreach(int labelId in BaseEntity<LotlabelVo>.list.Keys)
        {
            LotlabelVo vo = BaseEntity<LotlabelVo>.list[labelId];
            __go_label[index].SetActive(true);
            Util.o(__go_label[index].GetComponent<Button>()).press(evt_select_label, labelId.ToString());
            Text title = __go_label[index].transform.FindChild("txt").GetComponent<Text>();
            title.text = vo.name;            
            if (index == 0)
            {
                focusId = labelId;
            }
            index++;
        }
        display(focusId);
    }

    void display(int showId)
    {
        focusId = showId;
        update();
        __txt_price1.text = Conf.lotlabel(focusId).price.ToString();
        __txt_price2.text = Conf.lotlabel(focusId).numPrice.ToString();

        common.Atlas.setName(__img_price1, Tools.getPriceIcon(Conf.lotlabel(focusId).priceType));
        common.Atlas.setName(__img_price2, Tools.getPriceIcon(Conf.lotlabel(focusId).numPriceType));

        // Drops the old previews and destroys the content's children. Unity's Destroy takes effect
        // at the end of the frame, so the loop's childCount still counts only the old children.
        elemList.Clear();

        for (int i = 0; i < __go_content.transform.childCount; i++)
        {
            Destroy(__go_content.transform.GetChild(i).gameObject);
        }
        Dictionary<int, LotteryVo> data = new Dictionary<int, LotteryVo>();
        foreach(int lotteryId in BaseEntity<LotteryVo>.list.Keys)
        {
            LotteryVo vo = BaseEntity<LotteryVo>.list[lotteryId];
            if (vo.labelId == showId)
            {
                data.Add(lotteryId, vo);
            }
        }
        Debug.Log("data.Count: " + data.Count);
        // Items are placed one template width apart. With a width of 160, the third item (j = 2)
        // sits at x 320, and the content is sized to width times count.
        float w = __go_item.GetComponent<RectTransform>().rect.width;
        __go_content.GetComponent<RectTransform>().sizeDelta = new Vector2(w * data.Count, 0);
        int j = 0;
        foreach (int lotteryId in data.Keys)
        {
            
            GameObject go = GameObject.Instantiate(__go_item);
            go.name = lotteryId.ToString();
            go.GetComponent<LotteryItem>().setData(lotteryId);
            go.transform.SetParent(__go_content.transform);
            go.transform.localPosition = new Vector3(w * j, 0, 0);
            go.transform.localScale = __go_item.transform.localScale;
            j++;
            elemList.Add(go);
        }
        __go_loading.SetActive(false);
        __go_content.SetActive(true);
    }

    /// <summary>
    /// num is 1 or 10: a single draw uses price and priceType, a ten-draw uses numPrice and
    /// numPriceType. Types 2, 3 and 4 are checked against diamonds, gold and good; a shortfall
    /// shows a tip and returns before anything changes. Any other type, or any other num, passes
    /// with no check and no charge. evt_submit passes focusId as labelId, so both name the same
    /// label.
    /// </summary>
    private void begin(int labelId, int num)
    {
        //检查消费

        if (num == 1)
        { 
            if(Conf.lotlabel(focusId).priceType == 2 && UserData.instance.diamond < Conf.lotlabel(focusId).price)
            {
                UIDialog.instance.tips("您的钻石不足");
                return;
            }
            else if (Conf.lotlabel(focusId).priceType == 3 && UserData.instance.gold < Conf.lotlabel(focusId).price)
            {
                UIDialog.instance.tips("您的金币不足");
                return;
            }
            else if (Conf.lotlabel(focusId).priceType == 4 && UserData.instance.good < Conf.lotlabel(focusId).price)
            {
                UIDialog.instance.tips("您的赞数不足");
                return;
            }
        }
        else if(num==10)
        {
            if(Conf.lotlabel(focusId).numPriceType == 2 && UserData.instance.diamond < Conf.lotlabel(focusId).numPrice)
            {
                UIDialog.instance.tips("您的钻石不足");
                return;
            }
            else if (Conf.lotlabel(focusId).numPriceType == 3 && UserData.instance.gold < Conf.lotlabel(focusId).numPrice)
            {
                UIDialog.instance.tips("您的金币不足");
                return;
            }
            else if (Conf.lotlabel(focusId).numPriceType == 4 && UserData.instance.good < Conf.lotlabel(focusId).numPrice)
            {
                UIDialog.instance.tips("您的赞数不足");
                return;
            }
        }

        //开始消费
        if(num==1)
        {
            if (Conf.lotlabel(focusId).priceType == 2)
            {
               UserData.instance.addDiamond(Conf.lotlabel(focusId).price*-1);
            }
            else if (Conf.lotlabel(focusId).priceType == 3)
            {
                UserData.instance.addGold(Conf.lotlabel(focusId).price * -1); 
            }
            else if (Conf.lotlabel(focusId).priceType == 4)
            {
                UserData.instance.addGood(Conf.lotlabel(focusId).price * -1); 
            }
        }
        else if (num == 10)
        {
            if (Conf.lotlabel(focusId).numPriceType == 2)
            {
                UserData.instance.addDiamond(Conf.lotlabel(focusId).numPrice * -1);
            }
            else if (Conf.lotlabel(focusId).numPriceType == 3)
            {
                UserData.instance.addGold(Conf.lotlabel(focusId).numPrice * -1); 
            }
            else if (Conf.lotlabel(focusId).numPriceType == 4)
            {
                UserData.instance.addGood(Conf.lotlabel(focusId).numPrice * -1); 
            }
        }

        //抽奖逻辑
        Dictionary<int, int> dict = new Dictionary<int, int>();
        // Maps each prize id under the label to its odds weight; Util.rands draws num results from
        // this map.
        int totalOdds = 0;
        foreach (int lotteryId in BaseEntity<LotteryVo>.list.Keys)
        {
            LotteryVo vo = BaseEntity<LotteryVo>.list[lotteryId];
            if (vo.labelId == labelId)
            {
                dict.Add(lotteryId, vo.odds);
                totalOdds += vo.odds;                
            }
        }
        List<int> resultList =  Util.rands(dict, num, false);

        // len is fixed here. The guaranteed-prize swap below adds one entry and removes one, so
        // the count stays len.
        int len = resultList.Count;


        bool bind = false;
        for (int j = 0; j < len; j++)
        {
            // Each result adds its luckodds to the label's luck. When the total reaches luckTotal,
            // luckTotal is subtracted, and the flag is set if the bind prize is not already among
            // the results. A label with no entry only gets the entry created, with no threshold
            // check. For example, luck 90, luckTotal 100 and luckodds 15 give 105, then 5, plus a
            // bind prize.
            if (UserData.instance.lotteryLuck.ContainsKey(focusId))
            {
                UserData.instance.lotteryLuck[focusId] += BaseEntity<LotteryVo>.list[resultList[j]].luckodds;
                //检查是否进入必中奖励

                if (UserData.instance.lotteryLuck[focusId] >= Conf.lotlabel(focusId).luckTotal)
                {
                    //重置luck并发放奖励
                    UserData.instance.lotteryLuck[focusId] -= Conf.lotlabel(focusId).luckTotal;
                    if(!resultList.Contains(Conf.lotlabel(focusId).bind))
                    {
                        Debug.Log("获得必中奖励");
                        bind = true;
                    }
                }
            }
            else
            {
                UserData.instance.lotteryLuck.Add(focusId, BaseEntity<LotteryVo>.list[resultList[j]].luckodds);
            }

        }
        // The bind prize is appended and index 0 removed, so it replaces the first result in both
        // the display and the credit loop.
        if(bind)
        {
            resultList.Add(Conf.lotlabel(focusId).bind);
            resultList.RemoveAt(0);
        }



        //显示界面
        if (len == 1)
        {
            // A single result grows from 0.1 scale at the centre, and the end of its tween shows
            // the close button.
            GameObject go = Instantiate(__go_rewitem);
            go.SetActive(true);
            go.transform.SetParent(__tran_content);
            go.transform.localScale = new Vector3(0.1f, 0.1f, 0);
            go.transform.localPosition = new Vector3(0f, 0f, -1f);

            //tween 
            go.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.OutBounce).OnComplete(()=>
            {
                evt_show_8();
            });

            LotteryVo vo = Conf.lottery(resultList[0]);

            Image icon = go.GetComponent<Image>();
            Text num_text = go.transform.FindChild("Num").GetComponent<Text>();
            num_text.text = "x" + vo.itemNum;
            Text name_text = go.transform.FindChild("Name").GetComponent<Text>();
            name_text.text = vo.itemName;

            common.Atlas.setName(icon, getIcon(vo), 120);
            dust.Add(go);


        }
        else 
        {
            // Each tile starts at scale zero at (0, 200) and moves to pos[i] after a delay of i ×
            // 0.3 seconds, so len must not exceed the ten slots in pos. Only the last tile's scale
            // tween shows the close button. With ten draws that tween starts at 2.7 s and ends at
            // 3.2 s.
            for (int i = 0; i < len; i++)
            {
                GameObject go = Instantiate(__go_rewitem);
                go.SetActive(true);
                go.transform.SetParent(__tran_content);
                go.transform.localScale = new Vector3(0f, 0f, 0f);
                go.transform.localPosition = new Vector3(0f, 200f, 0f);

                //tween 
                go.transform.DOLocalMove(pos[i], 0.5f).SetDelay(i * 0.3f);
                if (i == len - 1)
                {
                    go.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetDelay(i * 0.3f).SetEase(Ease.OutBounce).OnComplete(() =>
                    {
                        evt_show_8();
                    });
                }
                else
                {
                    go.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetDelay(i * 0.3f).SetEase(Ease.OutBounce);
                }
                LotteryVo vo = Conf.lottery(resultList[i]);

                Image icon = go.GetComponent<Image>();
                Text num_text = go.transform.FindChild("Num").GetComponent<Text>();
                num_text.text = "x" + vo.itemNum;
                Text name_text = go.transform.FindChild("Name").GetComponent<Text>();
                name_text.text = vo.itemName;

                common.Atlas.setName(icon, getIcon(vo), 120);
                dust.Add(go);
            
            }
        }

        // Credits each result by typeId: 6 and 8 add items, 7 a boat, 5 a role, 4 good, 3 gold and
        // 2 diamonds. Other types give nothing. Crediting happens at once, while the tiles are
        // still animating.
        for (int i = 0; i < len; i++ )
        {
            LotteryVo vo = Conf.lottery(resultList[i]);
            if (vo.typeId == 8)
            {
                UserData.instance.addItem(vo.itemId, vo.itemNum);
            }
            if (vo.typeId == 7)
            {
                UIBoat.instance.addBoat(vo.itemId);
            }
            if (vo.typeId == 6)
            {
                UserData.instance.addItem(vo.itemId, vo.itemNum);
            }
            if (vo.typeId == 5)
            {
                UserData.instance.addRole(vo.itemId);
            }
            if (vo.typeId == 4)
            {
                UserData.instance.addGood(vo.itemNum);
            }
            if (vo.typeId == 3)
            {
                UserData.instance.addGold(vo.itemNum);
            }
            if (vo.typeId == 2)
            {
                UserData.instance.addDiamond(vo.itemNum);
            }
 
        }

        // Hides the template, shows the mask over the dialog, and refreshes the status bar and
        // this dialog's luck and countdown.
        __go_rewitem.SetActive(false);
        __go_mask.SetActive(true);
        UIStatus.instance.update();
        update();
    }

    /// <summary>
    /// Maps a prize to its atlas sprite name. Diamonds and gold use fixed names; roles, items and
    /// boats take the icon from their config by itemId. Any other type, including 4, falls through
    /// with no name set. LotteryItem uses this too.
    /// </summary>
    public string getIcon(LotteryVo vo)
    {
        string icon = string.Empty;
        switch (vo.typeId)
        {
            case 2:
        icon = "Icon_diamond";
        break;
            case 3:
        icon = "Icon_gold";
        break;
            case 5:
        icon = Conf.role(vo.itemId).icon;
        break;
            case 6:
        icon = Conf.item(vo.itemId).icon;
        break;
            case 7:
        icon = Conf.boat(vo.itemId).iconphoto;
        break;
            case 8:
        icon = Conf.item(vo.itemId).icon;
        break;
        }
        return icon;
    }

    /// <summary>
    /// Runs when the last reward tween finishes, so the results can be closed only after all of
    /// them are shown.
    /// </summary>
    private void evt_show_8()
    {
        __btn_submit.gameObject.SetActive(true);
    }

    private void evt_show_10()
    {

        __btn_submit.gameObject.SetActive(true);
    }
}
