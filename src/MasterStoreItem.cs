/*
 * Renders one order card from UserData.instance.ORDER and acts on it. setData stores the order
 * index, picks the waiting or detail panel from the order's countdown and flags, then fills item
 * slots, stars and rewards. update() recomputes the countdown text and progress bar from the same
 * order and can switch a waiting card to its detail panel. Button taps and card clicks pass the
 * index to MasterStore or the order id to Order, then close or rebuild MasterStoreList.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class MasterStoreItem : MonoBehaviour,IPointerClickHandler,IPointerDownHandler,IPointerUpHandler {

	public GameObject __go_detial;
	public GameObject[] __go_item;
	public GameObject[] __go_star;
	public Text __txt_gold;
	public Text __txt_exp;
	public Button __btn_submit;
	public Button __btn_cancel;
	public GameObject __go_wait;
	public Button __btn_refresh;
	public Text __txt_cdtime;
	public Image __img_slider;

    public RectTransform __rect_content;

	//data
	private int index;
	private int orderId;
	/// <summary>
	/// Set only in setData and used to gate OnPointerClick; update() does not change it.
	/// </summary>
	private bool isReady;

	// Use this for initialization
	void Awake () {
		// Each button passes a tag string that evt_handle dispatches on.
		Util.o(__btn_submit).press(evt_handle,"submit");
		Util.o(__btn_cancel).press(evt_handle,"cancel");
		Util.o(__btn_refresh).press(evt_handle,"refresh");
	}

	public void update (){
		OrderRole order = UserData.instance.ORDER[index];
		
		// Remaining seconds. With delay 600, stime 1000 and now 1300, cd is 300 and the bar below
		// fills to 0.5.
		int cd = order.delay - (Util.dt2time () - order.stime);
		if (cd > 0) {
			__txt_cdtime.text = Util.sec2cd (cd);
		} else {
			// The time has run out but the order is not yet shown or is still flagged init, so the
			// waiting panel stays up with status text.
			if (order.show == false || order.init){
				__txt_cdtime.text = "在路上";
			}else{
				__go_wait.SetActive(false);
				__go_detial.SetActive(true);
			}
		}
		// The float cast avoids integer division, and Image clamps the fill above 1 once the delay
		// has passed.
		__img_slider.fillAmount=(Util.dt2time () - order.stime) / (float)order.delay;
	}
	public void setData (int _index){
		
		index = _index;
		OrderRole order = UserData.instance.ORDER[index];
		
		orderId = order.orderId;
		
		int cd = order.delay - (Util.dt2time () - order.stime);
		// This is the same readiness test as update(), evaluated once so that isReady matches the
		// starting panel.
		if (cd > 0 || order.init || order.show == false) {
			isReady = false;
			__go_wait.SetActive(true);
			__go_detial.SetActive(false);
		} else {
			isReady = true;
			__go_wait.SetActive(false);
			__go_detial.SetActive(true);
		}
		update ();

		//ITEM
		LitJson.JsonData items = order.item;
		for (int i = 0; i < __go_item.Length; i++) {
			// Slots beyond the order's item count are hidden.
			if (i < items.Count) {
				__go_item [i].SetActive (true);
				Image _img_icon = __go_item [i].transform.FindChild ("icon").GetComponent<Image> ();
				Text _txt_num = __go_item [i].transform.FindChild ("num").GetComponent<Text> ();
                Image _img_complete = __go_item[i].transform.FindChild("complete").GetComponent<Image>();

				int itemId = int.Parse(items[i]["itemId"].ToString());
				common.Atlas.setName(_img_icon, Conf.item (itemId).icon, 60f);
				_txt_num.text = items[i]["num"].ToString();
				
				// The required count is read back from the label. Needing 5 with 7 owned hides the
				// number and shows the complete mark.
				if (UserData.instance.itemNum(itemId) >= int.Parse(_txt_num.text)){
					_txt_num.enabled = false;
                    _img_complete.gameObject.SetActive(true);
				}else{
					_txt_num.enabled = true;
                    _img_complete.gameObject.SetActive(false);
                }
			} else {
				__go_item [i].SetActive (false);
			}
		}
		for (int i = 0; i < __go_star.Length; i++) {
			// With star 3 and five slots, slots 0 to 2 show and slots 3 to 4 hide.
			if (i < order.star) {
				__go_star[i].SetActive(true);
			}else{
				__go_star[i].SetActive(false);
			}
		}
		__txt_gold.text = order.gold.ToString ();
		__txt_exp.text = order.exp.ToString ();
	}

	private void evt_handle(GameObject go, string args){
		if (args.Equals ("submit")) {
			MasterStore.instance.refresh (index);
			MasterStoreList.instance.gameObject.SetActive (false);
		} else if (args.Equals ("cancel")) {
			Debug.Log ("cancel : " + index );
			// Hands the order back by id with code 2, then rebuilds the whole list so this card is
			// recreated.
			Order.instance.gotoBack(orderId,2);

			MasterStoreList.instance.show();		//刷新
		} else if (args.Equals ("refresh")) {

		}
	}

    public void OnPointerClick(PointerEventData data)
    {
        // Cards that were not ready at setData time ignore clicks; otherwise this follows the same
        // path as the submit button.
        if (!isReady) return;
        MasterStore.instance.refresh(index);
        MasterStoreList.instance.gameObject.SetActive(false);
    }
    public void OnPointerDown(PointerEventData data)
    {
        // Shrinks the card to 95% over 0.3 s while it is pressed; OnPointerUp tweens it back to
        // full size.
        __rect_content.DOScale(new Vector3(0.95f,0.95f,0.95f),0.3f);
    }
    public void OnPointerUp(PointerEventData data)
    {
        __rect_content.DOScale(new Vector3(1, 1, 1), 0.3f);
    }
}
