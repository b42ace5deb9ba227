// Not a Unity API: the stand-in's own frame driver and scene workings, for the host and the tests
// (frames, keys, the scene's roots, building objects and filling serialized fields as a prefab would).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class StandIn
    {
        // The Assets/Resources folder: text assets and prefabs.txt.
        public static string resourcesFolder = "Assets/Resources";
        // Set by Application.Quit.
        public static bool quitRequested;

        internal static float time, unscaledDeltaTime, deltaTime, realtime, timeScale = 1f;
        internal static int frameCount;

        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();

        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysHeld = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();

        class Invocation
        {
            public MonoBehaviour owner;
            public string name;
            public float at;
            public float rate;   // < 0: once
        }

        // ---- the host's side ----------------------------------------------------------------

        // The scene's root objects, in creation order.
        public static IList<GameObject> Roots { get { return roots.Where(g => !g.m_Destroyed).ToList(); } }

        // The key is down (GetKeyDown, GetKey) during the next frame and up (GetKeyUp) in the frame after.
        public static void PressKey(KeyCode k) { keysPressed.Add(k); }

        // A new active root object.
        public static GameObject NewObject(string name)
        {
            GameObject go = new GameObject(name);
            Attach(go, null);
            return go;
        }

        // Adds script t to go with its serialized fields filled as a prefab would hold them, then
        // wakes it (Awake, OnEnable) when go is active.
        public static Component AddScripted(GameObject go, Type t)
        {
            Component c = AddComponentRaw(go, t);
            FillSerializedFields(c);
            return c;
        }

        // Each serialized field (public or [SerializeField]) of a GameObject, Transform or component
        // type that is null gets a new child object named after the field carrying that component,
        // built the same way (a type already on the chain being built is left null; abstract types
        // and interfaces are skipped), unless another component of that type sits on the same object:
        // then it refers to that one (see Sibling). prefabs.txt gives array lengths (else 4, as many as
        // most scripts index), extra components and nesting; a non-empty array keeps its length and
        // gets its null slots filled.
        static void FillSerializedFields(Component c)
        {
            Fill(c, new List<Type> { c.GetType() });
            Sync(c.m_GameObject);
        }

        // One frame: pending Starts, Update, coroutines, invokes, LateUpdate, due destroys.
        public static void RunFrame(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            realtime += dt;

            keysUp.Clear();
            keysUp.UnionWith(keysHeld);
            keysUp.ExceptWith(keysPressed);
            keysHeld.Clear();
            keysHeld.UnionWith(keysPressed);
            keysDown.Clear();
            keysDown.UnionWith(keysPressed);
            keysPressed.Clear();

            List<MonoBehaviour> live = new List<MonoBehaviour>();
            foreach (GameObject root in roots.ToArray())
                foreach (GameObject go in Subtree(root, true))
                    foreach (Component c in go.m_Components)
                        if (c is MonoBehaviour mb && mb.m_On) live.Add(mb);

            foreach (MonoBehaviour mb in live)
            {
                if (mb.m_Started || !mb.m_On || mb.m_Destroyed) continue;
                mb.m_Started = true;
                Call(mb, "Start");
            }
            foreach (MonoBehaviour mb in live)
                if (mb.m_On && mb.m_Started && !mb.m_Destroyed) Call(mb, "Update");

            StepCoroutines();
            StepInvokes();

            foreach (MonoBehaviour mb in live)
                if (mb.m_On && mb.m_Started && !mb.m_Destroyed) Call(mb, "LateUpdate");

            foreach (KeyValuePair<Object, float> d in pendingDestroys.ToArray())
            {
                if (d.Value > time) continue;
                pendingDestroys.Remove(d);
                DestroyNow(d.Key);
            }
        }

        // Destroys every object (OnDisable, OnDestroy) and resets time, keys, the prefab cache and quitRequested.
        public static void Clear()
        {
            foreach (GameObject go in roots.ToArray()) DestroyNow(go);
            roots.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            keysDown.Clear(); keysHeld.Clear(); keysUp.Clear(); keysPressed.Clear();
            time = unscaledDeltaTime = deltaTime = realtime = 0f;
            timeScale = 1f;
            frameCount = 0;
            quitRequested = false;
            prefabs.Clear();
            prefabList = null;
        }

        // ---- hierarchy and lifecycle ----------------------------------------------------------

        internal static void Attach(GameObject go, Transform parent)
        {
            if (parent != null)
            {
                go.m_Transform.m_Parent = parent;
                parent.m_Children.Add(go.m_Transform);
            }
            else if (!go.m_Template && !go.m_Destroyed && !roots.Contains(go)) roots.Add(go);
        }

        internal static void SetParent(Transform t, Transform p)
        {
            if (t.m_Parent == p) return;
            for (Transform a = p; a != null; a = a.m_Parent)
                if (a == t) { Debug.LogError("A transform can not be its own parent: " + t.name); return; }
            GameObject go = t.m_GameObject;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            else roots.Remove(go);
            t.m_Parent = null;
            Attach(go, p);
            Sync(go);
        }

        // Preorder walk; without includeInactive only objects active along their parents (a prefab
        // asset's own objects count as active here, as Unity's GetComponentsInChildren sees them).
        internal static IEnumerable<GameObject> Subtree(GameObject root, bool includeInactive)
        {
            if (!includeInactive)
                for (Transform a = root.m_Transform; a != null; a = a.m_Parent)
                    if (!a.m_GameObject.m_ActiveSelf) yield break;
            Stack<GameObject> stack = new Stack<GameObject>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                GameObject go = stack.Pop();
                yield return go;
                for (int i = go.m_Transform.m_Children.Count - 1; i >= 0; i--)
                {
                    GameObject c = go.m_Transform.m_Children[i].m_GameObject;
                    if (includeInactive || c.m_ActiveSelf) stack.Push(c);
                }
            }
        }

        // Brings each script under root in line with its object's state: Awake on the first time
        // active, OnEnable/OnDisable when active-and-enabled changes; coroutines stop when inactive.
        internal static void Sync(GameObject root)
        {
            foreach (GameObject go in Subtree(root, true).ToList())
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.m_Destroyed) continue;
                    if (!mb.m_Awoken && go.activeInHierarchy)
                    {
                        mb.m_Awoken = true;
                        Call(mb, "Awake");
                    }
                    bool act = go.activeInHierarchy;
                    bool want = act && mb.m_Enabled && mb.m_Awoken && !mb.m_Destroyed;
                    if (want && !mb.m_On) { mb.m_On = true; Call(mb, "OnEnable"); }
                    else if (!want && mb.m_On) { mb.m_On = false; Call(mb, "OnDisable"); }
                    if (!act) StopCoroutines(mb);
                }
            }
        }

        internal static Component AddComponentRaw(GameObject go, Type t)
        {
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && !go.m_Components.Any(x => rc.m_Type0.IsInstanceOfType(x)))
                    AddComponentRaw(go, rc.m_Type0);
            Component c = (Component)Activator.CreateInstance(t, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            return c;
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (Object.IsNull(obj)) return;
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, t > 0 ? time + t : float.NegativeInfinity));
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted: " + obj.name); return; }
            if (obj is GameObject go)
            {
                List<GameObject> all = Subtree(go, true).ToList();
                foreach (GameObject g in all)
                    foreach (Component c in g.m_Components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_On) { mb.m_On = false; Call(mb, "OnDisable"); }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_Components.ToArray()) KillComponent(c);
                    g.m_Destroyed = true;
                }
                Transform t = go.m_Transform;
                if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
                t.m_Parent = null;
                roots.Remove(go);
            }
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb && mb.m_On) { mb.m_On = false; Call(mb, "OnDisable"); }
                KillComponent(comp);
                if (comp.m_GameObject != null) comp.m_GameObject.m_Components.Remove(comp);
            }
            else obj.m_Destroyed = true;
        }

        static void KillComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.m_Awoken) Call(mb, "OnDestroy");
                StopCoroutines(mb);
            }
            c.m_Destroyed = true;
        }

        internal static GameObject Find(string name)
        {
            foreach (GameObject root in roots.ToArray())
                foreach (GameObject go in Subtree(root, false))
                    if (go.m_Name == name && go.activeInHierarchy) return go;
            string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (GameObject root in roots.ToArray())
            {
                if (root.m_Name != parts[0] || root.m_Destroyed) continue;
                Transform t = parts.Length > 1 ? root.m_Transform.Find(parts[1]) : root.m_Transform;
                if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
            }
            return null;
        }

        // ---- messages ----------------------------------------------------------------------

        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        // A method of t (private and inherited ones too) by name and number of parameters.
        internal static MethodInfo FindMethod(Type t, string name, int argc)
        {
            (Type, string, int) key = (t, name, argc);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type tt = t; found == null && tt != null && tt != typeof(MonoBehaviour); tt = tt.BaseType)
                foreach (MethodInfo m in tt.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc) { found = m; break; }
            methods[key] = found;
            return found;
        }

        // Calls a message method with no arguments if mb has one; exceptions are logged. A Start that
        // is a coroutine is started as one.
        internal static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, 0);
            if (m == null) return;
            object r = Invoke(m, mb, null);
            if (name == "Start" && r is IEnumerator e) StartCoroutine(mb, e);
        }

        static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        // To every script of an active object: the one-parameter method taking value, else the
        // parameterless one.
        internal static void SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            if (go.activeInHierarchy)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                    MethodInfo m = null;
                    object[] args = null;
                    if (hasValue)
                    {
                        MethodInfo m1 = FindMethod(mb.GetType(), name, 1);
                        Type pt = m1 == null ? null : m1.GetParameters()[0].ParameterType;
                        if (pt != null && (value == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(value)))
                        {
                            m = m1;
                            args = new[] { value };
                        }
                    }
                    if (m == null) m = FindMethod(mb.GetType(), name, 0);
                    if (m == null) continue;
                    received = true;
                    Invoke(m, mb, args);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver! (" + go.name + ")");
        }

        internal static void AddInvoke(MonoBehaviour mb, string name, float t, float rate)
        {
            invokes.Add(new Invocation { owner = mb, name = name, at = time + t, rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string name)
        {
            invokes.RemoveAll(i => i.owner == (object)mb && (name == null || i.name == name));
        }

        // Invokes run on scaled time, whether or not the script is enabled or its object active, until
        // cancelled or the script is destroyed.
        static void StepInvokes()
        {
            foreach (Invocation inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv)) continue;
                if (inv.owner.m_Destroyed) { invokes.Remove(inv); continue; }
                if (inv.at > time) continue;
                if (inv.rate < 0) invokes.Remove(inv);
                else inv.at = inv.rate > 0 ? inv.at + inv.rate : time;
                MethodInfo m = FindMethod(inv.owner.GetType(), inv.name, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.name + " couldn't be called.");
                else Invoke(m, inv.owner, null);
            }
        }

        // ---- coroutines --------------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!mb.gameObject.activeInHierarchy || mb.m_Destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_Owner = mb };
            co.m_Stack.Push(routine);
            Advance(co);
            if (!co.m_Done)
            {
                coroutines.Add(co);
                mb.m_Coroutines.Add(co);
            }
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in mb.m_Coroutines) co.m_Stopped = true;
            mb.m_Coroutines.Clear();
        }

        // Runs the coroutine up to its next yield; a yielded IEnumerator runs nested at once.
        static void Advance(Coroutine co)
        {
            co.m_Frame = frameCount;
            co.m_Wait = null;
            while (true)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = y;
                if (y is WaitForSeconds w) co.m_ResumeAt = time + w.m_Seconds;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            co.m_Owner.m_Coroutines.Remove(co);
        }

        static bool Ready(Coroutine co)
        {
            switch (co.m_Wait)
            {
                case WaitForSeconds _: return time >= co.m_ResumeAt;
                case WaitUntil u:
                    try { return u.m_Predicate(); }
                    catch (Exception e) { Debug.LogException(e); co.m_Stopped = true; return false; }
                case Coroutine c: return c.m_Done || c.m_Stopped;
                case WWW www: return www.m_Done;
                case Networking.UnityWebRequestAsyncOperation op: return op.m_Request.m_Done;
                default: return true;
            }
        }

        static void StepCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.m_Stopped || co.m_Done || co.m_Frame == frameCount) continue;
                MonoBehaviour owner = co.m_Owner;
                if (owner.m_Destroyed || !owner.gameObject.activeInHierarchy) { co.m_Stopped = true; continue; }
                if (Ready(co) && !co.m_Stopped) Advance(co);
            }
            coroutines.RemoveAll(c => c.m_Stopped || c.m_Done);
        }

        // ---- Instantiate -------------------------------------------------------------------

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        // A GameObject (or a component's object) is copied with its children and components;
        // references inside the copy that pointed into the original tree point into the copy. The
        // scripts' serialized fields are copied as Unity serializes them (lists and arrays copied,
        // [Serializable] classes copied); the stand-ins' own types (this assembly and Plugins) have all
        // their fields copied. Then the copy wakes (Awake, OnEnable) when active.
        internal static Object Clone(Object original, Transform parent)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original is Component oc ? oc.m_GameObject : original as GameObject;
            if (src == null)
            {
                Object o = (Object)memberwiseClone.Invoke(original, null);
                o.m_Name = original.m_Name + "(Clone)";
                return o;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> sources = new List<Component>();
            GameObject copy = CopyNode(src, map, sources);
            copy.m_Name = src.m_Name + "(Clone)";
            foreach (Component s in sources) CopyFields(s, (Component)map[s], map);
            Attach(copy, parent);
            Sync(copy);
            return (Object)map[original];
        }

        static GameObject CopyNode(GameObject src, Dictionary<object, object> map, List<Component> sources)
        {
            GameObject dst = new GameObject(src.m_Name) { m_ActiveSelf = src.m_ActiveSelf };
            Transform st = src.m_Transform, dt = dst.m_Transform;
            dt.m_LocalPosition = st.m_LocalPosition;
            dt.m_LocalScale = st.m_LocalScale;
            dt.m_Rotation = st.m_Rotation;
            map[src] = dst;
            map[st] = dt;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = dst;
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                dst.m_Components.Add(nc);
                map[c] = nc;
                sources.Add(c);
            }
            foreach (Transform child in st.m_Children)
            {
                GameObject dc = CopyNode(child.m_GameObject, map, sources);
                dc.m_Transform.m_Parent = dt;
                dt.m_Children.Add(dc.m_Transform);
            }
            return dst;
        }

        static bool IsStandInType(Type t)
        {
            return t.Assembly == typeof(Object).Assembly || t.Assembly.GetName().Name == "Plugins";
        }

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool all = IsStandInType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (all || IsSerialized(f)) f.SetValue(dst, CloneValue(f.GetValue(src), map, 0));
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                && IsSerializableType(f.FieldType, true);
        }

        static bool IsSerializableType(Type t, bool containerAllowed)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return containerAllowed && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return containerAllowed && IsSerializableType(t.GetGenericArguments()[0], false);
            if (t.IsValueType && IsStandInType(t)) return true;
            return IsSerializableClass(t);
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
                && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");
        }

        static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object) return map.TryGetValue(v, out object m) ? m : v;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Delegate d)
            {
                Delegate result = null;
                foreach (Delegate part in d.GetInvocationList())
                {
                    Delegate p = part;
                    if (part.Target is Object && map.TryGetValue(part.Target, out object nt))
                        p = Delegate.CreateDelegate(d.GetType(), nt, part.Method);
                    result = Delegate.Combine(result, p);
                }
                return result;
            }
            if (v is Array a && a.Rank == 1)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map, depth), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) nl.Add(CloneValue(e, map, depth));
                return nl;
            }
            if (depth < 10 && IsSerializableClass(t))
            {
                object copy = memberwiseClone.Invoke(v, null);
                for (Type tt = t; tt != null && tt != typeof(object); tt = tt.BaseType)
                    foreach (FieldInfo f in tt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(copy, CloneValue(f.GetValue(v), map, depth + 1));
                return copy;
            }
            return v;
        }

        // ---- prefabs and serialized fields ------------------------------------------------

        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static Dictionary<string, string[]> prefabList;        // path -> class names
        static Dictionary<string, int> arrayLengths;           // "Class.field" -> N
        static Dictionary<string, string> holders;             // "Class.field" -> "[each ]path[: A B]" of the child it sits in
        static Dictionary<string, string[]> elementNames;      // "Class.field" -> its elements' name before the index, or each one's name
        static HashSet<string> selfFields;                     // "Class.field = self": the component of the script's own object
        static Dictionary<string, Type> classes;
        static int classesFromAssemblies;

        static void LoadPrefabList()
        {
            if (prefabList != null) return;
            prefabList = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            arrayLengths = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            holders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            elementNames = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            selfFields = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            string file = Path.Combine(resourcesFolder, "prefabs.txt");
            if (!File.Exists(file)) return;
            foreach (string line in File.ReadAllLines(file))
            {
                // A comment line starts with '#'; inside a line '#' is an element's index ("Class.field#2: A").
                if (line.StartsWith("#")) continue;
                int eq = line.IndexOf('='), colon = line.IndexOf(':'), inside = line.IndexOf(" in ");
                string[] count = eq > 0 ? line.Substring(eq + 1).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries) : null;
                if (count != null && count.Length > 0 && int.TryParse(count[0], out int n) && (colon < 0 || eq < colon))
                {
                    arrayLengths[line.Substring(0, eq).Trim()] = n;
                    if (count.Length > 1) elementNames[line.Substring(0, eq).Trim()] = count.Skip(1).ToArray();
                }
                else if (count != null && count.Length == 1 && count[0] == "self")
                    selfFields.Add(line.Substring(0, eq).Trim());
                else if (inside > 0)
                    holders[line.Substring(0, inside).Trim()] = line.Substring(inside + 4).Trim();
                else if (colon > 0)
                    prefabList[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        // A non-abstract MonoBehaviour class by name, ignoring case, from every loaded assembly that uses this one.
        internal static Type FindClass(string name)
        {
            Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
            if (classes == null || asms.Length != classesFromAssemblies)
            {
                classes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
                classesFromAssemblies = asms.Length;
                string me = typeof(Object).Assembly.GetName().Name;
                foreach (Assembly asm in asms)
                {
                    if (asm != typeof(Object).Assembly && !asm.GetReferencedAssemblies().Any(r => r.Name == me)) continue;
                    Type[] types;
                    try { types = asm.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                    foreach (Type t in types)
                        if (typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters && !classes.ContainsKey(t.Name))
                            classes[t.Name] = t;
                }
            }
            classes.TryGetValue(name, out Type found);
            return found;
        }

        // A script by name, else an engine or plug-in component (SpriteRenderer, UIButton).
        static Type FindComponentType(string name)
        {
            return FindClass(name) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name) ?? a.GetType("UnityEngine." + name))
                .FirstOrDefault(x => x != null && typeof(Component).IsAssignableFrom(x));
        }

        // Resources.Load of a prefab: an inactive template carrying the classes prefabs.txt lists for
        // path, else the class named as path's last segment; null when neither.
        internal static GameObject LoadPrefab(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject cached) && !cached.m_Destroyed) return cached;
            LoadPrefabList();
            string last = path.Substring(path.LastIndexOf('/') + 1);
            List<Type> types = new List<Type>();
            if (prefabList.TryGetValue(path, out string[] names))
            {
                foreach (string n in names.Where(x => !x.Contains('=')))
                {
                    Type t = FindComponentType(n);
                    if (t == null) Debug.LogError("prefabs.txt: no class " + n + " for " + path);
                    else types.Add(t);
                }
            }
            else
            {
                Type t = FindClass(last);
                if (t != null) types.Add(t);
            }
            if (types.Count == 0) return null;
            GameObject root = NewTemplate(last);
            List<Component> added = types.Select(t => AddComponentRaw(root, t)).ToList();
            foreach (Component c in added) Fill(c, types.Where(t => !IsEngineSide(t)).ToList());
            if (names != null) Assign(root, names, null);
            Children(root, path, types.Where(t => !IsEngineSide(t)).ToList());
            prefabs[path] = root;
            return root;
        }

        internal static GameObject NewTemplate(string name)
        {
            return new GameObject(name) { m_Template = true };
        }

        static bool IsFillable(Type t)
        {
            return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
        }

        static bool CanMake(Type t, List<Type> chain)
        {
            if (t == typeof(GameObject) || t == typeof(Transform)) return true;
            return !t.IsAbstract && !t.IsInterface && t != typeof(Component) && t != typeof(Behaviour)
                && t != typeof(MonoBehaviour) && !chain.Contains(t);
        }

        static void Fill(Component c, List<Type> chain)
        {
            LoadPrefabList();
            GameObject go = c.m_GameObject;
            for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                    Type ft = f.FieldType;
                    if (IsFillable(ft))
                    {
                        if (!Object.IsNull(f.GetValue(c) as Object) || arrayLengths.TryGetValue(FieldKey(c, f), out int none) && none == 0) continue;
                        Component sibling = (selfFields.Contains(FieldKey(c, f)) ? go.m_Components.FirstOrDefault(x => x != c && ft.IsInstanceOfType(x)) : Sibling(c, ft))
                            ?? (chain.Contains(ft) ? Ancestor(go, ft) : null);
                        if (sibling != null) f.SetValue(c, sibling);
                        else if (CanMake(ft, chain)) f.SetValue(c, MakeChild(go, f.Name, ft, chain, FieldKey(c, f), c, -1));
                    }
                    else if (ft.IsArray && ft.GetArrayRank() == 1 && IsFillable(ft.GetElementType()))
                    {
                        Type et = ft.GetElementType();
                        if (!CanMake(et, chain)) continue;
                        Array arr = (Array)f.GetValue(c);
                        if (arr == null || arr.Length == 0) arr = Array.CreateInstance(et, ArrayLength(c, f));
                        for (int i = 0; i < arr.Length; i++)
                            if (Object.IsNull(arr.GetValue(i) as Object)) arr.SetValue(MakeChild(go, ElementName(c, f, i), et, chain, FieldKey(c, f), c, i), i);
                        Group(arr, FieldKey(c, f));
                        f.SetValue(c, arr);
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsFillable(ft.GetGenericArguments()[0]))
                    {
                        Type et = ft.GetGenericArguments()[0];
                        if (!CanMake(et, chain)) continue;
                        IList list = (IList)f.GetValue(c);
                        if (list == null) list = (IList)Activator.CreateInstance(ft);
                        if (list.Count == 0)
                            for (int i = 0, n = ArrayLength(c, f); i < n; i++) list.Add(MakeChild(go, ElementName(c, f, i), et, chain, FieldKey(c, f), c, i));
                        Group(list, FieldKey(c, f));
                        f.SetValue(c, list);
                    }
                }
            }
        }

        // Another component of the field's type on the same object (prefab/roleInMap's scripts, a
        // [RequireComponent]'s component) is what the field refers to. A script's field of an engine
        // or NGUI type gets its own child all the same: a row's delete button is not the row.
        static Component Sibling(Component c, Type ft)
        {
            if (ft == typeof(GameObject) || ft == typeof(Transform) || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour))
                return null;
            if (IsEngineSide(ft) && !IsEngineSide(c.GetType()))
                return null;
            return c.m_GameObject.m_Components.FirstOrDefault(x => x != c && ft.IsInstanceOfType(x));
        }

        // In a saved prefab, a field whose type is the script of an object above it points at that object.
        static Component Ancestor(GameObject go, Type ft)
        {
            for (Transform a = go.m_Transform.m_Parent; a != null; a = a.m_Parent)
            {
                Component found = a.m_GameObject.m_Components.FirstOrDefault(x => ft.IsInstanceOfType(x));
                if (found != null) return found;
            }
            return null;
        }

        static bool IsEngineSide(Type t)
        {
            return t.Assembly == typeof(Object).Assembly || t.Assembly.GetName().Name == "Plugins";
        }

        static int ArrayLength(Component c, FieldInfo f)
        {
            return arrayLengths.TryGetValue(FieldKey(c, f), out int n) ? n : 4;
        }

        static int groups = 100;   // groups up to 100 are left to prefabs.txt's "group=N"

        // The elements of one array field are one group, as the prefabs set NGUI's toggles (a
        // dialog's tabs): each gets the array's own number in a public int field "group", unless
        // the field's line gives "group=N" (0: check boxes, each on its own).
        static void Group(IEnumerable elements, string key)
        {
            if (prefabList.TryGetValue(key, out string[] tokens) && tokens.Any(x => x.StartsWith("group="))) return;
            int id = ++groups;
            foreach (object o in elements)
            {
                FieldInfo g = o == null ? null : o.GetType().GetField("group");
                if (g != null && g.FieldType == typeof(int)) g.SetValue(o, id);
            }
        }

        // An element is named after its field, or as "Class.field = N name" gives, then its index;
        // "Class.field = N name0 name1 ..." names each element.
        static string ElementName(Component c, FieldInfo f, int i)
        {
            if (!elementNames.TryGetValue(FieldKey(c, f), out string[] names)) return f.Name + i;
            return names.Length == 1 ? names[0] + i : i < names.Length ? names[i] : f.Name + i;
        }

        // "Class.field" as prefabs.txt names it: the script's own class, else the declaring one.
        static string FieldKey(Component c, FieldInfo f)
        {
            string own = c.GetType().Name + "." + f.Name;
            if (arrayLengths.ContainsKey(own) || holders.ContainsKey(own) || prefabList.ContainsKey(own)) return own;
            return f.DeclaringType.Name + "." + f.Name;
        }

        // The field's child (element index of an array field, else -1), inside the holder that
        // prefabs.txt names with "Class.field in X", with the extra components of "Class.field: A B"
        // and "Class.field#index: A B"; "event=Method" there wires the child's event list (onPress,
        // onClick, ...) to the owner's method, as Unity's editor does.
        static Object MakeChild(GameObject parent, string name, Type t, List<Type> chain, string key, Component owner, int index)
        {
            Transform at = parent.m_Transform;
            if (holders.TryGetValue(key, out string holder)) at = Holder(at, holder, index, chain);
            // A holder that an "in X" line made before field X was filled is that field's object.
            Transform made = at.m_Children.FirstOrDefault(x => x.m_GameObject.m_Name == name);
            GameObject child = made != null ? made.m_GameObject : new GameObject(name);
            if (made == null) Attach(child, at);
            else if (t == typeof(GameObject) || t == typeof(Transform)) return t == typeof(GameObject) ? (Object)child : made;
            List<Component> comps = new List<Component>();
            if (t != typeof(GameObject) && t != typeof(Transform)) comps.Add(child.m_Components.FirstOrDefault(x => t.IsInstanceOfType(x)) ?? AddComponentRaw(child, t));
            List<string> values = new List<string>();
            foreach (string k in new[] { key, key + "#" + index })
                foreach (string n in prefabList.TryGetValue(k, out string[] extra) ? extra : new string[0])
                {
                    if (n.Contains('=')) { values.Add(n); continue; }
                    Type et = FindComponentType(n);
                    if (et == null) Debug.LogError("prefabs.txt: no class " + n + " for " + key);
                    else if (!child.m_Components.Any(x => et.IsInstanceOfType(x))) comps.Add(AddComponentRaw(child, et));
                }
            foreach (Component comp in comps)
            {
                if (chain.Contains(comp.GetType())) continue;
                chain.Add(comp.GetType());
                Fill(comp, chain);
                chain.RemoveAt(chain.Count - 1);
            }
            Assign(child, values.ToArray(), owner);
            Children(child, key, chain);
            if (t == typeof(GameObject)) return child;
            if (t == typeof(Transform)) return child.m_Transform;
            return comps[0];
        }

        // "in X": the child at path X from the script's object ('/' between names, ".." for the
        // parent), made where missing; "in each X": element index's own holder X0, X1, ...; ": A B"
        // gives the holder those components.
        static Transform Holder(Transform at, string spec, int index, List<Type> chain)
        {
            string[] parts = spec.Split(new[] { ':' }, 2);
            string path = parts[0].Trim();
            if (path.StartsWith("each ")) path = path.Substring(5).Trim() + Math.Max(index, 0);
            foreach (string seg in path.Split('/'))
                at = seg == ".." ? at.m_Parent ?? at : ChildNamed(at, seg).m_Transform;
            if (parts.Length > 1) Dress(at.m_GameObject, parts[1].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries), chain, spec);
            return at;
        }

        // The child of at with that name, made where missing.
        static GameObject ChildNamed(Transform at, string name)
        {
            GameObject c = at.m_Children.Select(x => x.m_GameObject).FirstOrDefault(x => x.m_Name == name);
            if (c != null) return c;
            c = new GameObject(name);
            Attach(c, at);
            return c;
        }

        // Gives go the components that tokens name (filled as a prefab's) and the values they set.
        static void Dress(GameObject go, string[] tokens, List<Type> chain, string key)
        {
            foreach (string n in tokens.Where(x => !x.Contains('=')))
            {
                Type ct = FindComponentType(n);
                if (ct == null) Debug.LogError("prefabs.txt: no class " + n + " for " + key);
                else if (!go.m_Components.Any(x => ct.IsInstanceOfType(x))) Fill(AddComponentRaw(go, ct), chain);
            }
            Assign(go, tokens, null);
        }

        // "X/name: A B", where X is a prefab's path or "Class.field": the prefab's root (the field's
        // child, each element's) gets a child name with A B, one that no field names (a Tiled map's
        // areas, a button's "Label"); "X/name = N" gives it N children name0..; "X/name/sub" is a child of that.
        static void Children(GameObject go, string key, List<Type> chain)
        {
            string head = key + "/";
            foreach (string name in prefabList.Keys.Concat(arrayLengths.Keys).Where(k => k.StartsWith(head, StringComparison.OrdinalIgnoreCase))
                .Select(k => k.Substring(head.Length).Split('/')[0]).Distinct(StringComparer.OrdinalIgnoreCase).ToList())
            {
                string sub = head + name;
                int n = arrayLengths.TryGetValue(sub, out int len) ? len : -1;
                string[] tokens = prefabList.TryGetValue(sub, out string[] extra) ? extra : new string[0];
                for (int i = 0; i < Math.Max(n, 1); i++)
                {
                    GameObject c = ChildNamed(go.m_Transform, n < 0 ? name : name + i);
                    Dress(c, tokens, chain, sub);
                    Children(c, sub, chain);
                }
            }
        }

        // "field=value" sets that field (public or [SerializeField]) of the object's component that
        // has it, as the editor saves it: a number, a text or "x,y" for a Vector2; for an event list
        // (onClick, onPress, ..) it wires that event to the method of the script (owner) whose field
        // made the object. "active=false" saves the object itself inactive.
        static void Assign(GameObject go, string[] tokens, Component owner)
        {
            const BindingFlags fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (string[] kv in tokens.Where(x => x.Contains('=')).Select(x => x.Split(new[] { '=' }, 2)))
            {
                if (kv[0] == "active") { go.m_ActiveSelf = bool.Parse(kv[1]); continue; }
                Component c = go.m_Components.FirstOrDefault(x => x.GetType().GetField(kv[0], fields) != null);
                FieldInfo f = c == null ? null : c.GetType().GetField(kv[0], fields);
                if (f == null) { Debug.LogError("prefabs.txt: no field " + kv[0] + " on " + go.m_Name); continue; }
                if (f.GetValue(c) is IList list && owner is MonoBehaviour)
                {
                    // NGUI's EventDelegate(MonoBehaviour target, string methodName).
                    list.Add(Activator.CreateInstance(list.GetType().GetGenericArguments()[0], owner, kv[1]));
                    continue;
                }
                float[] xy = f.FieldType == typeof(Vector2) ? kv[1].Split(',').Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray() : null;
                f.SetValue(c, xy != null ? new Vector2(xy[0], xy[1]) : Convert.ChangeType(kv[1], f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        internal static void LogTo(bool error, string text)
        {
            if (error) Console.Error.WriteLine(text);
            else Console.Out.WriteLine(text);
        }
    }
}
