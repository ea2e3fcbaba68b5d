/*
 * Message board for the player whose id is in Const.Session.viewId. Opening sends request 1004
 * with typeId 3 and that id, and the reply rebuilds the rows as GuestBookItem instances keyed by
 * message id. Posting sends 1006, and its reply reruns OnEnable to show loading and fetch the list
 * again. display is public because each row calls it after a delete, and Update culls rows outside
 * the scroll area every 0.1 s.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using libs.util;
using LitJson;

public class GuestBook : UIDialogBase
{

    public static GuestBook instance = null;
    public GameObject __go_scroll;
    public GameObject __go_content;
    public GameObject __go_item;
    public GameObject __go_loading;
    public Text __txt_empty;
    public Text __txt_content;
    public Button __btn_submit;

    private RectTransform rectTransform;
    private float updateDelay;
    private Dictionary<string, GuestBookItem> elemList = new Dictionary<string, GuestBookItem>();
    /// <summary>
    /// Sent unchanged with every post, together with at.
    /// </summary>
    private string stype = "1";
    private string at = "0";
    private int typeId = 3;

    void Awake()
    {
        instance = this;
        Util.o(__btn_submit).press(evt_submit);
        Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_GUESTBOOK");
        rectTransform = __go_scroll.GetComponent<RectTransform>();
    }

    void Update()
    {
        if (updateDelay > 0.1f)
        {
            updateDelay = 0;
            foreach (string key in elemList.Keys)
            {
                // Only the vertical distance is tested: with a 500-tall area, a row at local y
                // -520 is switched off.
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
        __go_content.SetActive(false);
        __go_loading.SetActive(true);
        display();
    }

    private void evt_submit(GameObject go, string args)
    {
        if (__txt_content.text.Trim().Equals(string.Empty))
        {
            UIDialog.instance.tips("您的内容不能为空。");
            return;
        }
        // The post goes to viewId, the board being shown, which is not necessarily the player's
        // own.
        Dictionary<string, string> parm = new Dictionary<string, string>();
        parm.Add("toId", Const.Session.viewId.ToString());
        parm.Add("stype", stype);
        parm.Add("text", __txt_content.text);
        parm.Add("at", at);
        Recv.send(1006, Json.encode(parm), (string[] res) =>
        {
            for (int i = 0; i < res.Length; i++)
            {
                Parse parse = libs.util.Json.parse(res[i]);
                if (parse.op.Equals("1006"))
                {
                    // Reuses OnEnable so the list is hidden behind loading and then reloaded with
                    // the new message.
                    OnEnable();
                }
            }
        });
    }

    /// <summary>
    /// Old rows are cleared when the reply comes, so a second load before it does not add them twice.
    /// </summary>
    public void display()
    {
        // uid selects whose board is fetched; typeId 3 matches the value rows send when deleting.
        Recv.send(1004, "{\"typeId\":\"" + typeId + "\", \"uid\":\"" + Const.Session.viewId + "\"}", (string[] res) =>
        {
            for (int i = 0; i < res.Length; i++)
            {
                Parse parse = libs.util.Json.parse(res[i]);
                if (parse.op.Equals("1004"))
                {
                    elemList.Clear();
                    // Destroy is deferred to the end of the frame, so the loop sees a fixed
                    // childCount and removes every old row.
                    for (int j = 0; j < __go_content.transform.childCount; j++)
                    {
                        Destroy(__go_content.transform.GetChild(j).gameObject);
                    }
                    LitJson.JsonData data = parse.msg;
                    if(data.IsObject){
                        __txt_empty.gameObject.SetActive(false);

                        float height = __go_item.GetComponent<RectTransform>().rect.height;
                        // One row height per message: 4 messages of height 150 make the content
                        // 600 tall, with rows at y 0, -150, -300 and -450.
                        __go_content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, height * data.Count);
                        int row = 0;
                        foreach (string key in data.Inst_Object.Keys)
                        {
                            GameObject o = GameObject.Instantiate(__go_item);
                            o.SetActive(true);
                            o.name = key;
                            GuestBookItem item = o.GetComponent<GuestBookItem>();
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
                    break;
                }
            }
            // Shown even when no 1004 reply arrived, so the indicator is cleared whenever this
            // callback runs.
            __go_content.SetActive(true);
            __go_loading.SetActive(false);
        });
    }

}
