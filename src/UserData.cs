/*
 * Holds the player's whole save state in one lazily created shared object: profile values,
 * currencies, inventory, buildings, roles, orders, tasks and boats. The buy methods check the
 * chosen currency and refuse with a tip when it is short. Otherwise they deduct through addGold or
 * addDiamond, which report to Util.Call analytics and refresh UIStatus, and then grant the goods.
 * SetEvent turns game events into task progress by matching them against TaskVo config and the
 * TASK records. save serializes one section, picked by a mode constant, to JSON, writes it to a
 * .dy file under Util.DATA_PATH and returns the text.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using entity;

/// <summary>
/// Some methods read and write the shared instance while others use this object's own fields, so
/// they only agree when called on UserData.instance.
/// </summary>
public class UserData
{
    /// <summary>
    /// Mode keys accepted by save; each selects one section and its file (info, order, item, role,
    /// build, task).
    /// </summary>
    public const string M_INFO = "USER_DATA_MODE_INFO";//基本

    public const string M_ORDER = "USER_DATA_MODE_ORDER";//订单

    public const string M_ITEM = "USER_DATA_MODE_ITEM";//物品 c_a

    public const string M_ROLE = "USER_DATA_MODE_ROLE";//角色 c_a 

    public const string M_BUILD = "USER_DATA_MODE_BUILD";//建筑 c_a

    public const string M_TASK = "USER_DATA_MODE_TASK";

    public int userId;				        //玩家ID

    /* 玩家信息  */
    public string nickname;				    //玩家昵称
    public int gender;				        //玩家性别
    public string sign;				        //玩家签名
    public int level;				        //玩家等级
    public int exp;				            //玩家经验
    public int fullexp;				        //玩家全部经验
    /// <summary>
    /// save reads the "level", "expire" and "exp" keys of this object and int.Parses each one, so
    /// all three must be present and hold integers.
    /// </summary>
    public JsonData vip;			            //玩家VIP

    public int happy;				        //玩家开心值
    public int happyCount;			        //玩家开心值当天统计
    public int workerCount;			        //打工仔个数
    public int friendCount;			    //玩家好友数
    public int buildCount;			        //建筑物个数

    public int gold;				        //玩家金币
    public int diamond;				    //玩家钻石
    public int good;				        //玩家爱心
    public int orderCount;			        //玩家完成订单数
    /// <summary>
    /// isCollide compares "status" with 2, and save writes "status" and "etime" back as integers,
    /// so both keys must be present.
    /// </summary>
    public JsonData bridge;			        //路桥
    /// <summary>
    /// Treated as an array; save writes each entry's ToString as a string element.
    /// </summary>
    public JsonData obstruct;		        //障碍物

    public int firstLogin;			        //1时首次登陆
    /// <summary>
    /// changeAvatar only redraws when a new style differs from this value.
    /// </summary>
    public int roleStyle = 100;               //1是战士 2是学生 3是护士
    public int step = 0;                         //0为新手引导之前,1为建完主题小面包后，2为第一次打开订单,3为打开物品买面包后,4为送完订单，5为引导结束
    public int lastTime;			        //上次退出游戏时间
    public int isGood;
    /// <summary>
    /// save writes it as a JSON object whose property names are the int keys turned into strings.
    /// </summary>
    public Dictionary<int, int> lotteryLuck = new Dictionary<int, int>(); //抽奖幸运值

    /***********基本***********/

    /***********物品***********/
    public int PACK_TOTAL = 30;			    //背包总数
    /// <summary>
    /// Maps item id to owned count; a missing id counts as zero in itemNum.
    /// </summary>
    public Dictionary<int, int> ITEM = new Dictionary<int, int>();//物品列表
    public int PACK_EXTEND;			        //背包扩展数
    /***********物品***********/

    /***********建筑***********/
    public Dictionary<string, BuildDataVo> BUILD = new Dictionary<string, BuildDataVo>();//建筑列表
    /***********建筑***********/

    /***********好友***********/
    public int FRIEND_TOTAL = 20;			//好友上限
    public Dictionary<string, JsonData> FRIEND = new Dictionary<string, JsonData>();//好友列表
    public int FRIEND_EXTEND;			    //好友扩展数
    /***********好友***********/

    /***********角色***********/
    public Dictionary<int, JsonData> ROLE = new Dictionary<int, JsonData>();//角色列表
    public int worker;                      //打工仔总数（可卖的打工仔数量）
    /***********角色***********/

    /***********订单***********/
    public List<OrderRole> ORDER = new List<OrderRole>();//订单
    /***********订单***********/

    /***********任务***********/
    public Dictionary<int, JsonData> TASK = new Dictionary<int, JsonData>();//任务
    /// <summary>
    /// Ids of finished tasks; SetEvent skips them and also uses them to check each task's
    /// prerequisite.
    /// </summary>
    public List<int> TASK_COMPLETE = new List<int>();// 任务完成列表
    /// <summary>
    /// Compared with Util.TADAY so that a daily task not yet in TASK is not seeded twice on the
    /// same day; SetEvent stamps it with today's value.
    /// </summary>
    public string TASK_TADAY = "0000-00-00";// 任务当日记录
    /***********任务***********/

    /***********船只***********/
    public Dictionary<int, JsonData> BOAT = new Dictionary<int, JsonData>();// 船只
    public Dictionary<string, JsonData> BERTH = new Dictionary<string, JsonData>();// 码头
    public int BOAT_TOTAL;					//船只上限
    public int BOAT_EXTEND;					//船只上限扩展
    public int BOAT_COUNT;                  //船只数量
    /***********船只***********/

    public UserData() { }

    private static UserData _instance = null;

    /// <summary>
    /// The getter creates the instance on first use. The setter ignores the value given and clears
    /// the field, so assigning anything makes the next read build a fresh, empty UserData.
    /// </summary>
    public static UserData instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UserData();
            }
            return _instance;
        }

        set { _instance = null; }
    }

    /// <summary>
    /// Returns the key of the first building whose rectangle contains the cell, or null. The ranges
    /// are half-open: a building at x=2 with w=3 covers columns 2, 3 and 4 but not 5. When
    /// rectangles overlap, dictionary enumeration order decides which key is returned.
    /// </summary>
    public string TouchBuild(int x, int y)
    {
        foreach (string key in BUILD.Keys)
        {
            BuildDataVo data = BUILD[key];
            if (x >= data.x && x < data.x + data.w && y >= data.y && y < data.y + data.h)
            {
                return key;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns true when the w×h area at (x,y) is blocked. Three checks run in order: the bridge
    /// row limit, other buildings, then obstacle points. The building whose key parses to id is
    /// skipped so a building being moved does not collide with itself. Every key goes through
    /// int.Parse, so all keys must be numeric.
    /// </summary>
    public bool isCollide(int x, int y, int w, int h, int id)
    {
        // While the bridge status is not 2, any area whose top-left y is above 18 is rejected;
        // only y is tested, not y+h.
        if (int.Parse(bridge["status"].ToString()) != 2 && y > 18)
        {
            return true;
        }
        foreach (string key in BUILD.Keys)
        {
            BuildDataVo data = BUILD[key];
            if (int.Parse(key) != id)
            {
                // Expands the building into unit cells and tests each one against the area. For
                // example, a building at (2,3) with w=2, h=1 gives the cells (2,3) and (3,3), and
                // the area x=3, y=3, w=1, h=1 hits (3,3).
                List<Vector2> segment = new List<Vector2>();
                for (int i = data.x; i < data.x + data.w; i++)
                {
                    for (int j = data.y; j < data.y + data.h; j++)
                    {
                        segment.Add(new Vector2(i, j));
                    }
                }

                for (int k = 0; k < segment.Count; k++)
                {
                    if (segment[k].x >= x && segment[k].x < x + w && segment[k].y >= y && segment[k].y < y + h)
                    {
                        return true;
                    }
                }
            }
        }

        // Obstacles are single cells, tested with the same half-open bounds as the buildings.
        for (int k = 0; k < Adorn.instance.obstacle.Count; k++)
        {
            if (Adorn.instance.obstacle[k].x >= x && Adorn.instance.obstacle[k].x < x + w && Adorn.instance.obstacle[k].y >= y && Adorn.instance.obstacle[k].y < y + h)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A priceType of 3 pays in gold; any other value pays in diamonds. Nothing is charged when the
    /// check fails. After charging, the purchase is reported and Worker.instance.buyRole runs.
    /// </summary>
    public bool buyRole(int price, int priceType)
    {
        if (priceType == 3)
        {
            if (instance.gold < price)
            {
                UIDialog.instance.tips("金币不足");
                return false;
            }
            addGold(-price);
        }
        else
        {
            if (instance.diamond < price)
            {
                UIDialog.instance.tips("钻石不足");
                return false;
            }
            addDiamond(-price);
        }
        Util.Call("_DATA_EYE_ITEM_", "R001|R1|1|" + price + "|" + priceType + "|0");
        Worker.instance.buyRole();
        return true;
    }

    /// <summary>
    /// Charges the same way as buyRole, then adds one pet to each building whose staticId matches
    /// Tools.PetInBuildId(petId) and that holds fewer than 5 pets. It returns true once the charge
    /// succeeds.
    /// </summary>
    public bool buyPet(int petId, int price, int priceType)
    {
        if (priceType == 3)
        {
            if (instance.gold < price)
            {
                UIDialog.instance.tips("金币不足");
                return false;
            }
            addGold(-price);
        }
        else
        {
            if (instance.diamond < price)
            {
                UIDialog.instance.tips("钻石不足");
                return false;
            }
            addDiamond(-price);
        }
        Util.Call("_DATA_EYE_ITEM_", "P" + petId + "|P1|1|" + price + "|" + priceType + "|0");
        foreach (string key in instance.BUILD.Keys)
        {
            if (instance.BUILD[key].staticId == Tools.PetInBuildId(petId) && instance.BUILD[key].pet.Count < 5)
            {
                // buildCount is raised before each pet is added, and its new value is passed to
                // setPet as the pet's number.
                instance.buildCount++;
                instance.BUILD[key].setPet(instance.BUILD[key].pet.Count + 1, instance.buildCount, 0, 0);
            }
        }
        return true;
    }

    /// <summary>
    /// The whole price is checked and charged at once, e.g. itemNum 3 at price 20 costs 60, and
    /// only after payment are the items added.
    /// </summary>
    public bool buyItem(int itemId, int itemNum, int price, int priceType)
    {
        int pri = price * itemNum;
        if (priceType == 3)
        {
            if (instance.gold < pri)
            {
                UIDialog.instance.tips("金币不足");
                return false;
            }
            addGold(-pri);
        }
        else
        {
            if (instance.diamond < pri)
            {
                UIDialog.instance.tips("钻石不足");
                return false;
            }
            addDiamond(-pri);
        }
        // A new id starts at itemNum; an existing one is increased by it.
        if (ITEM.ContainsKey(itemId))
        {
            ITEM[itemId] += itemNum;
        }
        else
        {
            ITEM[itemId] = itemNum;
        }
        // Storage refreshes only the slot of this item id; the analytics record carries the item's
        // typeId from Conf.
        Storage.instance.refresh(itemId);
        Util.Call("_DATA_EYE_ITEM_", itemId + "|" + Conf.item(itemId).typeId + "|" + itemNum + "|" + pri + "|" + priceType + "|0");
        return true;
    }

    /// <summary>
    /// num may be negative to spend. Gold is not clamped at zero, so callers such as the buy
    /// methods check the balance first. A positive num is reported as a gain; zero or a negative
    /// num is reported as a loss. The third field of the report is 1 for gold, 2 for diamonds and 3
    /// for good.
    /// </summary>
    public void addGold(int num)
    {
        gold += num;
        if (num > 0)
        {
            Util.Call("_DATA_EYE_COIN_GAIN_", "|" + 1 + "|" + 1 + "|" + num + "|" + gold);
        }
        else
        {
            Util.Call("_DATA_EYE_COIN_LOST_", "|" + 1 + "|" + 1 + "|" + num + "|" + gold);
        }
        UIStatus.instance.update();
    }

    public void addDiamond(int num)
    {
        diamond += num;
        if (num > 0)
        {
            Util.Call("_DATA_EYE_COIN_GAIN_", "|" + 1 + "|" + 2 + "|" + num + "|" + diamond);
        }
        else
        {
            Util.Call("_DATA_EYE_COIN_LOST_", "|" + 1 + "|" + 2 + "|" + num + "|" + diamond);
        }
        UIStatus.instance.update();
    }

    public void addGood(int num)
    {
        good += num;
        if (num > 0)
        {
            Util.Call("_DATA_EYE_COIN_GAIN_", "|" + 1 + "|" + 3 + "|" + num + "|" + good);
        }
        else
        {
            Util.Call("_DATA_EYE_COIN_LOST_", "|" + 1 + "|" + 3 + "|" + num + "|" + good);
        }
        UIStatus.instance.update();
    }

    /// <summary>
    /// At most one level is gained per call. For example, if level 3 needs 100 and exp is 90,
    /// adding 30 leaves exp 20 at level 4. Any surplus beyond the next threshold stays in exp until
    /// another call. fullexp keeps the running total and is never reduced here.
    /// </summary>
    public void addExp(int num)
    {
        exp += num;
        fullexp += num;
        if (exp >= Conf.level(level).exp)
        {
            exp -= Conf.level(level).exp;
            level++;
            UIDialog.instance.show("UI_DIALOG_LEVELUP");
            LevelUp.instance.setData(level);
            // The order list is refreshed only when an Order instance exists.
            if (Order.instance != null)
            {
                Order.instance.orderList(0);
            }
            Sound.Play("LevelUP");
            // Level-up also feeds task progress through SetEvent, which can complete level-based
            // tasks.
            instance.SetEvent(Task.TAG_LEVEL, level);
            Util.Call("_DATA_EYE_LEVEL_", level.ToString());

        }
        UIStatus.instance.update();
    }

    /// <summary>
    /// A negative itemNum consumes items and is reported as consumption, as is zero; the count
    /// changes without a range check.
    /// </summary>
    public void addItem(int itemId, int itemNum)
    {
        if (ITEM.ContainsKey(itemId))
        {
            ITEM[itemId] += itemNum;
        }
        else
        {
            ITEM[itemId] = itemNum;
        }
        if (itemNum > 0)
        {
            Util.Call("_DATA_EYE_ITEM_GET_", itemId + "|" + Conf.item(itemId).typeId + "|" + itemNum + "|0");
        }
        else
        {
            Util.Call("_DATA_EYE_ITEM_CONSUME_", itemId + "|" + Conf.item(itemId).typeId + "|" + itemNum + "|0");
        }
        Storage.instance.refresh(itemId);
    }

    /// <summary>
    /// Upgrades a building's args1 from 3 to 4 for 5 diamonds, or from 4 to 5 for 50. Any other
    /// args1 value costs 50 and stays unchanged. An unknown buildId throws KeyNotFoundException.
    /// </summary>
    public bool addRank(string buildId)
    {
        int diaNum = BUILD[buildId].args1 == 3 ? 5 : 50;
        if (diamond < diaNum)
        {
            UIDialog.instance.tips("钻石不足");
            return false;
        }
        if (BUILD[buildId].args1 == 3)
        {
            BUILD[buildId].args1 = 4;
        }
        else if (BUILD[buildId].args1 == 4)
        {
            BUILD[buildId].args1 = 5;
        }
        addDiamond(-diaNum);
        return true;
    }

    public int itemNum(int itemId)
    {
        if (ITEM.ContainsKey(itemId))
        {
            return ITEM[itemId];
        }
        return 0;
    }

    /// <summary>
    /// Returns the owned count capped at upper: owning 7 with upper 5 gives 5.
    /// </summary>
    public int itemNum(int itemId, int upper)
    {
        if (ITEM.ContainsKey(itemId))
        {
            return instance.ITEM[itemId] > upper ? upper : instance.ITEM[itemId];
        }
        return 0;
    }

    /// <summary>
    /// Takes a static building id, not a BUILD key, and counts every placed building of that type.
    /// </summary>
    public int buildNum(int buildId)
    {
        int num = 0;
        foreach (string key in BUILD.Keys)
        {
            if (BUILD[key].staticId == buildId)
            {
                num++;
            }
        }
        return num;
    }

    /// <summary>
    /// Id 100 returns workerCount. Any other pet id returns the pet count of the first building of
    /// the matching type, or 0 when none is placed.
    /// </summary>
    public int petNum(int petId)
    {
        int num = 0;
        if (petId == 100)//打工仔
        {
            return instance.workerCount;
        }
        int buildId = Tools.PetInBuildId(petId);
        foreach (string key in instance.BUILD.Keys)
        {
            if (instance.BUILD[key].staticId == buildId)
            {
                return instance.BUILD[key].pet.Count;
            }
        }
        return num;
    }

    /// <summary>
    /// Does nothing when the style is unchanged. Otherwise it stores the style and asks every
    /// building and every Worker roleDict entry (indexes 0 to Count-1) to redraw.
    /// </summary>
    public void changeAvatar(int roleStyle)
    {
        if (roleStyle != instance.roleStyle)
        {
            instance.roleStyle = roleStyle;
            foreach (string key in instance.BUILD.Keys)
            {
                instance.BUILD[key].changeAvatar();
            }
            for (int i = 0; i < Worker.instance.roleDict.Count; i++)
            {
                Worker.instance.roleDict[i].changeAvatar();
            }
        }
    }

    /// <summary>
    /// A fresh task record starts with num 0, status 1 and the current time. SetEvent sets status 2
    /// when the goal is reached, and save writes status 3 for finished ids that have no live
    /// record.
    /// </summary>
    public JsonData newTaskData()
    {
        JsonWriter jw = new JsonWriter();
        jw.WriteObjectStart();
        jw.WritePropertyName("num");
        jw.Write(0);
        jw.WritePropertyName("status");
        jw.Write(1);
        jw.WritePropertyName("etime");
        jw.Write(Util.dt2time());
        jw.WriteObjectEnd();
        return JsonMapper.ToObject(jw.ToString());
    }

    /// <summary>
    /// For each configured task whose target matches, it skips tasks that are finished, locked by
    /// an unmet prerequisite, or above the player's level. It then picks the amount, adds it to or
    /// overwrites the task's num, and completes the task when num reaches conf.args2.
    /// </summary>
    public void SetEvent(int target, int args1, int args2)
    {
        Dictionary<int, TaskVo> taskList = libs.core.BaseEntity<TaskVo>.list;
        foreach (int kId in taskList.Keys)
        {
            TaskVo conf = taskList[kId];
            if (conf.target == target)
            {
                if (instance.TASK_COMPLETE.Contains(kId))
                {
                    continue;//任务已完成
                }
                if (conf.require > 0 && !instance.TASK_COMPLETE.Contains(conf.require)) //需满足前置任务
                {
                    continue;
                }
                // Only non-daily tasks are filtered by level here; daily tasks (type 2) are
                // filtered in the next block.
                if (conf.type != 2 && Const.Session.level < conf.level)//过低等级的任务不补数值
                {
                    continue;
                }
                // A daily task that has no record yet is only seeded when the session level equals
                // the task's level and TASK_TADAY is not today.
                if (conf.type == 2 && !instance.TASK.ContainsKey(kId))//补数据给刚解锁的日常任务
                {
                    if (Const.Session.level != conf.level)
                    {
                        continue;
                    }
                    if (Util.TADAY.Equals(instance.TASK_TADAY))
                    {
                        continue;
                    }
                }
                // The amount defaults to args1. For targets 3, 4, 6, 7 and 8 with conf.args1 > 0,
                // args1 must equal conf.args1 and args2 becomes the amount. For example, with
                // conf.args1 = 12, SetEvent(3, 12, 4) counts 4 and SetEvent(3, 9, 4) is skipped.
                int num = args1;
                if (conf.target == 3)
                {
                    if (conf.args1 > 0 && args1 != conf.args1)
                    {
                        continue;
                    }
                    if (conf.args1 > 0)
                    {
                        num = args2;
                    }
                }
                else if (conf.target == 4)
                {
                    if (conf.args1 > 0 && args1 != conf.args1)
                    {
                        continue;
                    }
                    if (conf.args1 > 0)
                    {
                        num = args2;
                    }
                }
                else if (conf.target == 6)
                {
                    if (conf.args1 > 0 && args1 != conf.args1)
                    {
                        continue;
                    }
                    if (conf.args1 > 0)
                    {
                        num = args2;
                    }
                }
                else if (conf.target == 7)
                {
                    if (conf.args1 > 0 && args1 != conf.args1)
                    {
                        continue;
                    }
                    if (conf.args1 > 0)
                    {
                        num = args2;
                    }
                }
                else if (conf.target == 8)
                {
                    if (conf.args1 > 0 && args1 != conf.args1)
                    {
                        continue;
                    }
                    if (conf.args1 > 0)
                    {
                        num = args2;
                    }
                }
                else if (conf.target == 10)
                {
                    // Target 10 always requires args1 to equal conf.args1, even when conf.args1 is
                    // 0, and always uses args2 as the amount.
                    if (args1 != conf.args1)
                    {
                        continue;
                    }
                    num = args2;
                }
                if (!instance.TASK.ContainsKey(kId))
                {
                    instance.TASK.Add(kId, newTaskData());
                }
                // Accumulates first; the next block replaces the result for targets whose event
                // value is an absolute amount.
                instance.TASK[kId]["num"] = int.Parse(instance.TASK[kId]["num"].ToString()) + num;
                if (conf.target == 1 || conf.target == 2 || conf.target == 3
                      || conf.target == 4 || conf.target == 5 || conf.target == 11
                      || conf.target == 12 || conf.target == 13)
                {
                    // For these targets the stored num becomes the event value itself, e.g. an
                    // event with num 7 stores 7 whatever the previous num was.
                    instance.TASK[kId]["num"] = num;// 数量直接覆盖
                }

                // Progress is clamped to the goal. For example, with args2 = 10, a num of 8 plus 5
                // gives 13, which is stored as 10; the task is then marked status 2, stamped, and
                // the new-task marker is shown.
                if (int.Parse(instance.TASK[kId]["num"].ToString()) >= conf.args2)
                {
                    instance.TASK[kId]["num"] = conf.args2;
                    instance.TASK[kId]["status"] = 2;
                    instance.TASK[kId]["etime"] = Util.dt2time();
                    UIMain.instance.__go_task_new.SetActive(true);
                }

            }
        }
        // Stamping TASK_TADAY with today whenever any daily task is recorded is what blocks a
        // second seeding later the same day. Conf.task is looked up for every key in TASK.
        bool hasDailyTask = false;//设置清零时间
        foreach (int kId in instance.TASK.Keys)
        {
            if (Conf.task(kId).type == 2)
            {
                hasDailyTask = true;
                break;
            }
        }
        if (hasDailyTask)
        {
            instance.TASK_TADAY = Util.TADAY;
        }
    }//任务事件响应逻辑

    /// <summary>
    /// Shorthand for events that carry a single value; args2 is passed as 0.
    /// </summary>
    public void SetEvent(int target, int args1)
    {
        SetEvent(target, args1, 0);
    }

    /// <summary>
    /// An owned role is left untouched. A new role starts with status 0, view 1 and both times set
    /// to now, and the role dialog is refreshed if it exists.
    /// </summary>
    public void addRole(int roleId)
    {
        if (instance.ROLE.ContainsKey(roleId))
        {
            return;
        }
        JsonWriter jw = new JsonWriter();
        jw.WriteObjectStart();
        jw.WritePropertyName("status");
        jw.Write(0);
        jw.WritePropertyName("view");
        jw.Write(1);
        jw.WritePropertyName("etime");
        jw.Write(Util.dt2time());
        jw.WritePropertyName("atime");
        jw.Write(Util.dt2time());
        jw.WriteObjectEnd();
        instance.ROLE.Add(roleId, JsonMapper.ToObject(jw.ToString()));
        if (dialog.Role.instance != null)
        {
            dialog.Role.instance.refresh();
        }
    }

    /// <summary>
    /// Each branch builds the section's JSON, logs it, writes it through Util.save to its own file
    /// under Util.DATA_PATH and returns the text. An unknown mode writes nothing and returns an
    /// empty string.
    /// </summary>
    public String save(string mode)
    {
        JsonWriter jw = new JsonWriter();
        if (mode.Equals(M_INFO))
        {
            jw.WriteObjectStart();
            /**********用户基本信息**********/
            jw.WritePropertyName("userId");
            jw.Write(userId);
            jw.WritePropertyName("nickname");
            jw.Write(nickname);
            jw.WritePropertyName("gender");
            jw.Write(gender);
            jw.WritePropertyName("sign");
            jw.Write(sign);
            jw.WritePropertyName("level");
            jw.Write(level);
            jw.WritePropertyName("exp");
            jw.Write(exp);
            jw.WritePropertyName("fullexp");
            jw.Write(fullexp);

            jw.WritePropertyName("vip");
            jw.WriteObjectStart();
            jw.WritePropertyName("level");
            // The JsonData fields are read through int.Parse(ToString()), so non-integer values
            // throw FormatException.
            jw.Write(int.Parse(vip["level"].ToString()));
            jw.WritePropertyName("expire");
            jw.Write(int.Parse(vip["expire"].ToString()));
            jw.WritePropertyName("exp");
            jw.Write(int.Parse(vip["exp"].ToString()));
            jw.WriteObjectEnd();

            jw.WritePropertyName("happy");
            jw.Write(happy);
            jw.WritePropertyName("happyCount");
            jw.Write(happyCount);
            jw.WritePropertyName("workerCount");
            jw.Write(workerCount);
            jw.WritePropertyName("friendCount");
            jw.Write(friendCount);
            jw.WritePropertyName("buildCount");
            jw.Write(buildCount);

            jw.WritePropertyName("gold");
            jw.Write(gold);
            jw.WritePropertyName("diamond");
            jw.Write(diamond);
            jw.WritePropertyName("good");
            jw.Write(good);

            jw.WritePropertyName("orderCount");
            jw.Write(orderCount);

            jw.WritePropertyName("bridge");
            jw.WriteObjectStart();
            jw.WritePropertyName("status");
            jw.Write(int.Parse(bridge["status"].ToString()));
            jw.WritePropertyName("etime");
            jw.Write(int.Parse(bridge["etime"].ToString()));
            jw.WriteObjectEnd();

            jw.WritePropertyName("obstruct");
            jw.WriteArrayStart();
            for (int i = 0; i < obstruct.Count; i++)
            {
                jw.Write(obstruct[i].ToString());
            }
            jw.WriteArrayEnd();

            jw.WritePropertyName("firstLogin");
            jw.Write(firstLogin);
            jw.WritePropertyName("roleStyle");
            jw.Write(roleStyle);
            jw.WritePropertyName("step");
            jw.Write(step);
            jw.WritePropertyName("lastTime");
            jw.Write(lastTime);
            jw.WritePropertyName("lotteryLuck");
            jw.WriteObjectStart();
            foreach (int key in lotteryLuck.Keys)
            {
                jw.WritePropertyName(key.ToString());
                jw.Write(lotteryLuck[key]);
            }
            jw.WriteObjectEnd();
            jw.WriteObjectEnd();
            /**********用户基本信息**********/
            Debug.Log("SAVE INFO: " + jw.ToString());
            Util.save(Util.DATA_PATH + "/info.dy", jw.ToString());
            return jw.ToString();
        }
        else if (mode.Equals(M_ITEM))
        {

            // The item file is an object: "list" maps item ids to counts, plus "total" and
            // "extend" for the pack size.
            jw.WriteObjectStart();
            jw.WritePropertyName("list");
            jw.WriteObjectStart();
            foreach (int key in ITEM.Keys)
            {
                jw.WritePropertyName(key.ToString());
                jw.Write(ITEM[key]);
            }
            jw.WriteObjectEnd();

            jw.WritePropertyName("total");
            jw.Write(PACK_TOTAL);
            jw.WritePropertyName("extend");
            jw.Write(PACK_EXTEND);

            jw.WriteObjectEnd();
            Debug.Log("SAVE ITEM: " + jw.ToString());
            Util.save(Util.DATA_PATH + "/item.dy", jw.ToString());
            return jw.ToString();
        }
        else if (mode.Equals(M_TASK))
        {
            jw.WriteObjectStart();
            //record
            jw.WritePropertyName("record");
            jw.WriteObjectStart();
            // Every live record is written with its num, status and etime read back as integers.
            foreach (int key in TASK.Keys)
            {
                jw.WritePropertyName(key.ToString());
                jw.WriteObjectStart();
                jw.WritePropertyName("num");
                jw.Write(int.Parse(TASK[key]["num"].ToString()));
                jw.WritePropertyName("status");
                jw.Write(int.Parse(TASK[key]["status"].ToString()));
                jw.WritePropertyName("etime");
                jw.Write(int.Parse(TASK[key]["etime"].ToString()));
                jw.WriteObjectEnd();

            }
            // Completed ids that have no live record are added to "record" with num 0, status 3
            // and etime 0. An id present in both is written once, from TASK.
            for (int i = 0; i < TASK_COMPLETE.Count; i++)
            {
                int taskId = TASK_COMPLETE[i];
                if (!TASK.ContainsKey(taskId))
                {
                    jw.WritePropertyName(taskId.ToString());
                    jw.WriteObjectStart();
                    jw.WritePropertyName("num");
                    jw.Write(0);
                    jw.WritePropertyName("status");
                    jw.Write(3);
                    jw.WritePropertyName("etime");
                    jw.Write(0);
                    jw.WriteObjectEnd();
                }
            }
            jw.WriteObjectEnd();
            //record
            jw.WritePropertyName("taday");
            jw.Write(TASK_TADAY);
            jw.WriteObjectEnd();
            Debug.Log("SAVE TASK: " + jw.ToString());
            Util.save(Util.DATA_PATH + "/task.dy", jw.ToString());
            return jw.ToString();
        }
        else if (mode.Equals(M_ROLE))
        {

            // The role file maps role id to status, view, etime and atime, each written as an
            // integer.
            jw.WriteObjectStart();
            foreach (int key in ROLE.Keys)
            {
                jw.WritePropertyName(key.ToString());
                jw.WriteObjectStart();
                jw.WritePropertyName("status");
                jw.Write(int.Parse(ROLE[key]["status"].ToString()));
                jw.WritePropertyName("view");
                jw.Write(int.Parse(ROLE[key]["view"].ToString()));
                jw.WritePropertyName("etime");
                jw.Write(int.Parse(ROLE[key]["etime"].ToString()));
                jw.WritePropertyName("atime");
                jw.Write(int.Parse(ROLE[key]["atime"].ToString()));
                jw.WriteObjectEnd();
            }
            jw.WriteObjectEnd();
            Debug.Log("SAVE ROLE: " + jw.ToString());
            Util.save(Util.DATA_PATH + "/role.dy", jw.ToString());
            return jw.ToString();
        }
        else if (mode.Equals(M_ORDER))
        {
            // Orders are written as an array in list order; each item entry must have integer
            // "itemId" and "num" fields.
            jw.WriteArrayStart();
            for (int i = 0; i < ORDER.Count; i++)
            {
                jw.WriteObjectStart();
                jw.WritePropertyName("orderId");
                jw.Write(ORDER[i].orderId);
                jw.WritePropertyName("item");
                jw.WriteArrayStart();
                for (int k = 0; k < ORDER[i].item.Count; k++)
                {
                    jw.WriteObjectStart();
                    jw.WritePropertyName("itemId");
                    jw.Write(int.Parse(ORDER[i].item[k]["itemId"].ToString()));
                    jw.WritePropertyName("num");
                    jw.Write(int.Parse(ORDER[i].item[k]["num"].ToString()));
                    jw.WriteObjectEnd();
                }
                jw.WriteArrayEnd();
                jw.WritePropertyName("star");
                jw.Write(ORDER[i].star);
                jw.WritePropertyName("style");
                jw.Write(ORDER[i].style);
                jw.WritePropertyName("exp");
                jw.Write(ORDER[i].exp);
                jw.WritePropertyName("gold");
                jw.Write(ORDER[i].gold);
                jw.WritePropertyName("stime");
                jw.Write(ORDER[i].stime);
                jw.WritePropertyName("delay");
                jw.Write(ORDER[i].delay);
                jw.WriteObjectEnd();
            }
            jw.WriteArrayEnd();

            Debug.Log("SAVE ORDER: " + jw.ToString());
            Util.save(Util.DATA_PATH + "/order.dy", jw.ToString());
            return jw.ToString();
        }

        else if (mode.Equals(M_BUILD))
        {
            jw.WriteObjectStart();
            foreach (string key in BUILD.Keys)
            {
                // Only confirmed buildings and cells are saved: not one still being placed ("-1"),
                // and one being moved at the cell it was confirmed at.
                if (key.Equals("-1"))
                {
                    continue;
                }
                // json() must give '|'-separated fields, since indexes 3 and 4 are replaced with
                // the move bar's ox and oy before the fields are joined again. Build.instance is
                // read for every saved key.
                string[] vo = BUILD[key].json().Split('|');
                if (key.Equals(Build.instance.oBuildId))
                {
                    vo[3] = Build.instance.__ui_move_bar.ox.ToString();
                    vo[4] = Build.instance.__ui_move_bar.oy.ToString();
                }
                jw.WritePropertyName(key);
                jw.Write(string.Join("|", vo));
            }
            jw.WriteObjectEnd();
            Debug.Log("SAVE BUILD: " + jw.ToString());
            Util.save(Util.DATA_PATH + "/build.dy", jw.ToString());
            return jw.ToString();
        }
        return String.Empty;
    }
}
