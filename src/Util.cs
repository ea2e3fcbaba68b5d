/*
 * Static helpers used across the game: a clock built on a server timestamp, weighted random picks,
 * isometric grid conversions, file storage under Application.persistentDataPath, scene changes,
 * and the UtilTools wrapper that attaches button callbacks. SyncServerTime must run before
 * RealTime, dt2time or sec2cd countdowns are trusted, because RealTime adds the seconds elapsed
 * since that call to the server time. Files take three forms: plain UTF-8 assets, a two-line
 * base64 cookie, and length-prefixed byte-shifted data that load reads back.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class Util
{
    public static long unixtime = 0;

    public static System.DateTime RealTime
    {
        get
        {
            if (_serverTimeTicks == 0)
            {
                Debug.LogError("Use RealTime before init.");
            }
            // Elapsed time is cut to whole seconds before scaling to ticks (10,000,000 per
            // second), so this clock advances in one-second steps.
            return new System.DateTime(_serverTimeTicks).AddTicks(
                ((long)Time.realtimeSinceStartup - _syncRelativeTime) * 10000000).ToLocalTime();
        }
    }

    /// <summary>
    /// Set once at class initialization; Check writes downloaded tables and version.dy here.
    /// </summary>
    public static string RES_PATH = assetsPath + "/json/";

    public static string LOG_PATH = assetsPath + "/logs/";

    public static string COOKIE_PATH = assetsPath + "/cookie.dy";

    public static string DATA_PATH = assetsPath + "/data/";

    public static string TADAY = "0000-00-00";
    public static UtilTools o(UnityEngine.UI.Button go) 
	{ 
		return new UtilTools(go); 
	}

	public static UtilTools o(GameObject go) 
	{ 
		return new UtilTools(go); 
	}
	
	public static void Call(string key, string args)
	{
		// In the Windows editor the call is skipped; otherwise "key|args" goes to the Statistics
		// method of the current Android activity.
		if (Application.platform == RuntimePlatform.WindowsEditor) { return; }
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject application = unity.GetStatic<AndroidJavaObject>("currentActivity"); 
		application.Call("Statistics", key + "|" + args);
	}

	public static void Go(string scene)
	{
		// Each __go_gangkou object gets its 1-based index back as its name and loses its click
		// handler.
		if(UIBoat.instance != null)
		{
			for(int i = 0; i < UIBoat.instance.__go_gangkou.Length; i++)
			{
				UIBoat.instance.__go_gangkou[i].name = (i + 1).ToString();
                UIEventListener.Get(UIBoat.instance.__go_gangkou[i]).onClick = null;
			}
		}

		UIDialog.DIALOG_IS_OPEN = false;
		// The UserData and UIBoat singletons are set to null, and the target scene is stored in
		// Loading.scenesName before the loading scene opens.
		UserData.instance = null;
		UIBoat.instance = null;
		Loading.scenesName = scene;
		Application.LoadLevel(Const.SCENES.LOADING);
	}

	public static void Go(int viewId)
	{
		// Other classes compare viewId with userId to tell the player's own view from a visit.
		Const.Session.viewId = viewId;
		Go(Const.SCENES.MAIN);
	}

	/// <summary>
	/// 获取当前时间
	/// </summary>
	/// <returns>当前时间(时间戳)</returns>
	public static int dt2time()
	{
		// The epoch, itself converted to local time, is subtracted from the local RealTime, and
		// multiplying the tick difference by 0.0000001 turns it into seconds.
		return Convert.ToInt32((RealTime.Ticks -
						TimeZone.CurrentTimeZone.ToLocalTime
						(new DateTime(1970, 1, 1)).Ticks) * 0.0000001);
	}

	/// <summary>
	/// 时间戳转字符串
	/// </summary>
	/// <param name="timestamp">时间戳</param>
	/// <returns>时间字符串</returns>
	public static string time2str(long timestamp)
	{
		// Fields are not zero-padded, so a minute of 5 appears as "5", not "05".
		long lTime = timestamp * 10000000 + new DateTime(1970, 1, 1).Ticks;
		DateTime timeStamp = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(lTime));
		return timeStamp.Year + "-" + timeStamp.Month + "-" + timeStamp.Day + " " + timeStamp.Hour + ":" + timeStamp.Minute + ":" + timeStamp.Second;
	}

	public static void SyncServerTime(long timestamp)
	{
		unixtime = timestamp;
		// Keeps the server time as ticks, together with the whole seconds since startup at the
		// moment it arrived.
		_serverTimeTicks = timestamp * 10000000 + new DateTime(1970, 1, 1).Ticks;
		_syncRelativeTime = (long)Time.realtimeSinceStartup;
	}

    /// <summary>
    /// 根据概率生成随机数
    /// </summary>
    public static int rand(Dictionary<int, int> list)
	{
		int total = 0;
		foreach(int k in list.Keys)
		{
			total += list[k];
		}
		// r falls in 1..total. With {5:1, 7:3}, r=1 returns 5 and r=2 to 4 return 7. An empty
		// dictionary returns -1.
		int r = UnityEngine.Random.Range(1, total + 1);
		int cumulative = 0;
		foreach(int k in list.Keys)
		{
			cumulative += list[k];
			if(r <= cumulative)
			{
				return k;
			}
		}
		return -1;
	}
	
	public static List<int> rands(Dictionary<int, int> data, int num, bool reduce)
	{
		List<int> ids = new List<int>();
		// The loop stops early once rand returns -1. With reduce, each picked key is removed from
		// the caller's dictionary, so picks never repeat; without it they can repeat.
		for(; num > 0; num--)
		{
			int id = Util.rand(data);
			if(id != -1)
			{
				ids.Add(id);
			}
			else
			{
				break;
			}

            if (reduce)
            {
                data.Remove(id);
            }
		}
		return ids;
	}

	public static DateTime str2dt(string date)
	{
		return Convert.ToDateTime(date);
	}


    /// <summary>
	/// 时间字符串转时间戳
	/// </summary>
	/// <param name="date">时间字符串</param>
	/// <returns>时间戳</returns>
	public static int str2time(string date)
	{
		// Same epoch arithmetic as dt2time, applied to a parsed date string.
		return Convert.ToInt32((Convert.ToDateTime(date).Ticks -
						TimeZone.CurrentTimeZone.ToLocalTime
						(new DateTime(1970, 1, 1)).Ticks) * 0.0000001);
	}

	/// <summary>
	/// 将秒转换为时间格式
	/// </summary>
	/// <param name="sec">秒</param>
	/// <returns>时间格式</returns>
	public static string sec2cd(float sec)
	{
		if(sec <= 0)
		{
			return "00:00:00";
		}

		// Days are dropped by % 86400. For example, 3725 gives 01:02:05, 125 gives 02:05 because a
		// 00 hour is left out, and 90000 gives 01:00:00.
		string hour    = Mathf.Floor((sec % 86400) / 3600) + string.Empty;
		string minute  = Mathf.Floor(((sec % 86400) % 3600) / 60) + string.Empty;
		string seconds = Mathf.Floor((((sec % 86400) % 3600) % 60)) + string.Empty;
		if(hour.Length == 1) 	{ hour   = "0" + hour; }
		if(minute.Length == 1) 	{ minute = "0" + minute; }
		if(seconds.Length == 1) { seconds = "0" + seconds; }
		if(hour.Equals("00"))
		{
			return minute + ":" + seconds; 
		}
		return hour + ":" + minute + ":" + seconds;
	}

    /// <summary>
    /// 标准菱形四方格坐标到2D坐标的转换函数
    /// </summary>
    /// <param name="x">标准菱形四方格的x坐标</param>
    /// <param name="y">标准菱形四方格的y坐标</param>
    /// <param name="w">图形占用的宽度</param>
    /// <param name="h">图形占用的高度</param>
    /// <returns>传入格子对应的2D坐标</returns>
    public static Vector3 GridPoint(float x, float y, float w, float h)
	{
		float pz = 0f;
		if (h > 1)
        {
			pz = h - 1f;
		}
		// Each step in x or y moves 64 across and 32 along the second axis. z works out to x + y -
		// 99, plus h - 1 for pieces taller than one, so larger x + y gives larger z. Example: x=1,
		// y=2, h=1 gives (64+OFFSET_X, 96+OFFSET_Y, -96).
		return new Vector3(y * 64f - x * 64f + Const.MAP.OFFSET_X,
                x * 32 + y * 32 + Const.MAP.OFFSET_Y, (100f - ((x + y) * 32f + 32f) / 32f) * -1f + pz);
	}

    /// <summary>
    /// 2D坐标到标准菱形四方格坐标的转换函数
    /// </summary>
    /// <param name="px">2D坐标x</param>
    /// <param name="py">2D坐标y</param>
    /// <returns>返回2D坐标所对应的标准菱形四方格坐标</returns>
    public static Vector2 getMouse(float px, float py)
    {
        float smallSlope = Mathf.Abs(py / 0.5f);//菱形小斜边长度
        float bigSlope = Mathf.Sqrt(Mathf.Pow(32, 2) + Mathf.Pow(64, 2));//菱形大斜边的长度
        float ratio = Mathf.Abs(py) / smallSlope;//比率，鼠标所对应的坐标的点距离原点的距离与菱形小斜边的比率

        float smallX = 0;
        if (px > 0)
        {
            smallX = (smallSlope + Mathf.Abs(px)) / 2;//鼠标所对应的坐标的点到（0，smallStartX）的距离
        }
        else
        {
            smallX = (smallSlope - Mathf.Abs(px)) / 2;
        }

        float bigX = 0;//鼠标所对应的坐标的点到（0,bigStartX）的距离
        if (px > 0)
        {
            bigX = (smallSlope - Mathf.Abs(px)) / 2;
        }
        else
        {
            bigX = (smallSlope + Mathf.Abs(px)) / 2;
        }

        float bigText = ratio * bigX;
        float bigEffectSlope = Mathf.Sqrt(Mathf.Pow(bigText, 2) + Mathf.Pow(bigX, 2));//鼠标所对应的坐标的点和（0，bigStartX）连线长度

        float smallText = ratio * smallX;
        float smallEffectSlope = Mathf.Sqrt(Mathf.Pow(smallText, 2) + Mathf.Pow(smallX, 2));//鼠标所对应的坐标的点和（0，smallStartX）连线长度
               
        float offsetY = Mathf.Sqrt(Mathf.Pow(py, 2) + Mathf.Pow(smallSlope, 2)) - bigEffectSlope;//用得出的长度减去大斜边的长度再除以大斜边长度可以得到纵坐标
         
        float y = Mathf.Floor(offsetY / bigSlope);

        float offsetX = Mathf.Sqrt(Mathf.Pow(py, 2) + Mathf.Pow(smallSlope, 2)) - smallEffectSlope;//用得出的长度减去大斜边的长度再除以大斜边长度可以得到横坐标

        float x = Mathf.Floor(offsetX / bigSlope);

        // -1 marks a point off the grid: below the origin, on the wrong side of either edge, or
        // past x 38 or y 35.
        if (py < 0)
        {
            y = -1;
            x = -1;
        }

        if (bigText < 0)
        {
            x = -1;
        }
        if (smallText < 0)
        {
            y = -1;
        }

        if (x > 38) { x = -1; }
        if (y > 35) { y = -1; }

        return new Vector2(x, y);
    }

	public static void writeAssets(string path, string content)
	{
		// Only RES_PATH is created, so path must lie in it or in a folder that already exists. The
		// file is overwritten and ends with a newline.
		if (!Directory.Exists(RES_PATH))
		{
			Directory.CreateDirectory(RES_PATH);
		}
		StreamWriter sw = new StreamWriter(path, false, Encoding.UTF8);
		sw.Write(content + "\n");
		sw.Close();
	}

    public static string assetsPath
    {
        get { return Application.persistentDataPath; }
    }

	public static string[] cookie()
	{
		// Both entries stay null when no cookie file exists; otherwise the first two lines are
		// base64-decoded with Encoding.Default.
		string[] cookie = new string[2];
        if (File.Exists(COOKIE_PATH))
		{
			StreamReader sr = new StreamReader(COOKIE_PATH, false);
			cookie[0] = Encoding.Default.GetString(Convert.FromBase64String(sr.ReadLine()));
			cookie[1] = Encoding.Default.GetString(Convert.FromBase64String(sr.ReadLine()));
			sr.Close();
		}
		return cookie;
	}

	public static void setCookie(string[] context)
	{
		string strContext = string.Empty;
		for(int i = 0; i < context.Length; i++)
		{
			// Each entry becomes one base64 line, and WriteLine adds one extra newline after the
			// last, which cookie never reads.
			strContext += Convert.ToBase64String(Encoding.Default.GetBytes(context[i])) + "\n";
		}
		StreamWriter sw = new StreamWriter(COOKIE_PATH, false);
		sw.WriteLine(strContext);
		sw.Close();
	}

	public static void delCookie()
	{
		File.Delete(COOKIE_PATH);
	}

	public static bool save(string path, string content)
	{
		if (!Directory.Exists(DATA_PATH))
		{
			Directory.CreateDirectory(DATA_PATH);
		}
		byte[] contentBytes = System.Text.Encoding.UTF8.GetBytes(content);
		string base64Text = System.Convert.ToBase64String(contentBytes);
		
		byte[] base64Bytes = System.Text.Encoding.UTF8.GetBytes(base64Text);
		StreamWriter sw = new StreamWriter(path, false);
		BinaryWriter bw = new BinaryWriter(sw.BaseStream);
		
		// Layout: a 32-bit length, a 32-bit key from 160 to 199, then each base64 byte plus the
		// key, wrapping past 255.
		int length = base64Bytes.Length;
		bw.Write(length);
		int key = UnityEngine.Random.Range(160, 200);
		bw.Write(key);
		
		for (int i = 0; i < length; i++)
		{
			bw.Write((byte)(base64Bytes[i] + key));
		}
		
		bw.Close();
		
		
		return true;
	}

    public static string load(string path)
    {
        if (!File.Exists(path)) { return null; }
        StreamReader sr = new StreamReader(path);
        BinaryReader br = new BinaryReader(sr.BaseStream);

        // Reads the layout that save writes. Subtracting the key reverses the shift, with the same
        // byte wraparound, before base64 and UTF-8 decoding.
        int length = br.ReadInt32(); 
        int key = br.ReadInt32();


        byte[] base64Bytes = new byte[length];
        for (int i = 0; i < length; i++)
        {
            base64Bytes[i] = br.ReadByte();
            base64Bytes[i] = (byte)(base64Bytes[i] - key);
        }
        string base64Text = System.Text.Encoding.UTF8.GetString(base64Bytes);
        byte[] contentBytes = System.Convert.FromBase64String(base64Text);
        string content = System.Text.Encoding.UTF8.GetString(contentBytes);
        br.Close();
        sr.Close();
        return content;
    }

    /// <summary>
    /// Stays zero until SyncServerTime runs, and RealTime logs an error while it is zero.
    /// </summary>
    private static long _serverTimeTicks = 0;
    private static long _syncRelativeTime = 0;
}

/// <summary>
/// Wraps either a Button or a GameObject: pos and scale need the GameObject constructor, and press
/// needs the Button one.
/// </summary>
public class UtilTools
{
	private GameObject obj;
	private UnityEngine.UI.Button btn;
	
	public delegate void UIButtonDelegate(GameObject go, string args);
	public UtilTools(UnityEngine.UI.Button _btn)
	{
		btn = _btn;
	}

	public UtilTools(GameObject _obj)
	{
		obj = _obj;
	}
	
	public void pos(float x, float y, float z)
	{
		obj.transform.localPosition = new Vector3(x, y, z);
	}
	
	public void scale(float x, float y, float z)
	{
		obj.transform.localScale = new Vector3(x, y, z);
	}

	/// <summary>
	/// Every call adds a listener and earlier ones stay, so repeated calls on one button run every
	/// callback.
	/// </summary>
	public void press(UIButtonDelegate callback, string args)
	{
		btn.onClick.AddListener(delegate ()
		{
			callback(btn.gameObject, args);
		});
	}

	/// <summary>
	/// Same as above, with args passed as null.
	/// </summary>
	public void press(UIButtonDelegate callback)
	{
		btn.onClick.AddListener(delegate ()
		{
			callback(btn.gameObject, null);
		});
	}
}
