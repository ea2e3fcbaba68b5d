using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using libs.util;

public class HTTP : BaseMonoBehaviour<HTTP>
{
    /// <summary>
    /// Set true when a ping connect succeeds, and false when a connect fails or times out.
    /// </summary>
    public static bool connect = false;

    private Socket socket;
    private IPAddress ip;
    private IPEndPoint endPoint;
    private bool isLoading;
    private IAsyncResult result;

    void Start()
    {
        DontDestroyOnLoad(gameObject);
        socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        ip = IPAddress.Parse(Const.NET.APP_IP);
        endPoint = new IPEndPoint(ip, int.Parse(Const.NET.APP_PORT));
    }

    public Vector3 cameraPos()
    {
        if (Camera.main == null)
        {
            return Vector3.zero;
        }
        return Camera.main.transform.localPosition;
    }

    public void get(string url, Const.HttpDelegate callback)
    {
        // Reset before each request. showLoading sets it only after 0.2 s.
        isLoading = false;
        StartCoroutine("showLoading");
        StartCoroutine(request(url, null, callback, "GET"));
    }

    public void post(string url, Dictionary<string, string> param, Const.HttpDelegate callback)
    {
        isLoading = false;
        StartCoroutine("showLoading");
        StartCoroutine(request(url, param, callback, "POST"));
    }

    IEnumerator showLoading()
    {
        yield return new WaitForSeconds(0.2f);
        if (!isLoading)
        {
            isLoading = true;
        }
    }

    public IEnumerator request(string url, Dictionary<string, string> param, Const.HttpDelegate callback, string method)
    {
        WWW www;
        if (method == "GET")
        {
            www = new WWW(url);
        }
        else
        {
            // The query string is built only for the log line. The data is sent as form fields,
            // and userId travels in the UUID header.
            var query = "/?";
            var form = new WWWForm();
            // POST requires a non-null param, or this throws.
            foreach (var key in param.Keys)
            {
                form.AddField(key, param[key]);
                query += key + "=" + param[key] + "&";
            }
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("UUID", Const.Session.userId.ToString());
            Debug.Log("send: " + url + query.Substring(0, query.Length - 1) + "&userId=" + Const.Session.userId);

            www = new WWW(url, form.data, headers);
        }

        yield return www;


        // The response is split on NUL characters. The callback runs whether or not the request
        // failed.
        string[] ret = www.text.Split('\0');
        if (callback != null)
        {
            callback(ret);
        }
    }

    /// <summary>
    /// Every 30 s, tries a TCP connect and waits up to 5 s, a frame at a time, without blocking
    /// the main thread. A connect that times out is dropped with its socket. Each run starts the next one.
    /// </summary>
    public IEnumerator ping()
    {
        yield return new WaitForSeconds(30);
        IAsyncResult pending = result = socket.BeginConnect(endPoint, new AsyncCallback(connectCallback), socket
        );
        for (float waited = 0; !pending.IsCompleted && waited < 5; waited += Time.deltaTime) yield return null;
        bool success = pending.IsCompleted;

        if (!success)
        {
            connect = false;
            Debug.LogError("connect Time Out");
            socket.Close();
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        }
        StartCoroutine(ping());
    }

    private void connectCallback(IAsyncResult asyncConnect)
    {
        // Runs on a thread-pool thread, not Unity's main thread: it uses only its own result and
        // socket. Disconnect(true) keeps the socket reusable for the next BeginConnect.
        Socket s = (Socket)asyncConnect.AsyncState;
        try
        {
            s.EndConnect(asyncConnect);
            connect = true;
            s.Disconnect(true);
        }
        catch (Exception)
        {
            connect = false;
        }
        result = null;
    }
}
