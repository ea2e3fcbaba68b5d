/*
 * Dialog shown when items are missing, taking a mode and a map from item id to missing count. Mode
 * 1 names the first missing item and a building that produces it. Any other mode lists every
 * missing item with a total diamond price. evt_submit buys the items for that price and, for modes
 * 2 and 3, resumes the caller's action.
 */
using UnityEngine;
using entity;
using common;
using UnityEngine.UI;
using System.Collections.Generic;
using libs.core;

public class Unenough : UIDialogBase
{
	public static Unenough instance = null;
	public GameObject __go_mode1;
	public Image __img_m1_icon;
	public Text __txt_m1_name;
	public Text __txt_m1_tips;
	public Text __txt_m1_nums;
	public GameObject __go_mode2;
	public GameObject[] __go_items;
	public Text __txt_m2_price;
	public Button __btn_submit;

	private Dictionary<int,int> ids;
	private int price;
	private int mode = 0;

	void Awake(){
		instance = this;
		Util.o (__btn_close).press (evt_hide_dialog, "UI_DIALOG_UNENOUGH");
		Util.o (__btn_submit).press (evt_submit);
	}

	public void setData(int _mode,Dictionary<int,int> _ids){
		ids = _ids;
		mode = _mode;
		// price is accumulated only in the list branch, so in mode 1 it remains 0.
		price = 0;

		if (mode == 1) {
			__go_mode1.SetActive(true);
			__go_mode2.SetActive(false);
			// Only the first key is shown. The building named is the first in the build table
			// listing the item among itemId1 to itemId8, and the name stays empty if none does.
			foreach (int k in ids.Keys) {
				ItemVo item = Conf.item(k);
				Dictionary<int,BuildVo> builds = BaseEntity<BuildVo>.list;
				string buildName = string.Empty;
				foreach (int kk in builds.Keys) {
					if(builds[kk].itemId1 == k || builds[kk].itemId2 == k || builds[kk].itemId3 == k || builds[kk].itemId4 == k || builds[kk].itemId5 == k || builds[kk].itemId6 == k || builds[kk].itemId7 == k || builds[kk].itemId8 == k){
						buildName = builds[kk].name;
						break;
					}
				}
				Atlas.setName(__img_m1_icon, item.icon, 120);
				__txt_m1_name.text = "缺少<color=#990000>"+item.name+"</color>";
				__txt_m1_nums.text = "x"+ids[k];
				__txt_m1_tips.text = "<color=#990000>"+item.name+"</color>可以在<color=#990000>"+buildName+"</color>获得";
				break;
			}
		} else {
			__go_mode2.SetActive(true);
			__go_mode1.SetActive(false);
			for (int i = 0; i < __go_items.Length; i++) {
				__go_items[i].SetActive(false);
			}
			// Each key fills the next slot in order, so __go_items needs at least as many entries
			// as ids has keys.
			int index = 0;
			foreach (int k in ids.Keys) {
				__go_items[index].SetActive(true);
				entity.ItemVo item = Conf.item (k);
				// The total is the sum of diamond × count, e.g. 2 of a 3-diamond item and 1 of a
				// 5-diamond item cost 11.
				price += item.diamond * ids[k];

				Image icon = __go_items[index].transform.FindChild("ItemIcon").GetComponent<Image>();
				Atlas.setName(icon, item.icon,70);
				Text label = __go_items[index].transform.FindChild("ItemName").GetComponent<Text>();
				label.text = item.name+"<color=#990000>x"+ids[k]+"</color>";

				
				index++;
			}
			__txt_m2_price.text = price.ToString();
		}
	}

	private void evt_submit(GameObject go, string args){
		if (UserData.instance.diamond < price) {
			UIDialog.instance.tips("钻石不足");
			return;
		}
		foreach (int k in ids.Keys) {
			UserData.instance.addItem(k,ids[k]);
		}
		UserData.instance.addDiamond (price * -1);
		UIDialog.instance.hide ("UI_DIALOG_UNENOUGH");
		// Mode 2 reruns the factory's work action, and mode 3 reloads the master store at its
		// current index.
		if (mode == 2) {
			Factory.instance.evt_doWork(null,null);
		}
		if (mode == 3) {
			MasterStore.instance.refresh(MasterStore.instance.index);
		}
	}
}
