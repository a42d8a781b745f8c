// 替身：代替 Unity 引擎的帧循环与场景管理，不是 Unity 的公开接口。
// RunFrame 按 Unity 的顺序跑一帧：Start、触发检查、Update、协程、本帧的销毁；Clear 清空场景，如同加载新场景。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class SceneLoop
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public double time;
        }

        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<Object> destroyList = new List<Object>();
        static List<Routine> routines = new List<Routine>();
        static List<Action> laterList = new List<Action>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int frameCount;
        static double gameTime;

        //跑一帧
        public static void RunFrame(float deltaTime)
        {
            frameCount++;
            gameTime += deltaTime;
            Time.deltaTime = deltaTime;
            List<Action> later = laterList;
            laterList = new List<Action>();
            foreach (Action action in later) action();
            //Start：Start 中新生成的物体也在本帧开始
            bool anyStarted = true;
            while (anyStarted)
            {
                anyStarted = false;
                foreach (MonoBehaviour mb in Showing<MonoBehaviour>())
                {
                    if (mb.started || !mb.gameObject.activeInHierarchy) continue;
                    mb.started = true;
                    anyStarted = true;
                    Send(mb, "Start");
                }
            }
            CheckTriggers();
            foreach (MonoBehaviour mb in Showing<MonoBehaviour>())
            {
                if (mb.started && mb.gameObject.activeInHierarchy) Send(mb, "Update");
            }
            foreach (Routine routine in routines.ToArray())
            {
                // Coroutines stop only when the owner's object is destroyed, unlike Unity, which
                // also stops them when that object is deactivated.
                if (routine.owner.gameObject.destroyed) routines.Remove(routine);
                else if (frameCount >= routine.frame && gameTime >= routine.time - 1E-06 && !Step(routine)) routines.Remove(routine);
            }
            List<Object> destroyNow = destroyList;
            destroyList = new List<Object>();
            foreach (Object obj in destroyNow)
            {
                if (obj is Component c) c.gameObject.components.Remove(c);
                else if (obj is GameObject go && !go.destroyed)
                {
                    go.transform.SetParent(null, false);
                    roots.Remove(go);
                    MarkDestroyed(go);
                }
            }
        }

        //清空场景
        public static void Clear()
        {
            foreach (GameObject go in roots) MarkDestroyed(go);
            roots.Clear();
            routines.Clear();
            laterList.Clear();
            touching.Clear();
            destroyList.Clear();
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        //下一帧开始时执行
        internal static void Later(Action action)
        {
            laterList.Add(action);
        }

        //场景中显示的物体上的组件，按树的顺序
        internal static List<T> Showing<T>()
        {
            List<T> list = new List<T>();
            foreach (GameObject root in roots.ToArray())
            {
                if (root.activeSelf) GameObject.CollectComponents(root, list);
            }
            return list;
        }

        //向脚本发送消息，私有方法也能收到
        internal static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            Type type = mb.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                messages[(type, message)] = method;
            }
            if (method != null) method.Invoke(mb, args.Length == 0 ? null : args);
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine routine = new Routine { owner = owner, body = body };
            if (Step(routine)) routines.Add(routine);
        }

        //协程走到下一个 yield；yield null 等到下一帧，WaitForSeconds 等到游戏时间过去
        static bool Step(Routine routine)
        {
            if (!routine.body.MoveNext()) return false;
            routine.frame = frameCount + 1;
            routine.time = routine.body.Current is WaitForSeconds wait ? gameTime + wait.seconds : 0;
            return true;
        }

        //两个显示中的碰撞体开始重叠时，双方都收到 OnTriggerEnter2D
        static void CheckTriggers()
        {
            List<Collider2D> colliders = Showing<Collider2D>();
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            List<(Collider2D, Collider2D)> enters = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i];
                    Collider2D b = colliders[j];
                    // Any two active colliders trigger here, unlike Unity, where a trigger needs a
                    // Rigidbody2D and an isTrigger collider. Only OnTriggerEnter2D is sent;
                    // OnTriggerStay2D and OnTriggerExit2D never are.
                    if (!Overlap(a, b)) continue;
                    now.Add((a, b));
                    now.Add((b, a));
                    if (!touching.Contains((a, b))) enters.Add((a, b));
                }
            }
            touching = now;
            foreach ((Collider2D a, Collider2D b) in enters)
            {
                SendTrigger(a, b);
                SendTrigger(b, a);
            }
        }

        static void SendTrigger(Collider2D self, Collider2D other)
        {
            foreach (Component c in self.gameObject.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.gameObject.activeInHierarchy) Send(mb, "OnTriggerEnter2D", other);
            }
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            Vector3 pa = a.transform.SumPosition();
            Vector3 pb = b.transform.SumPosition();
            Vector2 sa = Box(a.transform);
            Vector2 sb = Box(b.transform);
            return Math.Abs(pa.x - pb.x) < (sa.x + sb.x) / 2 && Math.Abs(pa.y - pb.y) < (sa.y + sb.y) / 2;
        }

        //sizeDelta 乘 localScale，按 z 角旋转后取外接的正盒子
        static Vector2 Box(Transform t)
        {
            Vector2 size = ((RectTransform)t).sizeDelta;
            float w = size.x * t.localScale.x;
            float h = size.y * t.localScale.y;
            double angle = t.localRotation.eulerAngles.z * Math.PI / 180;
            double cos = Math.Abs(Math.Cos(angle));
            double sin = Math.Abs(Math.Sin(angle));
            return new Vector2((float)(Math.Abs(w) * cos + Math.Abs(h) * sin), (float)(Math.Abs(w) * sin + Math.Abs(h) * cos));
        }
    }
}
