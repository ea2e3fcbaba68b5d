/*
 * Dialog for enlarging the storage pack: each extension level needs PACK_EXTEND+1 of each of five
 * materials, and missing units can be bought with diamonds. OnEnable fills the capacity texts and
 * every material slot, and sets fulfil to false if any material is short. evt_buy_stuff tops one
 * material up and re-runs OnEnable so the slots and fulfil are current. evt_extend only proceeds
 * when fulfil is true.
 */
using UnityEngine;
using common;
using System.Collections.Generic;
using UnityEngine.UI;

public class StorageExtend : UIDialogBase
{
	public GameObject[] __go_items;
	public Text __txt_now;
	public Text __txt_next;
	public Button __btn_extend;

	private List<int> materialIds = new List<int>();
	private bool fulfil = true;

	void Awake(){
		Util.o (__btn_close).press (evt_hide_dialog, "UI_DIALOG_STORAGE_EXTEND");
		Util.o (__btn_extend).press (evt_extend);

		// The ids must be added before the loop below, which reads materialIds[i] for each of the
		// first five item slots.
		materialIds.Add( 3001 );
		materialIds.Add( 3002 );
		materialIds.Add( 3003 );
		materialIds.Add( 3004 );
		materialIds.Add( 3005 );

		for(int i=0; i<5; i++){
			Button item = __go_items[i].GetComponent<Button>();
			Util.o (item).press (evt_buy_stuff, materialIds[i].ToString());
		}
	}

	private void OnEnable(){
		fulfil = true;
		// Capacity is PACK_TOTAL plus EXTEND_STEP per extension level; the next line shows it with
		// one more level.
		__txt_now.text = "当前容量：" + (UserData.instance.PACK_EXTEND*Storage.EXTEND_STEP+UserData.instance.PACK_TOTAL);
		__txt_next.text = "扩充后容量：" + ((UserData.instance.PACK_EXTEND+1)*Storage.EXTEND_STEP+UserData.instance.PACK_TOTAL);

		for(int i=0; i<5; i++){
			Image icon = __go_items[i].transform.FindChild("Icon").GetComponent<Image>();
			Text nums = __go_items[i].transform.FindChild("Num").GetComponent<Text>();
			GameObject full = __go_items[i].transform.FindChild("Full").gameObject;
			GameObject price = __go_items[i].transform.FindChild("Price").gameObject;
			entity.ItemVo item = Conf.item(materialIds[i]);
			// A slot is satisfied once the owned count reaches PACK_EXTEND+1. Otherwise its price
			// is item.diamond per missing unit: level 2 needs 3, so owning 1 costs 2 × diamond.
			if(UserData.instance.itemNum(materialIds[i]) >= (UserData.instance.PACK_EXTEND+1)){
				nums.color = new Color32(110,85,50,255);
				full.SetActive(true);
				price.SetActive(false);
			}else{
				nums.color = new Color(255,0,0);
				full.SetActive(false);
				price.SetActive(true);
				Text price_val = __go_items[i].transform.FindChild("Price/PriceVal").GetComponent<Text>();
				price_val.text = (item.diamond * (UserData.instance.PACK_EXTEND+1 - UserData.instance.itemNum(materialIds[i]))).ToString();
				fulfil = false;
			}
			nums.text = UserData.instance.itemNum(materialIds[i],(UserData.instance.PACK_EXTEND+1))+"/"+(UserData.instance.PACK_EXTEND+1);
			Atlas.setName(icon, item.icon, 90);
		}
	}

	private void evt_null(GameObject go, string args){

	}

	//直接购买不足的材料
	public void evt_buy_stuff(GameObject go, string args){
		int _itemId = int.Parse (args);
		// dis is negative when short. Owning 1 of 3 gives -2, so price = -2 × diamond; its
		// absolute value is checked against the balance, and the negative amount is passed to
		// addDiamond to deduct it.
		int dis = UserData.instance.itemNum (_itemId) - (UserData.instance.PACK_EXTEND + 1);
		if (dis >= 0) {
			UIDialog.instance.tips("材料满足，不需要购买");
			return;
		}
		int price = dis * Conf.item (_itemId).diamond;
		if (UserData.instance.diamond < Mathf.Abs (price)) {
			UIDialog.instance.tips ("您的钻石不足哟");
			return;
		}
		UserData.instance.addDiamond (price);
		UserData.instance.addItem (_itemId, Mathf.Abs (dis));

		// Re-running OnEnable redraws the slot and recomputes fulfil for the extend button.
		OnEnable ();
	}

	//材料则扩充
	private void evt_extend(GameObject go, string args){
		if (!fulfil) {
			UIDialog.instance.tips("扩充包裹的材料不足");
			return;
		}
		// The level is raised first, so the per-material deduction below uses the new PACK_EXTEND
		// value.
		UserData.instance.PACK_EXTEND ++;
		UIDialog.instance.hide("UI_DIALOG_STORAGE_EXTEND");
		for (int i = 0; i < materialIds.Count; i++) {
			UserData.instance.addItem(materialIds[i], UserData.instance.PACK_EXTEND * -1);
		}
		Storage.instance.display ();
	}
}
