/*
 * JSON helpers over LitJson: encode builds a flat JSON object string by concatenation, decode
 * parses text and returns null after logging a LitJson error, and parse reads a server reply's
 * ret, op, version, unixtime and msg and passes the time to Util.SyncServerTime.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;


namespace libs.util
{
    public class Json
    {
        /// <summary>
        /// Json编码
        /// </summary>
        public static string encode(Dictionary<string, string> dict)
        {
            string dictJson = "{";
            foreach (string key in dict.Keys)
            {
                // A value beginning with [ is inserted unquoted as raw JSON and others are quoted,
                // e.g. a=1, b=[2] gives {"a":"1","b":[2]}.
                if (dict[key].IndexOf('[') == 0)
                {
                    dictJson += "\"" + key + "\":" + dict[key] + ",";
                    continue;
                }

                dictJson += "\"" + key + "\":\"" + dict[key] + "\",";
            }
            // Drops the trailing comma; an empty dictionary yields {}.
            if (dictJson.Length > 1)
            {
                dictJson = dictJson.Substring(0, dictJson.Length - 1);
            }
            dictJson = dictJson + "}";
            return dictJson;
        }


        public static JsonData decode(string param)
        {
            JsonData data = null;
            try
            {
                data = JsonMapper.ToObject(param);
            }
            catch (JsonException ex)
            {
                Debug.Log(param + ex);
            }
            return data;
        }

        public static Parse parse(string param)
        {
            var jsonData = decode(param);
            Parse result = new Parse();
            // Adding string.Empty turns each JsonData into its text, so ret and unixtime must be
            // integer text for the parses to succeed.
            result.ret = int.Parse(jsonData["ret"] + string.Empty);
            result.op = jsonData["op"] + string.Empty;
            result.version = jsonData["version"] + string.Empty;
            result.unixtime = long.Parse(jsonData["unixtime"] + string.Empty);
            result.msg = jsonData["msg"];
            Util.SyncServerTime(result.unixtime);
            return result;
        }
    }

}
