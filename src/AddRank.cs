/*
 * Rank-up dialog. setData must run first, because it stores the building id that evt_submit later
 * hands to UserData.addRank.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddRank : UIDialogBase
{
	public static AddRank instance = null;

	void Awake()
	{
		instance = this;
		Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_ADD_RANK");
		Util.o(__btn_submit).press(evt_submit);
	}

	public Button __btn_submit;
	public Text __txt_price;
	private string buildId;

	public void setData(string _buildId)
	{
		buildId = _buildId;
		__txt_price.text = UserData.instance.BUILD[buildId].args1 == 3 ? "5" : "50";
	}
	
	public void evt_submit(GameObject go, string args)
	{
		// Only a true result from addRank closes this dialog and reopens the Factory view for the
		// same building.
		if(UserData.instance.addRank(buildId))
		{
			UIDialog.instance.hide("UI_DIALOG_ADD_RANK");
			Factory.instance.show(buildId);
		}
	}
}
