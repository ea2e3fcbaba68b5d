/*
 * Startup update step. Without network it goes straight to the login scene. Otherwise it downloads
 * the remote version list, compares it with the local version.dy and fetches each new file one at
 * a time into RES_PATH. It then writes the new list and loads the login scene.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;


public class Check : MonoBehaviour
{
	private Queue<string> pendingFiles = new Queue<string>();
    
	private List<string> localVersions = new List<string>();

	private string version;
	
	void Start()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
        {
			Debug.Log("没有网络");
			Application.LoadLevel(Const.SCENES.LOGIN);
		}
        else
        {
			StartCoroutine(loadVersion());
		}
	}
	
	IEnumerator loadVersion()
	{
		WWW www = new WWW(Const.NET.APP_RES + Const.NET.APP_VER);
		yield return www;
		if(www.isDone)
		{
			string[] lines = www.text.Split('\n');
			string ver = Util.RES_PATH + "version.dy";
            Debug.Log(ver);
			if (File.Exists(ver)) 
			{
				using FileStream fs = new FileStream(ver, FileMode.Open);
				using StreamReader sr = new StreamReader(fs);
				string localLine = sr.ReadLine();
				string[] node = localLine.Split(';');
				// Local lines are read until one has fewer than four ';' fields or the file ends,
				// and only field 3 of each is kept.
				while (node.Length > 3)
				{
					localVersions.Add(node[3]);
					localLine = sr.ReadLine();
					if(localLine == null){ break; }
					node = localLine.Split(';');
				}
				fs.Close();
				sr.Close();
			}

			for(int i = 0; i < lines.Length; i++)
			{
				if(lines[i].IndexOf(';') != -1)
				{
					string[] node = lines[i].Split(';');
					// A remote entry is skipped when its field 3 appears on any local line; the
					// file name in field 0 plays no part in the match.
					if(!localVersions.Contains(node[3]))
					{
						pendingFiles.Enqueue(node[0]);
					}
				}
			}
			// saved once every table has come down (loadAssets)
			version = www.text;

			StartCoroutine(loadAssets());
		}
		else
		{
			Debug.LogError(www.error);
		}
	}

	IEnumerator loadAssets()
	{
		if(pendingFiles.Count > 0)
		{
			string file = pendingFiles.Dequeue();
			string path = Util.RES_PATH + file;
			// A name that resolves outside RES_PATH is logged and dropped, and the next file
			// starts.
			if (!isInResPath(path))
			{
				Debug.LogError("invalid path: " + file);
				StartCoroutine(loadAssets());
				yield break;
			}
			WWW www = new WWW(Const.NET.APP_RES + file);
			yield return www;
			if(string.IsNullOrEmpty(www.error))
			{
				Debug.Log("path: " + path);
				Util.writeAssets(path, www.text);
				StartCoroutine(loadAssets());
			}
			else
			{
				// A failed download ends the chain here: version.dy is left unchanged and the
				// login scene is not loaded.
				Debug.LogError(www.error);
			}
		}
		else
		{
			Util.writeAssets(Util.RES_PATH + "version.dy", version);
			Application.LoadLevel(Const.SCENES.LOGIN);
		}
	}

	private static bool isInResPath(string path)
	{
		try
		{
			string root = Path.GetFullPath(Util.RES_PATH);
			if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				root += Path.DirectorySeparatorChar;
			}
			string full = Path.GetFullPath(path);
			// The path must have the root as prefix and be strictly longer than it. "a.json"
			// passes, while "../a.json" or RES_PATH itself fails, as does any path that throws.
			return full.Length > root.Length && full.StartsWith(root, System.StringComparison.Ordinal);
		}
		catch (System.Exception)
		{
			return false;
		}
	}
}
