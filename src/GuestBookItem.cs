/*
 * Fills one guest-book row and deletes it on request. Both layouts receive the same nickname,
 * time, text, gender and avatar, so setData only chooses which one is visible. The second layout
 * is for messages the current player wrote, and the first is for everyone else's. Either delete
 * button sends request 1010 for this message, and the reply makes the board reload.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using libs.util;

public class GuestBookItem : MonoBehaviour
{

    public Image __img_icon1;
    public Image __img_icon2;
    public Text __txt_nickname1;
    public Text __txt_nickname2;
    public Text __txt_time1;
    public Text __txt_time2;
    public Text __txt_content1;
    public Text __txt_content2;
    public Image __img_gender1;
    public Image __img_gender2;
    public Button __btn_del1;
    public Button __btn_del2;

    public GameObject __go_content1;
    public GameObject __go_content2;

    private string id;

    public void setData(string _id, JsonData data)
    {
        id = _id;
        // fromId is compared with Const.Session.userId, the signed-in player, not with the owner
        // of the board being viewed.
        if (int.Parse(data["fromId"].ToString()) == Const.Session.userId)
        {
            __go_content1.SetActive(false);
            __go_content2.SetActive(true);
        }
        else
        {
            __go_content1.SetActive(true);
            __go_content2.SetActive(false);
        }

        // GuestBook calls setData once on each fresh instance, so each row's buttons are wired
        // once.
        Util.o(__btn_del1).press(evt_delete);
        Util.o(__btn_del2).press(evt_delete);

        int gender = int.Parse(data["gender"].ToString());

        Tools.setGender(__img_gender1, gender);
        Tools.setGender(__img_gender2, gender);
        Tools.setAvatar(__img_icon1, gender);
        Tools.setAvatar(__img_icon2, gender);

        string nickname = data["nickname"].ToString();
        this.__txt_nickname1.text = this.__txt_nickname2.text = nickname;

        string time = Util.time2str(long.Parse(data["atime"].ToString()));
        this.__txt_time1.text = this.__txt_time2.text = time;

        string text = data["text"].ToString();
        this.__txt_content1.text = this.__txt_content2.text = text;
    }

    private void evt_delete(GameObject go, string args)
    {
        Dictionary<string, string> parm = new Dictionary<string, string>();
        parm.Add("id", id);
        // Type 3 is the same guest-book type that GuestBook sends in its list request.
        parm.Add("typeId", "3");
        Recv.send(1010, Json.encode(parm), (string[] res) =>
        {
            for (int i = 0; i < res.Length; i++)
            {
                Parse parse = libs.util.Json.parse(res[i]);
                if (parse.op.Equals("1010"))
                {
                    // The whole list is reloaded rather than only this row being removed.
                    GuestBook.instance.display();
                }
            }
        });
    }
}
