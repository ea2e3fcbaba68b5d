// The scene table: the plainest form of the scenes and prefabs that the game's code expects (there are
// no scene files). Each scene is a few roots; each component's public fields are filled from the spec
// strings below, written from what the game's code reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using entity;
using libs.core;

public static class Scenes
{
	// Spec of a component type: items split by ';' (or spaces). An item is a name and modifiers:
	//   [N]  array length        (a,b)  array element names    =T1,T2  components the object carries
	//   !    starts inactive     {...}  named children (paths, "Item1..5" ranges)    @path  an object elsewhere
	//   >f   placed under the object of field f (listed before it), or ">.." beside the component's object
	// At the top a name is a field of the component ("x*" every field starting with x, "." the component's own
	// object); "-" leaves the fields not listed unset. Every other unset public field holding a GameObject, a
	// Component or an array of them gets a child named after the field carrying the field's type (elements are
	// named field0, field1..); a Sprite field gets a blank sprite named after it.
	static readonly Dictionary<Type, string> table = new()
	{
		// the tip stays on screen while Enter slides away for the Login panel (Login.login calls Enter.tips); the movie
		// and its skip button lie under the login panel, a mask over the screen until Login.login hides it
		[typeof(Enter)] = "__txt_tips>..!=Text; __ske_movie; __btn_skip; __go_login{__go_mask}",
		[typeof(UIDialog)] = "__go_mask!; __go_friend!=dialog.Friend; __go_boat!=dialog.Boat; __go_role!=dialog.Role;"
			+ "__go_notice!=dialog.Notice; __go_setting!=Setting; __go_task!=Task; __go_pay!=dialog.Pay; __go_tips!=dialog.Tips;"
			+ "__go_shop!=Shop; __go_market!=Market; __go_info!=Info; __go_main_store!=MasterStore; __go_reward!=Reward;"
			+ "__go_levelup!=LevelUp; __go_lottery!=Lottery; __go_boatberth!=BoatBerth; __go_email!=EMail;"
			+ "__go_guestbook!=GuestBook; __go_unenough!=Unenough; __go_giftcode!=GiftCode; __go_set_nickname!=SetNickname;"
			+ "__go_storage_extend!=StorageExtend; __go_tips_extend!=TipsExtend; __go_buy_confirm!=BuyConfirm;"
			+ "__go_sell_confirm!=SellConfirm; __go_user_detail!=UserDetail; __go_speed_up_confirm!=SpeedUpConfirm;"
			+ "__go_speed_up!=SpeedUp; __go_add_rank!=AddRank; __go_txt_tips!=Text",
		[typeof(UIMain)] = "__rect_left_up=UIStatus; __rect_storage=Storage; __go_friend=UIFriend; __go_task_new!; __go_right_up_friend; __go_right_down_friend;"
			+ "__btn_goback>__go_right_up_friend; __btn_good>__go_right_down_friend; __txt_good>__go_right_down_friend; __img_good>__go_right_down_friend;"
			+ "__img_gooded>__go_right_down_friend; __btn_guestbook>__go_right_down_friend",
		[typeof(Storage)] = "__go_content!; __go_item=StorageItem",
		[typeof(StorageItem)] = "__go_num; __txt_num>__go_num",
		[typeof(UIFriend)] = "__go_item!=UIFriendItem",
		[typeof(UITouchArea)] = "__ui_drag_camera[1]",
		// closed: the list is up at (0,500), the queue down at (0,-300), no detail (Factory.hide)
		[typeof(Factory)] = "__go_list; __go_rank; __go_detail!; __go_listItem*>__go_list=Button{Icon=Image; Mask!{Level=Text}};"
			+ "__go_rankItem*>__go_rank!{Icon!=Image}; __btn_addRank>__go_rank{PriceVal=Text}; __btn_speed>__go_rank; __go_cdtime>__go_rank;"
			+ "__txt_cdtime>__go_cdtime; __txt_name>__go_detail; __txt_time>__go_detail; __btn_dowork>__go_detail;"
			+ "__go_detailItem*>__go_detail{Icon=Image; Num=Text}",
		// the pointer (__ui_guide) carries the arrow and the hand: FactoryDoWork hides it with them
		[typeof(Guide)] = "__go_mask; __go_npc; __go_txt=Button; __txt_txt>__go_txt; __ui_guide; __ui_arrow>__ui_guide; __ui_hand>__ui_guide; __go_camera@Build/__go_camera",
		[typeof(Build)] = "__go_camera=Camera,UICamera; __go_adorn!=SpriteRenderer; __go_pet!=SkeletonAnimation; __tx_light_star!;"
			+ "__ui_move_bar!",
		[typeof(UIMoveBar)] = "__go_adorn!=SpriteRenderer",
		[typeof(Worker)] = "__go_spine!=SkeletonAnimation",
		[typeof(Order)] = "__go_spine!=SkeletonAnimation",
		[typeof(UIBoat)] = "__go_gangkou[5]{Boat; Active!; Bad}",
		[typeof(Adorn)] = "__go_ghost!=CoalGhost",
		// the dialogs
		[typeof(dialog.Friend)] = "__go_item!=FriendItem",
		[typeof(dialog.Boat)] = "__go_item!=BoatItem",
		[typeof(dialog.Role)] = "__go_item!=RoleItem",
		[typeof(RoleItem)] = "__img_active_bg!; __img_selected!; __tran_pro1{expIcon!; goldIcon!; sellIcon!; timeIcon!}; __tran_pro2{expIcon!; goldIcon!; sellIcon!; timeIcon!}",
		[typeof(dialog.Pay)] = "__go_item=PayItem; __go_explain=PayExItem",
		[typeof(PayExItem)] = "__go_rows[8]{Price1=Text}",
		[typeof(Task)] = "__go_item!=TaskItem",
		[typeof(ShopItem)] = "__go_unlock{UnlockVal=Text}; __go_exists!",
		// browsing others' goods on __go_list (tab 1), posting own goods and the own listings on __go_sell (tab 2)
		[typeof(Market)] = "__tr_toggle_group=ToggleGroup{Menu01..02=Toggle{Icon=Image}}; __go_list; __go_sell!; __btn_menu[4]>__go_list; __btn_search>__go_list;"
			+ "__txt_keyword>__go_list; __go_list_scroll>__go_list; __go_list_content>__go_list; __go_list_item!>__go_list=MarketListItem; __go_tips>__go_list;"
			+ "__go_loading>__go_list; __go_item_scroll>__go_sell; __go_item_content>__go_sell; __go_item_item!>__go_sell=StorageItem; __img_icon>__go_sell;"
			+ "__txt_price>__go_sell; __txt_fees>__go_sell; __txt_num>__go_sell; __btn_time(3,12,24)>__go_sell; __btn_add>__go_sell; __btn_duce>__go_sell;"
			+ "__btn_submit>__go_sell; __go_items[5]>__go_sell=MarketMyItem",
		[typeof(MarketMyItem)] = "__go_item; __go_mask!; __img_icon>__go_item; __btn_del>__go_item; __txt_price>__go_item; __txt_num>__go_item; __txt_unlevel>__go_mask",
		// a role (worker, pet) on __go_role, an item with its count on __go_item; the seller for market goods
		[typeof(BuyConfirm)] = "__go_item; __go_role!; __img_icon>__go_item; __txt_price>__go_item; __txt_num>__go_item; __btn_add>__go_item; __btn_reduce>__go_item;"
			+ "__txt_rolePrice>__go_role; __img_roleIcon>__go_role; __lbl_nickname!; __txt_nickname>__lbl_nickname",
		// the order on __go_main, or the order list (MasterStoreList.show/close activate it)
		[typeof(MasterStore)] = "__go_main; __ms_order_list!; __have_item[3]>__go_main=Button{icon=Image; num=Text; question=Image};"
			+ "__sell_item[3]>__go_main{icon=Image; num=Text; complete=Image; basket=Image; basketVal=Text}; __go_star[5]>__go_main;"
			+ "__go_basket>__go_main; __txt_gold>__go_main; __txt_exp>__go_main; __btn_openList>__go_main; __go_money>__go_main;"
			+ "__go_gold>__go_main; __go_money_val>__go_money; __go_gold_val>__go_gold",
		[typeof(MasterStoreList)] = "__go_item=MasterStoreItem",
		// an order on its way (the countdown) or come (its items, stars, reward, hand in and reject)
		[typeof(MasterStoreItem)] = "__go_detial; __go_wait; __go_item[3]>__go_detial{icon=Image; num=Text; complete=Image}; __go_star[5]>__go_detial;"
			+ "__txt_gold>__go_detial; __txt_exp>__go_detial; __btn_submit>__go_detial; __btn_cancel>__go_detial; __btn_refresh>__go_wait;"
			+ "__txt_cdtime>__go_wait; __img_slider>__go_wait",
		[typeof(Reward)] = "__go_item[4]{icon=Image; num=Text; name=Text}",
		[typeof(LevelUp)] = "__go_item[5]{icon=Image; name=Text}",
		// the list, or one mail (EMail.detial)
		[typeof(EMail)] = "__go_mail_list; __go_mail_content!; __go_scroll>__go_mail_list; __go_content>__go_mail_list; __go_item!=EMailItem;"
			+ "__go_items[4]>__go_mail_content{icon=Image; numbg/num=Text}; __txt_title>__go_mail_content; __txt_content>__go_mail_content;"
			+ "__btn_give>__go_mail_content; __btn_back>__go_mail_content",
		[typeof(GuestBook)] = "__go_item!=GuestBookItem",
		// the others' layout (1) or the player's own (2)
		[typeof(GuestBookItem)] = "__go_content1; __go_content2; __img_icon1>__go_content1; __img_gender1>__go_content1; __txt_nickname1>__go_content1;"
			+ "__txt_time1>__go_content1; __txt_content1>__go_content1; __btn_del1>__go_content1; __img_icon2>__go_content2; __img_gender2>__go_content2;"
			+ "__txt_nickname2>__go_content2; __txt_time2>__go_content2; __txt_content2>__go_content2; __btn_del2>__go_content2",
		// one missing item and where it is made (mode 1), or the missing items for diamonds (mode 2)
		[typeof(Unenough)] = "__go_mode1; __go_mode2; __img_m1_icon>__go_mode1; __txt_m1_name>__go_mode1; __txt_m1_tips>__go_mode1; __txt_m1_nums>__go_mode1;"
			+ "__go_items[4]>__go_mode2{ItemIcon=Image; ItemName=Text}; __txt_m2_price>__go_mode2; __btn_submit>__go_mode2",
		[typeof(StorageExtend)] = "__go_items[5]=Button{Icon=Image; Num=Text; Full; Price{PriceVal=Text}}",
	};

	// Specs whose lengths come from the data tables (loaded by the time NMain is built).
	static readonly Dictionary<Type, Func<string>> counted = new()
	{
		[typeof(UIStatus)] = () => $"__spr_vip[{VipVo.list.Keys.DefaultIfEmpty(0).Max() + 1}]; __spr_gender[2]; __spr_avatar[2]",
		[typeof(Shop)] = () => $"__tr_toggle_group=ToggleGroup{{Menu01..{Math.Max(4, StoreVo.list.Values.Select(v => v.lableId).DefaultIfEmpty(0).Max()):00}=Toggle{{Icon=Image}}}};"
			+ "__go_item!=ShopItem; __img_cloud[2]",
		// the results (cards on __tran_content, __btn_submit closes them) are over __go_mask (Lottery.cs)
		[typeof(Lottery)] = () => $"__go_item!=LotteryItem; __go_label[{LotlabelVo.list.Count}]=Button{{txt=Text}}; __go_rewitem!=Image{{Num=Text; Name=Text}};"
			+ "__btn_submit1; __btn_submit2; __go_mask!; __tran_content; __btn_submit!",
		[typeof(Bubble)] = () => $"__go_content[{Math.Max(CropVo.list.Count, 2)}]",
	};

	// What a spec string cannot say.
	static readonly Dictionary<Type, Action<Component>> hooks = new()
	{
		// the intro movie lasts 3 s, time for a typed click on the skip button
		[typeof(Enter)] = c => { var m = ((Enter)c).__ske_movie; m.duration = 3; m.AnimationName = "movie"; },
		// remember me starts on, as a new toggle does: a login is kept on the device unless the player turns it off
		[typeof(Login)] = c => ((Login)c).__btn_rememberme.isOn = true,
		// the menu starts collapsed (UIMain.toggle_menu false), which its toggle shows as on
		[typeof(UIMain)] = c => ((UIMain)c).__btn_menu_toggle.isOn = true,
		// the UI pointer belongs to the screen, not to the world arrow that Guide.setPos moves
		[typeof(Guide)] = c => ((Guide)c).__ui_guide.transform.SetParent(GameObject.Find("Canvas").transform, false),
		[typeof(Factory)] = c => { ((Factory)c).__go_list.transform.localPosition = new Vector3(0, 500, 0); ((Factory)c).__go_rank.transform.localPosition = new Vector3(0, -300, 0); },
		// the shop's cards (120 wide) from the screen's left edge, all within the view (Shop.Update hides the others)
		[typeof(Shop)] = c =>
		{
			var s = (Shop)c;
			((RectTransform)s.__go_scroll.transform).sizeDelta = new Vector2(1280, 400);
			((RectTransform)s.__go_item.transform).sizeDelta = new Vector2(120, 300);
			s.__go_content.transform.localPosition = new Vector3(-580, 0, 0);
		},
		// the storage's three columns on screen when it is open (at x 480)
		[typeof(Storage)] = c => ((Storage)c).__go_content.transform.localPosition = new Vector3(-250, 0, 0),
		[typeof(Worker)] = c => Spine(((Worker)c).__go_spine),
		// scroll views that show their rows within this size (rows are 100 high and wide)
		[typeof(dialog.Friend)] = c => View(((dialog.Friend)c).__go_scroll),
		[typeof(dialog.Boat)] = c => View(((dialog.Boat)c).__go_scroll),
		[typeof(GuestBook)] = c => View(((GuestBook)c).__go_scroll),
		[typeof(EMail)] = c => View(((EMail)c).__go_scroll),
		[typeof(Task)] = c => View(((Task)c).__go_scroll),
		[typeof(Lottery)] = c => View(((Lottery)c).__go_scroll),
		[typeof(dialog.Role)] = c => View(((dialog.Role)c).__go_scroll),
		[typeof(Order)] = c => Spine(((Order)c).__go_spine),
		// __go_content[n] holds n+1 BubbleItem buttons (Bubble.cs).
		[typeof(Bubble)] = c =>
		{
			var b = (Bubble)c;
			for (int i = 0; i < b.__go_content.Length; i++)
				for (int k = 1; k <= i + 1; k++) Apply(Child(b.__go_content[i].transform, "Item" + k), new Node { Kids = Parse("Icon=Image; Num=Text"), Types = { typeof(Button), typeof(BubbleItem) } });
		},
	};
	static void View(GameObject g) => ((RectTransform)g.transform).sizeDelta = new Vector2(1000, 600);
	static void Spine(GameObject g)
	{
		var s = g.GetComponent<SkeletonAnimation>();
		s.skeletonDataAsset = Resources.Load<SkeletonDataAsset>("Builds/ProductionAnimation/longmao_SkeletonData");
		s.loop = true;
	}

	// The prefabs that Build loads by the names in the data tables (the others are blank: the shop, the boats).
	static void Prefabs()
	{
		foreach (var b in BuildVo.list.Values)
			switch (b.typeId)
			{
				case 2: Prefab("Builds/Production/shu/" + b.icon, "Guoshi"); break;
				case 3: Prefab("Builds/Production/farm/" + b.icon, "PutItemEff{Item1..5{ItemEff1; TX_Light_star_1}}"); break;
				case 4: Prefab("Builds/Production/build/" + b.icon, "PutItemEff{Item1..10{ItemEff1; TX_Light_star_1}}; Donghua=SkeletonAnimation"); break;
				case 5: Prefab("Builds/Decoration/" + b.icon, "Background1..4!"); break;
			}
	}
	static void Prefab(string path, string spec) => EngineHost.RegisterPrefab(path, g => Apply(g, new Node { Kids = Parse(spec) }));

	public static readonly HashSet<string> UiRoots = new() { "Canvas" };

	public static void Register()
	{
		Scene("Check", () => { Root("HTTP", typeof(HTTP)); Root("Atlas", typeof(common.Atlas)); Root("MessengerHelper", typeof(MessengerHelper)); Root("Check", typeof(Check)); });
		Scene("Login", () =>
		{
			var login = Child(Canvas().transform, "Login").transform;
			Add(Child(login, "Enter"), typeof(Enter));
			Add(Child(login, "Login", -1000), typeof(Login));
			Add(Child(login, "Register", -1000), typeof(Register));
			Add(Child(GameObject.Find("Canvas").transform, "UIDialog"), typeof(UIDialog), "-; __go_mask!; __go_txt_tips!=Text");
		});
		Scene("Loading", () => Add(Child(Canvas().transform, "Loading"), typeof(Loading)));
		Scene("NMain", () =>
		{
			Prefabs();
			var canvas = Canvas().transform;
			foreach (var t in new[] { typeof(UITouchArea), typeof(UIMain), typeof(Factory), typeof(Bubble), typeof(UIDialog) }) Add(Child(canvas, t.Name), t);
			var build = Root("Build", typeof(Build)).transform;
			foreach (var t in new[] { typeof(Worker), typeof(Order), typeof(Adorn), typeof(UIBoat) }) Add(Child(build, t.Name), t);
			Root("Guide", typeof(Guide));
		});
	}

	// Building blocks
	static readonly List<Action> refs = new();

	static void Scene(string name, Action build) => EngineHost.RegisterScene(name, () =>
	{
		build();
		foreach (var r in refs) r();
		refs.Clear();
	});
	static GameObject Canvas()
	{
		var g = new GameObject("Canvas");
		g.transform.localPosition = new Vector3(640, 360, 0);
		((RectTransform)g.transform).sizeDelta = new Vector2(1280, 720);
		return g;
	}
	static GameObject Root(string name, params Type[] types)
	{
		var g = new GameObject(name);
		foreach (var t in types) Add(g, t);
		return g;
	}
	static GameObject Child(Transform parent, string name, float y = 0)
	{
		var g = new GameObject(name);
		g.transform.SetParent(parent, false);
		g.transform.localPosition = new Vector3(0, y, 0);
		return g;
	}
	static Transform Path(Transform t, string path)
	{
		foreach (var part in path.Split('/')) t = t.Find(part) ?? Child(t, part).transform;
		return t;
	}

	static readonly Assembly game = typeof(Build).Assembly;
	static Component Add(GameObject g, Type t, string spec = null)
	{
		if (typeof(Transform).IsAssignableFrom(t)) return g.transform;
		var c = g.GetComponent(t);
		if (c != null) return c;
		c = g.AddComponent(t);
		if (c is Toggle tg && g.transform.parent != null && g.transform.parent.GetComponent<ToggleGroup>() is ToggleGroup grp) tg.group = grp;
		if (t.Assembly == game) Fill(c, spec);
		return c;
	}

	static void Fill(Component c, string spec)
	{
		var type = c.GetType();
		var items = Parse(spec ?? (table.TryGetValue(type, out var s) ? s : counted.TryGetValue(type, out var d) ? d() : ""));
		bool only = false;
		var done = new HashSet<FieldInfo>();
		foreach (var n in items)
		{
			if (n.Name == "-") only = true;
			else if (n.Name == ".") Apply(c.gameObject, n);
			else foreach (var f in Fields(type, n.Name)) if (done.Add(f)) Set(c, f, n);
		}
		if (!only) foreach (var f in Fields(type, "*")) if (done.Add(f)) Set(c, f, null);
		if (hooks.TryGetValue(type, out var h)) h(c);
	}

	static IEnumerable<FieldInfo> Fields(Type type, string pattern)
	{
		var names = Expand(pattern).ToList();
		return type.GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f =>
			f.DeclaringType.Assembly == game && Fillable(f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType)
			&& (pattern.EndsWith("*") ? f.Name.StartsWith(pattern.TrimEnd('*')) : names.Contains(f.Name)));
	}
	static bool Fillable(Type t) => t == typeof(GameObject) || t == typeof(Sprite) || typeof(Component).IsAssignableFrom(t);

	static void Set(Component c, FieldInfo f, Node n)
	{
		if (f.GetValue(c) != null) return;
		if (n?.Ref != null) { refs.Add(() => f.SetValue(c, Value(Find(n.Ref), f.FieldType))); return; }
		var t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
		var names = n?.Names ?? Enumerable.Range(0, Math.Max(n?.Count ?? 0, 0)).Select(i => f.Name + i).ToArray();
		Func<string, object> make = t == typeof(Sprite)
			? name => Resources.Load<Sprite>("Sprites/" + name.Replace("__spr_", ""))
			: name => { var g = Child(Under(c, n?.Parent), name); var v = Value(g, t); if (n != null) Apply(g, n); return v; };
		if (!f.FieldType.IsArray) { f.SetValue(c, make(f.Name)); return; }
		var a = Array.CreateInstance(t, names.Length);
		for (int i = 0; i < names.Length; i++) a.SetValue(make(names[i]), i);
		f.SetValue(c, a);
	}

	static Transform Under(Component c, string field) => field == null ? c.transform : field == ".." ? c.transform.parent
		: c.GetType().GetField(field).GetValue(c) switch { GameObject g => g.transform, Component k => k.transform, _ => c.transform };
	static object Value(GameObject g, Type t) => t == typeof(GameObject) ? g : Add(g, t);

	static void Apply(GameObject g, Node n)
	{
		foreach (var t in n.Types) Add(g, t);
		foreach (var k in n.Kids) foreach (var name in Expand(k.Name)) Apply(Path(g.transform, name).gameObject, k);
		if (n.Off) g.SetActive(false);
	}

	// An object by its path from a root, active or not (the first root of that name that has it); "name#n" is the
	// n-th child of that name (list rows cloned from one template share their name).
	public static GameObject Find(string path)
	{
		var parts = path.Trim('/').Split('/');
		foreach (var r in EngineHost.Roots().Where(r => r.name == parts[0]))
		{
			var t = r.transform;
			foreach (var part in parts.Skip(1))
			{
				var m = Regex.Match(part, @"^(.*)#(\d+)$");
				var kids = Enumerable.Range(0, t.childCount).Select(t.GetChild).Where(k => k.name == (m.Success ? m.Groups[1].Value : part));
				if ((t = kids.Skip(m.Success ? int.Parse(m.Groups[2].Value) - 1 : 0).FirstOrDefault()) == null) break;
			}
			if (t != null) return t.gameObject;
		}
		return null;
	}

	// The spec language
	sealed class Node
	{
		public string Name, Ref, Parent;
		public int Count = -1;
		public string[] Names;
		public List<Type> Types = new();
		public bool Off;
		public List<Node> Kids = new();
	}

	static List<Node> Parse(string s)
	{
		int i = 0;
		return List(s, ref i);
	}
	static List<Node> List(string s, ref int i)
	{
		var list = new List<Node>();
		while (true)
		{
			while (i < s.Length && (char.IsWhiteSpace(s[i]) || s[i] == ';')) i++;
			if (i >= s.Length || s[i] == '}') return list;
			var n = new Node { Name = Token(s, ref i) };
			while (i < s.Length)
			{
				char c = s[i++];
				if (c == '[') n.Count = int.Parse(Until(s, ref i, ']'));
				else if (c == '(') n.Names = Until(s, ref i, ')').Split(',');
				else if (c == '=') n.Types.AddRange(Token(s, ref i).Split(',').Select(TypeOf));
				else if (c == '!') n.Off = true;
				else if (c == '@') n.Ref = Token(s, ref i);
				else if (c == '>') n.Parent = Token(s, ref i);
				else if (c == '{') { n.Kids = List(s, ref i); i++; }
				else { i--; break; }
			}
			list.Add(n);
		}
	}
	static string Token(string s, ref int i)
	{
		int b = i;
		while (i < s.Length && !char.IsWhiteSpace(s[i]) && "[(=!@>{};".IndexOf(s[i]) < 0) i++;
		return s.Substring(b, i - b);
	}
	static string Until(string s, ref int i, char end)
	{
		int b = i;
		i = s.IndexOf(end, i) + 1;
		return s.Substring(b, i - 1 - b);
	}
	static IEnumerable<string> Expand(string name)
	{
		var m = Regex.Match(name, @"^(.*?)(\d+)\.\.(\d+)(.*)$");
		if (!m.Success) { yield return name; yield break; }
		string a = m.Groups[2].Value;
		for (int k = int.Parse(a); k <= int.Parse(m.Groups[3].Value); k++) yield return m.Groups[1].Value + k.ToString(new string('0', a.Length)) + m.Groups[4].Value;
	}
	static readonly string[] spaces = { null, "UnityEngine", "UnityEngine.UI", "Spine.Unity" };
	static readonly List<Type> all = new[] { game, typeof(GameObject).Assembly }.SelectMany(a => a.GetTypes()).ToList();
	static Type TypeOf(string name)
	{
		return all.FirstOrDefault(t => t.FullName == name)
			?? all.FirstOrDefault(t => t.Name == name && spaces.Contains(t.Namespace))
			?? throw new ArgumentException("scene table: no type " + name);
	}
}
