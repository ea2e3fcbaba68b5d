/*
 * Fills the player status panel from UserData: name, level, experience bar, gold, diamonds,
 * happiness and idle role count, plus the VIP, gender and avatar images. Awake fills it once, and
 * later changes show only when update() is called again.
 */
using UnityEngine;
using UnityEngine.UI;
using AnimationOrTween;

public class UIStatus : MonoBehaviour {

	public static UIStatus instance = null;

	public Sprite[] __spr_vip;
	public Sprite[] __spr_gender;
	public Sprite[] __spr_avatar;

	
	public Image __img_exp_slider;
	public Image __img_heard_silder;
	public Image __img_gender;
	public Image __img_avatar;
	public Image __img_vip;
	public Text __txt_nickname;
	public Text __txt_lv;
	public Text __txt_exp_full;
	public Text __txt_exp_next;
	public Text __txt_role_num;
	public Text __txt_gold;
	public Text __txt_diamond;
	public Text __txt_happy;

	void Awake(){
		instance = this;
		update ();
	}
	
	public void update(){
		__txt_nickname.text = UserData.instance.nickname;
		// Only when viewing one's own data is Session.level synced and the Info panel refreshed.
		if( Const.Session.userId == Const.Session.viewId ){
			Const.Session.level = UserData.instance.level;
			if( Info.instance != null ){
				Info.instance.update();
			}
		}
		__txt_lv.text = UserData.instance.level.ToString();
		__txt_exp_next.text = UserData.instance.exp.ToString();
		__txt_exp_full.text = Conf.level( UserData.instance.level ).exp.ToString();
		// Fill is exp over the level's required exp, e.g. 30 of 120 gives 0.25.
		__img_exp_slider.fillAmount = (float)UserData.instance.exp / (float)( Conf.level( UserData.instance.level ).exp );
		__txt_gold.text = UserData.instance.gold.ToString();
		__txt_diamond.text = UserData.instance.diamond.ToString();
		__img_heard_silder.fillAmount = (float)UserData.instance.happy / (float)( UserData.instance.happyCount );
		// Floored percentage, e.g. happy 37 of happyCount 40 gives 0.925, shown as 92%.
		__txt_happy.text = Mathf.FloorToInt( __img_heard_silder.fillAmount * 100 ) + "%";
		// Same count that Worker.initWorker spawns as roles.
		__txt_role_num.text = ( UserData.instance.workerCount - UserData.instance.worker ) + "";
		
		Tools.setVip( __img_vip , int.Parse( UserData.instance.vip["level"].ToString() ) );
		Tools.setGender( __img_gender , UserData.instance.gender );
		Tools.setAvatar( __img_avatar , UserData.instance.gender );
	}


}
