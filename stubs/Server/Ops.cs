// Stand-in for the game's server: the ops the client sends and their replies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using LitJson;

public partial class GameServer
{
    static readonly Dictionary<string, string> Modes = new Dictionary<string, string> {
        ["USER_DATA_MODE_INFO"] = "2001", ["USER_DATA_MODE_ROLE"] = "2008", ["USER_DATA_MODE_BUILD"] = "3001",
        ["USER_DATA_MODE_ORDER"] = "6001", ["USER_DATA_MODE_ITEM"] = "6003", ["USER_DATA_MODE_TASK"] = "8001" };

    // Login.login reads isfrst before code, so a refusal carries it too.
    string Refuse(string op, string tips) => Msg(op, J("code", 0, "isfrst", 0, "tips", tips));

    string Welcome(string op, Acct a)
    {
        JsonData r = J("code", 1, "isfrst", a.logins > 0 ? 1 : 0, "userId", a.id);
        a.logins++;
        Dirty(a);
        return Msg(op, r);
    }

    string Op(string op, JsonData p, int uuid)
    {
        Acct me = User(uuid), t;
        long now = Now;
        if (op == "1001")
        {
            string passport = S(p, "passport"), password = S(p, "password");
            if (passport.Trim() == "" || password == "") return Refuse(op, "账号和密码不能为空");
            if (world.passports.ContainsKey(passport)) return Refuse(op, "账号已存在");
            return Welcome(op, NewAcct(passport, password));
        }
        if (op == "1002")
        {
            if (!world.passports.TryGetValue(S(p, "passport"), out int id)) return Refuse(op, "账号不存在");
            if (users[id].password != S(p, "password")) return Refuse(op, "密码错误");
            return Welcome(op, users[id]);
        }
        if (op == "1014")   // the phone vouched for the account: sign in, or open it on first use
        {
            string account = S(p, "b");
            if (account == "") return Refuse(op, "登录失败，请重试");
            return Welcome(op, world.passports.TryGetValue(account, out int id) ? users[id] : NewAcct(account, account));
        }
        if (me == null) return Msg(op, J("code", 0, "tips", "请先登录"));
        switch (op)
        {
            case "1000":
                if ((t = User(I(p, "uid"))) == null) return Msg(op, J("code", 0, "tips", "用户不存在"));
                JsonData info = Info(t);
                // The client loads its farm from here or from its own files (then it asks only for friends,
                // boats and berths): the credits in this reply are its own once it saves this lastTime back.
                if (t == me) { info["lastTime"] = me.mark = Math.Max(now, me.mark + 1); me.gotGold = me.addGold; me.gotGood = me.addGood; Dirty(me); }
                info["isGood"] = t.likedBy.TryGetValue(uuid.ToString(), out string day) && day == Today ? 1 : 0;
                return string.Join("\0", Msg("2001", info), Msg("2008", JsonMapper.ToObject(t.sec["2008"])),
                    Msg("3001", JsonMapper.ToObject(t.sec["3001"])), Msg("6001", JsonMapper.ToObject(t.sec["6001"])),
                    Msg("6003", JsonMapper.ToObject(t.sec["6003"])), Msg("7001", Friends(t, false)),
                    Msg("8001", JsonMapper.ToObject(t.sec["8001"])), Msg("9001", Boats(t)), Msg("9003", Berths(t)));
            case "1003":
                return Msg(op, "succeed");
            case "1013":
            {
                string id = S(p, "id"), js = S(p, "js");
                string ke = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(uuid + "." + js + "." + id + "." + S(p, "ts"))));
                if (!Modes.TryGetValue(id, out string key) || !ke.Equals(S(p, "ke"), StringComparison.OrdinalIgnoreCase)) return Msg(op, "fail");
                JsonData sec = JsonMapper.ToObject(Encoding.UTF8.GetString(Convert.FromBase64String(js)));
                if (key == "2001")
                {
                    if (Int(sec["lastTime"]) == me.mark) { me.addGold -= me.gotGold; me.addGood -= me.gotGood; me.gotGold = me.gotGood = 0; }
                    sec["gold"] = Int(sec["gold"]) + me.addGold;
                    sec["good"] = Int(sec["good"]) + me.addGood;
                }
                me.sec[key] = sec.ToJson();
                Dirty(me);
                return Msg(op, "succeed");
            }
            case "1004":
            {
                JsonData list = Obj();
                if (S(p, "typeId") == "2")
                {
                    foreach (string id in mails.Keys)
                    {
                        JsonData m = mails[id];
                        list[id] = J("view", me.mailSeen.Contains(id) ? 1 : 0, "title", m["title"], "text", m["text"], "attach", m["attach"], "atime", m["atime"]);
                        if (!me.mailSeen.Contains(id)) { me.mailSeen.Add(id); Dirty(me); }
                    }
                }
                else if ((t = User(p.ContainsKey("uid") ? I(p, "uid") : uuid)) != null)
                    foreach (KeyValuePair<string, Note> n in t.book)
                        list[n.Key] = J("fromId", n.Value.fromId, "gender", n.Value.gender, "nickname", n.Value.nickname, "atime", n.Value.atime, "text", n.Value.text);
                return Msg(op, list.Count > 0 ? list : Arr());
            }
            case "1006":
            {
                if ((t = User(I(p, "toId"))) == null || S(p, "text").Trim() == "") return Msg(op, "fail");
                JsonData i = Info(me);
                t.book[(world.nextId++).ToString()] = new Note { fromId = uuid, gender = Int(i["gender"]), nickname = i["nickname"].ToString(), text = S(p, "text"), atime = now };
                changed = true;
                Dirty(t);
                return Msg(op, "succeed");
            }
            case "1010":   // the book's owner or the note's writer may delete it
            {
                string id = S(p, "id");
                t = users.Values.FirstOrDefault(a => a.book.ContainsKey(id));
                if (t == null || (t != me && t.book[id].fromId != uuid)) return Msg(op, "fail");
                t.book.Remove(id);
                Dirty(t);
                return Msg(op, "succeed");
            }
            case "2007":
            {
                string nick = S(p, "nickname");
                if (nick.Trim() == "") return Msg(op, J("code", 0));
                if (world.nicks.TryGetValue(nick, out int owner) && owner != uuid) return Msg(op, J("code", 2));
                JsonData i = Info(me);
                world.nicks.Remove(i["nickname"].ToString());
                world.nicks[nick] = uuid;
                changed = true;
                i["nickname"] = nick;
                i["gender"] = I(p, "gender");
                SetInfo(me, i);
                return Msg(op, J("code", 1));
            }
            case "2016":
            {
                string code = S(p, "code");
                if (!gifts.ContainsKey(code)) return Msg(op, J("code", 4));
                if (me.gifts.Contains(code)) return Msg(op, J("code", 2));
                if (now > long.Parse(gifts[code]["expire"].ToString())) return Msg(op, J("code", 3));
                me.gifts.Add(code);
                Dirty(me);
                return Msg(op, J("code", 1, "reward", gifts[code]["reward"]));
            }
            case "4001":
            {
                int num = I(p, "num"), price = I(p, "price"), hours = I(p, "expire");
                if (num <= 0 || price <= 0 || hours <= 0) return Msg(op, "fail");
                world.market[(world.nextId++).ToString()] = new Listing { uid = uuid, itemId = I(p, "itemId"), num = num, price = price, etime = now + hours * 3600L };
                changed = true;
                return Msg(op, "succeed");
            }
            case "4002":   // withdraw: the client puts the goods back in its storage
            {
                string id = S(p, "id");
                if (!world.market.TryGetValue(id, out Listing l) || l.uid != uuid) return Msg(op, "fail");
                world.market.Remove(id);
                changed = true;
                return Msg(op, "succeed");
            }
            case "4003":   // Market.buy looks for itemId in an object
            {
                string id = S(p, "id");
                int num = I(p, "num");
                if (!world.market.TryGetValue(id, out Listing l) || l.uid == uuid || l.etime <= now || num <= 0 || num > l.num) return Msg(op, J("code", 0));
                if ((l.num -= num) == 0) world.market.Remove(id);
                changed = true;
                if (User(l.uid) != null) Credit(User(l.uid), "gold", l.price * num);
                return Msg(op, J("itemId", l.itemId, "num", num, "price", l.price * num));
            }
            case "4004":   // uid -1: everyone else's live listings of a type (-1 = all); else that seller's, expired ones too
            {
                string type = S(p, "type"), uid = S(p, "uid");
                int per = Math.Max(1, I(p, "perpage")), page = Math.Max(1, I(p, "page"));
                JsonData list = Obj();
                foreach (KeyValuePair<string, Listing> kv in world.market.Where(kv => uid == "-1"
                    ? kv.Value.uid != uuid && kv.Value.etime > now && (type == "-1" || type == "" || Label(kv.Value.itemId).ToString() == type)
                    : kv.Value.uid.ToString() == uid).Skip((page - 1) * per).Take(per))
                {
                    Listing l = kv.Value;
                    list[kv.Key] = J("itemId", l.itemId, "num", l.num, "expire", (int)Math.Max(0, Math.Ceiling((l.etime - now) / 3600.0)),
                        "price", l.price, "nickname", User(l.uid) != null ? Nick(User(l.uid)) : "");
                }
                return Msg(op, J("list", list.Count > 0 ? list : Arr()));
            }
            case "7001":
                return Msg(op, Friends(me, true));
            case "7002":
                t = User(I(p, "uid"));
                return Msg(op, t != null && t != me ? J(t.id.ToString(), Card(t)) : Arr());
            case "7003":   // an invite makes both friends at once; the game has no screen to accept one
                if ((t = User(I(p, "toId"))) == null || t == me || me.friends.Contains(t.id)
                    || me.friends.Count >= FriendMax(me) || t.friends.Count >= FriendMax(t)) return Msg(op, "fail");
                me.friends.Add(t.id);
                t.friends.Add(me.id);
                Dirty(me, t);
                return Msg(op, "succeed");
            case "7004":   // the client has paid the diamonds
                me.friendExtend++;
                Dirty(me);
                return Msg(op, "succeed");
            case "7007":   // one like a day per visitor and farm
                if ((t = User(I(p, "uid"))) == null || t == me || (t.likedBy.TryGetValue(uuid.ToString(), out string liked) && liked == Today)) return Msg(op, "fail");
                t.likedBy[uuid.ToString()] = Today;
                Credit(t, "good", 1);
                return Msg(op, "succeed");
            case "9001":
                return Msg(op, Boats(me));
            case "9002":
                foreach (KeyValuePair<string, Boat> b in me.boats) b.Value.display = b.Key == S(p, "id") ? 1 : 0;
                Dirty(me);
                return Msg(op, "succeed");
            case "9004":   // dock my boat at a friend's free, unlocked berth
            {
                int pos = I(p, "posId");
                t = User(I(p, "toId"));
                if (t == null || t == me || !me.friends.Contains(t.id) || pos < 1 || pos > 5 || pos * 10 > Int(Info(t)["level"])
                    || !me.boats.TryGetValue(S(p, "boatId"), out Boat b) || b.host > 0 || Berth(t, pos).userId > 0 || Docks(me) <= 0) return Msg(op, "fail");
                t.berths[pos.ToString()] = new Berth { userId = uuid, boatId = I(p, "boatId"), boatSid = b.boatId, stime = now };
                b.host = t.id;
                b.pos = pos;
                me.docks--;
                Dirty(me, t);
                return Msg("9003", Berths(t));
            }
            case "9006":   // expel a visitor's boat from my berth
            {
                int pos = I(p, "posId");
                Berth br = pos >= 1 && pos <= 5 ? Berth(me, pos) : null;
                if (br == null || br.userId == 0 || br.userId != I(p, "toId") || br.boatId != I(p, "boatId")) return Msg(op, "fail");
                Home(br);
                me.berths[pos.ToString()] = new Berth();
                Dirty(me);
                return Msg("9003", Berths(me));
            }
            case "9007":   // take my boat back from the berth it is docked at
            {
                if (!me.boats.TryGetValue(S(p, "boatId"), out Boat b) || b.host == 0 || b.pos != I(p, "posId")) return Msg(op, "fail");
                t = User(b.host);
                string at = b.pos.ToString();
                Home(t.berths[at]);
                t.berths[at] = new Berth();
                Dirty(t);
                return Msg("9003", Berths(t));
            }
            case "9008":   // the client has paid: one more dock today
                Docks(me);
                me.docks++;
                Dirty(me);
                return Msg(op, "succeed");
            case "9009":   // the client has paid: one more boat allowed
                me.boatExtend++;
                Dirty(me);
                return Msg(op, "succeed");
            case "9010":   // a boat won in the lottery, kept while under the limit
                if (me.boats.Count < BoatMax(me))
                {
                    me.boats[(++me.boatSeq).ToString()] = new Boat { boatId = I(p, "boatSid") };
                    Dirty(me);
                }
                return Msg("9001", Boats(me));
        }
        return Msg(op, "unknown op");
    }

    // The boat at this berth sails back to its owner.
    void Home(Berth br)
    {
        Acct o = User(br.userId);
        if (o != null && o.boats.TryGetValue(br.boatId.ToString(), out Boat b)) { b.host = 0; b.pos = 0; Dirty(o); }
    }
}
