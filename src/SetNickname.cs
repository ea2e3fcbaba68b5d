/*
 * Dialog for choosing a nickname and gender on first login. The gender buttons store "1" or "2"
 * and tween the chosen one to full size and the other to 0.6. Submit rejects a blank name and then
 * sends both to the server as JSON on op 2007. When the server reply reports success, it writes
 * the values into UserData and closes the dialog.
 */
using libs.util;
using System.Collections.Generic;
using DG.Tweening;
using libs.core;
using entity;
using UnityEngine;
using UnityEngine.UI;

public class SetNickname : MonoBehaviour
{
    public Text __txt_nickname;
    public Button __btn_submit;
    public Button __btn_gender1;
    public Button __btn_gender2;
    /// <summary>
    /// Kept as a string because it is sent as a JSON string value; it is parsed to int only on
    /// success. It defaults to "1" until a button is pressed.
    /// </summary>
    private string gender = "1";
    void Awake()
    {
        Util.o(__btn_submit).press(evt_submit);
        Util.o(__btn_gender1).press(evt_select_gender,"1");
        Util.o(__btn_gender2).press(evt_select_gender,"2");
    }
    private void evt_select_gender(GameObject go, string args)
    {
        if (args.Equals("1"))
        {
            gender = "1";
            __btn_gender1.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.OutBack);
            __btn_gender2.GetComponent<RectTransform>().DOScale(new Vector3(0.6f, 0.6f, 0.6f), 0.5f).SetEase(Ease.OutBack);
        }
        else
        {
            gender = "2";
            __btn_gender2.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.OutBack);
            __btn_gender1.GetComponent<RectTransform>().DOScale(new Vector3(0.6f, 0.6f, 0.6f), 0.5f).SetEase(Ease.OutBack);
        }
    }
    private void evt_submit(GameObject go, string args)
    {
        // Whitespace-only names are rejected as well, but the untrimmed text is the value that
        // gets sent.
        if (__txt_nickname.text.Trim().Equals(string.Empty))
        {
            UIDialog.instance.tips("需要输入一个响亮的昵称哟！");
            return;
        }
        Dictionary<string, string> request = new Dictionary<string, string>();
        request.Add("nickname", this.__txt_nickname.text);
        request.Add("gender", this.gender);
        // The callback gets an array of response strings and looks for the one answering op 2007
        // that carries a code field.
        Recv.send(2007, libs.util.Json.encode(request), delegate(string[] res)
        {
            for (int i = 0; i < res.Length; i++)
            {
                Parse parse = libs.util.Json.parse(res[i]);
                if (parse.op.Equals("2007") && parse.msg.Inst_Object.ContainsKey("code"))
                {
                    int code = int.Parse(parse.msg["code"].ToString());
                    // A code of 1 means the name was accepted. Any other code is shown as the name
                    // being already taken.
                    if (code == 1)
                    {
                        UserData.instance.nickname = __txt_nickname.text;
                        UserData.instance.gender = int.Parse(gender);
                        UserData.instance.firstLogin = Util.dt2time();
                        UIStatus.instance.update();
                        UIDialog.instance.hide("UI_DIALOG_SET_NICKNAME");
                        // Setting overEnter on Build lets the build scene continue past the
                        // first-login step.
                        Build.instance.overEnter = true;
                    }
                    else
                    {
                        UIDialog.instance.tips("这个响亮的昵称已经被别人使用啦！");

                    }
                    // Only the first matching response is handled; any later ones are ignored.
                    break;
                }
            }
        });
    }

}
