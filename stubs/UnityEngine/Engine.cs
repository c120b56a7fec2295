// Stand-in for Unity's player loop: the scene, messages, coroutines, invokes, frames, 2D triggers and the
// host's calls (frames, input, pointer events, focus, quit). The start (player/) and tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> s_Roots = new List<GameObject>();
        internal static List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static List<(MonoBehaviour m_Owner, string m_Method, float m_Next, float m_Rate)> s_Invokes = new List<(MonoBehaviour, string, float, float)>();
        public static List<Func<bool>> Tickers = new List<Func<bool>>();
        static List<Object> s_DestroyQueue = new List<Object>();
        static HashSet<(Collider2D, Collider2D)> s_Overlaps = new HashSet<(Collider2D, Collider2D)>();
        static Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static int s_Frame;
        internal static float s_Time;
        static bool s_EndOfFrame;

        public static bool QuitRequested { get; internal set; }

        // ---- the scene ----

        public static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject root in s_Roots.ToArray())
            {
                foreach (GameObject g in Subtree(root))
                {
                    yield return g;
                }
            }
        }

        internal static IEnumerable<GameObject> Subtree(GameObject g)
        {
            yield return g;
            foreach (Transform c in g.transform.m_Children.ToArray())
            {
                foreach (GameObject d in Subtree(c.gameObject))
                {
                    yield return d;
                }
            }
        }

        public static string PathOf(GameObject g)
        {
            Transform p = g.transform.m_Parent;
            return p == null ? g.name : PathOf(p.gameObject) + "/" + g.name;
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (!s_Methods.TryGetValue((type, name, args), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null && t != typeof(Component); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
                }
                s_Methods[(type, name, args)] = m;
            }
            return m;
        }

        internal static void Send(Component c, string name, object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), name, args == null ? 0 : args.Length);
            if (m != null)
            {
                Call(() => m.Invoke(c, args));
            }
        }

        // an exception in game code is logged and the game goes on, as in Unity
        internal static void Call(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null)
                {
                    e = e.InnerException;
                }
                Debug.LogException(e);
            }
        }

        internal static void Awake(Behaviour b)
        {
            b.m_Awoken = true;
            Send(b, "Awake", null);
            if (b.m_Enabled && b.gameObject.activeInHierarchy)
            {
                Send(b, "OnEnable", null);
            }
        }

        internal static void ChangeActive(GameObject go, Action change)
        {
            if (go.m_IsAsset)
            {
                change();
                return;
            }
            List<(GameObject g, bool was)> before = Subtree(go).Select(g => (g, g.activeInHierarchy)).ToList();
            change();
            foreach ((GameObject g, bool was) in before)
            {
                if (was && !g.activeInHierarchy)
                {
                    foreach (Behaviour b in g.m_Components.OfType<Behaviour>().ToArray())
                    {
                        if (b.m_Awoken && b.m_Enabled)
                        {
                            Send(b, "OnDisable", null);
                        }
                        // coroutines stop; invokes go on, as in Unity
                        if (b is MonoBehaviour mb)
                        {
                            StopCoroutines(mb);
                        }
                    }
                }
            }
            foreach ((GameObject g, bool was) in before)
            {
                if (!was && g.activeInHierarchy)
                {
                    foreach (Behaviour b in g.m_Components.OfType<Behaviour>().ToArray())
                    {
                        if (!b.m_Awoken)
                        {
                            Awake(b);
                        }
                        else if (b.m_Enabled)
                        {
                            Send(b, "OnEnable", null);
                        }
                    }
                }
            }
        }

        // ---- Instantiate and Destroy ----

        static readonly HashSet<string> s_Bookkeeping = new HashSet<string>
        {
            "m_Destroyed", "m_GameObject", "m_Parent", "m_Children", "m_Awoken", "m_Started", "m_Components", "m_Transform"
        };

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            // Anything that is neither a GameObject nor a Component, such as a ScriptableObject,
            // comes back here as the same object, unlike Unity, whose Instantiate returns a new
            // copy.
            if (src == null)
            {
                return original;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(src, map);
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component).ToList())
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            copy.name = src.name + "(Clone)";
            copy.transform.m_LocalPosition = worldPositionStays ? src.transform.position : src.transform.localPosition;
            copy.transform.m_LocalRotation = worldPositionStays ? src.transform.rotation : src.transform.localRotation;
            if (parent != null)
            {
                copy.transform.m_Parent = parent;
                parent.m_Children.Add(copy.transform);
                if (worldPositionStays)
                {
                    copy.transform.position = src.transform.position;
                    copy.transform.rotation = src.transform.rotation;
                }
            }
            else
            {
                s_Roots.Add(copy);
            }
            foreach (GameObject g in Subtree(copy).Where(g => g.activeInHierarchy).ToList())
            {
                foreach (Behaviour b in g.m_Components.OfType<Behaviour>().ToArray())
                {
                    if (!b.m_Awoken && g.activeInHierarchy)
                    {
                        Awake(b);
                    }
                }
            }
            return original is Component ? map[original] : copy;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(src.name, true, src.transform is RectTransform);
            g.m_IsAsset = false;
            g.m_ActiveSelf = src.m_ActiveSelf;
            g.tag = src.tag;
            map[src] = g;
            map[src.transform] = g.transform;
            foreach (Component c in src.m_Components.Where(c => !(c is Transform)))
            {
                Component d = (Component)Activator.CreateInstance(c.GetType(), true);
                d.m_GameObject = g;
                g.m_Components.Add(d);
                map[c] = d;
            }
            foreach (Transform child in src.transform.m_Children.Where(c => !c.m_Destroyed))
            {
                GameObject d = CloneTree(child.gameObject, map);
                d.transform.m_Parent = g.transform;
                g.transform.m_Children.Add(d.transform);
            }
            return g;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            bool engineType = from.GetType().Assembly == typeof(Engine).Assembly;
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (s_Bookkeeping.Contains(f.Name) || !(engineType || f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    {
                        continue;
                    }
                    if (engineType || Serialized(f.FieldType))
                    {
                        f.SetValue(to, MapValue(f.GetValue(from), map));
                    }
                }
            }
        }

        static bool Serialized(Type t)
        {
            if (t.IsArray)
            {
                return Serialized(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serialized(t.GetGenericArguments()[0]);
            }
            // Decimal fields are copied here, though Unity does not serialize decimal. Fields
            // whose type is a [Serializable] class or a struct outside UnityEngine are not copied,
            // though Unity copies them.
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || typeof(Object).IsAssignableFrom(t)
                || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        static object MapValue(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o)
            {
                return map.TryGetValue(o, out Object m) ? m : o;
            }
            if (v is Array a)
            {
                Array r = (Array)a.Clone();
                for (int i = 0; i < r.Length; i++)
                {
                    r.SetValue(MapValue(a.GetValue(i), map), i);
                }
                return r;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                IList r = (IList)Activator.CreateInstance(v.GetType());
                foreach (object x in l)
                {
                    r.Add(MapValue(x, map));
                }
                return r;
            }
            return v;
        }

        // takes effect at the end of the frame
        internal static void Destroy(Object obj)
        {
            if ((object)obj != null && !s_DestroyQueue.Contains(obj))
            {
                s_DestroyQueue.Add(obj);
            }
        }

        /// <summary>
        /// No OnDestroy message is sent here, unlike Unity, which calls OnDestroy on behaviours
        /// that had been active.
        /// </summary>
        static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            if (obj is GameObject g)
            {
                if (!g.m_IsAsset)
                {
                    ChangeActive(g, () => g.m_ActiveSelf = false);
                }
                Transform p = g.transform.m_Parent;
                if (p != null)
                {
                    p.m_Children.Remove(g.transform);
                }
                s_Roots.Remove(g);
                foreach (GameObject d in Subtree(g).ToList())
                {
                    d.m_Destroyed = true;
                    d.m_Components.ForEach(c => c.m_Destroyed = true);
                }
            }
            else if (obj is Component c && !(c is Transform))
            {
                c.gameObject?.m_Components.Remove(c);
                c.m_Destroyed = true;
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                    mb.CancelInvoke();
                }
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        // ---- coroutines and invokes ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine };
            if (owner.gameObject == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object is inactive");
                co.m_Done = true;
                return co;
            }
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Coroutines.Where(c => c.m_Owner == owner))
            {
                co.m_Done = true;
            }
            s_Coroutines.RemoveAll(c => c.m_Owner == owner);
        }

        static void Step(Coroutine co)
        {
            bool more = false;
            Call(() => more = co.m_Routine.MoveNext());
            if (!more || co.m_Done)
            {
                co.m_Done = true;
                s_Coroutines.Remove(co);
                return;
            }
            object wait = co.m_Routine.Current;
            if (wait is IEnumerator nested)
            {
                wait = StartCoroutine(co.m_Owner, nested);
            }
            co.m_Wait = wait;
            co.m_Frame = s_EndOfFrame ? s_Frame + 1 : s_Frame;
            if (wait is WaitForSeconds w)
            {
                co.m_ResumeTime = s_Time + w.m_Seconds;
            }
        }

        static bool Due(Coroutine co)
        {
            switch (co.m_Wait)
            {
                case WaitForSeconds _:
                    return s_Time >= co.m_ResumeTime - 1e-4f;
                case WaitForEndOfFrame _:
                    return false;
                case Coroutine c:
                    return c.m_Done;
                default:
                    return s_Frame > co.m_Frame;
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float rate)
        {
            s_Invokes.Add((owner, method, s_Time + time, rate));
        }

        // ---- physics ----

        static List<T> ActiveComponents<T>() where T : Behaviour
        {
            return SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components.OfType<T>()).Where(c => c.m_Enabled).ToList();
        }

        static void Triggers()
        {
            List<Collider2D> all = ActiveComponents<Collider2D>();
            List<(Collider2D, Collider2D)> now = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    // Any two enabled, active 2D colliders on different objects raise trigger
                    // messages here when they overlap. Unity also needs at least one of them to be
                    // a trigger and a Rigidbody2D on one of them.
                    if (all[i].gameObject != all[j].gameObject && all[i].Overlaps(all[j]))
                    {
                        now.Add((all[i], all[j]));
                    }
                }
            }
            HashSet<(Collider2D, Collider2D)> still = new HashSet<(Collider2D, Collider2D)>(now);
            foreach ((Collider2D a, Collider2D b) in s_Overlaps.Where(p => !still.Contains(p)).ToList())
            {
                s_Overlaps.Remove((a, b));
                Trigger(a, b, "OnTriggerExit2D");
            }
            foreach ((Collider2D a, Collider2D b) in now.Where(p => !s_Overlaps.Contains(p)))
            {
                s_Overlaps.Add((a, b));
                Trigger(a, b, "OnTriggerEnter2D");
            }
        }

        static void Trigger(Collider2D a, Collider2D b, string message)
        {
            foreach ((Collider2D self, Collider2D other) in new[] { (a, b), (b, a) })
            {
                if (!self.m_Destroyed && self.gameObject != null)
                {
                    foreach (MonoBehaviour mb in self.gameObject.m_Components.OfType<MonoBehaviour>().ToArray())
                    {
                        Send(mb, message, new object[] { other });
                    }
                }
            }
        }

        internal static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit();
            float best = maxDistance;
            // Only BoxCollider components can be hit here, unlike Unity's Physics.Raycast, which
            // tests every enabled 3D collider.
            foreach (BoxCollider box in ActiveComponents<BoxCollider>())
            {
                if (box.Intersect(ray, out float d) && d <= best)
                {
                    best = d;
                    hit = new RaycastHit { collider = box, distance = d, point = ray.origin + ray.direction * d };
                }
            }
            return hit.collider != null;
        }

        // ---- the frame ----

        public static void Frame()
        {
            s_Frame++;
            s_Time += Time.deltaTime;
            Triggers();
            List<Behaviour> live = ActiveComponents<Behaviour>();
            foreach (Behaviour b in live.Where(b => !b.m_Started).ToList())
            {
                if (!b.m_Destroyed && b.m_Enabled && b.gameObject.activeInHierarchy)
                {
                    b.m_Started = true;
                    Send(b, "Start", null);
                }
            }
            foreach (Behaviour b in live)
            {
                if (b.m_Started && !b.m_Destroyed && b.m_Enabled && b.gameObject.activeInHierarchy)
                {
                    Send(b, "Update", null);
                }
            }
            for (int i = 0; i < s_Invokes.Count; i++)
            {
                var inv = s_Invokes[i];
                if (s_Time >= inv.m_Next - 1e-4f)
                {
                    s_Invokes[i] = (inv.m_Owner, inv.m_Method, inv.m_Next + inv.m_Rate, inv.m_Rate);
                    Send(inv.m_Owner, inv.m_Method, null);
                }
            }
            foreach (Coroutine co in s_Coroutines.ToList())
            {
                if (!co.m_Done && Due(co))
                {
                    Step(co);
                }
            }
            Tickers.RemoveAll(t => !t());
            s_EndOfFrame = true;
            foreach (Coroutine co in s_Coroutines.ToList())
            {
                if (!co.m_Done && co.m_Wait is WaitForEndOfFrame && s_Frame >= co.m_Frame)
                {
                    Step(co);
                }
            }
            s_EndOfFrame = false;
            List<Object> dead = s_DestroyQueue.ToList();
            s_DestroyQueue.Clear();
            dead.ForEach(DestroyNow);
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            for (int i = 0, n = (int)Math.Round(seconds / Time.deltaTime); i < n && !QuitRequested; i++)
            {
                Frame();
            }
        }

        // ---- the host's input ----

        public static void Tap(Vector2 position)
        {
            Input.s_MouseDown = true;
            Input.mousePosition = position;
            Input.s_Touches = new[] { new Touch { position = position, phase = TouchPhase.Began } };
        }

        public static void Key(KeyCode key)
        {
            Input.s_Keys.Add(key);
        }

        public static void Focus(bool focus)
        {
            Broadcast("OnApplicationFocus", new object[] { focus });
        }

        public static void Quit()
        {
            Broadcast("OnApplicationQuit", null);
            QuitRequested = true;
        }

        static void Broadcast(string message, object[] args)
        {
            foreach (MonoBehaviour mb in SceneObjects().SelectMany(g => g.m_Components.OfType<MonoBehaviour>()).ToList())
            {
                Send(mb, message, args);
            }
        }

        // the handler on the object or its parents, else the topmost one whose rect holds the position
        public static T Handler<T>(GameObject target) where T : class
        {
            for (Transform t = target.transform; t != null && target.activeInHierarchy; t = t.m_Parent)
            {
                T h = t.gameObject.m_Components.OfType<T>().FirstOrDefault();
                if (h != null)
                {
                    return h;
                }
            }
            Vector3 p = target.transform.position;
            return !target.activeInHierarchy ? null : SceneObjects().Where(g => g.activeInHierarchy && g.transform is RectTransform rt
                    && Math.Abs(rt.position.x - p.x) <= rt.m_Size.x / 2 && Math.Abs(rt.position.y - p.y) <= rt.m_Size.y / 2)
                .SelectMany(g => g.m_Components.OfType<T>()).LastOrDefault();
        }

        public static bool Click(GameObject target)
        {
            PointerEventData e = new PointerEventData { position = target.transform.position };
            IPointerClickHandler click = Handler<IPointerClickHandler>(target);
            if (click == null)
            {
                return false;
            }
            GameObject go = ((Component)click).gameObject;
            Call(() => (Handler<IPointerDownHandler>(go))?.OnPointerDown(e));
            Call(() => (Handler<IPointerUpHandler>(go))?.OnPointerUp(e));
            Call(() => click.OnPointerClick(e));
            return true;
        }

        // a drag over two frames, so that the 2D triggers see the dragged object at its goal
        public static bool Drag(GameObject from, Vector3 to)
        {
            IBeginDragHandler begin = Handler<IBeginDragHandler>(from);
            if (begin == null)
            {
                return false;
            }
            GameObject go = ((Component)begin).gameObject;
            PointerEventData e = new PointerEventData { position = go.transform.position };
            Call(() => begin.OnBeginDrag(e));
            e.position = to;
            Call(() => (go.GetComponent<IDragHandler>())?.OnDrag(e));
            Frame();
            Call(() => (go.GetComponent<IEndDragHandler>())?.OnEndDrag(e));
            return true;
        }
    }
}
