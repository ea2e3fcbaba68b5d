/*
 * Rebuilds a horizontal row of MasterStoreItem cards, one per entry in UserData.instance.ORDER,
 * from a hidden template, and hides itself on close. The static instance set in Awake lets cards
 * call show() to rebuild the list or hide it after acting on an order.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MasterStoreList : MonoBehaviour {

	public GameObject __go_scroll;
	public GameObject __go_content;
	public GameObject __go_item;
	public GameObject __go_loading;
	public Button __btn_close;
	public bool mainOpen = false;

	public static MasterStoreList instance = null;
	public Dictionary<int,MasterStoreItem> itemList = new Dictionary<int, MasterStoreItem> ();
	// Use this for initialization
	void Awake () {
		instance = this;
		__go_item.SetActive (false);
		Util.o (__btn_close).press (evt_hide_dialog);
	}
	
	private void evt_hide_dialog(GameObject go, string args){
		this.gameObject.SetActive (false);
		// mainOpen marks that the main store dialog should close along with this list; the flag is
		// reset so that happens once.
		if (mainOpen) {
			mainOpen = false;
			UIDialog.instance.hide("UI_DIALOG_MAIN_STORE");
		}
	}

	public void show(){
		__go_loading.SetActive (false);
		this.gameObject.SetActive (true);
		itemList.Clear ();

		// Object.Destroy is deferred to the end of the frame, so childCount stays fixed during
		// this loop.
		for (int i = 0; i < __go_content.transform.childCount; i++) {
			GameObject.Destroy(__go_content.transform.GetChild(i).gameObject);
		}
		float width = __go_item.GetComponent<RectTransform> ().rect.width ; 
		int num = UserData.instance.ORDER.Count;
		// The content width covers all cards. A 200-wide template and 4 orders give 800, with card
		// i at x = 200 * i.
		__go_content.GetComponent<RectTransform> ().sizeDelta = new Vector2 (width * num, 0f);
		for (int i = 0; i < num; i++) {
			GameObject go = GameObject.Instantiate(__go_item);
			go.SetActive(true);
			MasterStoreItem item = go.GetComponent<MasterStoreItem>();
			item.setData(i);
			go.transform.SetParent(__go_content.transform);
			go.transform.localPosition = new Vector3(width * i, 0f, 0f);
			go.transform.localScale = __go_item.transform.localScale;
			// Keyed by order index, matching the index each card was given.
			itemList.Add(i,item);
		}
	}
}
