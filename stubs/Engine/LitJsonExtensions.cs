// Stands in for the JsonData.Inst_Object member of the game's LitJson build (missing from LitJson 0.19.0).
// In the global namespace, so files that reach JsonData without `using LitJson;` see it as they saw the member.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LitJson;

public static class JsonDataExtensions
{
    extension(JsonData data)
    {
        // Read-only copy of the object's members, in their order, taken when read.
        public IDictionary<string, JsonData> Inst_Object
        {
            get
            {
                var d = new Dictionary<string, JsonData>();
                foreach (string key in data.Keys) d.Add(key, data[key]);
                return new ReadOnlyDictionary<string, JsonData>(d);
            }
        }
    }
}
