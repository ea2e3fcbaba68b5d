/*
 * Shop dialog that lists store entries for one tab as a horizontal strip of ShopItem clones. Awake
 * attaches TabItem components to the toggles, whose callbacks call select. Selecting a tab, or
 * re-enabling the dialog, rebuilds the strip: old children are destroyed, matching entries are
 * filtered, sold-out ones are placed last, and each clone is laid out by index. Update then shows
 * or hides clones by whether they lie within the scroll view's width.
 */
using libs.util;
using System.Collections.Generic;
using DG.Tweening;
using libs.core;
using entity;
using UnityEngine;
using UnityEngine.UI;

public partial class Shop : UIDialogBase {
    public static Shop instance = null;
    public GameObject __go_scroll;
    public GameObject __go_content;
    public GameObject __go_item;
    public GameObject __go_loading;
    public Transform __tr_toggle_group;
    public Image[] __img_cloud;
    private RectTransform rectTransform;
    private float updateDelay = 0f;
    public int focusLabelId = 1;
    /// <summary>
    /// Holds the clones built for the current tab so Update can cull them; it is cleared and
    /// refilled on each rebuild.
    /// </summary>
    public List<GameObject> elemList = new List<GameObject>();


    void Awake()
    {
        instance = this;
        Util.o(__btn_close).press(evt_hide_window, "UI_DIALOG_SHOP");
        rectTransform = __go_scroll.GetComponent<RectTransform>();
        Toggle[] toggles = __tr_toggle_group.GetComponentsInChildren<Toggle>();
        for (int i = 0; i < toggles.Length; i++)
        {
            TabItem tab = toggles[i].gameObject.AddComponent<TabItem>();
            // Tab indexes are 1-based so they line up with focusLabelId and the store entries'
            // lableId.
            tab.index = i + 1;
            tab.selectCallback = select;
            if (tab.index == focusLabelId)
            {
                tab.selected();
            }
        }
        cloudTween();
    }
    /// <summary>
    /// Each time the dialog is shown, the last focused tab is rebuilt, so its items reflect current
    /// ownership.
    /// </summary>
    void OnEnable()
    {
        this.select(focusLabelId);
    }
    void select(int labelId)
    {
        __go_content.SetActive(false);
        __go_loading.SetActive(true);
        toggle_disable(labelId);
    }
    void Update()
    {
        if (updateDelay > 0.1f)
        {
            updateDelay = 0f;
            for (int i = 0; i < elemList.Count; i++)
            {
                // Every 0.1 seconds, each clone's position is turned into the scroll rect's local
                // space. It stays active only while |x| is less than the rect width. Example:
                // width 800 and local x 900 give hidden.
                bool inView = Mathf.Abs(rectTransform.InverseTransformPoint(elemList[i].transform.position).x) < rectTransform.rect.width;
                if (inView != elemList[i].activeSelf)
                {
                    elemList[i].SetActive(inView);

                }
            }
        }
        updateDelay += Time.deltaTime;
    }
    private void evt_hide_window(GameObject go, string args)
    {
        __go_content.SetActive(false);
        this.evt_hide_dialog(go, args);
    }

    private void toggle_disable(int labelId)
    {
        focusLabelId = labelId;
        Dictionary<int, StoreVo> dic = BaseEntity<StoreVo>.list;
        elemList.Clear();
        // Existing clones are destroyed before rebuilding. Destroy only takes effect at frame end,
        // so the child count stays stable during this loop.
        for (int i = 0; i < __go_content.transform.childCount; i++)
            GameObject.Destroy(__go_content.transform.GetChild(i).gameObject);

        Dictionary<int, StoreVo> entries = new Dictionary<int, StoreVo>();
        Dictionary<int, StoreVo> soldOut = new Dictionary<int, StoreVo>();

        foreach (int i in dic.Keys)
        {
            // Only entries for the focused tab with a positive typeId are listed. Types 7 and 8
            // count as sold out once one is owned, and type 6 counts as sold out at 5 pets.
            if (focusLabelId == dic[i].lableId && dic[i].typeId > 0)
            {
                bool atLimit = false;
                if (dic[i].typeId == 7 || dic[i].typeId == 8)
                {
                    if (UserData.instance.buildNum(dic[i].itemId) > 0)
                    {
                        atLimit = true;
                    }
                }
                if (dic[i].typeId == 6 && UserData.instance.petNum(dic[i].itemId) >= 5)
                {
                    atLimit = true;
                }
                if (atLimit)
                {
                    soldOut.Add(i, dic[i]);
                }
                else
                {
                    entries.Add(i, dic[i]);
                }
            }
        }
        // Sold-out entries are added to entries after all available ones.
        foreach (int i in soldOut.Keys)
        {
            entries.Add(i, soldOut[i]);
        }
        Debug.Log("data.Count: " + entries.Count);
        float itemWidth = __go_item.GetComponent<RectTransform>().rect.width;
        // The content width is item width × entry count, so the scroll range fits the strip
        // exactly. For example, 10 items at 200 give 2000.
        __go_content.GetComponent<RectTransform>().sizeDelta = new Vector2(itemWidth * entries.Count, 0);
        int ix = 0;
        foreach (int i in entries.Keys)
        {
            GameObject go = GameObject.Instantiate(__go_item);
            go.name = i.ToString();
            go.GetComponent<ShopItem>().setData(i);
            go.transform.SetParent(__go_content.transform);
            go.transform.localPosition = new Vector3(itemWidth * ix, 0, 0);
            go.transform.localScale = __go_item.transform.localScale;
            ix++;
            elemList.Add(go);
        }
        __go_loading.SetActive(false);
        __go_content.SetActive(true);
    }

    void cloudTween()
    {
        for (int i = 0; i < __img_cloud.Length; i++)
        {
            RectTransform cloud = __img_cloud[i].GetComponent<RectTransform>();
            // Each cloud drifts 40 units right and back with a yoyo. The duration is 4 + index
            // seconds, so the clouds stay out of phase.
            cloud.DOAnchorPos(cloud.anchoredPosition + new Vector2(40f, 0f), 4f + i).SetEase(Ease.Linear).SetLoops(9999, LoopType.Yoyo);
        }
    }
}
