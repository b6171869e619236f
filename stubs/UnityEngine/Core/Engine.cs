// Stand-in for the Unity player loop: the host's Engine API and the frame loop, life cycle, coroutines, Invoke, scene loading, field wiring and cloning behind the other core types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Drives the stub's frame loop. Each Step advances time, destroys what is due, runs queued
    /// scene loads, calls Start, Update, due Invokes, coroutines and LateUpdate on registered
    /// behaviours, then destroys again. Scene builders run with Awake and OnEnable held back until
    /// their components' fields are wired. Instantiate copies a tree and remaps references through
    /// a map from originals to copies.
    /// </summary>
    public static class Engine
    {
        sealed class Invocation { public MonoBehaviour owner; public string method; public float time, repeat; }
        sealed class PendingDestroy { public Object target; public float time; }

        const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<string, Action> sceneCompleters = new Dictionary<string, Action>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
        static readonly List<Action> sceneOps = new List<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static List<Component> deferred, toWire; // while a scene builder runs: components to wake, and those to wire first
        static SceneData building;

        internal static bool Building { get { return building != null; } }

        // complete runs after the wiring, before Awake: the host adds there what the scene's wired objects hold.
        public static void RegisterScene(string name, Action build, Action complete = null) { sceneBuilders[name] = build; sceneCompleters[name] = complete; }
        public static void RegisterResource(string path, Object asset) { Resources.registered[path] = asset; }
        public static GameObject CreatePrefab(string name) { return new GameObject(null, name); }

        public static void Step()
        {
            Time.BeginFrame();
            DestroyDue(); // what was destroyed between frames goes before the frame's scene loads
            var ops = sceneOps.ToArray();
            sceneOps.Clear();
            foreach (Action op in ops) op();
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (b.started || b.destroyed || !b.isEnabled || !Live(b.gameObject)) continue;
                b.started = true;
                var e = CallMagic(b, "Start") as IEnumerator;
                if (e != null) StartCoroutine(b, e, null);
            }
            CallAll("Update");
            foreach (Invocation inv in invokes.ToArray())
            {
                if (inv.time > Time.time || !invokes.Contains(inv)) continue;
                if (inv.repeat > 0) inv.time += inv.repeat; else invokes.Remove(inv);
                if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
                MethodInfo m = FindMethod(inv.owner.GetType(), inv.method);
                if (m == null) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
                else Call(inv.owner, m);
            }
            RunCoroutines(false);
            CallAll("LateUpdate");
            RunCoroutines(true);
            DestroyDue();
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.done);
        }

        // The player leaves the app (false) or comes back (true): OnApplicationFocus(bool) on every running behaviour.
        public static void ApplicationFocus(bool hasFocus)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.started || b.destroyed || !b.isEnabled || !Live(b.gameObject)) continue;
                for (Type t = b.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo m = t.GetMethod("OnApplicationFocus", AllInstance, null, new[] { typeof(bool) }, null);
                    if (m == null) continue;
                    try { m.Invoke(b, new object[] { hasFocus }); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                    break;
                }
            }
        }

        static void DestroyDue()
        {
            foreach (PendingDestroy d in destroys.ToArray())
                if (d.time <= Time.time) { destroys.Remove(d); DestroyNow(d.target); }
        }

        public static bool RunUntil(Func<bool> done, double timeoutSeconds, int frameMs = 10)
        {
            var sw = Stopwatch.StartNew();
            while (!done())
            {
                if (sw.Elapsed.TotalSeconds > timeoutSeconds) return done();
                Step();
                if (frameMs > 0) Thread.Sleep(frameMs);
            }
            return true;
        }

        public static void Reset()
        {
            var all = new List<SceneData>(SceneManager.loaded);
            all.Add(SceneManager.dontDestroyOnLoad);
            foreach (SceneData s in all)
            {
                foreach (GameObject root in s.roots)
                    foreach (GameObject go in Tree(root))
                    {
                        go.destroyed = true;
                        foreach (Component c in go.components) c.destroyed = true;
                    }
                s.roots.Clear();
                s.loaded = false;
            }
            SceneManager.dontDestroyOnLoad.loaded = true;
            SceneManager.loaded.Clear();
            SceneManager.active = null;
            sceneBuilders.Clear();
            sceneCompleters.Clear();
            Resources.registered.Clear();
            Resources.placeholders.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            sceneOps.Clear();
            deferred = toWire = null;
            building = null;
            Time.Reset();
            Input.Reset();
        }

        // ---- life cycle ----

        internal static bool Live(GameObject go) { return !go.destroyed && go.activeInHierarchy && go.RootScene != null; }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, AllInstance, null, Type.EmptyTypes, null);
            methods[key] = m;
            return m;
        }

        static object Call(object target, MethodInfo m)
        {
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return null;
        }

        static object CallMagic(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name);
            return m == null ? null : Call(b, m);
        }

        static void CallAll(string name)
        {
            int n = behaviours.Count;
            for (int i = 0; i < n; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (b.started && !b.destroyed && b.isEnabled && Live(b.gameObject)) CallMagic(b, name);
            }
        }

        // Awake once, then OnEnable, for a component whose object is live.
        static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                behaviours.Add(b);
                CallMagic(b, "Awake");
            }
            if (b.isEnabled && !b.onEnabled && !b.destroyed && Live(b.gameObject))
            {
                b.onEnabled = true;
                CallMagic(b, "OnEnable");
            }
        }

        static void Sleep(MonoBehaviour b)
        {
            if (b.onEnabled)
            {
                b.onEnabled = false;
                CallMagic(b, "OnDisable");
            }
            StopCoroutines(b, null);
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            var b = behaviour as MonoBehaviour;
            if (b == null || !b.awoken || !Live(b.gameObject)) return;
            if (b.isEnabled) Wake(b);
            else if (b.onEnabled) { b.onEnabled = false; CallMagic(b, "OnDisable"); }
        }

        internal static List<GameObject> Tree(GameObject root)
        {
            var list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
                foreach (Transform c in list[i].transform.children) list.Add(c.gameObject);
            return list;
        }

        internal static bool[] LiveStates(List<GameObject> tree)
        {
            var states = new bool[tree.Count];
            for (int i = 0; i < tree.Count; i++) states[i] = Live(tree[i]);
            return states;
        }

        // Runs Awake/OnEnable or OnDisable for the objects of a tree whose live state changed.
        internal static void Transition(List<GameObject> tree, bool[] before)
        {
            for (int i = 0; i < tree.Count; i++)
            {
                GameObject go = tree[i];
                bool now = Live(go);
                if (now == before[i]) continue;
                foreach (Component c in go.components.ToArray())
                {
                    var b = c as MonoBehaviour;
                    if (b == null || b.destroyed) continue;
                    if (!now) Sleep(b);
                    else if (deferred == null && Live(go)) Wake(b);
                }
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("Cannot add component of type " + type.Name);
                return null;
            }
            // Only the first type of each RequireComponent is added here; Unity's attribute can
            // name up to three types and adds each of them.
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!r.m_Type0.IsAbstract && go.GetComponent(r.m_Type0) == null) AddComponent(go, r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            go.components.Add(c);
            if (deferred != null) { deferred.Add(c); toWire.Add(c); return c; }
            // Runtime wiring fills the new component's null references with a component found in
            // the scene or a new child object. Unity leaves the reference fields of a component
            // made by AddComponent null.
            WireFields(c, type, go, 0);
            var b = c as MonoBehaviour;
            if (b != null && Live(go)) Wake(b);
            return c;
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!Live(owner.gameObject))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            c.Step();
            return c;
        }

        // Stops the owner's coroutines that match: a Coroutine, an IEnumerator, a method name, or all (null).
        internal static void StopCoroutines(MonoBehaviour owner, object which)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == owner && (which == null || which == (object)c || which == c.routine || (which is string && (string)which == c.methodName)))
                    for (Coroutine n = c; n != null; n = n.nested) n.done = true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            int n = coroutines.Count;
            for (int i = 0; i < n; i++)
            {
                Coroutine c = coroutines[i];
                if (c.done) continue;
                if (c.owner.destroyed || !Live(c.owner.gameObject)) { c.done = true; continue; }
                bool ready;
                try { ready = c.Ready(endOfFrame); }
                catch (Exception e) { Debug.LogException(e); c.done = true; continue; }
                if (ready) c.Step();
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object target, float t)
        {
            if (!ReferenceEquals(target, null)) destroys.Add(new PendingDestroy { target = target, time = Time.time + t });
        }

        internal static void DestroyNow(Object target)
        {
            if (ReferenceEquals(target, null) || target.destroyed) return;
            var go = target as GameObject;
            var comp = target as Component;
            if (go != null)
            {
                var tree = Tree(go);
                // As Unity does, the whole tree is disabled before any of its components is destroyed.
                foreach (GameObject g in tree) foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour) Sleep((MonoBehaviour)c);
                foreach (GameObject g in tree) foreach (Component c in g.components.ToArray()) Retire(c);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                else if (go.sceneData != null) go.sceneData.roots.Remove(go);
                foreach (GameObject g in tree) g.destroyed = true;
            }
            else if (comp is Transform) Debug.LogError("Can't destroy Transform component of '" + comp.name + "'.");
            else if (comp != null) { Retire(comp); comp.gameObject.components.Remove(comp); }
            else target.destroyed = true;
        }

        static void Retire(Component c)
        {
            var b = c as MonoBehaviour;
            if (b != null)
            {
                Sleep(b);
                CancelInvokes(b, null);
                if (b.awoken) CallMagic(b, "OnDestroy");
            }
            c.destroyed = true;
        }

        // ---- scenes ----

        internal static SceneData ActiveScene()
        {
            if (SceneManager.active == null || !SceneManager.active.loaded)
            {
                SceneManager.active = SceneManager.loaded.Count > 0 ? SceneManager.loaded[0] : null;
                if (SceneManager.active == null)
                {
                    SceneManager.active = new SceneData { name = "" };
                    SceneManager.loaded.Add(SceneManager.active);
                }
            }
            return SceneManager.active;
        }

        internal static SceneData SceneForNew() { return building ?? ActiveScene(); }

        internal static void KeepOnLoad(Object target)
        {
            // A child object takes its whole root hierarchy into DontDestroyOnLoad here without
            // any message. Unity logs a warning that DontDestroyOnLoad works only for root
            // GameObjects.
            var go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (go == null) return;
            Transform root = go.transform;
            while (root.parent != null) root = root.parent;
            SceneData s = root.gameObject.sceneData;
            if (s == null || s == SceneManager.dontDestroyOnLoad) return;
            s.roots.Remove(root.gameObject);
            root.gameObject.sceneData = SceneManager.dontDestroyOnLoad;
            SceneManager.dontDestroyOnLoad.roots.Add(root.gameObject);
        }

        internal static AsyncOperation QueueLoad(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Action build;
            if (!sceneBuilders.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                op.isDone = true;
                return op;
            }
            sceneOps.Add(() =>
            {
                if (mode == LoadSceneMode.Single)
                    foreach (SceneData old in SceneManager.loaded.ToArray()) Unload(old);
                var s = new SceneData { name = name };
                SceneManager.loaded.Add(s);
                if (mode == LoadSceneMode.Single) SceneManager.active = s;
                Build(s, build);
                op.progress = 1f;
                op.isDone = true;
            });
            return op;
        }

        internal static AsyncOperation QueueUnload(string name)
        {
            var op = new AsyncOperation();
            sceneOps.Add(() =>
            {
                SceneData s = SceneManager.GetSceneByName(name).data;
                if (s == null) Debug.LogError("Scene to unload is invalid: " + name);
                else Unload(s);
                op.progress = 1f;
                op.isDone = true;
            });
            return op;
        }

        static void Unload(SceneData s)
        {
            foreach (GameObject root in s.roots.ToArray()) DestroyNow(root);
            s.loaded = false;
            SceneManager.loaded.Remove(s);
        }

        // Runs a scene builder with Awake/OnEnable deferred, wires the fields of everything it added, then wakes it in order.
        static void Build(SceneData s, Action build)
        {
            building = s;
            deferred = new List<Component>();
            toWire = new List<Component>();
            Action complete;
            sceneCompleters.TryGetValue(s.name, out complete);
            int i = 0;
            foreach (Action step in new[] { build, complete })
            {
                if (step == null) continue;
                try { step(); }
                catch (Exception e) { Debug.LogException(e); }
                for (; i < toWire.Count; i++)
                    if (!toWire[i].destroyed) WireFields(toWire[i], toWire[i].GetType(), toWire[i].gameObject, 0);
            }
            var added = deferred;
            deferred = toWire = null;
            building = null;
            foreach (Component c in added)
            {
                var b = c as MonoBehaviour;
                if (b != null && !b.destroyed && Live(b.gameObject)) Wake(b);
            }
        }

        // Objects in the loaded scenes and DontDestroyOnLoad, parents before children.
        internal static IEnumerable<GameObject> AllObjects(bool activeOnly)
        {
            var scenes = new List<SceneData>(SceneManager.loaded);
            scenes.Add(SceneManager.dontDestroyOnLoad);
            foreach (SceneData s in scenes)
                foreach (GameObject root in s.roots.ToArray())
                    foreach (GameObject go in Tree(root))
                        if (!activeOnly || go.activeInHierarchy) yield return go;
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in AllObjects(true))
            {
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
            }
        }

        // ---- serialized fields ----

        static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(AllInstance)) yield return f;
        }

        static bool IsPlainSerializable(Type t)
        {
            return t.IsClass && !t.IsAbstract && t.IsSerializable && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly && t.GetConstructor(Type.EmptyTypes) != null;
        }

        // Fills null serialized fields as a scene would leave them: see DESIGN.md.
        internal static void WireFields(object target, Type type, GameObject owner, int depth)
        {
            foreach (FieldInfo f in Fields(type))
            {
                if (!IsSerialized(f)) continue;
                // A reference the inspector can't set stays null in a scene.
                if (typeof(Object).IsAssignableFrom(f.FieldType) && f.IsDefined(typeof(HideInInspector), true)) continue;
                object v = f.GetValue(target);
                if (v == null)
                {
                    v = NewValue(f.FieldType, f.Name, owner, depth);
                    if (v == null) continue;
                    f.SetValue(target, v);
                }
                if (depth < 7 && IsPlainSerializable(v.GetType())) WireFields(v, v.GetType(), owner, depth + 1);
            }
        }

        static object NewValue(Type t, string name, GameObject owner, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (t.IsAbstract || t.IsInterface) return null;
            if (!typeof(Object).IsAssignableFrom(t)) return depth < 7 && IsPlainSerializable(t) ? Activator.CreateInstance(t) : null;
            // Unity leaves an unassigned reference field null. Here a null component or GameObject
            // field gets a game-type component found in the scene, or else a new child object
            // named after the field, up to five levels of such children.
            if (typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject))
            {
                if (owner == null) return null;
                if (t != typeof(GameObject) && t.Assembly != typeof(Object).Assembly)
                {
                    Component found = FindInScene(t, owner);
                    if (found != null) return found;
                }
                if (owner.wiredDepth >= 5) return null;
                var child = new GameObject(null, name);
                child.wiredDepth = owner.wiredDepth + 1;
                child.transform.SetParent(owner.transform, false);
                return t == typeof(GameObject) ? (object)child : AddComponent(child, t);
            }
            // Any other asset type, such as a ScriptableObject, gets a blank instance here, where
            // Unity would leave the field null.
            return Blank(t, name);
        }

        static Component FindInScene(Type t, GameObject owner)
        {
            SceneData s = owner.RootScene;
            var roots = new List<GameObject>();
            if (s != null) roots.AddRange(s.roots);
            else { Transform r = owner.transform; while (r.parent != null) r = r.parent; roots.Add(r.gameObject); }
            foreach (GameObject root in roots)
                foreach (GameObject go in Tree(root))
                    foreach (Component c in go.components)
                        if (t.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        // A blank asset of a type: a prefab GameObject (with the component if a Component type is asked), a ScriptableObject, or a new instance.
        internal static Object Blank(Type t, string name)
        {
            if (t == typeof(GameObject) || t == typeof(Object)) return CreatePrefab(name);
            if (typeof(Component).IsAssignableFrom(t)) return t.IsAbstract ? null : AddComponent(CreatePrefab(name), t);
            if (typeof(ScriptableObject).IsAssignableFrom(t)) { var so = ScriptableObject.CreateInstance(t); so.name = name; return so; }
            ConstructorInfo ctor = t.GetConstructor(Type.EmptyTypes);
            if (t.IsAbstract || ctor == null) return null;
            var o = (Object)ctor.Invoke(null);
            o.name = name;
            return o;
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, bool placed, Vector3 position, Quaternion rotation)
        {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (source == null) return original.Copy();
            var map = new Dictionary<object, object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CopyTree(source, null, map, pairs);
            copy.name = source.name + "(Clone)";
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            if (deferred != null) foreach (var p in pairs) deferred.Add(p.Value);
            if (placed) { copy.transform.position = position; copy.transform.rotation = rotation; }
            else if (worldPositionStays) { copy.transform.position = source.transform.position; copy.transform.rotation = source.transform.rotation; }
            var tree = Tree(copy);
            var before = LiveStates(tree);
            if (parent != null) copy.transform.SetParent(parent, placed || worldPositionStays);
            else
            {
                copy.sceneData = SceneForNew();
                copy.sceneData.roots.Add(copy);
                Transition(tree, before);
            }
            object result;
            map.TryGetValue(original, out result);
            return (Object)result;
        }

        static GameObject CopyTree(GameObject source, Transform cloneParent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(null, source.name);
            go.layer = source.layer;
            go.tag = source.tag;
            go.active = source.active;
            go.transform.CopyFrom(source.transform, cloneParent);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = go;
                go.components.Add(n);
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform child in source.transform.children) CopyTree(child.gameObject, go.transform, map, pairs);
            return go;
        }

        // Engine components keep all their state; game components their serialized fields, as Unity's serializer copies them.
        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            bool engineType = from.GetType().Assembly == typeof(Object).Assembly;
            foreach (FieldInfo f in Fields(from.GetType()))
                if (!f.IsStatic && !f.IsLiteral && (engineType || IsSerialized(f)))
                    f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
            var b = from as Behaviour;
            if (b != null) ((Behaviour)to).isEnabled = b.isEnabled;
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            object mapped;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            Type t = v.GetType();
            var call = v as Delegate;
            // A delegate field is carried over here, rebound to the copy when its target is in the
            // clone. Unity's serializer does not serialize delegates, so its Instantiate leaves
            // such a field of a game component as the copy's constructor set it.
            if (call != null) return call.Target != null && map.TryGetValue(call.Target, out mapped) ? Delegate.CreateDelegate(t, mapped, call.Method) : v;
            if (t.IsValueType || v is string || depth > 7) return v;
            var array = v as Array;
            if (array != null)
            {
                var a = (Array)array.Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return a;
            }
            if (t.GetConstructor(Type.EmptyTypes) == null) return v;
            var dict = v as IDictionary;
            if (dict != null)
            {
                // A dictionary field is copied here entry by entry. Unity's serializer does not
                // serialize dictionaries, so its copy holds what the constructor set.
                var d = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dict) d[e.Key] = CopyValue(e.Value, map, depth + 1);
                return d;
            }
            var list = v as IList;
            if (list != null)
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (object x in list) l.Add(CopyValue(x, map, depth + 1));
                return l;
            }
            // A class Unity can't serialize is shared by reference between the original and the
            // copy here. Unity leaves such a field as the copy's constructor set it.
            if (!IsPlainSerializable(t)) return v;
            object n = Activator.CreateInstance(t);
            foreach (FieldInfo f in Fields(t))
                if (IsSerialized(f)) f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
            return n;
        }
    }
}
