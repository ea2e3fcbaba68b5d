/*
 * Holds one server reply: header fields plus a JSON msg body.
 */
using LitJson;

public class Parse
{
    public int uuid;
    public int ret;
    public string op;
    public string version;
    public long unixtime;
    public JsonData msg;
}
