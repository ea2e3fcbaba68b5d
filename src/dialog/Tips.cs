/*
 * Diamond confirmation for three account upgrades chosen by types: 1 adds one docking for today, 2
 * raises the boat limit by one, and 3 raises the friend limit by five.
 */
using UnityEngine;
using UnityEngine.UI;

namespace dialog{
	public class Tips : UIDialogBase
	{
		public static Tips instance;

		public Text __txt_tips;
		public Button __btn_submit;
		private int price;
		private int types;

		void Awake(){
			instance = this;
			Util.o (__btn_close).press (evt_hide_dialog, "UI_DIALOG_TIPS");
			Util.o (__btn_submit).press (evt_submit);
		}

		/// <summary>
		/// The price comes from the caller; types outside 1 to 3 leave the message text unchanged.
		/// </summary>
		public void setData(int _types, int _price){
			price = _price;
			types = _types;
			if (types == 1) {
				__txt_tips.text = "你确定使用<color=#990000>"+price+"钻石</color>增加今日停泊次数（+1）吗？";			
			} else if (types == 2) {
				__txt_tips.text = "你确定使用<color=#990000>"+price+"钻石</color>增加船舶数量的上限（+1）吗？";			
			} else if (types == 3) {
				__txt_tips.text = "你确定使用<color=#990000>"+price+"钻石</color>增加好友数量的上限（+5）吗？";			
			}
		}

		private void evt_submit(GameObject go, string args){
			if (UserData.instance.diamond < price) {
				UIDialog.instance.tips ("您的钻石不足");
				return;
			}
			UserData.instance.addDiamond ( price * -1 );
			// Each upgrade sends its request with an empty JSON body and no callback, changes the
			// local counters right away, then refreshes the affected panel.
			if (types == 1) {
				Recv.send (9008, "{}", null);
				UserData.instance.BOAT_COUNT ++ ;
				Boat.instance.update();
			}
			if (types == 2) {
				Recv.send (9009, "{}", null);
				UserData.instance.BOAT_EXTEND ++ ;
				UserData.instance.BOAT_TOTAL ++ ;
				Boat.instance.update();
			}
			if (types == 3) {
				Recv.send (7004, "{}", null);
				UserData.instance.FRIEND_TOTAL += 5;
				UserData.instance.FRIEND_EXTEND ++ ;
				Friend.instance.update();
			}
			UIStatus.instance.update ();
			UIDialog.instance.hide ("UI_DIALOG_TIPS");
		}
	}
}
