/*
 * Drives the entry screen. Start registers the button handlers, reads each static config table
 * once to log its row count, and then calls begin to animate the quick-start and account buttons
 * into place. In the Windows editor, quick start either reuses the remembered cookie credentials
 * or creates a throwaway account. On other platforms it calls into the Android activity instead,
 * and Callback takes the result. Every request sent from here passes its reply to
 * Login.instance.login, which may hide __go_login and play __ske_movie before switching scenes.
 * show, hide and tips are used by Login to swap panels and report errors.
 */
using libs.core;
using entity;
using libs.util;

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;
using LitJson;

public class Enter : MonoBehaviour {
	
	public Button __btn_quick;
	public Button __btn_login;
	public RectTransform __rect_logo;
	public RectTransform __txt_tips;
	public GameObject __go_login;
	public SkeletonAnimation __ske_movie;
	public Button __btn_skip;

	/// <summary>
	/// Set in Start so Login and other scripts can reach this screen; a later Enter starting would
	/// replace it.
	/// </summary>
	public static Enter instance = null;
	
	/// <summary>
	/// Blocks a second platform login while one is pending. It is set in evt_quick and cleared on
	/// every Callback branch, either at once or when the follow-up request answers.
	/// </summary>
	private bool    loggingIn;
	public Text     __txt_result;
	
	void Start() {
		instance = this;
		__txt_result.text = string.Empty;
		Util.o(__btn_quick).press(evt_quick);
		Util.o(__btn_login).press(evt_login);
		Util.o(__btn_skip).press(evt_skip);
		__btn_quick.gameObject.SetActive (false);
		__btn_login.gameObject.SetActive (false);
		// Each static list is read here only so its row count is written to the log at startup;
		// the locals are not used again.
		Dictionary<int, ItemVo> itemVo = ItemVo.list; Debug.Log ("init...itemVo.."+itemVo.Count+" rows.");
		Dictionary<int, CropVo> cropVo = CropVo.list; Debug.Log("init...CropVo.."+cropVo.Count+" rows.");
		Dictionary<int, TaskVo> taskVo = TaskVo.list; Debug.Log("init...TaskVo.."+taskVo.Count+" rows.");
		Dictionary<int, LevelVo> levelVo = LevelVo.list; Debug.Log("init...LevelVo.."+levelVo.Count+" rows.");
		Dictionary<int, BuildVo> buildVo = BuildVo.list; Debug.Log("init...BuildVo.."+buildVo.Count+" rows.");
        Dictionary<int, StoreVo> storeVo = StoreVo.list; Debug.Log("init...StoreVo.."+storeVo.Count+" rows.");
		Dictionary<int, LotlabelVo> lotVo = LotlabelVo.list; Debug.Log("init...LotlabelVo.."+lotVo.Count+" rows.");
		Dictionary<int, LotteryVo> luckVo = LotteryVo.list; Debug.Log("init...LotteryVo.."+luckVo.Count+" rows.");
		begin();
	}
	
	public void begin() {
		// In the editor, quick start sits at x -160 beside the account button; elsewhere it is
		// centred at x 0 because the account button is hidden.
		Vector3 quickPos = new Vector3(-160, -100, 0);
		Vector3 loginpos = __btn_login.transform.localPosition ;

		__btn_quick.gameObject.SetActive (true) ;

		if(Application.platform == RuntimePlatform.WindowsEditor)
		{
			__btn_login.gameObject.SetActive (true) ;
		}
		else
		{
			quickPos = new Vector3(0 , -100 , 0) ;
			__btn_login.gameObject.SetActive (false) ;			
		}

		// Subtracting (0, -150, 0) raises each button 150 units. The tweens below then slide it
		// back down while growing from half size to full with an OutBack overshoot over 0.8 s. For
		// example, a login button at y -100 starts at y 50 and returns to y -100, because loginpos
		// was read before the shift.
		__btn_quick.transform.localPosition -= new Vector3(0, -150, 0);
		__btn_login.transform.localPosition -= new Vector3(0, -150, 0);
		
		__btn_quick.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		__btn_login.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		
		__btn_quick.transform.DOScale(new Vector3(1, 1, 1), 0.8f).SetEase(DG.Tweening.Ease.OutBack);
		__btn_login.transform.DOScale(new Vector3(1, 1, 1), 0.8f).SetEase(DG.Tweening.Ease.OutBack);
		__btn_quick.transform.DOLocalMove(quickPos, 0.8f).SetEase(DG.Tweening.Ease.OutBack);
		__btn_login.transform.DOLocalMove(loginpos, 0.8f).SetEase(DG.Tweening.Ease.OutBack);
	}

	void evt_quick (GameObject go, string args)
	{
		Sound.Play("ButtonOn");
		if(Application.platform == RuntimePlatform.WindowsEditor)
		{
			// Slots 0 and 1 hold the passport and password that Login.login stores when its
			// remember toggle is on.
			string[] cookie = Util.cookie();
			if(cookie[0]!=null && cookie[1]!=null) {
				string passport = cookie[0];
				string password = cookie[1];
				JsonData body = new JsonData();
				body["passport"] = passport;
				body["password"] = password;
	            Recv.send(1002, body.ToJson(), (string[] res)=>{
	                Login.instance.login (passport,password, res);
				});
			}
			else {
				System.DateTime now = System.DateTime.Now;
				// The year, month, day, hour and minute are joined with no padding, followed by
				// two random integers from 10 to 98. The result is also used as the password, and
				// both are passed to Login.login.
				string passport = now.Year + "" + now.Month + ""+ now.Day + ""+ now.Hour + ""+ now.Minute +""+Random.Range(10,99)+""+Random.Range(10,99);
				string password = passport;
				Recv.send(1001, "{\"passport\":\"" + passport + "\", \"password\":\"" + password + "\"}", (string[] res) => {
					Login.instance.login(passport, password, res);
				});
			}
		}
		else
		{
			// Only one platform login may be pending, so repeated taps are dropped until Callback
			// clears the flag.
			if (loggingIn)
			{
				return;
			}

			loggingIn = true;
			Enter.instance.__txt_result.text = "正在使用小米账户登录..";

			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			// Calls the activity's Login method with this object's hierarchy path as its only
			// argument.
			jo.Call("Login", "Canvas/Login/Enter");

		}
	}

	/// <summary>
	/// Splits the result on '|'. Two parts mean failure, and part 0 is shown as a tip. Four parts
	/// with part 3 equal to 0 send request 1014 with b as part 1 and c as part 0, and part 1 is
	/// then used as both passport and password for Login.login. Any other shape, or a nonzero part
	/// 3, only clears loggingIn.
	/// </summary>
	public void Callback (string msg)
	{
		__txt_result.text = "正在读取角色信息..";
		string[] ret = msg.Split('|');
		if (ret.Length == 2) {
			UIDialog.instance.tips(ret[0]);
			loggingIn = false;
		}
		else if (ret.Length == 4) {
			if (int.Parse (ret [3]) == 0) {
				JsonData body = new JsonData();
				body["a"] = "1";
				body["b"] = ret [1];
				body["c"] = ret [0];
				Recv.send (1014, body.ToJson(), (string[] res) => {
					loggingIn = false;
					Login.instance.login (ret [1], ret [1], res);
				});
			}
			else {
				loggingIn = false;
			}
		}
		else {
			loggingIn = false;
		}
	}

	void evt_login(GameObject go, string args) {
		Sound.Play("ButtonOn");
		// Swaps to the Login panel by sliding it in and this panel out.
		Login.instance.show();
		instance.hide();
	}
	
	void evt_skip(GameObject go, string args) {
		// Skip restarts the intro animation state and goes straight to the main scene.
		instance.__ske_movie.Reset();
		Util.Go(Const.SCENES.MAIN);
	}
	
	public void show()
	{
		// show and hide slide the panel on Y between 0 and -1000 over 0.5 s; Login and Register
		// use the same two positions to swap panels.
		this.transform.DOLocalMoveY(0, 0.5f);
	}
	
	public void hide()
	{
		this.transform.DOLocalMoveY(-1000, 0.5f);
	}
	
	public void tips(string msg)
	{
		__txt_tips.gameObject.SetActive(true);
		__txt_tips.GetComponentInChildren<Text>().text = msg;
		// Cancelling first restarts the 2 s timer, so a newer tip stays up the full two seconds
		// instead of being hidden by an older pending dx.
		CancelInvoke("dx");
		Invoke("dx", 2f);
	}
	
	void dx()
	{
		__txt_tips.gameObject.SetActive(false);
	}
}
