// Stand-in for Unity: only the members that Better Trader and the example host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Only null counts as false in this stub; in Unity a destroyed object also tests false.
        /// </summary>
        public static implicit operator bool(Object obj) => obj is not null;

        /// <summary>
        /// Here destruction happens at once and only for GameObjects: the object is detached and
        /// its components get OnDestroy but stay in place. Unity also destroys components and
        /// defers destruction to the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                gameObject.transform.SetParent(null);
                gameObject.m_components.ForEach(component => component.Call("OnDestroy"));
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        public readonly Transform transform;
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            m_components.Add(component);
            if (activeInHierarchy) component.Wake();
            return component;
        }

        public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();

        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (activeInHierarchy) Wake();
        }

        // Components wake once, when their GameObject is first active in the hierarchy
        private void Wake()
        {
            m_components.ToList().ForEach(component => component.Wake());
            foreach (Transform child in transform)
                if (child.gameObject.activeSelf) child.gameObject.Wake();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        private bool m_awake;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal void Wake()
        {
            if (m_awake) return;
            m_awake = true;
            Call("Awake");
        }

        internal void Call(string method) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public class MonoBehaviour : Component { }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> m_children = new List<Transform>();
        public Vector3 position;
        public Transform parent { get; private set; }

        public void SetParent(Transform newParent)
        {
            parent?.m_children.Remove(this);
            parent = newParent;
            newParent?.m_children.Add(this);
        }

        public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public class Sprite : Object { }

    public class SerializeField : Attribute { }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory in this stub, while Unity's PlayerPrefs persist between runs.
        /// </summary>
        private static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue) => s_values.TryGetValue(key, out var value) ? (int) value : defaultValue;
        public static void SetInt(string key, int value) => s_values[key] = value;
        public static string GetString(string key, string defaultValue) => s_values.TryGetValue(key, out var value) ? (string) value : defaultValue;
        public static void SetString(string key, string value) => s_values[key] = value;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T>(T arg);

    public class UnityEvent
    {
        private UnityAction m_calls;
        public void AddListener(UnityAction call) => m_calls += call;
        public void Invoke() => m_calls?.Invoke();
    }

    public class UnityEvent<T>
    {
        private UnityAction<T> m_calls;
        public void AddListener(UnityAction<T> call) => m_calls += call;
        public void Invoke(T arg) => m_calls?.Invoke(arg);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Text : MonoBehaviour
    {
        public string text;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();

        // A user's click: nothing happens on a button that is hidden or not interactable
        public void Press()
        {
            if (interactable && gameObject.activeInHierarchy) onClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        private string m_text = "";
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        public bool isFocused { get; private set; }

        public string text
        {
            get => m_text;
            set
            {
                if (m_text == value) return;
                m_text = value;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>
        /// Focus is set at once in this stub, while Unity's InputField takes focus on its next
        /// update.
        /// </summary>
        public void ActivateInputField() => isFocused = interactable && gameObject.activeInHierarchy;
        public void DeactivateInputField() => isFocused = false;
    }
}
