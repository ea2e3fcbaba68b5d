/*
 * Shows a horizontal scroll dialog that lists either purchase packs (PayItem, from
 * BaseEntity<PayVo>.list) or VIP explanations (PayExItem, from BaseEntity<VipVo>.list). The two
 * header buttons swap views, each rebuilding the content through display() or explain(). An active
 * loading object marks that content must be built on the next OnEnable. Update periodically
 * deactivates cards far outside the scroll area. The static instance is set in Start.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using libs.core;
using entity;

namespace dialog
{
    public class Pay : UIDialogBase
    {
        public static Pay instance = null;

        public GameObject __go_scroll;
        public GameObject __go_content;
        public GameObject __go_item;
        public GameObject __go_explain;
        public GameObject __go_loading;
        public Button __btn_vip_explain;
        public Button __btn_vip_pay;
        //vip line
        public Image __img_lv;
        public Image __img_exp_slider;
        public Text __txt_exp;
        public Image __img_next_lv;
        public Text __txt_next_price;
        public GameObject __go_footer_info;
        //data
        private RectTransform rectTransform;
        private float updateDelay = 0f;
        private List<GameObject> elemList = new List<GameObject>();

        void Start()
        {
            instance = this;
            Util.o(__btn_close).press(evt_hide_window,"UI_DIALOG_PAY");
            rectTransform = __go_scroll.GetComponent<RectTransform>();

            // The dialog opens on the pack view, so at first only the explain button is offered.
            __btn_vip_pay.gameObject.SetActive(false);
            Util.o(__btn_vip_pay).press(evt_vip_pay);
            Util.o(__btn_vip_explain).press(evt_vip_explain);
        }

        private void evt_hide_window(GameObject go, string args)
		{
			// Content is hidden before the base hide, and OnEnable re-activates it when the dialog
			// returns.
			__go_content.SetActive (false);
			evt_hide_dialog(go, args);
		}

        #region 打开窗口和界面交互
        private void evt_vip_pay(GameObject go, string args)
        {
            __btn_vip_explain.gameObject.SetActive(true);
            __btn_vip_pay.gameObject.SetActive(false);
            display();
        }
        private void evt_vip_explain(GameObject go, string args)
        {
            __btn_vip_explain.gameObject.SetActive(false);
            __btn_vip_pay.gameObject.SetActive(true);
            explain();
        }
        #endregion

        void OnEnable()
        {
            // An active loading object means no build has happened yet. display() clears it, so
            // later openings only reveal the existing cards.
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
            // Runs roughly every 0.1 s instead of every frame.
            if(updateDelay > 0.1f)
            {
                updateDelay = 0f;
                for(int i=0;i<elemList.Count;i++)
                {
                    // Each card's x in the scroll's local space is compared with the scroll width.
                    // With width 800, a card at x 900 is deactivated and one at 700 is
                    // reactivated.
                    bool isShow = Mathf.Abs(rectTransform.InverseTransformPoint(elemList[i].transform.position).x) < rectTransform.rect.width;
                    if (isShow != elemList[i].activeSelf) { elemList[i].SetActive(isShow); }
                }
            }
            updateDelay += Time.deltaTime;
        }

        void display()
        {
            elemList.Clear();

            // Destroy is deferred to frame end, so the loop sees a fixed childCount.
            for (int i = 0; i < __go_content.transform.childCount; i++)
            {
                Destroy(__go_content.transform.GetChild(i).gameObject);
            }

            Dictionary<int, PayVo> data = BaseEntity<PayVo>.list;
            Debug.Log("data.Count: " + data.Count);
            float width = __go_item.GetComponent<RectTransform>().rect.width;
            // The content spans one template width per entry, and cards are placed in dictionary
            // key order at width * index.
            __go_content.GetComponent<RectTransform>().sizeDelta = new Vector2(width * data.Count, 0f);
            int index = 0;
            foreach(int i in data.Keys)
            {
                GameObject go = GameObject.Instantiate(__go_item);
                // Each card's object name is its config id.
                go.name = i.ToString();
                go.transform.SetParent(__go_content.transform);
                go.GetComponent<PayItem>().setData(i);
                go.transform.localPosition = new Vector3(width * index, 0f, 0f);
                go.transform.localScale = __go_item.transform.localScale;
                index++;
                elemList.Add(go);
            }
			__go_loading.SetActive (false);
			__go_content.SetActive (true);
        }

        void explain()
        {
            elemList.Clear();

            for (int i = 0; i < __go_content.transform.childCount; i++)
            {
                Destroy(__go_content.transform.GetChild(i).gameObject);
            }

            Dictionary<int, VipVo> data = BaseEntity<VipVo>.list;
            Debug.Log("data.Count: " + data.Count);
            // Explanation cards use the pack template's width and scale, so both views share the
            // same spacing.
            float width = __go_item.GetComponent<RectTransform>().rect.width;
            __go_content.GetComponent<RectTransform>().sizeDelta = new Vector2(width * data.Count, 0f);
            int index = 0;
            foreach (int i in data.Keys)
            {
                GameObject go = GameObject.Instantiate(__go_explain);
                go.name = i.ToString();
                go.transform.SetParent(__go_content.transform);
                go.GetComponent<PayExItem>().setData(i);
                go.transform.localPosition = new Vector3(width * index, 0f, 0f);
                go.transform.localScale = __go_item.transform.localScale;
                index++;
                elemList.Add(go);
            }
            __go_loading.SetActive(false);
            __go_content.SetActive(true);
        }
    }
}
