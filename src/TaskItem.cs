/*
 * One row of the task list: setData shows a task's progress, rewards and state, and the give
 * button lets the player claim a finished task. Claiming opens the reward dialog with a JSON
 * summary and removes the task at once. The rewards themselves are granted only in
 * evt_close_callback, when that dialog closes, which then makes the list rebuild. Pointer down and
 * up shrink and restore the content as press feedback.
 */
using UnityEngine;
using UnityEngine.UI;
using entity;
using LitJson;
using DG.Tweening;
using UnityEngine.EventSystems;

public class TaskItem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler{

	public Text __txt_name;
	public Text __txt_desc;
	public Text __txt_gold;
	public Text __txt_exp;
	public Image __img_icon1;
	public Image __img_icon2;
	public Image __img_give;
	public Image __img_complete;
	public Button __btn_give;

	public RectTransform __rect_content;

	private int taskId;

	void Awake(){
		Util.o (__btn_give).press (evt_submit_give);
	}

	public void setData(int id){
		taskId = id;
		TaskVo task = Conf.task (id);
		// For target 1 the progress is the player's level, and for target 4 the count from
		// buildNum(args1). Either value is written back into the saved task before display; other
		// targets keep their stored num.
		if (task.target == 1) {
			UserData.instance.TASK[id]["num"] = (JsonData)UserData.instance.level;
		}
		if (task.target == 4) {
			UserData.instance.TASK[id]["num"] = (JsonData)UserData.instance.buildNum(task.args1);
		}
		// Progress reads num over the goal args2, e.g. level 7 toward a goal of 10 shows （7/10）.
		string _num = "（"+UserData.instance.TASK[id]["num"]+"/"+task.args2+"）";
		__txt_name.text = task.name + _num;
		__txt_desc.text = task.desc;
		__txt_gold.text = task.gold.ToString ();
		__txt_exp.text = task.exp.ToString ();
		// Type 1 tasks show the first icon, and every other type shows the second.
		if (task.type == 1) {
			__img_icon1.gameObject.SetActive(true);
			__img_icon2.gameObject.SetActive(false);
		} else {
			__img_icon1.gameObject.SetActive(false);
			__img_icon2.gameObject.SetActive(true);
		}
		// Only status 2 shows the completed mark and the claim button.
		if (int.Parse(UserData.instance.TASK [id] ["status"].ToString()) == 2) {
			__img_give.gameObject.SetActive(false);
			__img_complete.gameObject.SetActive(true);	
			__btn_give.gameObject.SetActive(true);	
		} else {
			__img_give.gameObject.SetActive(true);
			__img_complete.gameObject.SetActive(false);	
			__btn_give.gameObject.SetActive(false);	
		}
	}

	private void evt_submit_give(GameObject go, string args){
		entity.TaskVo task = Conf.task (taskId);
		Sound.Play ("TaskComplete");
		UIDialog.instance.show ("UI_DIALOG_REWARD", evt_close_callback);

		JsonWriter jw = new JsonWriter ();
		jw.WriteObjectStart ();
		// Only positive reward fields are written, so a task without diamonds or item yields e.g.
		// {"exp":50,"gold":200}.
		if (task.exp > 0) {
			jw.WritePropertyName("exp");
			jw.Write(task.exp);
		}
		if (task.gold > 0) {
			jw.WritePropertyName("gold");
			jw.Write(task.gold);
		}
		if (task.diamond > 0) {
			jw.WritePropertyName("diamond");
			jw.Write(task.diamond);
		}
		if (task.itemId > 0) {
			jw.WritePropertyName("item");
			jw.Write(task.itemId);
		}
		jw.WriteObjectEnd ();
		Reward.instance.setData (JsonMapper.ToObject (jw.ToString ()));

		// Removed now so the task cannot be claimed twice; the completion event fires once per
		// task id (a daily task's once a day).
		UserData.instance.TASK.Remove (taskId);
		if (!UserData.instance.TASK_COMPLETE.Contains(taskId)) {
			Util.Call("_DATA_EYE_TASK_COMPLETE_",taskId.ToString());
			UserData.instance.TASK_COMPLETE.Add(taskId);
		}
	}

	private void evt_close_callback(){
		// taskId still holds the claimed task after it left TASK, and Conf.task supplies its
		// reward values.
		entity.TaskVo task = Conf.task (taskId);
		if(task.exp > 0){
			UserData.instance.addExp(task.exp);
		}
		if(task.gold > 0){
			UserData.instance.addGold(task.gold);
		}
		if(task.diamond > 0){
			UserData.instance.addDiamond(task.diamond);
		}
		if(task.itemId > 0){
			// An item reward always grants a single unit.
			UserData.instance.addItem(task.itemId,1);
		}
		// Refreshing rebuilds the list, which destroys this row.
		Task.instance.refresh ();
	}

	public void OnPointerDown (PointerEventData data){
		__rect_content.DOScale(new Vector3(0.95f, 0.95f, 0.95f),0.3f);
	}
	
	public void OnPointerUp (PointerEventData data){
		__rect_content.DOScale(new Vector3(1f, 1f, 1f),0.3f);
	}
}
