/*
 * Friend list dialog with a search box and a button for more friend slots. The list is fetched
 * with request 7001 only when the loading indicator is on at OnEnable. That is its starting state
 * and what refresh sets, and flush turns it off, so later openings reuse the built grid. flush
 * also rewrites FRIEND, FRIEND_TOTAL and FRIEND_EXTEND in UserData from the reply, and update
 * shows them as count/total. Searching sends 7002 and opens the user detail dialog for the first
 * match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using libs.util;
using LitJson;

namespace dialog
{
    public class Friend : UIDialogBase
    {

        public static Friend instance = null;

        public GameObject __go_scroll;
        public GameObject __go_content;
        public GameObject __go_item;
        public GameObject __go_loading; 

        public Text __txt_keyword;
        public Text __txt_num;
        public Button __btn_search;
        public Button __btn_add;

        public GameObject __lbl_empty;

        private RectTransform rectTransform;
        private float updateDelay;
        /// <summary>
        /// Grid items built by flush and walked by the culling pass in Update.
        /// </summary>
        private List<GameObject> elemList = new List<GameObject>();

        void Awake()
        {
            instance = this;
            __txt_num.text = string.Empty;
            Util.o(__btn_close).press(evt_hide_window, "UI_DIALOG_FRIEND");
            Util.o(__btn_search).press(evt_search);
            Util.o(__btn_add).press(evt_add_num);
            rectTransform = __go_scroll.GetComponent<RectTransform>();
        }

        private void evt_hide_window(GameObject go, string args) {
            // Content is hidden on close; OnEnable shows it again, or keeps it hidden until a
            // reload finishes.
            __go_content.SetActive(false);
            evt_hide_dialog(go, args);
        }

        private void OnEnable()
        {
            // The loading indicator doubles as the marker that the list still has to be fetched.
            if (__go_loading.activeSelf)
            {
                __go_content.SetActive(false);
                display();
            }
            else
            {
                __go_content.SetActive(true);
            }
        }

        /**
         * 添加人口数量
         */
        private void evt_add_num(GameObject go, string args) {
            UIDialog.instance.show("UI_DIALOG_TIPS");
            // The second value is (FRIEND_EXTEND + 1) × 5, e.g. 15 when FRIEND_EXTEND is 2.
            Tips.instance.setData(3, (UserData.instance.FRIEND_EXTEND + 1) * 5);
        }

        public void update() {
            // Reads only the cached friend data, e.g. 12/50. display calls it before its request
            // and flush calls it after rebuilding.
            __txt_num.text = UserData.instance.FRIEND.Count + "/" + UserData.instance.FRIEND_TOTAL;
        }

        void Update()
        {
            if (updateDelay > 0.1f)
            {
                updateDelay = 0;
                for (int index = 0; index < elemList.Count; index++)
                {
                    // Only the vertical distance is tested, so every item in a grid row turns on
                    // or off together.
                    bool isVisible = Mathf.Abs(rectTransform.InverseTransformPoint(elemList[index].transform.position).y) < rectTransform.rect.height;
                    if (isVisible != elemList[index].activeSelf)
                    {
                        elemList[index].SetActive(isVisible);
                    }
                }
            }
            updateDelay += Time.deltaTime;
        }

        /**
         * 搜索朋友
         */
        private void evt_search(GameObject go, string args)
        {
            // Only a number can be the player's own id; other text goes to the server as typed.
            if (__txt_keyword.text.Trim().Equals(string.Empty))
            {
                UIDialog.instance.tips("请输入好友的ID");
                return;
            }
            int uid;
            if(int.TryParse(__txt_keyword.text, out uid) && uid == Const.Session.userId) {
                UIDialog.instance.tips("不能查找自己");
                return;
            }
            __go_loading.SetActive(true);
            // The keyword is placed into the JSON exactly as typed.
            Recv.send(7002, "{\"uid\":\"" + __txt_keyword.text + "\"}", (string[] res) =>
            {
                for (int i = 0; i < res.Length; i++)
                {
                    Parse parse = libs.util.Json.parse(res[i]);
                    if (parse.op.Equals("7002"))
                    {
                        if (parse.msg.IsObject)
                        {
                            // Only the first key of the reply is used, and it is taken as the user
                            // id.
                            foreach(string key in parse.msg.Inst_Object.Keys){
                                showDetail(int.Parse(key), parse.msg[key]);
                                break;
                            }
                        }
                        else {
                            UIDialog.instance.tips("没有查找到该用户");
                        }
                    }
                }
                // The indicator goes off after the reply batch whether or not a user was found.
                __go_loading.SetActive(false);
            });
        }

        private void showDetail(int userId, JsonData msg)
        {
            UIDialog.instance.show("UI_DIALOG_USER_DETAIL");
            UserDetail.instance.setData(userId, int.Parse(msg["gender"].ToString()), int.Parse(msg["level"].ToString()), int.Parse(msg["vip"].ToString()), int.Parse(msg["buildCount"].ToString()), msg["nickname"].ToString(), msg["sign"].ToString());
        }

        /// <summary>
        /// With loading on, closing and reopening the dialog before the reply arrives makes
        /// OnEnable fetch again.
        /// </summary>
        public void refresh() {
            __go_loading.SetActive(true);
            display();
        }

        /**
         * 获取好友列表
         */
        private void display()
        {
            // Shows the cached count at once; flush corrects it when the reply comes.
            update();
            // Loading stays on until a 7001 reply reaches flush.
            Recv.send(7001, "{}", (string[] res) =>
            {
                for (int i = 0; i < res.Length; i++)
                {
                    Parse parse = libs.util.Json.parse(res[i]);
                    if (parse.op.Equals("7001"))
                    {
                        flush(parse.msg);
                        break;
                    }
                }
            });
        }

        private void flush(JsonData msg) {
            elemList.Clear();
            __go_loading.SetActive(false);
            for (int i = 0; i < __go_content.transform.childCount; i++)
            {
                Destroy(__go_content.transform.GetChild(i).gameObject);
            }
            // The totals are stored even when the list turns out to be empty.
            UserData.instance.FRIEND_TOTAL = int.Parse(msg["total"].ToString());
            UserData.instance.FRIEND_EXTEND = int.Parse(msg["extend"].ToString());
            // A non-object list is an empty one.
            if(!msg["list"].IsObject){
                UserData.instance.FRIEND.Clear();
                __lbl_empty.SetActive(true);
                update();
                return;
            }
            __lbl_empty.SetActive(false);
            IDictionary<string, JsonData> data = msg["list"].Inst_Object;
            Debug.Log("data.Count: " + data.Count);

            float height = __go_item.GetComponent<RectTransform>().rect.height;
            float width = __go_item.GetComponent<RectTransform>().rect.width;
            // Five items per row: 12 friends need ceil(12 / 5) = 3 rows.
            __go_content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, height * Mathf.CeilToInt(data.Count / 5f));//设置行数
            UserData.instance.FRIEND.Clear();
            int row = 0;
            int index = 0;
            int col = 0;
            //保存数据
            foreach (string userId in data.Keys)
            {
                GameObject o = GameObject.Instantiate(__go_item);
                o.name = userId;
                // FRIEND is refilled from this reply, so its count matches the grid that is built.
                UserData.instance.FRIEND.Add(userId, data[userId]);
                o.transform.SetParent(__go_content.transform);
                o.GetComponent<FriendItem>().setData(int.Parse(userId), 
                    int.Parse(data[userId]["gender"].ToString()), 
                    int.Parse(data[userId]["level"].ToString()), 
                    int.Parse(data[userId]["vip"].ToString()), 
                    int.Parse(data[userId]["buildCount"].ToString()),
                    data[userId]["nickname"].ToString(),
                    data[userId]["sign"].ToString());
                // Item n sits in column n mod 5 and row n / 5, so the seventh friend (n = 6) goes
                // to (width, -height).
                o.transform.localPosition = new Vector3(width * col, row * height * -1, 0);
                o.transform.localScale = __go_item.transform.localScale;
                col++;
                index++;
                if (index == 5)
                {
                    row++;
                    index = 0;
                    col = 0;
                }
                elemList.Add(o);
            }
            // The content is revealed only after every item has been placed.
            __go_content.SetActive(true);
            update();
        }
    }
}
