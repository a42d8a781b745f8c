// 替身：Unity 引擎场景对象（Object、GameObject、Component、Transform、MonoBehaviour 等）的替身，
// 只含本项目调用的成员，行为仿照 Unity。帧循环见 SceneLoop.cs。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Destroyed objects still compare as non-null here, unlike Unity, whose == and bool checks
    /// treat a destroyed object as null.
    /// </summary>
    public class Object
    {
        public string name { get; set; }

        //销毁在本帧结束时生效
        public static void Destroy(Object obj)
        {
            SceneLoop.destroyList.Add(obj);
        }

        public static GameObject Instantiate(GameObject original)
        {
            return Instantiate(original, original.transform.localPosition, original.transform.localRotation);
        }

        //复制整棵物体树：组件复制公开字段，指向树内物体或组件的引用改指复制品中的对应者
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<(Component source, Component copy)> pairs = new List<(Component, Component)>();
            GameObject clone = CloneTree(original, map, pairs);
            clone.name = original.name + "(Clone)";
            foreach ((Component source, Component copy) in pairs)
            {
                // Only public fields are copied, and arrays or lists are shared with the original,
                // unlike Unity, which also copies private serialized fields and gives the clone
                // its own collections.
                foreach (FieldInfo field in copy.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    object value = field.GetValue(source);
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) value = mapped;
                    field.SetValue(copy, value);
                }
            }
            clone.transform.localPosition = position;
            clone.transform.localRotation = rotation;
            foreach ((Component source, Component copy) in pairs)
            {
                if (copy is MonoBehaviour mb && mb.gameObject.activeInHierarchy) SceneLoop.Send(mb, "Awake");
            }
            return clone;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject clone = new GameObject(source.name);
            clone.tag = source.tag;
            clone.SetActive(source.activeSelf);
            map[source] = clone;
            foreach (Component c in source.components)
            {
                Component copy = clone.transform;
                if (!(c is Transform))
                {
                    copy = (Component)Activator.CreateInstance(c.GetType());
                    copy.gameObject = clone;
                    clone.components.Add(copy);
                }
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, map, pairs).transform.SetParent(clone.transform, false);
            }
            return clone;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool destroyed;
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when a tag that is not
        /// defined is assigned.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            SceneLoop.roots.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Activating an object here sends no Awake, unlike Unity, which sends Awake to scripts on
        /// an inactive object when it first becomes active.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t) return t;
            }
            return default(T);
        }

        //加入组件；物体显示时立即调用 Awake
        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy) SceneLoop.Send(mb, "Awake");
            return c;
        }

        //自身及显示中的子孙物体上的组件
        public T[] GetComponentsInChildren<T>()
        {
            List<T> list = new List<T>();
            CollectComponents(this, list);
            return list.ToArray();
        }

        internal static void CollectComponents<T>(GameObject obj, List<T> list)
        {
            foreach (Component c in obj.components)
            {
                if (c is T t) list.Add(t);
            }
            foreach (Transform child in obj.transform.children)
            {
                if (child.gameObject.activeSelf) CollectComponents(child.gameObject, list);
            }
        }

        //只找显示中的物体
        public static GameObject Find(string name)
        {
            foreach (Transform t in SceneLoop.Showing<Transform>())
            {
                if (t.gameObject.name == name) return t.gameObject;
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public string tag
        {
            get { return gameObject.tag; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion localRotation = Quaternion.identity;
        internal List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        //位置为父级链上 localPosition 之和
        internal Vector3 SumPosition()
        {
            if (parent == null) return localPosition;
            return parent.SumPosition() + localPosition;
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 position = SumPosition();
            if (parent != null) parent.children.Remove(this);
            else SceneLoop.roots.Remove(gameObject);
            parent = newParent;
            if (parent != null) parent.children.Add(this);
            else SceneLoop.roots.Add(gameObject);
            if (worldPositionStays) localPosition = parent == null ? position : position - parent.SumPosition();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            SceneLoop.StartCoroutine(this, routine);
        }
    }

    //盒子为 RectTransform 的 sizeDelta 乘 localScale，碰撞检查见 SceneLoop
    public class Collider2D : Component
    {
    }

    //没有动画资源，只记下当前状态
    public class Animator : Component
    {
        internal string stateName;

        public void Play(string stateName)
        {
            this.stateName = stateName;
        }
    }

    //没有声音设备，只记下是否在播放
    public class AudioSource : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Sprite : Object
    {
    }

    public class AnimationClip : Object
    {
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }
}
