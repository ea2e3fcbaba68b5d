/*
 * Redeems a typed gift code. An empty entry only shows a tip; otherwise request 2016 carries the
 * code, and the reply's code field picks the outcome. Code 1 opens the reward dialog with the
 * returned reward, codes 2 to 4 show a tip, and any other value shows nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using libs.util;
using LitJson;

public class GiftCode : UIDialogBase
{
    public Text __ipt_code;
    public Button __btn_submit;
    public GameObject __go_loading;

    void Awake()
    {
        Util.o(__btn_submit).press(evt_submit);
        Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_GIFTCODE");
    }

    void OnEnable()
    {
        // Resets the indicator that a previous submit turned on.
        __go_loading.SetActive(false);
    }

    private void evt_submit(GameObject go, string args)
    {
        if (__ipt_code.text.Trim().Equals(string.Empty))
        {
            UIDialog.instance.tips("请输入电子卷。");
            return;
        }
        __go_loading.SetActive(true);
        // The code is sent as typed; only the emptiness check trims it.
        Recv.send(2016, "{\"code\":\"" + __ipt_code.text + "\"}", (string[] res) =>
        {
            for (int i = 0; i < res.Length; i++)
            {
                Parse parse = libs.util.Json.parse(res[i]);
                if(parse.op.Equals("2016")) {
                    if(int.Parse(parse.msg["code"].ToString()) == 1) {
                        JsonData reward = parse.msg["reward"];
                        UIDialog.instance.show("UI_DIALOG_REWARD");
                        Reward.instance.setData(reward, true);
                    }else if(int.Parse(parse.msg["code"].ToString()) == 2) {
                        UIDialog.instance.tips("您输入的电子券使用");
                    }else if(int.Parse(parse.msg["code"].ToString()) == 3) {
                        UIDialog.instance.tips("您输入的电子券已过期");
                    }else if(int.Parse(parse.msg["code"].ToString()) == 4) {
                        UIDialog.instance.tips("您输入的电子券不存在");
                    }
                }
            }
            // The dialog closes after every reply batch, whatever the outcome.
            UIDialog.instance.hide("UI_DIALOG_GIFTCODE");
        });
    }
}
