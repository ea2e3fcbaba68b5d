/*
 * Fills one mail row from its JSON and keeps the title, text and attachments that the mail
 * dialog's detail view reads when the row is clicked. Pressing the row shrinks it slightly, and
 * releasing restores it.
 */
using DG.Tweening;
using libs.util;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EMailItem : MonoBehaviour,IPointerClickHandler,IPointerDownHandler,IPointerUpHandler
{
    public Image __img_new;
    public Text __txt_name;
    public Image __img_icon;
    public Text __txt_time;

    private string id;

    public RectTransform __rect_content;

    public string title;
    public string content;
    public JsonData attach;

    public void setData(string _id, JsonData data)
    {
        id = _id;
        // A view count above 0 counts as read and hides the new badge.
        if (int.Parse(data["view"].ToString()) > 0)
        {
            __img_new.gameObject.SetActive(false);
        }
        else
        {
            __img_new.gameObject.SetActive(true);
        }
        title = data["title"].ToString();
        content = data["text"].ToString();
        attach = data["attach"];

        __txt_name.text = title;
        __txt_time.text = Util.time2str(long.Parse(data["atime"].ToString()));
    }

    public void OnPointerClick(PointerEventData data)
    {
        EMail.instance.detail(id);
    }

    public void OnPointerDown(PointerEventData data)
    {
        // Tweens the scale down over 0.3 s; pointer up tweens it back to 1 over the same time.
        __rect_content.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 0.3f);
    }

    public void OnPointerUp(PointerEventData data)
    {
        __rect_content.DOScale(new Vector3(1, 1, 1), 0.3f);
    }

}
