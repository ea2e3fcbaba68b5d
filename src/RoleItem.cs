/*
 * Builds one tile in a role list and manages its highlight, lock and press states. setData reads
 * the role's config, collects its non-zero bonuses in a fixed order and shows at most the first
 * two, with a fallback text when there are none. The parent list drives setActive, unActive,
 * setlock and unlock. A pointer press shrinks the tile, and release restores it and forwards the
 * id to the Role dialog only when the player owns that role.
 */
using libs.util;
using System.Collections.Generic;
using DG.Tweening;
using entity;
using dialog;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using common;

public class RoleItem : MonoBehaviour,IPointerDownHandler,IPointerUpHandler
{
    public Text __txt_name;
    public Text __txt_args1;
    public Text __txt_args2;
    public Image __img_icon;
    public Image __img_active_bg;
    public Image __img_normal_bg;
    public Image __img_lock;
    public Image __img_selected;
    public Image __img_mask;
    public Transform __tran_pro1;
    public Transform __tran_pro2;
    public RectTransform __rect_content;
    /// <summary>
    /// Set by setData; setActive and OnPointerUp reuse it, so setData must run before either.
    /// </summary>
    private int id;
    public void setData(int _id)
    {
        id = _id;
        RoleVo vo = Conf.role(id);
        __txt_name.text = vo.name;

        // Each entry is (label, (icon child name, percent)). The bonuses are checked in a fixed
        // order (task exp, task gold, sell exp, sell gold, yield exp, yield time) and only values
        // above zero are kept, so list position decides which two slots a bonus lands in.
        List<KeyValuePair<string, KeyValuePair<string, int>>> pList = new List<KeyValuePair<string, KeyValuePair<string, int>>>();
        if (Conf.role(id).taskExp > 0)
            pList.Add(new KeyValuePair<string, KeyValuePair<string, int>>("任务经验", new KeyValuePair<string, int>("expIcon", Conf.role(id).taskExp)));
        if (Conf.role(id).taskGold > 0)
            pList.Add(new KeyValuePair<string, KeyValuePair<string, int>>("任务金币", new KeyValuePair<string, int>("goldIcon", Conf.role(id).taskGold)));
        if (Conf.role(id).sellExp > 0)
            pList.Add(new KeyValuePair<string, KeyValuePair<string, int>>("售卖经验", new KeyValuePair<string, int>("expIcon", Conf.role(id).sellExp)));
        if (Conf.role(id).sellGold > 0)
            pList.Add(new KeyValuePair<string, KeyValuePair<string, int>>("售卖金币", new KeyValuePair<string, int>("sellIcon", Conf.role(id).sellGold)));
        if (Conf.role(id).yieldExp > 0)
            pList.Add(new KeyValuePair<string, KeyValuePair<string, int>>("生产经验", new KeyValuePair<string, int>("expIcon", Conf.role(id).yieldExp)));
        if (Conf.role(id).yieldTime > 0)
            pList.Add(new KeyValuePair<string, KeyValuePair<string, int>>("生产时间", new KeyValuePair<string, int>("timeIcon", Conf.role(id).yieldTime)));
        
        // Both slots start as the no-bonus text and are only overwritten when the list has enough
        // entries. For example, one bonus leaves slot two on the fallback.
        __txt_args1.text = "无加成";
        __txt_args2.text = "无加成";
        // Example: taskExp 10 and sellGold 5 give slot one "label+10%" with the expIcon child
        // shown, and slot two "label+5%" with sellIcon shown. Any entries past the second are
        // never displayed.
        if (pList.Count > 0)
        {
            // The icon name stored in the entry is also the name of a child under the slot
            // transform, and that child is switched on here.
            __tran_pro1.FindChild(pList[0].Value.Key).gameObject.SetActive(true);
            __txt_args1.text = pList[0].Key + "+" + pList[0].Value.Value + "%";
            if (pList.Count > 1)
            {
                __tran_pro2.FindChild(pList[1].Value.Key).gameObject.SetActive(true);
                __txt_args2.text = pList[1].Key + "+" + pList[1].Value.Value + "%";
            }
        }


        Atlas.setName(__img_icon, vo.icon, 140);
    }
    /// <summary>
    /// Besides swapping the backgrounds, this writes the avatar choice into UserData, so calling it
    /// is a real selection and not only a visual one.
    /// </summary>
    public void setActive()
    {
        __img_active_bg.gameObject.SetActive(true);
        __img_selected.gameObject.SetActive(true);
        __img_normal_bg.gameObject.SetActive(false);
        UserData.instance.changeAvatar(id);
    }
    public void unActive()
    {
        __img_active_bg.gameObject.SetActive(false);
        __img_selected.gameObject.SetActive(false);
        __img_normal_bg.gameObject.SetActive(true);
    }
    public void setlock()
    {
        __img_lock.gameObject.SetActive(true);
        __img_mask.gameObject.SetActive(true);
    }
    public void unlock()
    {
        __img_lock.gameObject.SetActive(false);
        __img_mask.gameObject.SetActive(false);
    }
    public void OnPointerDown(PointerEventData data)
    {
        __rect_content.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 0.3f);
    }
    public void OnPointerUp(PointerEventData data)
    {
        // Only roles present in the player's ROLE table can be selected; releasing on a locked
        // role just restores the scale.
        if (UserData.instance.ROLE.ContainsKey(id))
        {
            dialog.Role.instance.select(id);

        }
        __rect_content.DOScale(new Vector3(1f, 1f, 1f), 0.3f);
    }
}
