// A stand-in for the Unity engine, which cannot be had here: the part of the engine that loads a
// scene and runs its frames, driven by the start and the tests. Not Unity's code.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host: the scene's objects and its frame loop. Each frame: Start of new scripts, bodies
    /// moved, trigger messages, Update, coroutines, then the deferred Destroys.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
        internal static string pendingScene;
        private static readonly List<(MonoBehaviour owner, IEnumerator routine, float resumeAt)> coroutines =
            new List<(MonoBehaviour, IEnumerator, float)>();
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        private static float time;
        private static bool loading;

        public static string SceneName { get; private set; }

        /// <summary>
        /// Takes every object out of the old scene, then builds the new one; as when a scene file is
        /// read, Awake runs once all of it is there.
        /// </summary>
        public static void LoadScene(string name, System.Action build = null)
        {
            roots.ToList().ForEach(Remove);
            coroutines.Clear();
            touching.Clear();
            destroyQueue.Clear();
            pendingScene = null;
            SceneName = name;
            loading = true;
            build?.Invoke();
            loading = false;
            roots.ToList().ForEach(Awaken);
        }

        /// <summary>An object kept out of the scene, to be copied by Instantiate.</summary>
        public static GameObject Prefab(string name)
        {
            GameObject prefab = new GameObject(name);
            roots.Remove(prefab);
            return prefab;
        }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            time += deltaTime;
            List<MonoBehaviour> scripts = SceneComponents<MonoBehaviour>();
            foreach (MonoBehaviour script in scripts.Where(s => !s.started))
            {
                script.started = true;
                Send(script, "Start");
            }

            foreach (Rigidbody2D body in SceneComponents<Rigidbody2D>())
            {
                body.transform.position += (Vector3)(body.linearVelocity * deltaTime);
                body.linearVelocity *= 1f / (1f + deltaTime * body.linearDamping);
            }

            Triggers();
            foreach (MonoBehaviour script in scripts.Where(Alive)) Send(script, "Update");

            foreach (var c in coroutines.Where(c => c.resumeAt <= time + 0.0001f).ToList())
            {
                coroutines.Remove(c);
                if (Alive(c.owner)) Step(c.owner, c.routine);
            }

            destroyQueue.ForEach(Remove);
            destroyQueue.Clear();
            if (pendingScene != null) LoadScene(pendingScene);
            InputSystem.Keyboard.current.eKey.wasPressedThisFrame = false;
        }

        internal static void Step(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                coroutines.Add((owner, routine, time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0f)));
            }
        }

        /// <summary>Exit when two colliders part, then Enter on the first frame they overlap (one of them a trigger) and Stay after.</summary>
        private static void Triggers()
        {
            List<Collider2D> colliders = SceneComponents<Collider2D>();
            var overlapping = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.bounds.Intersects(b.bounds))
                    {
                        overlapping.Add((a, b));
                    }
                }
            }

            foreach (var pair in touching.Where(p => !overlapping.Contains(p) && Alive(p.Item1) && Alive(p.Item2)))
            {
                SendPair(pair, "OnTriggerExit2D");
            }
            foreach (var pair in overlapping) SendPair(pair, touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            touching = overlapping;
        }

        private static void SendPair((Collider2D a, Collider2D b) pair, string message)
        {
            foreach (MonoBehaviour script in pair.a.GetComponents<MonoBehaviour>()) Send(script, message, pair.b);
            foreach (MonoBehaviour script in pair.b.GetComponents<MonoBehaviour>()) Send(script, message, pair.a);
        }

        /// <summary>Calls a script's message method by name; an exception is logged and the frame goes on.</summary>
        private static void Send(MonoBehaviour script, string message, params object[] args)
        {
            MethodInfo method = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(script, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        private static bool Alive(Component component) => component != null && component.gameObject.activeInHierarchy;

        /// <summary>Awake on the active scripts of an active scene object and its children that have not had it.</summary>
        internal static void Awaken(GameObject obj)
        {
            GameObject root = obj;
            while (root.transform.parent != null) root = root.transform.parent.gameObject;
            if (loading || !roots.Contains(root) || !obj.activeInHierarchy) return;
            foreach (MonoBehaviour script in Active(obj).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
            {
                if (script.awoken) continue;
                script.awoken = true;
                Send(script, "Awake");
            }
        }

        /// <summary>The active objects of the scene, depth first.</summary>
        public static IEnumerable<GameObject> SceneObjects() => roots.ToList().SelectMany(Active);

        internal static List<T> SceneComponents<T>() => SceneObjects().SelectMany(g => g.components).OfType<T>().ToList();

        private static IEnumerable<GameObject> Active(GameObject obj) => obj.activeSelf
            ? new[] { obj }.Concat(obj.transform.children.ToList().SelectMany(t => Active(t.gameObject)))
            : Enumerable.Empty<GameObject>();

        private static void Remove(GameObject obj)
        {
            if (obj.transform.parent == null) roots.Remove(obj); else obj.transform.parent.children.Remove(obj.transform);
            MarkDestroyed(obj);
        }

        private static void MarkDestroyed(GameObject obj)
        {
            obj.destroyed = true;
            obj.components.ForEach(c => c.destroyed = true);
            obj.transform.children.ForEach(t => MarkDestroyed(t.gameObject));
        }

        /// <summary>
        /// Copies an object with its children and components; references inside the copy point at
        /// the copy.
        /// </summary>
        internal static GameObject Copy(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = Clone(original, map);
            copy.name = original.name + "(Clone)";
            foreach (Component component in map.Values.OfType<Component>())
            {
                for (System.Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(component) is Object value && map.TryGetValue(value, out Object mapped)) field.SetValue(component, mapped);
                    }
                }
            }
            return copy;
        }

        private static GameObject Clone(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.rotation = original.transform.rotation;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component component in original.components.Where(c => !(c is Transform)))
            {
                Component clone = (Component)component.Copy();
                clone.gameObject = copy;
                if (clone is MonoBehaviour script) script.awoken = script.started = false;
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (Transform child in original.transform.children)
            {
                Clone(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }
    }
}
