// Stand-in for Unity's Resources (UnityEngine): assets read from the files under src/Assets/Resources
// (or the folder UNITY_RESOURCES names). Paths go without extension and are case-insensitive.
//   .prefab  a view: one line per object, `Root/Child [attrs] | Component field=value; field=value | ...`
//            attrs: `-` inactive, pos=x,y,z  rot=x,y,z  scale=x,y,z  size=w,h  tag=Name; a root with
//            RectTransform makes every object a RectTransform. Values: text, numbers, enum names, x,y[,z],
//            r,g,b[,a], @path (an object of the view, @ alone its root), $path (an asset), a,b,c (arrays).
//   .asset   a ScriptableObject: `TypeName field=value; ...`; `*` gives a field a blank asset of this name
//   .png a blank Texture2D or Sprite, .mat a Material, .wav an AudioClip, .json/.txt a TextAsset
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class ResourceRequest
    {
        public Object asset;
        /// <summary>
        /// Always true, because LoadAsync here has already loaded the asset before it returns. In
        /// Unity the request can still be pending, and isDone stays false until the load completes.
        /// </summary>
        public bool isDone { get { return true; } }
    }

    public static class Resources
    {
        static Dictionary<string, string[]> s_Files;
        static Dictionary<(string, Type), Object> s_Loaded = new Dictionary<(string, Type), Object>();

        public static string Root
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
                for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); string.IsNullOrEmpty(dir) && d != null; d = d.Parent)
                {
                    string p = Path.Combine(d.FullName, "src", "Assets", "Resources");
                    dir = Directory.Exists(p) ? p : null;
                }
                return dir;
            }
        }

        static string[] Files(string path)
        {
            if (s_Files == null)
            {
                string root = Root;
                s_Files = Directory.GetFiles(root, "*", SearchOption.AllDirectories)
                    .GroupBy(f => Path.ChangeExtension(Path.GetRelativePath(root, f), null).Replace('\\', '/').ToLowerInvariant())
                    .ToDictionary(g => g.Key, g => g.ToArray());
            }
            return s_Files.TryGetValue(path.Replace('\\', '/').ToLowerInvariant(), out string[] files) ? files : new string[0];
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        /// <summary>
        /// Loads synchronously and only wraps the result. Unity's LoadAsync starts a background
        /// load whose asset becomes available later.
        /// </summary>
        public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { asset = Load(path) }; }

        public static Object Load(string path, Type type)
        {
            foreach (string file in Files(path))
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                Type kind = ext == ".prefab" ? typeof(GameObject) : ext == ".asset" ? typeof(ScriptableObject)
                    : ext == ".png" ? (type == typeof(Sprite) ? typeof(Sprite) : typeof(Texture2D))
                    : ext == ".mat" ? typeof(Material) : ext == ".wav" ? typeof(AudioClip) : typeof(TextAsset);
                if (!type.IsAssignableFrom(kind) && !(kind == typeof(ScriptableObject) && typeof(ScriptableObject).IsAssignableFrom(type)))
                {
                    continue;
                }
                if (!s_Loaded.TryGetValue((file, kind), out Object asset))
                {
                    asset = kind == typeof(GameObject) ? View.Read(file) : kind == typeof(ScriptableObject) ? View.ReadAsset(file)
                        : (Object)Activator.CreateInstance(kind);
                    asset.name = Path.GetFileNameWithoutExtension(file);
                    if (asset is TextAsset t)
                    {
                        t.text = File.ReadAllText(file);
                    }
                    s_Loaded[(file, kind)] = asset;
                }
                if (type.IsInstanceOfType(asset))
                {
                    return asset;
                }
            }
            return null;
        }
    }

    // reads the view and asset files described above
    static class View
    {
        static Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        static Type FindType(string name)
        {
            if (!s_Types.TryGetValue(name, out Type t))
            {
                t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                    .FirstOrDefault(x => x.Name == name && typeof(Object).IsAssignableFrom(x));
                s_Types[name] = t ?? throw new Exception("no type " + name);
            }
            return t;
        }

        internal static GameObject Read(string file)
        {
            GameObject root = null;
            bool ui = false;
            Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
            List<(Component c, string field, string value)> fields = new List<(Component, string, string)>();
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string[] parts = line.Split(" | ");
                string[] head = parts[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                string path = head[0];
                if (root == null)
                {
                    ui = parts.Skip(1).Any(p => p.Trim() == "RectTransform");
                }
                int cut = path.LastIndexOf('/');
                GameObject go = new GameObject(path.Substring(cut + 1), true, ui);
                if (root == null)
                {
                    root = go;
                }
                else
                {
                    Transform parent = objects[path.Substring(0, cut)].transform;
                    go.transform.m_Parent = parent;
                    parent.m_Children.Add(go.transform);
                }
                objects[path] = go;
                foreach (string attr in head.Skip(1))
                {
                    string[] kv = attr.Split('=', 2);
                    switch (kv[0])
                    {
                        case "-": go.m_ActiveSelf = false; break;
                        case "pos": go.transform.m_LocalPosition = (Vector3)Parse(typeof(Vector3), kv[1], null, null); break;
                        case "rot": go.transform.m_LocalRotation = Quaternion.Euler((Vector3)Parse(typeof(Vector3), kv[1], null, null)); break;
                        case "scale": go.transform.localScale = (Vector3)Parse(typeof(Vector3), kv[1], null, null); break;
                        case "size": ((RectTransform)go.transform).m_Size = (Vector2)Parse(typeof(Vector2), kv[1], null, null); break;
                        case "tag": go.tag = kv[1]; break;
                    }
                }
                foreach (string part in parts.Skip(1))
                {
                    string[] spec = part.Trim().Split(' ', 2);
                    Type type = FindType(spec[0]);
                    Component c = typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AddComponent(type);
                    if (spec.Length > 1)
                    {
                        foreach (string kv in spec[1].Split("; "))
                        {
                            string[] f = kv.Split('=', 2);
                            fields.Add((c, f[0].Trim(), f.Length > 1 ? f[1] : string.Empty));
                        }
                    }
                }
            }
            string rootName = root.name;
            foreach ((Component c, string field, string value) in fields)
            {
                Set(c, field, value, p => objects.TryGetValue(p.Length == 0 ? rootName : rootName + "/" + p, out GameObject g) ? g : null, file);
            }
            return root;
        }

        internal static ScriptableObject ReadAsset(string file)
        {
            string[] spec = File.ReadAllText(file).Trim().Split(' ', 2);
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(FindType(spec[0]), true);
            if (spec.Length > 1)
            {
                foreach (string kv in spec[1].Split("; "))
                {
                    string[] f = kv.Split('=', 2);
                    Set(so, f[0].Trim(), f[1], null, file);
                }
            }
            return so;
        }

        static void Set(Object target, string name, string value, Func<string, GameObject> find, string file)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                FieldInfo f = t.GetField(name, flags);
                if (f != null)
                {
                    f.SetValue(target, Parse(f.FieldType, value, find, file));
                    return;
                }
                PropertyInfo p = t.GetProperty(name, flags);
                if (p != null && p.CanWrite)
                {
                    p.SetValue(target, Parse(p.PropertyType, value, find, file));
                    return;
                }
            }
            throw new Exception(file + ": no field " + name + " on " + target.GetType().Name);
        }

        static object Parse(Type type, string value, Func<string, GameObject> find, string file)
        {
            float[] n = type.IsValueType && type.Namespace == "UnityEngine"
                ? value.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray() : null;
            if (type.IsArray)
            {
                Type e = type.GetElementType();
                string[] items = value.Length == 0 ? new string[0] : value.Split(',');
                Array a = Array.CreateInstance(e, items.Length);
                for (int i = 0; i < items.Length; i++)
                {
                    a.SetValue(Parse(e, items[i].Trim(), find, file), i);
                }
                return a;
            }
            if (type == typeof(string)) return value;
            if (type.IsEnum) return Enum.Parse(type, value);
            if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0);
            if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
            if (type == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1);
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (value == "*")
                {
                    Object blank = (Object)Activator.CreateInstance(type, true);
                    blank.name = Path.GetFileNameWithoutExtension(file);
                    return blank;
                }
                if (value.StartsWith("$"))
                {
                    return Resources.Load(value.Substring(1), type);
                }
                GameObject go = find(value.Substring(1)) ?? throw new Exception(file + ": nothing at " + value);
                return type == typeof(GameObject) ? go : (object)go.GetComponent(type);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
