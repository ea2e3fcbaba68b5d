/*
 * Lists worker roles (typeId 1 in BaseEntity<RoleVo>.list) as RoleItem cards in a horizontal
 * scroll, locked or unlocked by whether UserData.instance.ROLE holds them. select() shows the
 * first two nonzero bonuses of a role and moves the highlight from the previous selection, which
 * starts as UserData.instance.roleStyle. An active loading object requests a rebuild on the next
 * OnEnable, and refresh() sets it. Update culls cards outside the scroll area.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using libs.core;
using entity;

namespace dialog
{
    public class Role : UIDialogBase
    {
        public static Role instance = null;

        public GameObject __go_scroll;
		public GameObject __go_content;
		public GameObject __go_item;
		public GameObject __go_loading;
		public Text __txt_args1;
        public Text __txt_args2;
        public Text __txt_roleNum;
		/// <summary>
		/// Id of the highlighted role. It must be a key of elemList when select runs, since it is
		/// used to remove the highlight.
		/// </summary>
		public int selected;
		//data
        private RectTransform rectTransform;
        private float updateDelay = 0f;
		private Dictionary<int,RoleItem> elemList = new Dictionary<int, RoleItem>();

        void Awake()
        {
            instance = this;
			Util.o(__btn_close).press(evt_hide_window,"UI_DIALOG_ROLE");
			rectTransform = __go_scroll.GetComponent<RectTransform>();
			selected = UserData.instance.roleStyle;
        }

        public void update()
        {
            // Updates the worker count label; it is not called within this class.
            __txt_roleNum.text = UserData.instance.workerCount.ToString();
        }

		private void evt_hide_window(GameObject go, string args)
		{
			__go_content.SetActive (false);
			evt_hide_dialog(go, args);
		}
        void OnEnable()
        {
            // An active loading object means the list is stale. display() clears it, so later
            // openings only reveal the existing cards.
            if (__go_loading.activeSelf)
            {
                __go_content.SetActive(false);
                display();
            }
            else
                __go_content.SetActive(true);
        }

        void Update()
        {
            if (updateDelay > 0.1f)
            {
                updateDelay = 0f;
				foreach (int id in elemList.Keys) {
					// Cards whose local x exceeds the scroll width are deactivated; this is
					// checked about every 0.1 s.
					bool isShow = Mathf.Abs (rectTransform.InverseTransformPoint (elemList[id].transform.position).x) < rectTransform.rect.width;
					if (isShow != elemList[id].gameObject.activeSelf) {
						elemList[id].gameObject.SetActive (isShow);
					}
				}
            }
            updateDelay += Time.deltaTime;
        }
        
		public void select(int id){
			Sound.Play("ButtonOff");
			// Bonuses are collected in a fixed order and zeros are skipped, so with only sellGold
			// and yieldTime set, those two fill the labels.
			List<KeyValuePair<string,int>> bonuses = new List<KeyValuePair<string, int>> ();
			//条件添加参数 任务交货经验 任务交货金币 售卖经验 售卖金币 生产经验 生产时间
			if (Conf.role (id).taskExp > 0)
				bonuses.Add (new KeyValuePair<string, int> ("任务经验", Conf.role (id).taskExp));
			if (Conf.role (id).taskGold > 0)
				bonuses.Add (new KeyValuePair<string, int> ("任务金币", Conf.role (id).taskGold));
			if (Conf.role (id).sellExp > 0)
				bonuses.Add (new KeyValuePair<string, int> ("售卖经验", Conf.role (id).sellExp));
			if (Conf.role (id).sellGold > 0)
				bonuses.Add (new KeyValuePair<string, int> ("售卖金币", Conf.role (id).sellGold));
			if (Conf.role (id).yieldExp > 0)
				bonuses.Add (new KeyValuePair<string, int> ("生产经验", Conf.role (id).yieldExp));
			if (Conf.role (id).yieldTime > 0)
				bonuses.Add (new KeyValuePair<string, int> ("生产时间", Conf.role (id).yieldTime));

			// Both labels default to the no-bonus text, and a third or later bonus is not
			// displayed.
			__txt_args1.text = "无加成";
			__txt_args2.text = "无加成";
			if (bonuses.Count > 0) {
				// Shown as the name, "+", the value and "%"; a value of 10 gives "+10%".
				__txt_args1.text = bonuses [0].Key + "+" + bonuses [0].Value + "%";
				if (bonuses.Count > 1)
					__txt_args2.text = bonuses [1].Key + "+" + bonuses [1].Value + "%";
			}

			// Both ids must be in elemList or the lookup throws. Selecting the same id again
			// removes the highlight and then restores it.
			elemList[selected].unActive ();
			elemList[id].setActive ();
			selected = id;
		}

		public void refresh(){
            // Only marks the list stale; the rebuild happens in the next OnEnable.
            __go_loading.SetActive(true);
		}

        private void display()
        {
            elemList.Clear();

            for (int i = 0; i < __go_content.transform.childCount; i++)
            {
                Destroy(__go_content.transform.GetChild(i).gameObject);
            }

			//只显示工人
            Dictionary<int,RoleVo> data = new Dictionary<int, RoleVo>();
			foreach(int i in BaseEntity<RoleVo>.list.Keys){
				// Only roles with typeId 1 are kept.
				if(BaseEntity<RoleVo>.list[i].typeId == 1){
					data.Add(i,BaseEntity<RoleVo>.list[i]);
				}
            }

            Debug.Log("data.Count: " + data.Count);
            float width = __go_item.GetComponent<RectTransform>().rect.width;
            __go_content.GetComponent<RectTransform>().sizeDelta = new Vector2(width * data.Count, 0f);
            int index = 0;
            foreach (int i in data.Keys)
            {
                GameObject go = GameObject.Instantiate(__go_item);
                go.name = i.ToString();
				RoleItem item = go.GetComponent<RoleItem>();
				item.setData(i);
				// Roles present in UserData.instance.ROLE are shown unlocked.
				if(UserData.instance.ROLE.ContainsKey(i)){
					item.unlock();
				}else{
					item.setlock();
				}

                go.transform.SetParent(__go_content.transform);
                go.transform.localPosition = new Vector3(width * index, 0f, 0f);
                go.transform.localScale = __go_item.transform.localScale;
                index++;
                elemList.Add(i,item);
            }
			// Reapplies the stored selection after the rebuild, which also refreshes the bonus
			// labels and plays the button sound.
			select (selected);
            __go_loading.SetActive(false);
            __go_content.SetActive(true);
        }
    }
}
