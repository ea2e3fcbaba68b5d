/*
 * Turns static-data JSON records into typed objects by reflection. GetNew(id) loads the table
 * named after T once into _dict and builds an object from the matching record; list builds every
 * record, keyed by id, and caches them, after which GetNew(id) returns those cached objects.
 * ParseJsonValue converts each JSON value to a field's type, recursing into arrays, dictionaries
 * and nested entity types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;
using libs.util;
using System.Reflection;

namespace libs.core
{
    public class BaseEntity<T> where T : class
    {
        /// <summary>
        /// Static fields exist separately for each T, so CropVo and ItemVo keep their own caches
        /// and tables.
        /// </summary>
        private static Dictionary<int, T> _list;
        private static Dictionary<int, JsonData> _dict = null;

        static public T GetNew(int id) {
            if (_dict == null)
            {
                // Cuts two characters from the type name, so CropVo loads Crop; a name shorter
                // than two characters throws.
                _dict = StaticData.Load(typeof(T).Name.Substring(0, typeof(T).Name.Length - 2));
            }
            if (_list != null && _list.ContainsKey(id))
            {
                return _list[id];
            }
            // Before list is built, each call creates a fresh object; an id absent from the table
            // throws KeyNotFoundException.
            return GetNew(_dict[id]);

        }

        static public T GetNew(JsonData data)
        {

            var model = Activator.CreateInstance<T>();
            var keys = data.Inst_Object.Keys;
            foreach (string key in keys)
            {
                // DeclaredOnly limits matching to fields declared on T itself, not on base
                // classes.
                FieldInfo field = model.GetType().GetField(key, BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance);
                if (field == null)
                {
                    UnityEngine.Debug.LogWarning(string.Format("Object \"{0}\" hasnot field \"{1}\".", model, key));
                    continue;
                }
                field.SetValue(model, ParseJsonValue(field.FieldType, data[key]));
            }

            return model;
        }

        static public Dictionary<int, T> list
        {
            get
            {
                if (_list != null)
                {
                    return _list;
                }
                // Built once. Blank ids are skipped, a non-numeric id throws in int.Parse, and a
                // duplicate id throws on Add; then nothing is cached and the next call builds again.
                Dictionary<int, T> built = new Dictionary<int, T>();

                string[] ids = StaticData.LoadIds(typeof(T).Name.Substring(0, typeof(T).Name.Length - 2));
                for (int i = 0; i < ids.Length; i++)
                {
                    if(!ids[i].Equals(string.Empty))
                    {
                        int id = int.Parse(ids[i]);
                        built.Add(id, GetNew(id));
                    }
                    
                }

                return _list = built;
            }
        }

        /// <summary>
        /// The checks run in order: string first, so any JSON becomes its text; then arrays; then
        /// objects; anything else goes to the type's static Parse(string).
        /// </summary>
        protected static object ParseJsonValue(Type type, JsonData data)
        {
            if (type == typeof(string))
            {
                if (!data.IsString)
                {
                    UnityEngine.Debug.LogWarning(string.Format("JsonData type \"{0}\" is not string.", type));
                }
                return data.ToString();
            }
            
            if (data.IsArray)
            {
                if (!type.IsArray)
                {
                    UnityEngine.Debug.LogWarning(string.Format("Field type \"{0}\" is not Array.", type));
                    return null;
                }
                // Builds an array of data.Count elements through the array type's constructor,
                // then fills each slot with Array.SetValue(object, int) after converting the
                // element recursively.
                var property = Activator.CreateInstance(type, data.Count);
                for (int i = 0, imax = data.Count; i < imax; i++)
                {
                    var value = ParseJsonValue(type.GetElementType(), data[i]);
                    type.GetMethod("SetValue", new Type[] { typeof(object), typeof(int) })
                        .Invoke(property, new object[] { value, i });
                }
                return property;
            }
            if (data.IsObject)
            {
                if (type == typeof(JsonData))
                {
                    return data;
                }
                // Only an exact Dictionary<K,V> qualifies; a subclass falls to the later branches.
                if (type.GetGenericArguments().Length == 2 && type == typeof(Dictionary<,>).MakeGenericType(type.GetGenericArguments()))
                {
                    Type keytype = type.GetGenericArguments()[0];
                    Type valuetype = type.GetGenericArguments()[1];
                    // Keys go through K's public static Parse(string) when it has one, such as
                    // int.Parse for int keys; string has none, so string keys are used as they
                    // are.
                    MethodInfo keyparse = keytype.GetMethod("Parse", BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public, null, new Type[] { typeof(string) }, null);
                    var property = Activator.CreateInstance(type);
                    var keys = data.Inst_Object.Keys;
                    foreach (string key in keys)
                    {
                        // Add throws on duplicate keys after parsing, e.g. JSON keys 1 and 01 both
                        // become int 1.
                        type.InvokeMember("Add",
                            BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                            null,
                            property,
                            new object[] { keyparse == null ? key : keyparse.Invoke(keytype, new object[] { key }), ParseJsonValue(valuetype, data[key]) }
                         );

                    }
                    return property;
                }
                else if (type.BaseType == typeof(BaseEntity<>).MakeGenericType(type))
                {
                    // A nested type whose base is BaseEntity of itself is built by its own
                    // GetNew(JsonData), so each call gives a new object, never the one held in
                    // list.
                    return type.BaseType.InvokeMember("GetNew",
                        BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static,
                        null, null, new object[] { data });
                }
                else
                {
                    UnityEngine.Debug.LogWarning(string.Format("Cant handler type \"{0}\"", type));
                    return null;
                }
            }


            // For numbers, e.g. an int field holding 42 calls int.Parse("42"); a type with no
            // public static Parse(string) throws here.
            return type.InvokeMember("Parse",
                BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static,
                null, type, new object[] { data.ToString() });

        }

    }


}
