/*
 * Global callback delegates taking zero to three arguments, plus the Const namespace of settings,
 * scene names and codes shared across the game.
 */
using UnityEngine;

public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T,U>(T arg1 , U arg2);
public delegate void Callback<T,U,V>(T arg1 , U arg2 , V arg3);

namespace Const {
	public delegate void HttpDelegate(string[] res);
	public delegate void ConfirmDelegate(bool status);
	public delegate void ButtonDelegate(GameObject go , string args);
	public delegate void PathDelegate();

	public struct APP{
		public const string ID = "1";
	}
	/// <summary>
	/// Everything here except APP_UUID and APP_VER is static rather than const, so these endpoints
	/// can be reassigned at run time; APP_RES and UPLOAD_FILE are written out in full rather than
	/// built from APP_HOST and APP_PORT.
	/// </summary>
	public struct NET{
		public const string APP_UUID = "UUID";
		public static string APP_IP = "203.0.113.10";
		public static string APP_HOST = "http://203.0.113.10";
		public static string APP_PORT = "8988";
		public static string APP_RES = "http://203.0.113.10:8988/res/";
		public const string APP_VER = "version.dy";
		public static string UPLOAD_FILE = "http://203.0.113.10:8988/";
	}
	public struct SCENES {
		public const string LOGIN = "Login";
		public const string LOADING = "Loading";
		public const string CHECK = "Check";
		public const string MAIN = "NMain";
	}

	/// <summary>
	/// WIDTH and HEIGHT give the tile size; UIMoveBar.drawGrid steps by their halves, 64 across and
	/// 32 up per footprint cell.
	/// </summary>
	public struct MAP{
		public const float OFFSET_X = -78;
		public const float OFFSET_Y = -780;
		public const float WIDTH = 128;
		public const float HEIGHT = 64;
		public const float INCREMENT = 0.5f;
		public const int COLS = 35;
		public const int ROWS = 38;
		public const int EXTENDS_TIME = 18000;
	}

	/// <summary>
	/// Event keys; UIMoveBar passes DATA_EYE_ITEM_BUY to Util.Call together with a pipe-separated
	/// record of the purchase.
	/// </summary>
	public struct STATISTICS{
		public const string DATA_EYE_LOGIN          = "_DATA_EYE_LOGIN_";
		public const string DATA_EYE_LOGOUT         = "_DATA_EYE_LOGOUT_";
		public const string DATA_EYE_LEVEL          = "_DATA_EYE_LEVEL_";
		public const string DATA_EYE_TASK_BEGIN     = "_DATA_EYE_TASK_BEGIN_";
		public const string DATA_EYE_TASK_FAIL      = "_DATA_EYE_TASK_FAIL_";
		public const string DATA_EYE_TASK_COMPLETE  = "_DATA_EYE_TASK_COMPLETE_";
		public const string DATA_EYE_ITEM_BUY       = "_DATA_EYE_ITEM_";
		public const string DATA_EYE_ITEM_CONSUME   = "_DATA_EYE_ITEM_CONSUME_";
		public const string DATA_EYE_ITEM_GET       = "_DATA_EYE_ITEM_GET_";
		public const string DATA_EYE_COIN_SET       = "_DATA_EYE_COIN_SET_";
		public const string DATA_EYE_COIN_GAIN      = "_DATA_EYE_COIN_GAIN_";
		public const string DATA_EYE_COIN_LOST      = "_DATA_EYE_COIN_LOST_";
		public const string DATA_EYE_LEVELS_BEGIN   = "_DATA_EYE_LEVELS_BEGIN_";
		public const string DATA_EYE_LEVELS_FAIL    = "_DATA_EYE_LEVELS_FAIL_";
		public const string DATA_EYE_LEVELS_COMPLETE= "_DATA_EYE_LEVELS_COMPLETE_";
	}

	/// <summary>
	/// Price currency codes; UIMoveBar's submit deducts gold for GOLD and diamonds for DIAMOND, and
	/// charges nothing there for other codes.
	/// </summary>
	public struct PRICE_TYPE{
		public const int RMB         = 1;
		public const int DIAMOND     = 2;
		public const int GOLD        = 3;
		public const int GOOD        = 4;
	}

	public struct STORE_TYPE{
		public const int BUILD       = 1;
		public const int ROLE        = 2;
		public const int ITEM        = 3;
		public const int PAY         = 4;
	}
}
