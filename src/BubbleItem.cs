/*
 * Shows one item in a building's bubble menu and lets the player apply it by tapping or by
 * dragging its icon. setData must run first, since it caches the icon and count widgets and resets
 * Build's feedorplant flag. A tap plants the item at once. A drag stores the item in Build's crop
 * or feed fields and then hands release to Build.touchUp. Both paths clear those fields and close
 * the bubble.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using entity;

public class BubbleItem : MonoBehaviour,IPointerClickHandler,IBeginDragHandler,IDragHandler,IEndDragHandler{

    private Vector3 pos;
    private Vector3 startPosition;
    private RectTransform canvasRect;
    private RectTransform rt;

    private Image icon;
    private Text nums;

    private int itemId;
    private string buildId;

    /// <summary>
    /// Set when a drag begins, so the next click is ignored once and the flag is cleared.
    /// </summary>
    private bool drag = false;

    public void setData(string _buildId,int _itemId){
        buildId = _buildId;
        itemId = _itemId;
        Build.instance.feedorplant = false;
        if (icon == null) {
            icon = transform.FindChild ("Icon").GetComponent<Image> ();
        }
        if (nums == null) {
            nums = transform.FindChild("Num").GetComponent<Text>();
        }

        ItemVo item = Conf.item (itemId);

        common.Atlas.setName (icon, item.icon, 130f);
        nums.text = UserData.instance.itemNum(itemId).ToString();
    }

    public void OnPointerClick (PointerEventData data){
        if (drag) {
            drag = false;
            return;
        }
        UserData.instance.BUILD[buildId].plant(itemId);

        Guide.instance.ClickBubbleItem (itemId);

        Build.instance.crop_plant_id = 0;
        Build.instance.farm_feed_id = 0;
        Build.instance.farm_build_id = null;

        Bubble.instance.close ();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        drag = true;

        // Building 1001 takes the item as a crop to plant; any other building is fed the item and
        // also remembers its build id.
        if (UserData.instance.BUILD [buildId].staticId == 1001) {
            Build.instance.crop_plant_id = itemId;
        } else {
            UserData.instance.BUILD [buildId].setPetPos ();
            Build.instance.farm_feed_id = itemId;
            Build.instance.farm_build_id = buildId;
        }
        UITouchArea.instance.stopDrag();
        Build.instance.touchDown();

        // OnDrag uses these cached rects, so it depends on this method having run first.
        canvasRect = UIMain.instance.transform.parent.GetComponent<RectTransform> ();
        rt = icon.transform.GetComponent<RectTransform> ();
        startPosition = rt.position;
    }

    public void OnDrag (PointerEventData data){
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle (canvasRect, data.position, data.pressEventCamera, out pos)) {
            rt.position = pos;
        }
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        //feed crop
        if (Build.instance.feedorplant)
        {
            // The guide is notified only if Build set feedorplant during this drag.
            Guide.instance.ClickBubbleItem (itemId);
        }
        Build.instance.touchUp ();

        Build.instance.crop_plant_id = 0;
        Build.instance.farm_feed_id = 0;
        Build.instance.farm_build_id = null;
        // Returns the icon to where the drag began.
        rt.position = startPosition;

        Bubble.instance.close ();
    }
}
