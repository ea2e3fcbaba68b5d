/*
 * Popup that shows the remaining time for a timed job and leads to the speed-up confirmation. In
 * building mode, setData takes the item icon from the building record, moves the camera over the
 * building, and update reads the countdown and fill from that record. In the other mode,
 * setDataByOther stores a start time and a total duration, and update computes the progress
 * itself. The submit handler swaps this popup for SpeedUpConfirm and passes on the data for the
 * current mode.
 */
using libs.util;
using DG.Tweening;
using libs.core;
using entity;
using common;
using UnityEngine;
using UnityEngine.UI;

public class SpeedUp : UIDialogBase {
    public static SpeedUp instance = null;
    public Button __btn_submit;
    public Image __img_icon;
    public Text __txt_cdtime;
    public Image __img_slider;
    private string buildId;
    public Sprite __spr_extend_land;
    public Sprite __spr_extend_bridge;
    /// <summary>
    /// 1 means building mode, and 2 means the mode started by setDataByOther. This value picks the
    /// branch in update and evt_donext.
    /// </summary>
    private int SpeedType;
    private int total;
    private int ctime;
    private int types;
    public string[] infos;
    void Awake()
    {
        instance = this;
        Util.o(__btn_submit).press(evt_donext);
    }
    public void setData(string _buildId)
    {
        SpeedType = 1;
        buildId = _buildId;
        BuildDataVo vo = UserData.instance.BUILD[buildId];
        int itemId = 0;
        // For typeId 1 the shown item is stored on the record in args1. For other types it comes
        // from the building config's itemId1.
        if (vo.typeId == 1)
        {
            itemId = vo.args1;
        }else
        {
            itemId = Conf.build(vo.staticId).itemId1;
        }
        ItemVo item = Conf.item(itemId);
        Atlas.setName(__img_icon, item.icon,80);
        // The camera moves to 64 units above the building; offsetX and offsetY then come out as 0 and -64,
        // placing the popup that far from the anchor.
        float x = vo.go.transform.localPosition.x;
        float y = vo.go.transform.localPosition.y + 64f;
        float offsetX = (x - vo.go.transform.localPosition.x) * -1f;
        float offsetY = (y - vo.go.transform.localPosition.y) * -1f;
        gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(offsetX, offsetY);
        Build.instance.__go_camera.transform.DOLocalMove(new Vector3(x, y), 0.3f);
        this.update();
        Guide.instance.OpenSpeedUp();
    }
    /// <summary>
    /// When types is 1, the total duration is set to 18000 seconds (5 hours) and the land-extension
    /// sprite is shown at 80×80.
    /// </summary>
    public void setDataByOther(int _types,int _ctime,string[] _infos)
    {
        SpeedType = 2;
        infos = _infos;
        types = _types;
        ctime = _ctime;
        if (types == 1)
        {
            total = 18000;
            __img_icon.sprite = __spr_extend_land;
            __img_icon.GetComponent<RectTransform>().sizeDelta = new Vector2(80f, 80f);
        }
        this.update();
    }
    public void update()
    {
        if (SpeedType == 1)
        {
            __txt_cdtime.text = UserData.instance.BUILD[buildId].cdtime;
            __img_slider.fillAmount = UserData.instance.BUILD[buildId].fillAmount;
        }
        else if (SpeedType == 2)
        {
            // The elapsed time is now minus the start. Example: total 18000 with 3600 elapsed
            // gives 14400 seconds remaining and a fill of 0.2.
            int remaining = total - (Util.dt2time() - ctime);
            __txt_cdtime.text = Util.sec2cd(remaining);
            __img_slider.fillAmount = (float)(Util.dt2time() - ctime) / (float)total;
        }
    }

    private void evt_donext(GameObject go, string args)
    {
        Sound.Play("ButtonOn");
        // The confirm dialog is shown before this one is hidden, and its instance then gets data
        // for the active mode.
        UIDialog.instance.show("UI_DIALOG_SPEED_UP_CONFIRM");
        UIDialog.instance.hide("UI_DIALOG_SPEED_UP");
        if (SpeedType == 1)
        {
            SpeedUpConfirm.instance.setData(buildId);
        }
        else if (SpeedType == 2)
        {
            // The arguments are passed as (types, total, ctime), which is a different order from
            // setDataByOther's (types, ctime, infos).
            SpeedUpConfirm.instance.setDataByOther(types, total, ctime);
        }
    }

}
