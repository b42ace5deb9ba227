// Stand-in of Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform); the workings are in StandIn.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal string m_Name = "";
        internal bool m_Destroyed;

        public string name { get { return GetName(); } set { SetName(value); } }

        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public override bool Equals(object other)
        {
            if (other == null) return IsNull(this);
            return other is Object o && this == o;
        }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        internal static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj) { StandIn.ScheduleDestroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { StandIn.ScheduleDestroy(obj, t); }
        // There is one scene: nothing to keep across loads.
        public static void DontDestroyOnLoad(Object target) { }

        public static Object Instantiate(Object original) { return StandIn.Clone(original, null); }
        public static Object Instantiate(Object original, Transform parent) { return StandIn.Clone(original, parent); }
        public static T Instantiate<T>(T original) where T : Object { return (T)StandIn.Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)StandIn.Clone(original, parent); }
    }

    public sealed class GameObject : Object
    {
        internal readonly Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        // Root of a prefab asset (Resources.Load, asset bundles): never active, its scripts never wake.
        internal bool m_Template;

        /// <summary>
        /// The constructor is internal here, while Unity's is public, and the new object is left
        /// off the scene's roots; StandIn.NewObject and Clone attach it, whereas Unity's new
        /// GameObject(name) goes straight into the active scene.
        /// </summary>
        internal GameObject(string name)
        {
            m_Name = name ?? "";
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf) return false;
                Transform p = m_Transform.m_Parent;
                return p != null ? p.m_GameObject.activeInHierarchy : !m_Template && !m_Destroyed;
            }
        }

        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            StandIn.Sync(this);
        }

        public T AddComponent<T>() where T : Component
        {
            T c = (T)StandIn.AddComponentRaw(this, typeof(T));
            StandIn.Sync(this);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T t && !c.m_Destroyed) return t;
            return default(T);
        }

        // Called on an inactive object, the search takes in its inactive children: the scripts read
        // the label of a button they have just hidden (DlgItems_WhatToDo) and rely on finding it.
        public T GetComponentInChildren<T>()
        {
            foreach (GameObject go in StandIn.Subtree(this, !activeInHierarchy))
            {
                T t = go.GetComponent<T>();
                if (t != null) return t;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> list = new List<T>();
            foreach (GameObject go in StandIn.Subtree(this, false))
                foreach (Component c in go.m_Components)
                    if (c is T t && !c.m_Destroyed) list.Add(t);
            return list.ToArray();
        }

        public void SendMessage(string methodName) { StandIn.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { StandIn.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { StandIn.SendMessage(this, methodName, null, false, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { StandIn.SendMessage(this, methodName, value, true, options); }

        // An active object named exactly name (dialogs are named "Dlg/DlgX"), else the '/'-separated path from a root.
        public static GameObject Find(string name) { return StandIn.Find(name); }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject == null ? null : m_GameObject.m_Transform; } }

        internal override string GetName() { return m_GameObject == null ? m_Name : m_GameObject.name; }
        internal override void SetName(string value) { if (m_GameObject == null) m_Name = value; else m_GameObject.name = value; }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }

        public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject != null) StandIn.Sync(m_GameObject);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;   // Awake was called
        internal bool m_On;       // OnEnable was called and OnDisable not since
        internal bool m_Started;  // Start was called
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) { return StandIn.StartCoroutine(this, routine); }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null || routine.m_Owner != this) return;
            routine.m_Stopped = true;
            m_Coroutines.Remove(routine);
        }

        public void StopAllCoroutines() { StandIn.StopCoroutines(this); }

        public void Invoke(string methodName, float time) { StandIn.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { StandIn.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { StandIn.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { StandIn.CancelInvoke(this, methodName); }
    }

    // Positions are plain state: position adds the local positions up through the parents (scaled by
    // the parents' scale, no rotation); re-parenting keeps the local values.
    public class Transform : Component, System.Collections.IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Quaternion m_Rotation;

        public int childCount { get { return m_Children.Count; } }
        public Transform parent { get { return m_Parent; } set { StandIn.SetParent(this, value); } }
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
        /// throws a UnityException.
        /// </summary>
        public Transform GetChild(int index) { return m_Children[index]; }
        // The children at the time of the call, so a loop may destroy them.
        public System.Collections.IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

        // '/'-separated names of children, inactive ones included.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.m_Children)
                    if (c.m_GameObject.m_Name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        /// <summary>
        /// The scale is the component-wise product of the local scales up the parents, so rotation
        /// is ignored: local (2,1,1) under a parent of (3,3,3) gives (6,3,3). In Unity a rotated
        /// parent mixes the axes.
        /// </summary>
        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = m_LocalScale;
                for (Transform p = m_Parent; p != null; p = p.m_Parent)
                    s = new Vector3(s.x * p.m_LocalScale.x, s.y * p.m_LocalScale.y, s.z * p.m_LocalScale.z);
                return s;
            }
        }

        public Vector3 position
        {
            get
            {
                if (m_Parent == null) return m_LocalPosition;
                Vector3 s = m_Parent.lossyScale;
                return m_Parent.position + new Vector3(m_LocalPosition.x * s.x, m_LocalPosition.y * s.y, m_LocalPosition.z * s.z);
            }
            set
            {
                if (m_Parent == null) { m_LocalPosition = value; return; }
                Vector3 s = m_Parent.lossyScale, d = value - m_Parent.position;
                m_LocalPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }

        /// <summary>
        /// The rotation is stored on this transform alone here. A parent's rotation neither adds to
        /// it nor turns the children, unlike Unity, where rotation is the world rotation built from
        /// the parents.
        /// </summary>
        public Quaternion rotation { get { return m_Rotation; } set { m_Rotation = value; } }

        // Adds the angles (degrees) to the Euler angles (RotationBall).
        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            // Unity turns the rotation in local space by a quaternion product instead. That agrees
            // with adding Euler angles only when a single axis turns.
            m_Rotation.eulerAngles = m_Rotation.eulerAngles + new Vector3(xAngle, yAngle, zAngle);
        }
    }
}
