/*
 * Registration panel. evt_submit sends the typed passport and password with request 1001 and
 * passes the reply to Login.instance.login, so a successful registration ends like a login.
 * Closing slides this panel away and brings back the Login panel.
 */
using libs.util;
using libs.core;
using entity;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using LitJson;

public class Register : MonoBehaviour {
	
	public InputField __ipt_passport;
	public InputField __ipt_password;
	public Button __btn_close;
	public Button __btn_submit ;
	
	public static Register instance = null;
	private void Awake () {
		instance = this;
		Util.o(__btn_close).press(evt_close);
		Util.o(__btn_submit).press(evt_submit);
	}

	void evt_submit(GameObject go, string args) {
		Sound.Play("ButtonOn");
		string passport = __ipt_passport.text;
		string password = __ipt_password.text;
		JsonData body = new JsonData();
		body["passport"] = passport;
		body["password"] = password;
		Recv.send(1001, body.ToJson(), (string[] res)=>{
			Login.instance.login(passport,password, res);
		});
	}
	
	void evt_close(GameObject go, string args) {
		Sound.Play("ButtonOff");
		instance.hide();
		Login.instance.show();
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
