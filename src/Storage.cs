/*
 * Shows the player's held items in a fixed grid of slots inside a scroll view that slides in and
 * out. display rebuilds the slots, three per row, to the pack size. displayStorage then fills the
 * slots with item ids and counts and records each item's slot in slotByItem, so refresh can update
 * a single slot. Update turns off slots far from the scroll area about every tenth of a second.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

public class Storage : MonoBehaviour
{
	/// <summary>
	/// Slots added per pack extension; for example, PACK_TOTAL 12 with 2 extensions gives 18 slots.
	/// </summary>
	public const int EXTEND_STEP = 3;

	public GameObject __go_scroll;
	public GameObject __go_content;
	public GameObject __go_item;
	public GameObject __go_loading;
	
	public Button __btn_item;
	public Button __btn_build;
	public Button __btn_storage;
	public Button __btn_extend;
	
	public Text __txt_capacity;
	
	private RectTransform scrollRect;
	
	private float updateDelay;
	private int total;
	
	/// <summary>
	/// Maps an item id to the slot showing it; each displayStorage rebuilds it.
	/// </summary>
	private Dictionary<int, StorageItem> slotByItem = new Dictionary<int, StorageItem>();
	
	private List<StorageItem> elemList = new List<StorageItem>();
	
	public bool isShow;
	
	public static Storage instance = null;
	
	void Awake () {
		// Wires the toggle and extend buttons, then builds the slots at once through display.
		Util.o (__btn_storage).press (evt_toggle_storage);
		Util.o (__btn_extend).press (evt_extend);
		instance = this;
		scrollRect = __go_scroll.GetComponent<RectTransform>();
		display ();
	}
	
	void Update () {
		// Runs about every 0.1 seconds. A slot stays active while its local y, measured from the
		// scroll rect, is within the view height plus 120.
		if (updateDelay > 0.1f) {
			updateDelay = 0;
			for (int i = 0; i < elemList.Count; i++) {
				bool visible = Mathf.Abs (scrollRect.InverseTransformPoint (elemList [i].transform.position).y) < (scrollRect.rect.height+120);
				if (visible != elemList [i].gameObject.activeSelf) {
					elemList [i].gameObject.SetActive (visible);
				}
			}
		} 
		updateDelay += Time.deltaTime;
	}
	
	void evt_extend (GameObject go,string args) {
		UIDialog.instance.show ("UI_DIALOG_STORAGE_EXTEND");
	}
	
	public void display() {
		total = UserData.instance.PACK_TOTAL + UserData.instance.PACK_EXTEND * EXTEND_STEP;
		elemList.Clear ();
		// Old slots are destroyed and elemList cleared before the pack size is laid out again.
		for (int i = 0; i < __go_content.transform.childCount; i++) {
			Destroy (__go_content.transform.GetChild (i).gameObject);
		}
		float height = __go_item.GetComponent<RectTransform> ().rect.height - 2;
		float width = __go_item.GetComponent<RectTransform> ().rect.width - 2;
		// Rows = ceil(total / 3), so the last partial row is inside the content height.
		__go_content.GetComponent<RectTransform> ().sizeDelta= new Vector2 (0, height*Mathf.CeilToInt(total/3.0f));
		// col and mod run from 0 to 2, and each third slot starts a new row. Slot i therefore sits
		// at column i%3 and row i/3; slot 4, for example, sits at (width, -height).
		int mod = 0;
		int row = 0;
		int col = 0;
		for (int i = 0; i < total; i++) {
			GameObject go = Instantiate (__go_item);
			StorageItem item = go.GetComponent<StorageItem> ();
			item.clear();
			go.transform.SetParent (__go_content.transform);
			go.transform.localPosition = new Vector3 (width * col,row * height * -1, 0);
			go.transform.localScale = __go_item.transform.localScale;
			col ++;
			mod ++;
			if (mod == 3) {
				row ++;
				mod = 0;
				col = 0;
			}
			elemList.Add (item);
		}
		// The template is hidden only after cloning, so the clones made above stay active.
		__go_item.SetActive (false);
		displayStorage (1,null);
	}
	
	public void show() {
		// Slides the panel to x 480 and refills the slots each time it opens.
		GetComponent<RectTransform> ().DOAnchorPos (new Vector2 (480, 0), 0.3f, false);
		isShow = true;
		__go_content.SetActive (true);
		displayStorage (1,null);
	}
	
	public void hide() {
		// The content is hidden only after the 0.3 second slide, so it stays visible while moving
		// out.
		GetComponent<RectTransform> ().DOAnchorPos (new Vector2 (62, 0), 0.3f, false).OnComplete(delegate { 
			__go_content.SetActive (false);
		});
		isShow = false;
	}

	public void evt_toggle_storage (GameObject go,string args) {
		if (isShow) {
			hide ();
		} else {
			show ();
		}
	}

	public void refresh(int itemId){
		// An item that already has a slot refreshes only that slot; a new item needs a full refill
		// to get one.
		if(instance.slotByItem.ContainsKey(itemId)){
			instance.slotByItem [itemId].refresh ();
		}else{
			displayStorage(1,null);
		}
		if (Market.instance != null) {
			Market.instance.refresh(itemId);
		}
	}

	public void displayStorage(int type,List<int> ids){
		slotByItem.Clear();
		int count = 0;
		List<int> itemIds = new List<int>();
		// Type 2 lists ids first, then every other held item; other types list held items only.
		// Items whose config typeId is 2 are left out, except those passed in ids.
		if (type == 2) {
			for (int j = 0; j < ids.Count; j++) {
				itemIds.Add(ids[j]);
			}
			foreach(int key in UserData.instance.ITEM.Keys) {
				int itemNum = UserData.instance.ITEM[key];
				if(itemNum > 0 && Conf.item(key).typeId != 2 && !ids.Contains(key)){
					itemIds.Add(key);
				}
			}
		}else{
			foreach(int key in UserData.instance.ITEM.Keys) {
				int itemNum = UserData.instance.itemNum(key);
				if(itemNum > 0 && Conf.item(key).typeId != 2){
					itemIds.Add(key);
				}
			}
		}
		int emptyBlinking = 0;
		for (int i = 0; i < itemIds.Count; i++) {
			int itemId = itemIds[i];
			int itemNum = UserData.instance.itemNum(itemId);
			elemList[count].unblink();
			// Items in ids blink, and those with none held count toward emptyBlinking.
			if (type == 2 && ids.Contains(itemId)) {
				elemList[count].blink();
				if(itemNum <= 0){
					emptyBlinking ++;
				}
			}
			elemList [count].setData (itemId, itemNum, 90, 1);
			slotByItem.Add(itemId,elemList[count]);
			count++;
			// Stops when every slot is used, so items beyond the slot count are not shown.
			if (count >= elemList.Count) {
				break;
			}
		}
		// Slots past the listed items are emptied, so none keeps an item that is no longer held.
		for (int i = count; i < elemList.Count; i++) {
			elemList[i].clear();
		}
		// Capacity counts the shown items minus the empty blinking ones; for example, 5 items, one
		// of them empty and blinking, in 18 slots shows 4/18.
		__txt_capacity.text = (slotByItem.Count-emptyBlinking) + "/" + total;
		__go_loading.SetActive (false);
	}

	private void hideContent(){
		__go_content.SetActive (false);
	}
}
