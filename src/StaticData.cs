/*
 * Reads static game tables from JSON files under Util.RES_PATH and caches them per name for the
 * whole run. A table file's first line lists comma-separated row ids. Each following line is one
 * JSON row for the next non-empty id. A missing file logs an error and returns null without
 * caching, so a later call tries again. The cache key is the name exactly as passed, while the
 * file name is lowercased, so "Item" and "item" are read and cached separately.
 */
using LitJson;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class StaticData
{
    private static Dictionary<string, Dictionary<int, JsonData>> tables = new Dictionary<string, Dictionary<int, JsonData>>();
    private static Dictionary<string, string[]> tableIds = new Dictionary<string, string[]>();

    /// <summary>
    /// 读取json 静态数据文件
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static Dictionary<int, JsonData> Load(string name)
    {
        if (tables.ContainsKey(name))
            return tables[name];

        Dictionary<int, JsonData> dict = new Dictionary<int, JsonData>();

        string path = Util.RES_PATH + name.ToLower() + ".json";
        if (!File.Exists(path))
        {
            Debug.LogError(path + "file not exists.");
            return null;
        }
        FileStream stream = new FileStream(path, FileMode.Open);
        StreamReader sr = new StreamReader(stream);
        string info = sr.ReadLine();
        // Example: the header "1,2,,3" reads three further lines and keys them 1, 2 and 3. A row
        // that fails to parse, or whose id is a duplicate or not an integer, is logged and skipped
        // but still uses up its line, so later rows stay aligned.
        string[] keys = info.Split(new char[] { ',' });
        int row = 0;
        for (int i = 0; i < keys.Length; i++)
        {
            if (keys[i] != null && keys[i] != string.Empty)
            {
                string temp = sr.ReadLine();
                try
                {
                    JsonData tempJd = JsonMapper.ToObject(temp);
                    dict.Add(int.Parse(keys[i]), tempJd);
                }
                catch (System.Exception e)
                {
                    Debug.Log(temp + ": " + e);
                }
                row++;
            }
        }
        stream.Close();
        sr.Close();
        Debug.Log(path + " - " + name + " table is " + dict.Count + " rows data");
        tables.Add(name, dict);
        return dict;
    }

    public static string[] LoadIds(string name)
    {
        // Returns the raw header split, including any empty entries, and caches it apart from
        // Load's cache.
        if (tableIds.ContainsKey(name))
            return tableIds[name];

        string path = Util.RES_PATH + name.ToLower() + ".json";
        if (!File.Exists(path))
        {
            Debug.LogError(path + " file not exists.");
            return null;
        }
        FileStream stream = new FileStream(path, FileMode.Open);
        StreamReader sr = new StreamReader(stream);
        string info = sr.ReadLine();
        stream.Close();
        sr.Close();
        string[] keys = info.Split(new char[] { ',' });
        tableIds.Add(name, keys);
        return keys;
    }
}
