/*
 * Fills the player profile dialog from UserData.instance and Const.Session: id, nickname,
 * signature, level, a happiness percentage, a completion total over the player's buildings, and
 * the VIP, gender and avatar images. Awake stores the singleton, wires the close and edit buttons
 * and fills the fields once; update is public so the fields can be refilled later.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;

public class Info : UIDialogBase
{
    public static Info instance;

    public Image __img_vip;
    public Image __img_icon;
    public Text __txt_userId;
    public Text __txt_nickname;
    public Image __img_gender;
    public Text __txt_happy;
    public Text __txt_complete;
    public Text __txt_sign;
    public Text __txt_lv;
    public Button __btn_edit_sign;

    private void Awake()
    {
        instance = this;
        Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_INFO");
        Util.o(__btn_edit_sign).press(evt_edit_sign);
        update();
    }

    public void update()
    {
        __txt_userId.text = Const.Session.viewId.ToString();
        __txt_nickname.text = UserData.instance.nickname;
        // Happiness is shown as a floored percentage: happy 3 of happyCount 4 gives 0.75, shown as
        // "75%".
        float happy = (float)UserData.instance.happy / (float)UserData.instance.happyCount;
        __txt_happy.text = Mathf.FloorToInt(happy * 100).ToString() + "%";
        __txt_sign.text = UserData.instance.sign;
        __txt_lv.text = UserData.instance.level.ToString();
        int complete = 0;
        // Adds up the complete value from each building's config entry, looked up through that
        // building's staticId.
        foreach(string key in UserData.instance.BUILD.Keys)
        {
            complete += Conf.build(UserData.instance.BUILD[key].staticId).complete;
        }
        __txt_complete.text = complete.ToString();
        // The VIP level is stored as a JSON value, so it goes through ToString and int.Parse
        // before picking the image.
        Tools.setVip(__img_vip, int.Parse(UserData.instance.vip["level"].ToString()));
        Tools.setGender(__img_gender, UserData.instance.gender);
        Tools.setAvatar(__img_icon,UserData.instance.gender);
    }

    private void evt_edit_sign(GameObject go, string args)
    {
        Debug.Log("修改签名");
    }
}
