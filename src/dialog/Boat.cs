/*
 * Boat list dialog. Opening it while the loading indicator is active requests list 9001, which
 * fills UserData.BOAT and the count fields. display then rebuilds one BoatItem card per boat in a
 * horizontal strip. Selecting a boat tells UIBoat, sends request 9002 and refreshes every card.
 * The buttons open the tips dialog for two purchases or switch to the lottery dialog, and Update
 * periodically hides cards outside the scroll view.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using libs.util;


namespace dialog
{
	public class Boat : UIDialogBase
	{
		public const string BOAT_COUNT_PRICE = "10";
		public static Boat instance = null;
		
		void Awake()
		{
			instance = this;
			Util.o(__btn_close).press(evt_hide_window, "UI_DIALOG_BOAT");
			Util.o(__btn_count).press(evt_add_count);
			Util.o(__btn_num).press(evt_add_num);
			Util.o(__btn_get_newBoat).press(evt_get_new);
			rectTransform = __go_scroll.GetComponent<RectTransform>();
		}

		void evt_hide_window(GameObject go, string args)
		{
			// OnEnable turns the content back on when the dialog reopens after a finished load.
			__go_content.SetActive(false);
			evt_hide_dialog(go, args);
		}

		
		void OnEnable()
		{
			// __go_loading is turned off only by display, so every opening fetches the list until
			// one load has finished.
			if(__go_loading.activeSelf)
			{
				__go_content.SetActive(false);
				getList();
			}
			else
			{
				__go_content.SetActive(true);
			}
		}

		public void update()
		{
			__txt_count.text = UserData.instance.BOAT_COUNT.ToString();
			__txt_count_price.text = BOAT_COUNT_PRICE;
			__txt_num.text = UserData.instance.BOAT.Count + "/" + UserData.instance.BOAT_TOTAL;
			// BOAT_EXTEND 0 shows 5 and 2 shows 15; evt_add_num parses this label back as the
			// price.
			__txt_num_price.text = ((UserData.instance.BOAT_EXTEND + 1) * 5).ToString();
		}

		void evt_add_count(GameObject go, string args)
		{
			UIDialog.instance.show("UI_DIALOG_TIPS");
			Tips.instance.setData(1, int.Parse(BOAT_COUNT_PRICE));
		}

		void evt_add_num(GameObject go, string args)
		{
			UIDialog.instance.show("UI_DIALOG_TIPS");
			Tips.instance.setData(2, int.Parse(__txt_num_price.text));
		}

		void evt_get_new(GameObject go, string args)
		{
			UIDialog.instance.hide("UI_DIALOG_BOAT");
            UIDialog.instance.show("UI_DIALOG_LOTTERY");
        }

		void Update()
		{
			// Runs about ten times a second. A card whose local x distance from the scroll view
			// reaches its width is deactivated, and it is reactivated once back in range.
			if(updateDelay > 0.1f)
			{
				updateDelay = 0;
				foreach(int key in elemList.Keys)
				{
					float x = Mathf.Abs(rectTransform.InverseTransformPoint(elemList[key].transform.position).x);
					bool visible = x < rectTransform.rect.width; 
					if(visible != elemList[key].gameObject.activeSelf)
					{
						elemList[key].gameObject.SetActive(visible);
					}
				}
			}
			updateDelay += Time.deltaTime;
		}

		public void select(int id)
		{
			UIBoat.instance.setBoat(id);
			// The refresh reads each entry's display flag at once, without waiting for a reply to
			// 9002.
			Recv.send(9002, "{\"id\":\"" + id + "\"}", null);

			foreach(int k in UserData.instance.BOAT.Keys)
			{
				if(int.Parse(UserData.instance.BOAT[k]["display"].ToString()) == 1)
				{
					elemList[k].doDisplay();
				}
				else
				{
					elemList[k].unDisplay();
				}
			}
		}


		private Dictionary<int, BoatItem> elemList = new Dictionary<int, BoatItem>();

		void getList()
		{
			__go_loading.SetActive(true);
			Recv.send(9001, "{}", delegate(string[] res)
			{
				for(int i = 0; i < res.Length; i++)
				{
					Parse parse = Json.parse(res[i]);
					if(parse.op.Equals("9001"))
					{
						JsonData msg = parse.msg;
						// BOAT is replaced only when a response with op 9001 arrives, and the
						// first such response wins.
						UserData.instance.BOAT.Clear();
						if(msg.Inst_Object.ContainsKey("list") && msg["list"].IsObject)
						{
							foreach(string iid in msg["list"].Inst_Object.Keys)
							{
								UserData.instance.BOAT.Add(int.Parse(iid), msg["list"][iid]);
							}
						}
						UserData.instance.BOAT_TOTAL = int.Parse(msg["total"].ToString());
						UserData.instance.BOAT_EXTEND = int.Parse(msg["extend"].ToString());
						UserData.instance.BOAT_COUNT = int.Parse(msg["count"].ToString());
						display();									
						break;
					}
				}
			});
		}

		public void display()
		{
			update();
			elemList.Clear();
			// Destroy takes effect at frame end, so childCount stays fixed while this loop runs.
			for(int i = 0; i < __go_content.transform.childCount; i++)
			{
				Destroy(__go_content.transform.GetChild(i).gameObject);
			}

			Debug.Log("data.Count: " + UserData.instance.BOAT.Count);
			float width = __go_item.GetComponent<RectTransform>().rect.width;
			// The strip is one card wide per boat, and card i is placed at width * i.
			__go_content.GetComponent<RectTransform>().sizeDelta = new Vector2(width * UserData.instance.BOAT.Count, 0);
			int index = 0;
			foreach(int id in UserData.instance.BOAT.Keys)
			{
				GameObject go = GameObject.Instantiate<GameObject>(__go_item);
                go.name = id.ToString();
				BoatItem item = go.GetComponent<BoatItem>();
				item.setData(id);
				// Here display > 0 picks the highlighted state, while select tests display == 1.
				if(int.Parse(UserData.instance.BOAT[id]["display"].ToString()) > 0)
				{
					item.doDisplay();
				}
				else
				{
					item.unDisplay();
				}
				go.transform.SetParent(__go_content.transform);
				go.transform.localPosition = new Vector3(width * index, 0, 0);
				go.transform.localScale = __go_item.transform.localScale;	

				index ++;
				elemList.Add(id, item);
			}

			if(index > 0)
			{
				__txt_epmty.gameObject.SetActive(false);
			}
			else
			{
				__txt_epmty.gameObject.SetActive(true);
			}
			__go_loading.SetActive(false);
			__go_content.SetActive(true);
		}
		
		public GameObject __go_scroll;
		public GameObject __go_content;
		public GameObject __go_item;
		public GameObject __go_loading;

		public Text __txt_count;
		public Button __btn_count;
		public Text __txt_count_price;
		public Text __txt_num;
		public Button __btn_num;
		public Text __txt_num_price;
		public Text __txt_epmty;
		public Button __btn_get_newBoat;
		private RectTransform rectTransform;
		private float updateDelay = 0;
	}
}
