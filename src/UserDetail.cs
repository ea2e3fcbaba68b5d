/// <summary>
/// Dialog showing another user's profile. setData stores the id and fills the texts and images,
/// choosing the avatar by gender; the invite and visit buttons then act on that id. Invite shows a
/// tip instead when FRIEND already holds the id as a string key. Otherwise it sends request 7003,
/// and on reply it hides this dialog and refreshes the friend list. Visit calls Recv.time_save
/// before Util.Go switches to the chosen user.
/// </summary>
public class UserDetail : UIDialogBase {
	
	public UnityEngine.UI.Button __btn_invite;
	public UnityEngine.UI.Button __btn_visit;
	public UnityEngine.UI.Text __txt_id;
	public UnityEngine.UI.Text __txt_nickname;
    public UnityEngine.UI.Text __txt_comp;
	public UnityEngine.UI.Text __txt_lv;
	public UnityEngine.UI.Text __txt_sign;
	public UnityEngine.UI.Image __img_gender;
	public UnityEngine.UI.Image __img_vip;
	public UnityEngine.UI.Image __img_avatar;
    
	public static UserDetail instance = null;
	private int userId;
	
	void Awake () { 
		instance = this;
		Util.o (__btn_close).press (evt_hide_dialog, "UI_DIALOG_USER_DETAIL"); 
		Util.o (__btn_invite).press (evt_handle, "invite"); 
		Util.o (__btn_visit).press (evt_handle, "visit"); 
	}
	
	private void evt_handle(UnityEngine.GameObject go, string args) {
		if (args.Equals("invite")) {
			if(UserData.instance.FRIEND.ContainsKey(userId+"")) {
				UIDialog.instance.tips("你们已经是好友了啊");
				return;
			}
			Recv.send(7003, "{\"toId\":\""+ userId +"\"}", (string[] res)=>{
				UIDialog.instance.hide("UI_DIALOG_USER_DETAIL");
				dialog.Friend.instance.refresh();
			});
		}
		else if (args.Equals("visit")) {
			Recv.time_save();
			Util.Go(userId);
		}
	}
	
	public void setData(int id,int gender, int lv, int vip, int comp, string nickname, string sign) {
		userId = id;
		__txt_id.text = ""+ id;
		__txt_nickname.text = nickname;
		__txt_comp.text = comp + "";
		__txt_lv.text = ""+ lv;
		__txt_sign.text = sign;
		
		Tools.setVip(__img_vip, vip);
		Tools.setGender(__img_gender, gender);
		Tools.setAvatar(__img_avatar, gender);
	}
}
