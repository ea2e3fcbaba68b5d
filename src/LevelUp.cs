/*
 * Shows the level-up dialog and applies its rewards. setData reads the level's config and collects
 * up to five unlocks as name and icon pairs. It lays them out in the __go_item slots, then credits
 * gold, diamonds and item rewards to UserData.instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using entity;

public class LevelUp : UIDialogBase
{
    public static LevelUp instance = null;

    public RectTransform __rect_content;
    public GameObject[] __go_item;
    public Text __txt_title;
    public Text __txt_tips;
    public Image __img_title;

    List<KeyValuePair<string,string>> unlocks = new List<KeyValuePair<string,string>>();


	void Awake () {
        instance = this;
        Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_LEVELUP");
    }

    public void setData(int level)
    {
        __txt_title.text = "恭喜你等级提升到"+level+"!";
        __txt_tips.text = level+ "级开启新功能";
        LevelVo vo = Conf.level(level);
        __img_title.transform.DOShakeScale(1.5f, 1, 10, 90);
        // Entries are collected in a fixed order: build1, build2, then item1 to item3. An id of
        // zero or below means that field unlocks nothing.
        unlocks.Clear();
        if (vo.build1 > 0)
        {
            unlocks.Add(new KeyValuePair<string, string>(Conf.build(vo.build1).name, Conf.build(vo.build1).icon));
        }
        if (vo.build2 > 0)
        {
            unlocks.Add(new KeyValuePair<string, string>(Conf.build(vo.build2).name, Conf.build(vo.build2).icon));
        }
        if (vo.item1 > 0)
        {
            unlocks.Add(new KeyValuePair<string, string>(Conf.item(vo.item1).name, Conf.item(vo.item1).icon));
        }
        if (vo.item2 > 0)
        {
            unlocks.Add(new KeyValuePair<string, string>(Conf.item(vo.item2).name, Conf.item(vo.item2).icon));
        }
        if (vo.item3 > 0)
        {
            unlocks.Add(new KeyValuePair<string, string>(Conf.item(vo.item3).name, Conf.item(vo.item3).icon));
        }
        

        // Content width is 160 per entry, so three unlocks give 480 by 200. The loop walks five
        // slots, so __go_item needs at least five entries; slots past the entry count are hidden.
        __rect_content.sizeDelta = new Vector2(160 * unlocks.Count, 200);
        for (int i = 0; i < 5; i++)
        {
            if (i < unlocks.Count)
            {
                __go_item[i].SetActive(true);
                Image icon = __go_item[i].transform.FindChild("icon").GetComponent<Image>();
                Text title = __go_item[i].transform.FindChild("name").GetComponent<Text>();
                common.Atlas.setName(icon, unlocks[i].Value,70);
                title.text = unlocks[i].Key;
            }
            else
            {
                __go_item[i].SetActive(false);
            }
        }

        // Rewards are credited on every call, so calling setData again for the same level credits
        // them again.
        UserData.instance.addGold(vo.gold);
        UserData.instance.addDiamond(vo.diamond);

        Debug.Log("升级奖励  "+vo.reward);
        if(vo.reward != null){
           
            Debug.Log("升级奖励");
            for(int i =0;i<vo.reward.Length;i++){
                // Each reward entry is split on 'x' into an item id and a count, so "1001x5" adds
                // five of item 1001. int.Parse throws if either part is not a number.
                string[] reward = vo.reward[i].ToString().Split('x');
                int itemID = int.Parse(reward[0]);
                int num = int.Parse(reward[1]);
                UserData.instance.addItem(itemID, num);
            }
        }
       
    }
}
