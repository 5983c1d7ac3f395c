// Stand-in for UnityEngine's native object lifecycle: component messages, coroutines, Invoke, Destroy and Instantiate (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Component> deferred = new List<Component>();
        internal static bool playing;
        internal static int deferDepth;
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<(Object obj, float time)> delayedDestroy = new List<(Object, float)>();

        internal static bool Deferring => deferDepth > 0 || !playing;

        internal static void Clear()
        {
            objects.Clear(); behaviours.Clear(); deferred.Clear(); pendingDestroy.Clear(); delayedDestroy.Clear();
            playing = false; deferDepth = 0;
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            Scenes.Attach(go.m_Transform);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            for (int i = 0; i < objects.Count; i++)
            {
                var g = objects[i];
                if (!g.m_Destroyed && !g.m_IsPrefab) yield return g;
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform)) return go.m_Transform;
            if (type == typeof(RectTransform)) return MakeRect(go);
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (t != null && !t.IsAbstract && go.GetComponent(t) == null) AddComponent(go, t);
            var c = NewComponent(type);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (c is MonoBehaviour mb && !go.m_IsPrefab) behaviours.Add(mb);
            c.OnAttached();
            if (!go.m_IsPrefab && go.activeInHierarchy) Activate(c);
            return c;
        }

        static Component NewComponent(Type type)
        {
            try { return (Component)Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return (Component)RuntimeHelpers.GetUninitializedObject(type); }
        }

        static RectTransform MakeRect(GameObject go)
        {
            if (go.m_Transform is RectTransform r) return r;
            var old = go.m_Transform;
            var rt = new RectTransform { m_GameObject = go, m_Parent = old.m_Parent };
            rt.CopyFrom(old);
            rt.m_Children.AddRange(old.m_Children);
            foreach (var ch in rt.m_Children) ch.m_Parent = rt;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            else Scenes.ReplaceRoot(old, rt);
            go.m_Transform = rt;
            go.m_Components[0] = rt;
            return rt;
        }

        internal static void Activate(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            if (Deferring) { deferred.Add(mb); return; }
            Wake(mb);
        }

        internal static void Wake(MonoBehaviour mb)
        {
            var go = mb.m_GameObject;
            if (mb.m_Destroyed || go.m_IsPrefab || !go.activeInHierarchy) return;
            if (!mb.m_Awoken) { mb.m_Awoken = true; Messages.Send(mb, "Awake"); }
            if (mb.m_Enabled && !mb.m_EnabledCalled && !mb.m_Destroyed && go.activeInHierarchy)
            {
                mb.m_EnabledCalled = true;
                Messages.Send(mb, "OnEnable");
            }
        }

        internal static void FlushDeferred()
        {
            if (Deferring) return;
            while (deferred.Count > 0)
            {
                var list = deferred.ToArray();
                deferred.Clear();
                foreach (MonoBehaviour mb in list) Wake(mb);
            }
        }

        static void Walk(GameObject go, Action<GameObject> a)
        {
            a(go);
            foreach (var ch in go.m_Transform.m_Children.ToArray())
                if (ch.m_GameObject.m_ActiveSelf && !ch.m_GameObject.m_Destroyed) Walk(ch.m_GameObject, a);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (go.m_IsPrefab) return;
            if (nowActive)
                Walk(go, g => { foreach (var c in g.m_Components.ToArray()) if (!c.m_Destroyed) Activate(c); });
            else
                Walk(go, g =>
                {
                    foreach (var c in g.m_Components.ToArray())
                    {
                        if (!(c is MonoBehaviour mb)) continue;
                        if (mb.m_EnabledCalled) { mb.m_EnabledCalled = false; Messages.Send(mb, "OnDisable"); }
                        Coroutines.StopAll(mb);
                    }
                });
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb.m_GameObject == null || mb.m_GameObject.m_IsPrefab || !mb.m_GameObject.activeInHierarchy) return;
            if (mb.m_Enabled && !mb.m_EnabledCalled)
            {
                if (Deferring || !mb.m_Awoken) { Activate(mb); return; }
                mb.m_EnabledCalled = true;
                Messages.Send(mb, "OnEnable");
            }
            else if (!mb.m_Enabled && mb.m_EnabledCalled)
            {
                mb.m_EnabledCalled = false;
                Messages.Send(mb, "OnDisable");
            }
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object o, float t)
        {
            if (t > 0) delayedDestroy.Add((o, Time.time + t));
            else if (!pendingDestroy.Contains(o)) pendingDestroy.Add(o);
        }

        internal static void ProcessDestroys()
        {
            for (int i = 0; i < delayedDestroy.Count; i++)
                if (delayedDestroy[i].time <= Time.time) { pendingDestroy.Add(delayedDestroy[i].obj); delayedDestroy.RemoveAt(i--); }
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in list) if (!o.m_Destroyed) DestroyNow(o);
            }
            Compact();
        }

        internal static void Compact()
        {
            objects.RemoveAll(g => g.m_Destroyed);
            behaviours.RemoveAll(b => b.m_Destroyed);
        }

        internal static void DestroyNow(Object o)
        {
            if (o is GameObject go) DestroyTree(go);
            else if (o is Transform t) Debug.LogError("Destroying the transform component is not allowed.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.m_EnabledCalled) { mb.m_EnabledCalled = false; Messages.Send(mb, "OnDisable"); }
                    if (mb.m_Awoken) Messages.Send(mb, "OnDestroy");
                    Coroutines.StopAll(mb);
                    Invokes.Cancel(mb, null);
                }
                c.OnDetached();
                c.m_GameObject?.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else { if (o is ScriptableObject) Messages.Send(o, "OnDestroy"); o.m_Destroyed = true; }
        }

        static void Collect(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (var ch in g.m_Transform.m_Children) Collect(ch.m_GameObject, all);
        }

        internal static void DestroyTree(GameObject go)
        {
            if (go.m_Destroyed) return;
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_EnabledCalled) { mb.m_EnabledCalled = false; Messages.Send(mb, "OnDisable"); }
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) { Messages.Send(mb, "OnDestroy"); }
            if (go.m_Destroyed) return;
            Scenes.Detach(go.m_Transform);
            go.m_Transform.m_Parent = null;
            foreach (var g in all)
            {
                foreach (var c in g.m_Components)
                {
                    if (c is MonoBehaviour mb) { Coroutines.StopAll(mb); Invokes.Cancel(mb, null); }
                    c.OnDetached();
                    c.m_Destroyed = true;
                }
                g.m_Destroyed = true;
            }
        }

        // ---- lookup ----
        internal static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int i = path.IndexOf('/');
                string first = i < 0 ? path : path.Substring(0, i);
                foreach (var g in LiveObjects())
                {
                    if (g.m_Transform.m_Parent != null || g.name != first) continue;
                    var t = i < 0 ? g.m_Transform : g.m_Transform.Find(path.Substring(i + 1));
                    if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
                }
                return null;
            }
            foreach (var g in LiveObjects()) if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }

        internal static Object FindObjectOfType(Type type, bool includeInactive)
        {
            foreach (var o in FindAll(type, includeInactive)) return o;
            return null;
        }

        internal static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            var l = new List<Object>(FindAll(type, includeInactive));
            var a = (Object[])Array.CreateInstance(type, l.Count);
            for (int i = 0; i < l.Count; i++) a[i] = l[i];
            return a;
        }

        static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (var g in LiveObjects())
            {
                if (!includeInactive && !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) { yield return g; continue; }
                foreach (var c in g.m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) yield return c;
            }
        }

        // ---- Instantiate ----
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.m_GameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (src == null)
            {
                var copy = (Object)NewInstance(original.GetType());
                map[original] = copy;
                Copier.CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var pairs = new List<(Component, Component)>();
            var made = new List<GameObject>();
            GameObject root = CloneTree(src, map, pairs, made);
            foreach (var (a, b) in pairs)
            {
                Copier.CopyFields(a, b, map, 0);
                if (a is Behaviour ba) ((Behaviour)b).m_Enabled = ba.m_Enabled;
            }
            root.name = src.name + "(Clone)";
            Transform rt = root.m_Transform;
            if (parent != null)
            {
                rt.m_Parent = parent;
                parent.m_Children.Add(rt);
                if (pos == null && worldStays) { rt.position = src.m_Transform.position; rt.rotation = src.m_Transform.rotation; }
            }
            else if (pos == null && src.m_Transform.m_Parent != null) { rt.localPosition = src.m_Transform.position; rt.localRotation = src.m_Transform.rotation; }
            if (pos != null) { rt.position = pos.Value; rt.rotation = rot.Value; }
            foreach (var g in made)
            {
                objects.Add(g);
                foreach (var c in g.m_Components) { if (c is MonoBehaviour mb) behaviours.Add(mb); c.OnAttached(); }
            }
            Scenes.Attach(rt);
            if (root.activeInHierarchy) ActiveChanged(root, true);
            return (Object)map[original];
        }

        static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs, List<GameObject> made)
        {
            var g = new GameObject(src.name, src.m_Transform is RectTransform ? new RectTransform() : new Transform());
            made.Add(g);
            g.m_ActiveSelf = src.m_ActiveSelf;
            g.layer = src.layer; g.tag = src.tag; g.isStatic = src.isStatic; g.hideFlags = src.hideFlags;
            g.m_Transform.CopyFrom(src.m_Transform);
            map[src] = g; map[src.m_Transform] = g.m_Transform;
            for (int i = 1; i < src.m_Components.Count; i++)
            {
                var c = src.m_Components[i];
                var nc = NewComponent(c.GetType());
                nc.m_GameObject = g;
                g.m_Components.Add(nc);
                map[c] = nc;
                pairs.Add((c, nc));
            }
            foreach (var ch in src.m_Transform.m_Children)
            {
                var cg = CloneTree(ch.m_GameObject, map, pairs, made);
                cg.m_Transform.m_Parent = g.m_Transform;
                g.m_Transform.m_Children.Add(cg.m_Transform);
            }
            return g;
        }
    }

    // Copies serialized field values the way Unity's Instantiate does: references to copied objects are remapped.
    internal static class Copier
    {
        static readonly Assembly stubs = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(RectTransform), typeof(object), typeof(ValueType) };
        static readonly object Skip = new object();

        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var l = new List<FieldInfo>();
            for (Type t = type; t != null && !engineBases.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral || f.IsNotSerialized) continue;
                    bool own = t.Assembly == stubs;
                    if (!own && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.IsDefined(typeof(SerializeReference))))) continue;
                    l.Add(f);
                }
            return fieldCache[type] = l.ToArray();
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            (src as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (var f in Fields(src.GetType()))
            {
                bool own = f.DeclaringType.Assembly == stubs;
                var v = Value(f.GetValue(src), f.FieldType, map, depth, own);
                if (v != Skip) f.SetValue(dst, v);
            }
            (dst as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        internal static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && t.IsSerializable && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t);

        static object Value(object v, Type declared, Dictionary<object, object> map, int depth, bool own)
        {
            if (v == null) return IsSerializableClass(declared) ? Skip : null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (depth > 10) return Skip;
            if (v is Array a)
            {
                Type et = t.GetElementType();
                var na = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) { var e = Value(a.GetValue(i), et, map, depth + 1, own); if (e != Skip) na.SetValue(e, i); }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.GetGenericArguments()[0];
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) { var c = Value(e, et, map, depth + 1, own); nl.Add(c == Skip ? (et.IsValueType ? Activator.CreateInstance(et) : null) : c); }
                return nl;
            }
            if (t.IsValueType)
            {
                if (t.Assembly == stubs || t.Assembly == typeof(object).Assembly) return v;
                object copy = v;
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            if (IsSerializableClass(t))
            {
                object copy = NewInstance(t);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            if (!own) return Skip;
            if (v is IDictionary d && t.IsGenericType)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in d) nd[e.Key] = e.Value is Object eo && map.TryGetValue(eo, out var me) ? me : e.Value;
                return nd;
            }
            return v;
        }

        static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition && (m == null || mi.GetParameters().Length == 0)) m = mi;
                if (m != null) break;
            }
            return cache[(type, name)] = m;
        }

        internal static bool Has(object target, string name) => Find(target.GetType(), name) != null;

        internal static object Call(object target, string name, object arg = null)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return null;
            var ps = m.GetParameters();
            if (ps.Length == 1 && (arg == null ? ps[0].ParameterType.IsValueType : !ps[0].ParameterType.IsInstanceOfType(arg))) return null;
            try { return m.Invoke(target, ps.Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        internal static void Send(object target, string name, object arg = null)
        {
            if (Call(target, name, arg) is IEnumerator r && target is MonoBehaviour mb && !mb.m_Destroyed)
                Coroutines.Start(mb, r, name);
        }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> all = new List<Coroutine>();
        internal static void Clear() => all.Clear();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = name };
            all.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            co.waitFor = null;
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (co.done) return;
            if (!more) { Finish(co); return; }
            object y = co.routine.Current;
            co.waitFrame = Time.frameCount;
            switch (y)
            {
                case WaitForSeconds w: co.waitFor = w; co.waitUntil = Time.timeAsDouble + w.m_Seconds; break;
                case CustomYieldInstruction c: co.waitFor = c; break;
                case IEnumerator e:
                    var child = Start(co.owner, e, null);
                    co.waitFor = child;
                    if (child != null && !child.done) child.parent = co;
                    break;
                case null: break;
                default: co.waitFor = y; break;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            var p = co.parent;
            if (p != null && !p.done && p.waitFor == co && Alive(p)) Advance(p);
            foreach (var w in all.ToArray())
                if (w != p && !w.done && w.waitFor == co && Alive(w) && w.waitFrame < Time.frameCount) Advance(w);
        }

        static bool Alive(Coroutine co) => !co.owner.m_Destroyed && co.owner.m_GameObject.activeInHierarchy;

        internal enum Phase { Update, EndOfFrame, FixedUpdate }

        internal static void Tick(Phase phase)
        {
            int frame = Time.frameCount;
            foreach (var co in all.ToArray())
            {
                if (co.done) continue;
                if (!Alive(co)) { co.done = true; continue; }
                object w = co.waitFor;
                bool go;
                switch (phase)
                {
                    case Phase.EndOfFrame: go = w is WaitForEndOfFrame; break;
                    case Phase.FixedUpdate: go = w is WaitForFixedUpdate; break;
                    default:
                        if (w is WaitForEndOfFrame || w is WaitForFixedUpdate) go = false;
                        else if (co.waitFrame >= frame) go = false;
                        else if (w == null) go = true;
                        else if (w is WaitForSeconds) go = Time.timeAsDouble >= co.waitUntil - 1e-6;
                        else if (w is CustomYieldInstruction c) go = !c.keepWaiting;
                        else if (w is AsyncOperation op) go = op.isDone;
                        else if (w is Coroutine cw) go = cw.done;
                        else go = true;
                        break;
                }
                if (go) Advance(co);
            }
            all.RemoveAll(c => c.done);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine) { foreach (var c in all) if (c.owner == owner && c.routine == routine) c.done = true; }
        internal static void Stop(MonoBehaviour owner, Coroutine co) { if (co != null) co.done = true; }
        internal static void Stop(MonoBehaviour owner, string name) { foreach (var c in all) if (c.owner == owner && c.methodName == name) c.done = true; }
        internal static void StopAll(MonoBehaviour owner) { foreach (var c in all) if (ReferenceEquals(c.owner, owner)) c.done = true; }
    }

    internal static class Invokes
    {
        class Entry { public MonoBehaviour owner; public string name; public double time; public float rate; public bool dead; }
        static readonly List<Entry> list = new List<Entry>();
        internal static void Clear() => list.Clear();

        internal static void Add(MonoBehaviour owner, string name, float time, float rate)
        {
            list.Add(new Entry { owner = owner, name = name, time = Time.timeAsDouble + Math.Max(0, time), rate = rate });
        }

        internal static void Cancel(MonoBehaviour owner, string name)
        {
            foreach (var e in list) if (ReferenceEquals(e.owner, owner) && (name == null || e.name == name)) e.dead = true;
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            foreach (var e in list) if (!e.dead && ReferenceEquals(e.owner, owner) && (name == null || e.name == name)) return true;
            return false;
        }

        internal static void Tick()
        {
            double now = Time.timeAsDouble + 1e-6;
            foreach (var e in list.ToArray())
            {
                if (e.dead) continue;
                if (e.owner.m_Destroyed) { e.dead = true; continue; }
                if (e.time > now) continue;
                if (e.rate > 0) { e.time += e.rate; if (e.time <= now) e.time = now + e.rate; }
                else e.dead = true;
                // Messages.Call also accepts a method with one reference-type parameter and passes
                // it null, and does nothing without any message when no method of that name
                // exists. Unity's Invoke calls only parameterless methods and logs an error when
                // the method couldn't be called.
                Messages.Call(e.owner, e.name);
            }
            list.RemoveAll(e => e.dead);
        }
    }
}
