/*
 * Task list dialog that reconciles the saved task state with the task table and rebuilds one
 * TaskItem row per held task each time it is shown or refreshed. display rolls tasks over when the
 * stored day differs from today, then starts every task whose level and prerequisite are met. It
 * lists finished tasks before unfinished ones and stacks the rows at a fixed height. Update then
 * switches rows on and off depending on whether they lie within the scroll view's height. TaskItem
 * calls refresh after a reward is claimed.
 */
using UnityEngine;
using System.Collections.Generic;
using entity;
using LitJson;
using libs.core;

public class Task : UIDialogBase
{
	public const int TAG_LEVEL = 1;					//等级
	public const int TAG_BUILD = 3;					//建造建筑
	public const int TAG_SETBUILD = 4;				//摆放建筑
	public const int TAG_PRODUCT = 6;				//生产
	public const int TAG_COLLECT = 7;				//收取
	public const int TAG_ORDER = 9;					//订单
	public const int TAG_GOOD = 14;					//好友关怀
	public const int TAG_GHOST = 18;				//灵魂鬼船

	public static Task instance = null;

	public GameObject __go_scroll;
	public GameObject __go_content;
	public GameObject __go_item;

	public GameObject __go_loading;

	private List<GameObject> elemList = new List<GameObject>();

	private RectTransform rectTransform;
	private float updateDelay;

	void Start(){
		// The instance is set in Start rather than Awake, so TaskItem's call to refresh relies on
		// this dialog having started.
		instance = this;
		Util.o (__btn_close).press (evt_hide_window, "UI_DIALOG_TASK");

		rectTransform = __go_scroll.GetComponent<RectTransform> ();
	}

	private void evt_hide_window(GameObject go, string args){
		__go_content.SetActive (false);
		evt_hide_dialog (go, args);
	}

	void OnEnable(){
		__go_content.SetActive (false);
		display ();
	}

	void Update(){
		// Roughly every 0.1 seconds, a row stays active only while its y offset from the scroll
		// view's pivot is under one view height; with a 600-high view, a row at -650 is hidden.
		if (updateDelay > 0.1f) {
			updateDelay = 0;
			for (int i = 0; i < elemList.Count; i++) {
				Vector3 pos = rectTransform.InverseTransformPoint(elemList[i].transform.position);
				bool state = Mathf.Abs(pos.y) < rectTransform.rect.height;
				if(state != elemList[i].activeSelf){
					elemList[i].SetActive(state);
				}
			}
		}
		updateDelay += Time.deltaTime;
	}

	public void refresh(){
		__go_loading.SetActive (true);
		__go_content.SetActive (false);
		display ();
	}

	private void display(){
		Dictionary<int, TaskVo> tasks = BaseEntity<TaskVo>.list;
		elemList.Clear();

		//清理子级
		for(int i=0; i<__go_content.transform.childCount; i++){
			// Destroy is deferred to the end of the frame, so childCount does not shrink during
			// this loop.
			Destroy(__go_content.transform.GetChild(i).gameObject);
		}

		//任务跨天了，清理前一天任务
		if (!UserData.instance.TASK_TADAY.Equals (Util.TADAY)) {
			List<int> clearTask = new List<int>();
			foreach(int taskId in UserData.instance.TASK.Keys){
				if(Conf.task(taskId).level != UserData.instance.level){
					clearTask.Add(taskId);
				}
			}
			for(int i=0; i<clearTask.Count; i++){
				UserData.instance.TASK.Remove(clearTask[i]);
				Util.Call("_DATA_EYE_LEVELS_FAIL_", clearTask[i].ToString());

			}
			// A daily task claimed on an earlier day starts again.
			UserData.instance.TASK_COMPLETE.RemoveAll(taskId => Conf.task(taskId).type == 2);

		}


		List<int> complete = new List<int>();
		List<int> begin = new List<int>();
		//执行完成的任务
		foreach(int taskId in UserData.instance.TASK.Keys){
			// Status 2 marks a finished but unclaimed task; every other status counts as in
			// progress.
			if(int.Parse(UserData.instance.TASK[taskId]["status"].ToString()) == 2){
				complete.Add(taskId);
			}else{
				begin.Add(taskId);
			}
		}

		//开始条件任务(没有进行中，没有已完成，开始条件满足，等级要大于）
		foreach(int taskId in tasks.Keys){
			// A task starts only if it is not claimed, not already held, and the player's level
			// reaches its level. Type 1 tasks start once their prerequisite (require, 0 for none)
			// is claimed; type 2 tasks start only on a day not yet stamped in TASK_TADAY.
			if(!( UserData.instance.TASK_COMPLETE.Contains(taskId) || complete.Contains(taskId) || begin.Contains(taskId) || UserData.instance.level < tasks[taskId].level)){
				if(tasks[taskId].type == 1){
					if(tasks[taskId].require == 0 || UserData.instance.TASK_COMPLETE.Contains(tasks[taskId].require)){
						begin.Add(taskId);
						Util.Call("_DATA_EYE_TASK_BEGIN_",taskId+"|"+1);
						UserData.instance.TASK.Add(taskId, UserData.instance.newTaskData());
					}
				}
				if(tasks[taskId].type == 2 && !(Util.TADAY.Equals(UserData.instance.TASK_TADAY))){
					if(tasks[taskId].require == 0 || UserData.instance.TASK_COMPLETE.Contains(tasks[taskId].require)){
						begin.Add(taskId);
						Util.Call("_DATA_EYE_TASK_BEGIN_",taskId+"|"+3);
						UserData.instance.TASK.Add(taskId, UserData.instance.newTaskData());
					}
				}
			}
		}

		// The day is stamped only when some daily task is held, so a day that started none runs
		// the rollover branch again on the next display.
		bool hasDaily = false;
		foreach(int taskId in UserData.instance.TASK.Keys){
			if(Conf.task(taskId).type == 2){
				hasDaily = true;
			}
		}
		if (hasDaily) {
			UserData.instance.TASK_TADAY = Util.TADAY;
		}

		// Finished tasks come first in the list, followed by the ones in progress.
		for(int i=0; i<begin.Count; i++){
			complete.Add(begin[i]);
		}
		Debug.Log ("data.Count: "+complete.Count);
		float height = __go_item.GetComponent<RectTransform> ().rect.height;
		// Content height is row height times row count, and row i sits at -i × height: with
		// 100-high rows and 3 tasks, the content is 300 high and the rows sit at 0, -100 and -200.
		__go_content.GetComponent<RectTransform> ().sizeDelta = new Vector2 (0,height * complete.Count);

		for(int i=0; i<complete.Count; i++){
			GameObject item = GameObject.Instantiate(__go_item);
			item.name = tasks[complete[i]].name;
			item.transform.SetParent( __go_content.transform );
			TaskItem taskItem = item.GetComponent<TaskItem>();
			taskItem.setData(complete[i]);
			item.transform.localPosition = new Vector3(0, i*(height)*-1, 0);
			item.transform.localScale = __go_item.transform.localScale;

			elemList.Add(item);
		}
		__go_loading.SetActive (false);
		__go_content.SetActive (true);	
	}
}
