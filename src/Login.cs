/*
 * Handles the account login panel and the reply handling shared by every login and registration
 * path. evt_login sends the typed passport and password with request 1002, while Enter and
 * Register send their own requests but pass the replies to login too. On success, login sets both
 * session ids, saves or clears the cookie, and either goes straight to the main scene or plays
 * Enter's intro animation first. On failure it shows a tip through Enter.
 */
using libs.core;
using libs.util;
using entity;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using LitJson;
using Spine.Unity;

public class Login : MonoBehaviour {

	public InputField __ipt_passport;
	public InputField __ipt_password;
	public Button __btn_close;
	public Button __btn_login;
	public Button __btn_register;
	public Toggle __btn_rememberme;

	public static Login instance = null;
	
	void Awake () {
		instance = this;
		string[] cookie = Util.cookie();
		// The fields are prefilled only when both remembered slots are set.
		if (cookie[0]!=null && cookie[1]!=null) {
			__ipt_passport.text = cookie[0];
			__ipt_password.text = cookie[1];
		}
		Util.o(__btn_close).press(evt_close);
		Util.o(__btn_login).press(evt_login);
		Util.o(__btn_register).press(evt_register);
	}
	
	void evt_login(GameObject go, string args) {
		Sound.Play("ButtonOn");
		string passport = __ipt_passport.text ;
		string password = __ipt_password.text ;
		JsonData body = new JsonData();
		body["passport"] = passport;
		body["password"] = password;
		Recv.send(1002, body.ToJson(), (string[] res)=>{
			instance.login(passport,password, res);
		});
	}

	public void login(string passport, string password, string[] res)
	{
		for (int i=0; i<res.Length; i++) {
			Parse parse = Json.parse(res[i]);
			// A reply holding code is a login result and must also carry isfrst; a code of 1 or
			// more means success.
			if(parse.msg.Inst_Object.ContainsKey("code")) {
				int isNew = int.Parse(parse.msg["isfrst"].ToString());
				int code = int.Parse(parse.msg["code"].ToString());

				if(code>=1) {
					Const.Session.userId = int.Parse(parse.msg["userId"].ToString());
					// viewId starts equal to userId, which Loading treats as the player viewing
					// their own data.
					Const.Session.viewId = int.Parse(parse.msg["userId"].ToString());
					if(__btn_rememberme.isOn) {
						Util.setCookie(new string[]{passport, password});
					}
					else {
						Util.delCookie();
					}
					// A positive isfrst goes straight to the main scene. Zero hides the login UI
					// and restarts the intro animation, and CompleteAnimation changes scene once
					// that animation completes.
					if(isNew>0) {
						Util.Go(Const.SCENES.MAIN);
					}
					else {
						Enter.instance.__go_login.SetActive(false);
						Enter.instance.__ske_movie.Reset();
						Enter.instance.__ske_movie.state.Complete += CompleteAnimation;
					}
				}
				else {
					#region "error code handle"
					if(parse.msg.Inst_Object.ContainsKey("tips")) {
						Enter.instance.tips(parse.msg["tips"].ToString());
					}
					else {
						Enter.instance.tips(parse.msg["message"].ToString());
					}
					#endregion
				}
			}
			else {
				// Replies without code show tips, then message, then a fixed network error text,
				// in that order of preference.
				if(parse.msg.Inst_Object.ContainsKey("tips")) {
					Enter.instance.tips(parse.msg["tips"].ToString());
				}
				else if(parse.msg.Inst_Object.ContainsKey("message")) {
					Enter.instance.tips(parse.msg["message"].ToString());
				}
				else {
					Enter.instance.tips("-101 网络错误，请联系客服人员");
				}
			}
		}
	}
	
	void CompleteAnimation (Spine.AnimationState state, int trackIndex, int loopCount) {
		// The handler unsubscribes on the first completion with loopCount of at least 1, so the
		// scene change happens only once.
		if(loopCount>=1) {
			Enter.instance.__ske_movie.state.Complete -= CompleteAnimation;
			Util.Go(Const.SCENES.MAIN);
		}
	}
	
	void evt_close(GameObject go, string args) {
		Sound.Play("ButtonOff");
		instance.hide();
		Enter.instance.show();
	}
	
	void evt_register(GameObject go, string args) {
		Sound.Play("ButtonOn");
		instance.hide();
		Register.instance.show();
	}
	
	public void show()
	{
		this.transform.DOLocalMoveY(0, 0.5f);
	}
	
	public void hide()
	{
		this.transform.DOLocalMoveY(-1000, 0.5f);
	}
}
