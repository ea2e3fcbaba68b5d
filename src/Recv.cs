/*
 * Sends game requests to the app server as form posts with two fields, an op code and a param
 * string, which callers pass either ready-made or as a dictionary to be JSON-encoded. time_save
 * uploads six user-data sections, each wrapped by content with a Base64 body, a timestamp and an
 * MD5 digest.
 */
using libs.util;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public class Recv
{
    // 发送请求
    public static void send(int op, string param, Const.HttpDelegate callback)
    {
        Dictionary<string, string> _param = new Dictionary<string, string>();
        _param.Add("op", op.ToString());
        _param.Add("param", param);
        
        HTTP.GetInstance().post(Const.NET.APP_HOST + ":" + Const.NET.APP_PORT, _param, callback);
    }

    // 发送请求
    public static void send(int op, Dictionary<string, string> param, Const.HttpDelegate callback)
    {
        Recv.send(op, Json.encode(param), callback);
    }

    // 保存数据
    public static void time_save()
    {
        // Saves only while the player views their own data. When a friend's data is being viewed,
        // viewId differs and nothing is sent. Replies are ignored because the callback is null.
        if (Const.Session.userId != Const.Session.viewId) return;
        Recv.send(1013, Recv.content("USER_DATA_MODE_INFO"), null);
        Recv.send(1013, Recv.content("USER_DATA_MODE_ORDER"), null);
        Recv.send(1013, Recv.content("USER_DATA_MODE_ITEM"), null);
        Recv.send(1013, Recv.content("USER_DATA_MODE_ROLE"), null);
        Recv.send(1013, Recv.content("USER_DATA_MODE_BUILD"), null);
        Recv.send(1013, Recv.content("USER_DATA_MODE_TASK"), null);
    }

    #region 逻辑处理

    // 保存数据的加密
    private static string content(string id)
    {
        string body = UserData.instance.save(id);
        byte[] _body = Encoding.UTF8.GetBytes(body);
        string js = Convert.ToBase64String(_body);
        string ts = Util.dt2time().ToString();
        // The digest covers userId, Base64 body, section id and timestamp, joined by dots. ke is
        // the uppercase hex of the MD5 with BitConverter's dashes removed, which makes 32
        // characters.
        byte[] bytes = Encoding.Default.GetBytes(Const.Session.userId + "." + js + "." + id + "." + ts);
        MD5 md5 = new MD5CryptoServiceProvider();
        byte[] md5Bytes = md5.ComputeHash(bytes);
        string ke = BitConverter.ToString(md5Bytes).Replace("-", string.Empty);
        Dictionary<string, string> _params = new Dictionary<string, string>();
        _params.Add("id", id);
        _params.Add("js", js);
        _params.Add("ke", ke);
        _params.Add("ts", ts);

        return Json.encode(_params);
    }
    #endregion
}
