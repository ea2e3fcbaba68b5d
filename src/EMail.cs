/*
 * Shows the player's mail as a scrolling list of EMailItem rows, plus a detail view for a single
 * mail. Opening the dialog sends request 1004 with typeId 2, and the reply rebuilds the rows from
 * the template, keyed by mail id in elemList. Clicking a row calls detail, which swaps to the
 * content view and reads the title, text and attachments back from that row. The back button swaps
 * back and reloads, and Update hides rows well outside the scroll area every 0.1 s.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using libs.util;

public class EMail : UIDialogBase
{

    public static EMail instance = null;
    public GameObject __go_scroll;
    public GameObject __go_content;
    public GameObject __go_item;
    public GameObject __go_loading;

    public Text __txt_empty;

    public GameObject __go_mail_list;
    public GameObject __go_mail_content;
    public GameObject[] __go_items;
    public Button __btn_back; 
    public Text __txt_title;
    public Text __txt_content;
    public Button __btn_give;

    private RectTransform rectTransform;
    private float updateDelay;
    /// <summary>
    /// Maps mail id to its row. It is rebuilt on each reply and read by detail and by the culling
    /// pass.
    /// </summary>
    private Dictionary<string, EMailItem> elemList = new Dictionary<string, EMailItem>();

    private int typeId = 2;

    void Awake()
    {
        instance = this;

        Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_EMAIL");
        Util.o(__btn_back).press(evt_hide_content);

        rectTransform = __go_scroll.GetComponent<RectTransform>();
    }

    void Update()
    {
        // A row stays active only while its vertical distance from the scroll area's pivot is less
        // than the area's height. With a 600-tall area, a row at local y -750 is turned off and
        // comes back once scrolled within 600.
        if (updateDelay > 0.1f)
        {
            updateDelay = 0;
            foreach (string key in elemList.Keys)
            {
                bool isVisible = Mathf.Abs(rectTransform.InverseTransformPoint(elemList[key].transform.position).y) < rectTransform.rect.height;
                if (isVisible != elemList[key].gameObject.activeSelf)
                {
                    elemList[key].gameObject.SetActive(isVisible);
                }
            }
        }
        updateDelay += Time.deltaTime;
    }

    void OnEnable()
    {
        // The list stays hidden behind the loading indicator until the reply to display arrives.
        __go_content.SetActive(false);
        __go_loading.SetActive(true);
        display();
    }

    private void evt_hide_content(GameObject go, string args)
    {
        __go_mail_list.SetActive(true);
        __go_mail_content.SetActive(false);
        display();
    }

    public void detail(string id)
    {
        __go_mail_list.SetActive(false);
        __go_mail_content.SetActive(true);
        __txt_title.text = elemList[id].title;
        __txt_content.text = elemList[id].content;

        for(int i=0; i<__go_items.Length; i++)
        {
            __go_items[i].SetActive(false);
        }

        // index advances for every attachment key, but only gold fills its slot. With attachments
        // {item, gold:500}, slot 0 stays hidden, slot 1 shows 500, and the give button appears
        // because index ends at 2.
        int index = 0;
        foreach (string key in elemList[id].attach.Inst_Object.Keys)
        {
            if (key.Equals("gold"))
            {
                __go_items[index].SetActive(true);
                Image icon = __go_items[index].transform.FindChild("icon").GetComponent<Image>();
                common.Atlas.setName(icon, "Icon_gold", 80);
                
                Text num = __go_items[index].transform.FindChild("numbg/num").GetComponent<Text>();
                num.text = elemList[id].attach[key].ToString();
            }
            
            index++;
        }
        if (index > 0)
        {
            __btn_give.gameObject.SetActive(true);
        }
        else
        {
            __btn_give.gameObject.SetActive(false);
        }
    }

    private void display()
    {
        Recv.send(1004, "{\"typeId\":\"" + typeId + "\"}", (string[] res) =>
        {
            for (int i = 0; i < res.Length; i++)
            {
                Parse parse = libs.util.Json.parse(res[i]);
                if (parse.op.Equals("1004"))
                {
                    LitJson.JsonData data = parse.msg;
                    //先清理之前的记录
                    for (int j = 0; j < __go_content.transform.childCount; j++)
                    {
                        Destroy(__go_content.transform.GetChild(j).gameObject);
                    }
                    elemList.Clear();
                    if(data.IsObject){
                        __txt_empty.gameObject.SetActive(false);
                        float height = __go_item.GetComponent<RectTransform>().rect.height;
                        // Content height is one row height per mail: 3 mails of height 120 give
                        // 360, with rows at y 0, -120 and -240.
                        __go_content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, height * data.Count);
                        int row = 0;
                        foreach (string key in data.Inst_Object.Keys)
                        {
                            GameObject o = GameObject.Instantiate(__go_item);
                            o.SetActive(true);
                            o.name = key;
                            EMailItem item = o.GetComponent<EMailItem>();
                            item.setData(key, data[key]);
                            o.transform.SetParent(__go_content.transform);
                            o.transform.localPosition = new Vector3(0, row * height * -1, 0);
                            o.transform.localScale = __go_item.transform.localScale;
                            row++;

                            elemList.Add(key, item);
                        }
                    }else{
                        __txt_empty.gameObject.SetActive(true);
                    }
                    // Only the first 1004 reply is used.
                    break;
                }
            }
            // Loading is dismissed after the loop even when no 1004 reply was among the responses.
            __go_content.SetActive(true);
            __go_loading.SetActive(false);
        });
    }
    

}
