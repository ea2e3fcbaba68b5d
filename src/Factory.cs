/*
 * Runs the factory panel for one building: show lists the items the building can make, detail
 * records the chosen item and the materials it needs, and evt_doWork checks that choice against
 * queue space, owned materials and free workers before appending it to the building's work queue.
 * State is shared through buildId, selectItemId and expend, so show must run before detail, and
 * detail before evt_doWork. refresh and update redraw the queue slots from the building's work
 * list and countdown text. hide slides the panels away and clears isShow.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using LitJson;

using common;
using entity;

public partial class Factory : MonoBehaviour {

	// --------------------------------------------------------------- Class field region
	public GameObject __go_list;
	public GameObject __go_detail;
	public GameObject __go_rank;
	
	public Button __btn_close;
	public Text __txt_build_name;
	
	public GameObject __go_listItem1;
	public GameObject __go_listItem2;
	public GameObject __go_listItem3;
	public GameObject __go_listItem4;
	public GameObject __go_listItem5;
	public GameObject __go_listItem6;
	public GameObject __go_listItem7;
	public GameObject __go_listItem8;
	
	public Text __txt_name;
	public Text __txt_time;
	
	public GameObject __go_detailItem1;
	public GameObject __go_detailItem2;
	public GameObject __go_detailItem3;
	public GameObject __go_detailItem4;
	
	public Button __btn_dowork;
	public Button __btn_speed;
	public Button __btn_addRank;
	
	public GameObject __go_rankItem1;
	public GameObject __go_rankItem2;
	public GameObject __go_rankItem3;
	public GameObject __go_rankItem4;
	public GameObject __go_rankItem5;
	
	public GameObject __go_cdtime;
	public Text __txt_cdtime;
    // --------------------------------------------------------------- Private variable region

    private int selectItemId = 0;

	/// <summary>
	/// Key into UserData.instance.BUILD for the open building; while it is null, update draws
	/// nothing.
	/// </summary>
	private string buildId = null;

	/// <summary>
	/// List slots keyed 1 to 8, matching itemId1 to itemId8 of the building's static data.
	/// </summary>
	private Dictionary<int, GameObject> listItem = new Dictionary<int, GameObject>();

	private Dictionary<int, GameObject> detailItem = new Dictionary<int, GameObject>();

	/// <summary>
	/// Queue slots keyed 1 to 5; queue entry i is drawn in slot i + 1.
	/// </summary>
	private Dictionary<int, GameObject> rankItem = new Dictionary<int, GameObject>();

	public bool isShow = false;

    /// <summary>
    /// Slot number to item id for the open building, rebuilt on every show; an id of 0 leaves the
    /// slot hidden.
    /// </summary>
    private Dictionary<int, int> item = new Dictionary<int, int>();

    /// <summary>
    /// Material id to amount needed for selectItemId, filled by detail and read by evt_doWork.
    /// </summary>
    private Dictionary<int, int> expend = new Dictionary<int, int>();

    private GameObject selectItem;

    // --------------------------------------------------------------- Public function region
    public static Factory instance = null;

    /// <summary>
    /// The slot dictionaries are filled here, so every other method depends on Awake having run
    /// first.
    /// </summary>
    private void Awake()
    {
        instance = this;
		
		// 关闭按钮
		Util.o(__btn_close).press(delegate(GameObject go, string args) { this.hide(); });
        // 开始工作
        Util.o(__btn_dowork).press(this.evt_doWork);

        // 加速
        Util.o(__btn_speed).press(this.evt_speedUp);

        // 升级工人上限
        Util.o(__btn_addRank).press(this.evt_addRank);

        // 初始化按钮
		__btn_speed.gameObject.SetActive (false);

        listItem.Add(1, __go_listItem1);
        listItem.Add(2, __go_listItem2);
        listItem.Add(3, __go_listItem3);
        listItem.Add(4, __go_listItem4);
        listItem.Add(5, __go_listItem5);
        listItem.Add(6, __go_listItem6);
        listItem.Add(7, __go_listItem7);
        listItem.Add(8, __go_listItem8);

        // Each list button calls detail, which parses the slot's GameObject name as an item id;
        // show renames each slot to its item id.
        Util.o(__go_listItem1.GetComponent<Button>()).press(this.detail);
        Util.o(__go_listItem2.GetComponent<Button>()).press(this.detail);
        Util.o(__go_listItem3.GetComponent<Button>()).press(this.detail);
        Util.o(__go_listItem4.GetComponent<Button>()).press(this.detail);
        Util.o(__go_listItem5.GetComponent<Button>()).press(this.detail);
        Util.o(__go_listItem6.GetComponent<Button>()).press(this.detail);
        Util.o(__go_listItem7.GetComponent<Button>()).press(this.detail);
        Util.o(__go_listItem8.GetComponent<Button>()).press(this.detail);

		detailItem.Add (1, __go_detailItem1);
		detailItem.Add (2, __go_detailItem2);
		detailItem.Add (3, __go_detailItem3);
		detailItem.Add (4, __go_detailItem4);

		rankItem.Add (1, __go_rankItem1);
		rankItem.Add (2, __go_rankItem2);
		rankItem.Add (3, __go_rankItem3);
		rankItem.Add (4, __go_rankItem4);
		rankItem.Add (5, __go_rankItem5);
    }


    private void evt_speedUp(GameObject go, string args)
    {
        Sound.Play("ButtonOff");

        UIDialog.instance.show("UI_DIALOG_SPEED_UP_CONFIRM");

        // The dialog is shown first, then given the building id, so SpeedUpConfirm.instance must
        // already exist when the dialog opens.
        SpeedUpConfirm.instance.setData(buildId);
    }

    private void evt_addRank(GameObject go, string args)
    {
        Sound.Play("ButtonOff");

        UIDialog.instance.show("UI_DIALOG_ADD_RANK");

        AddRank.instance.setData(buildId);
    }

	/*
	 *显示工厂列表 
	 */
	public void show(string _buildId) {

		isShow = true;

		buildId = _buildId;

        BuildDataVo builddata = UserData.instance.BUILD[buildId];

        __txt_build_name.text = builddata.name;

        // When collect() is true, the panel stops here and is not laid out, but isShow and buildId
        // are already set.
        if (builddata.collect())
        {
            Guide.instance.PlantCollect();
            return;
        }

        __btn_addRank.gameObject.SetActive(false);

		// The panel is reused for different buildings, so every list and queue slot is hidden
		// before it is shown again.
		foreach(int key in listItem.Keys) {
			listItem [key].SetActive (false);
		}

		foreach(int key in rankItem.Keys) {
			rankItem[key].SetActive(false);

			rankItem[key].transform.FindChild ("Icon").gameObject.SetActive (false);
		}

        entity.BuildVo staticData = Conf.build(builddata.staticId);

        item.Clear();

        item.Add(1, staticData.itemId1);
        item.Add(2, staticData.itemId2);
        item.Add(3, staticData.itemId3);
        item.Add(4, staticData.itemId4);
        item.Add(5, staticData.itemId5);
        item.Add(6, staticData.itemId6);
        item.Add(7, staticData.itemId7);
        item.Add(8, staticData.itemId8);

        // Slots whose id is 0 stay hidden. The first locked item shows its mask with the unlock
        // level, and the break leaves the remaining slots hidden. Example: at player level 3, an
        // item that unlocks at 5 shows "lv.5" and nothing after it appears.
        foreach(int key in item.Keys) {
            if (item[key] > 0) {
                listItem[key].SetActive(true);
                listItem[key].name = item[key].ToString();
                Image image = listItem[key].transform.FindChild("Icon").GetComponent<Image>();
                Atlas.setName(image, Conf.item(item[key]).icon, 122);

                if (UserData.instance.level >= Conf.item(item[key]).unlock)
                {
                    listItem[key].transform.FindChild("Mask").gameObject.SetActive(false);
                }
                else
                {
                    listItem[key].transform.FindChild("Mask").gameObject.SetActive(true);
                    listItem[key].transform.FindChild("Mask/Level").GetComponent<Text>().text = "lv." + Conf.item(item[key]).unlock;
                    break;
                }
            }
        }

		// args1 acts as the queue capacity, with 5 as the top. The buy button sits on the first
		// slot past it. Example: args1 = 2 places it on slot 3 with price "50", and args1 = 3
		// shows price "5".
		if (builddata.args1 < 5) {
            __btn_addRank.gameObject.SetActive(true);

            __btn_addRank.transform.position = rankItem[builddata.args1 + 1].transform.position;

			Text priceVal = __btn_addRank.transform.FindChild("PriceVal").GetComponent<Text> ();
			priceVal.text = builddata.args1 == 3 ? "5" : "50";
		}
        // The list slides into view, and the guide step runs only after the tween completes.
        this.__go_list.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, -15), 0.4f, false).SetEase(Ease.OutExpo).OnComplete(delegate()
        {
            Guide.instance.OpenFactory();
        });

        // 打开排队
        this.__go_rank.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 0), 0.3f, false);

        refresh(builddata);
	}

    /**
     * 刷新工厂
     */
    public void refresh(BuildDataVo data)
    {
		// The first args1 slots are shown with empty icons, and then one icon is filled for each
		// queued item.
		for(int i = 1; i <= data.args1; i++) {
			this.rankItem[i].SetActive(true);
			
			this.rankItem[i].transform.FindChild("Icon").gameObject.SetActive (false);
		}

        for (int i = 0; i < data.work.Count; i++)
        {
            Image image = rankItem[i+1].transform.FindChild("Icon").GetComponent<Image>();
			image.gameObject.SetActive(true);

            entity.ItemVo staticData = Conf.item(data.work[i]);

            Atlas.setName(image, staticData.icon);
        }

        // update(false) redraws the same icons at their final sizes and syncs the countdown and
        // the speed-up button, without animation.
        update(false);
    }

	/// <summary>
	/// Redraws the queue from the stored building data, not from a passed object. The countdown and
	/// the speed-up button are visible only while the queue has work.
	/// </summary>
	public void update(bool tween) {

		if (this.buildId != null) {
			
			BuildDataVo data = UserData.instance.BUILD [this.buildId];
			// 如果正在队列中有工作
            
			if (data.work.Count == 0)
			{
				this.__go_cdtime.SetActive(false);
                
				__btn_speed.gameObject.SetActive (false);
			} else {
				this.__go_cdtime.SetActive (true);
				__btn_speed.gameObject.SetActive (true);

			}
			__txt_cdtime.text = data.cdtime;
			
			for (int i = 0; i < data.work.Count; i++) {
				Image image = rankItem [i + 1].transform.FindChild ("Icon").GetComponent<Image> ();

				image.gameObject.SetActive (true);

				
				// The first queue entry is passed 80 to Atlas.setName and later entries 50, which
				// sets the front item apart.
				if(i == 0) {
					Atlas.setName (image, Conf.item (data.work [i]).icon, 80);
				}else{
					Atlas.setName (image, Conf.item (data.work [i]).icon, 50);
				}

				// When tween is true, only the newest entry animates: it starts 30 units higher at
				// scale 1.2 and settles over 0.5 seconds. The move target is read after the
				// offset, so the icon ends at its original height.
				if (tween && i == data.work.Count - 1) {
					image.transform.localPosition  = image.transform.localPosition + new Vector3(0, 30, 0);

					image.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);

                    image.transform.DOLocalMoveY(image.transform.localPosition.y - 30, 0.5f);

                    image.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f);
                    
				}
			} 
		}
	}

	/// <summary>
	/// Checks run in order: queue space, then every material, then a free worker. Nothing is
	/// changed until all of them pass. Example: capacity 3 with 3 queued shows the "queue full"
	/// tip.
	/// </summary>
	public void evt_doWork(GameObject go, string args) {
        Sound.Play("WorkYield");
		
		if (UserData.instance.BUILD [buildId].work.Count >= UserData.instance.BUILD [buildId].args1) {
			UIDialog.instance.tips("生产队列满了");

            return;
		}
		
		// 检查是否可以生产
		bool canDo = true;
		
		// Each material is checked before any is taken away. lack collects each shortfall; for
		// example, needing 5 while owning 2 records 3.
		Dictionary<int, int> lack = new Dictionary<int, int> ();
		// Every material is checked before anything is taken away, and lack collects each
		// shortfall, e.g. needing 5 with 2 owned records 3.
		foreach (int key in expend.Keys) {
			int owned = UserData.instance.itemNum(key);
			if (owned < expend [key]) {
				canDo = false;
				
				lack.Add (key, expend [key] - owned);
			}
		}
		
		if (!canDo) {
			UIDialog.instance.show("UI_DIALOG_UNENOUGH");

			Unenough.instance.setData(2, lack);
			
			return;
		}

        // A worker is taken only when the queue is empty, so one worker serves all of a building's
        // queued items.
        if (UserData.instance.BUILD[buildId].work.Count == 0)
        {
			//判断工人数量
			if(UserData.instance.worker >= UserData.instance.workerCount) {
				Debug.Log("工人满了");

				UIDialog.instance.tips("没有空闲的工人了呀");

				return;
			}

			UserData.instance.worker++;

			UIStatus.instance.update();
			
			//有空闲工人
			Worker.instance.labour(UserData.instance.BUILD[buildId]);
        }
		
		// 扣除材料
		foreach (int key in expend.Keys) {
			// Materials are removed by adding negative counts; for example, needing 4 calls
			// addItem with -4.
			UserData.instance.addItem(key, expend[key] * -1);
		}

        // This check runs before the new entry is added, so etime is stamped only when the queue
        // was empty.
        if (UserData.instance.BUILD[buildId].work.Count == 0)
        {
            // 如果没有正在做的商品
            UserData.instance.BUILD[buildId].etime = Util.dt2time();
        }
		// The queued value is selectItemId, which detail set earlier.
		UserData.instance.BUILD [buildId].work.Add (selectItemId);
        UserData.instance.SetEvent(Task.TAG_PRODUCT, selectItemId, 1);

        Guide.instance.FactoryDoWork();


		update(true);
	}
	
	public void hide() {
		isShow = false;
		__go_detail.SetActive(false);
		this.__go_list.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 500), 0.4f, false);
		this.__go_rank.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, -300), 0.3f, false);
		Guide.instance.CloseFactory();
	}

	/*
	 *显示产品详情，记下所需材料
	 */
	public void detail(GameObject go, string args) {
		Sound.Play("ButtonOn");
		ItemVo vo = Conf.item(int.Parse(go.name));
		if (UserData.instance.level < vo.unlock) {
			UIDialog.instance.tips("需要达到" + vo.unlock + "级解锁");
			return;
		}
		selectItemId = vo.id;
		__go_detail.SetActive(true);
		__txt_name.text = vo.name;
		__txt_time.text = Util.sec2cd(vo.ctime);
		// Each row of the table is a material id and the amount needed, taken from the item's four
		// use slots.
		int[,] use = { { vo.useItem1, vo.useNum1 }, { vo.useItem2, vo.useNum2 }, { vo.useItem3, vo.useNum3 }, { vo.useItem4, vo.useNum4 } };
		expend.Clear();
		for (int i = 0; i < 4; i++) {
			// A row with material id 0 hides its detail slot and adds nothing to expend.
			detailItem[i + 1].SetActive(use[i, 0] > 0);
			if (use[i, 0] > 0) {
				expend.Add(use[i, 0], use[i, 1]);
				Atlas.setName(detailItem[i + 1].transform.FindChild("Icon").GetComponent<Image>(), Conf.item(use[i, 0]).icon, 60);
				// Shows the amount owned over the amount needed, for example "2/5".
				detailItem[i + 1].transform.FindChild("Num").GetComponent<Text>().text = UserData.instance.itemNum(use[i, 0]) + "/" + use[i, 1];
			}
		}
		Guide.instance.ClickFactoryItem();
	}
}
