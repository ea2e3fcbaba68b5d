/*
 * Gold confirmation for opening a map area: area "e" is the bridge at a fixed 500000 gold, and any
 * other area is a wasteland plot priced by Adorn.extenPrice. setData stores the area and plot
 * number and shows the matching picture and message. evt_submit charges the gold, updates the
 * saved state and refreshes the map.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class TipsExtend : UIDialogBase
{

	public static TipsExtend instance = null;

	public GameObject __go_board;
	public GameObject __go_bridge;
	public Button __btn_submit;
	public Text __txt_tips;

	private string area;
	private int pos;

	void Awake(){
		instance = this;
		Util.o (__btn_close).press (evt_hide_dialog, "UI_DIALOG_TIPS_EXTEND");
		Util.o (__btn_submit).press (evt_submit);
	}

	public void setData(string _area,int _pos){
		area = _area;
		pos = _pos;

		__go_board.SetActive (false);
		__go_bridge.SetActive (false);

		string msg = string.Empty;
		if (area.Equals ("e")) {
			__go_bridge.SetActive(true);
			msg = "你确定使用<color=#990000>500000金币</color>修复这个桥吗？";
		} else {
			__go_board.SetActive(true);
			msg = "你确定使用<color=#990000>"+Adorn.instance.extenPrice+"金币</color>开垦这片荒地吗？";
		}
		__txt_tips.text = msg;
	}

	private void evt_submit(GameObject go, string args){
		if (area.Equals ("e")) {
			int repairCost = 500000;
			if(UserData.instance.gold < repairCost){
				UIDialog.instance.tips("金币不足");
				return;
			}
			UserData.instance.addGold(repairCost * -1);
			// The bridge status is set to 2 before openBridge runs.
			UserData.instance.bridge["status"] = (JsonData)2;
			Adorn.instance.openBridge();
		} else {
			if(UserData.instance.gold < Adorn.instance.extenPrice){
				UIDialog.instance.tips("金币不足");
				return;
			}
			UserData.instance.addGold(Adorn.instance.extenPrice * -1);
			for (int i = 0; i < UserData.instance.obstruct.Count; i++) {
				string[] item = UserData.instance.obstruct [i].ToString ().Split ('|');
				// Only an entry with this area and number and with status 1 changes: it gets
				// status 3 and the current time in its fourth field.
				if (item [0].Equals (area) && int.Parse (item [1]) == pos && int.Parse (item [2]) == 1) {
					item [2] = "3";
					item [3] = Util.dt2time ().ToString ();
					UserData.instance.obstruct [i] = item [0] + "|" + item [1] + "|" + item [2] + "|" + item [3];
					break;
				}
			}
		}
		UIDialog.instance.hide ("UI_DIALOG_TIPS_EXTEND");
		Adorn.instance.refresh ();

	}
}
