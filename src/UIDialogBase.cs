/*
 * Plays the close sound, then hides the dialog whose tag is passed in args.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDialogBase : MonoBehaviour {

	public Button __btn_close;
	
	public void evt_hide_dialog(GameObject go, string args){
		Sound.Play("ButtonOff");
		UIDialog.instance.hide(args);
	}

}
