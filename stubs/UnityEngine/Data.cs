// Stand-in for UnityEngine's serialization: field copying for Instantiate, JsonUtility, PlayerPrefs (Unity engine, not served by any registry).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    // Which fields Unity would serialize: public or [SerializeField], not static, not [NonSerialized];
    // the stand-ins' own components (this assembly) keep all their fields.
    static class Fields
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Of(Type type)
        {
            if (cache.TryGetValue(type, out var r)) return r;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && (t.Assembly == typeof(Object).Assembly ||
                        (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)))
                        list.Add(f);
            return cache[type] = list.ToArray();
        }

        internal static void Copy(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Of(src.GetType())) f.SetValue(dst, Value(f.GetValue(src), map, depth));
        }

        static object Value(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object u: return map.TryGetValue(u, out var m) ? m : u;
                case string _: case Delegate _: return v;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Value(a.GetValue(i), map, depth), i);
                    return na;
            }
            var t = v.GetType();
            if (t.IsValueType || depth > 8) return v;
            // Unity does not serialize dictionaries, so its Instantiate leaves such a field at its
            // initial value; here the dictionary is copied entry by entry.
            if (v is IDictionary d)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in d) nd[Value(e.Key, map, depth + 1)] = Value(e.Value, map, depth + 1);
                return nd;
            }
            if (v is IList l && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in l) nl.Add(Value(e, map, depth + 1));
                return nl;
            }
            // A type not marked Serializable is shared with the copy here, where Unity would not
            // carry the field over at all.
            if (!t.IsSerializable) return v;
            var n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            Copy(v, n, map, depth + 1);
            return n;
        }
    }

    public static class JsonUtility
    {
        // UnityEngine.Object references are kept as references: written as an id into a side table.
        static readonly Dictionary<int, Object> refs = new Dictionary<int, Object>();

        class RefConverter : JsonConverter
        {
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
            public override void WriteJson(JsonWriter w, object v, JsonSerializer s)
            {
                var o = (Object)v;
                if (!o) { w.WriteNull(); return; }
                lock (refs) refs[o.id] = o;
                w.WriteValue(o.id);
            }
            public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s)
            {
                if (r.TokenType == JsonToken.Null) return null;
                lock (refs) return refs.TryGetValue(Convert.ToInt32(r.Value), out var o) ? o : null;
            }
        }

        class Resolver : DefaultContractResolver
        {
            static readonly RefConverter conv = new RefConverter();
            protected override List<MemberInfo> GetSerializableMembers(Type t) => Fields.Of(t).Cast<MemberInfo>().ToList();
            protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization ms)
            {
                var p = base.CreateProperty(m, ms);
                p.Readable = p.Writable = true;
                var ft = ((FieldInfo)m).FieldType;
                if (typeof(Object).IsAssignableFrom(ft)) p.Converter = conv;
                var et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType ? ft.GetGenericArguments().Last() : null;
                if (et != null && typeof(Object).IsAssignableFrom(et)) p.ItemConverter = conv;
                return p;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new Resolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        /// <summary>
        /// Newtonsoft writes dictionaries here, which Unity's JsonUtility skips.
        /// </summary>
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, settings);
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> cache;
        static string File => Path.Combine(Engine.SaveDir, "playerprefs.json");
        static Dictionary<string, object> Data => cache ??= System.IO.File.Exists(File)
            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, object>();
        /// <summary>
        /// Every set writes the whole file at once, whereas Unity writes its prefs only on Save or
        /// when the application quits.
        /// </summary>
        static void Set(string key, object v) { Data[key] = v; Save(); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) ? Convert.ToInt32(v) : defaultValue;
        public static void Save() => System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(Data));
    }
}
