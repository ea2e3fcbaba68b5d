/*
 * Shows a reward dialog with one slot per key of a JSON object. setData hides every slot, shakes
 * the title, then fills the slots in key order with an icon, name and count. When put is true it
 * also credits each reward to UserData. Both buttons close the dialog with the same identifier.
 */
using common;
using LitJson;
using DG.Tweening;
using entity;
using UnityEngine;
using UnityEngine.UI;

public class Reward : UIDialogBase {
    public GameObject[] __go_item;
    public Button __btn_submit;
    public Image __img_title;

    /// <summary>
    /// Static handle set in Awake, so it points at the most recently awakened dialog.
    /// </summary>
    public static Reward instance = null;

    void Awake() {
        instance = this;
        Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_REWARD" );
        Util.o(__btn_submit).press(evt_hide_dialog, "UI_DIALOG_REWARD" );
    }

    public void setData(JsonData data) {
        setData (data, false);
    }

    /// <summary>
    /// data must be an object with no more keys than __go_item has slots, because index grows once
    /// per key.
    /// </summary>
    public void setData(JsonData data, bool put) {
        for (int i = 0; i < __go_item.Length; i++) {
            __go_item [i].SetActive (false);
        }

        __img_title.transform.DOShakeScale (0.5f, 1, 10, 90);
        int index = 0;
        foreach (string s in data.Inst_Object.Keys) {
            __go_item [index].SetActive (true);
            Image img_icon = __go_item [index].transform.FindChild ("icon").GetComponent<Image> ();
            Text txt_num = __go_item [index].transform.FindChild ("num").GetComponent<Text> ();
            Text txt_name = __go_item [index].transform.FindChild ("name").GetComponent<Text> ();
            
            // For {"gold":100}, slot 0 gets the gold icon and "100", and with put true 100 gold is
            // added.
            if (s.Equals ("exp")) {
                common.Atlas.setName (img_icon, "Icon_Exp", 80);
                txt_name.text = "经验";
                txt_num.text = data [s].ToString();
                if (put) {
                    // Parses the text just displayed, so the JSON value must be an integer.
                    UserData.instance.addExp(int.Parse(txt_num.text));
                }
            } else if (s.Equals ("gold")) {
                common.Atlas.setName (img_icon, "Icon_Gold", 80);
                txt_name.text = "金币";
                txt_num.text = data [s].ToString();
                if (put) {
                    UserData.instance.addGold(int.Parse(txt_num.text));
                }
            } else if (s.Equals ("diamond")) {
                common.Atlas.setName (img_icon, "Icon_Diamonds", 80);
                txt_name.text = "钻石";
                txt_num.text = data [s].ToString();
                if (put) {
                    UserData.instance.addDiamond(int.Parse(txt_num.text));
                }
            } else if (s.Equals ("item")) {
                // The value is an item id looked up in Conf, and exactly one of that item is shown
                // and granted.
                ItemVo vo = Conf.item(int.Parse(data[s].ToString()));
                txt_name.text = vo.name;
                txt_num.text = "1";
                if (put) {
                    UserData.instance.addItem(vo.id, 1);
                }
            }
            // Unrecognised keys still use up a slot, which stays active with its earlier contents.
            index++;
        }


    }

}
