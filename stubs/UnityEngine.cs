/*
 * Stand-in for the Unity engine (UnityEngine, UnityEngine.Events, UnityEngine.SceneManagement): the
 * engine and its renderer are not rebuilt. Game objects are plain objects that hold their
 * components, children and active state; Destroy releases them at once and a destroyed object
 * compares equal to null, as in Unity. Input and Time are fed by the host program, and a scene load
 * only raises the scene-load report. There is no layout engine, so no rectangle has a place on the
 * screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>Live game objects, in creation order.</summary>
        internal static readonly List<GameObject> Live = new();

        internal bool Destroyed;

        public string name { get; set; }

        public static void Destroy(Object target)
        {
            if (target is GameObject gameObject)
            {
                gameObject.transform.SetParent(null);
                gameObject.Release();
            }
            else if (target is Component component && target is not Transform)
            {
                component.gameObject.Remove(component);
            }
        }

        /// <summary>Scene loads destroy nothing here, so every object already outlives them.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>The objects of type T on active game objects, in creation order.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
            => Live.Where(g => g.activeInHierarchy).SelectMany(g => g.Components.Prepend<Object>(g)).OfType<T>().ToArray();

        public static bool operator ==(Object a, Object b)
        {
            bool aGone = a is null || a.Destroyed;
            bool bGone = b is null || b.Destroyed;
            return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new();

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Live.Add(this);
            foreach (Type type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                Attach((Component)Activator.CreateInstance(type));
            }
        }

        internal IEnumerable<Component> Components => _components;
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;
        public T AddComponent<T>() where T : Component, new() => Attach(new T());
        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        /// <summary>Depth first, on active objects only unless includeInactive.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return default;
            }
            T own = GetComponent<T>();
            if (own != null)
            {
                return own;
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                T found = transform.GetChild(i).gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        private T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            _components.Add(component);
            return component;
        }

        internal void Remove(Component component)
        {
            _components.Remove(component);
            component.Destroyed = true;
        }

        internal void Release()
        {
            Destroyed = true;
            Live.Remove(this);
            foreach (Component component in _components)
            {
                component.Destroyed = true;
            }
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                transform.GetChild(i).gameObject.Release();
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        private readonly List<Transform> _children = new();

        public Transform parent { get; private set; }
        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];

        /// <summary>
        /// worldPositionStays is ignored here, because no transform in this stub has a position to
        /// keep.
        /// </summary>
        public void SetParent(Transform value, bool worldPositionStays = true)
        {
            parent?._children.Remove(this);
            parent = value;
            value?._children.Add(this);
        }
    }

    /// <summary>Holds what the code sets; nothing is laid out.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchoredPosition { get; set; }
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
    }

    public static class RectTransformUtility
    {
        /// <summary>Always false: without a layout engine no rectangle covers a screen point.</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) => false;
    }

    public sealed class Camera : Behaviour
    {
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        internal void Resize(int newWidth, int newHeight)
        {
            width = newWidth;
            height = newHeight;
        }
    }

    public static class ImageConversion
    {
        private static readonly byte[] PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        /// <summary>Takes a PNG's size from its header; the pixels are not decoded, as nothing draws them.</summary>
        public static bool LoadImage(Texture2D texture, byte[] data)
        {
            // This stub accepts only a PNG header. Unity's LoadImage also decodes JPG data.
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(PngSignature))
            {
                return false;
            }
            int Read(int at) => (data[at] << 24) | (data[at + 1] << 16) | (data[at + 2] << 8) | data[at + 3];
            texture.Resize(Read(16), Read(20));
            return true;
        }
    }

    public enum SpriteMeshType
    {
        FullRect,
        Tight
    }

    public sealed class Sprite : Object
    {
        /// <summary>
        /// Every argument is dropped here, so the sprite keeps no texture, rect or border. Unity's
        /// sprite reports them through its texture, rect and border properties.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude,
            SpriteMeshType meshType, Vector4 border)
            => new Sprite();
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float x, y, width, height;
    }

    public struct Color
    {
        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public float r, g, b, a;

        public static Color white => new Color(1f, 1f, 1f);
        public static Color clear => new Color(0f, 0f, 0f, 0f);
    }

    public struct Vector2
    {
        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float x, y;

        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 one => new Vector2(1f, 1f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
    }

    public struct Vector4
    {
        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public float x, y, z, w;
    }

    public static class Mathf
    {
        public static bool Approximately(float a, float b)
            => Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);

        public static float MoveTowards(float current, float target, float maxDelta)
            => Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
    }

    /// <summary>Keys and mouse buttons, with the engine's numbering.</summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    /// <summary>Fed by the host program once a frame.</summary>
    public static class Input
    {
        private static HashSet<KeyCode> _keys = new();

        /// <summary>
        /// This stub always reports zero. Unity reports the cursor's position in screen pixels.
        /// </summary>
        public static Vector3 mousePosition => default;
        public static bool anyKeyDown => _keys.Count > 0;
        public static bool GetKey(KeyCode key) => _keys.Contains(key);
        /// <summary>
        /// GetKeyDown reads the same set as GetKey here, so a key that is fed on several frames
        /// counts as pressed on each of them, and anyKeyDown does the same. In Unity, GetKeyDown is
        /// true only on the frame the key goes down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => _keys.Contains(key);

        /// <summary>The keys held, and pressed, on this frame.</summary>
        public static void SetKeys(IEnumerable<KeyCode> keys) => _keys = new HashSet<KeyCode>(keys);
    }

    /// <summary>Fed by the host program once a frame.</summary>
    public static class Time
    {
        public static int frameCount { get; set; }
        public static float unscaledDeltaTime { get; set; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new();
        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void Invoke() => _listeners.ToList().ForEach(call => call());
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> _listeners = new();
        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
        public void Invoke(T0 arg0) => _listeners.ToList().ForEach(call => call(arg0));
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        /// <summary>
        /// This event is raised synchronously inside LoadScene, always with LoadSceneMode.Single.
        /// Unity raises it once the load completes, which is never earlier than the next frame.
        /// </summary>
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Loads nothing: reports the scene as loaded.</summary>
        public static void LoadScene(string sceneName)
            => sceneLoaded?.Invoke(new Scene { name = sceneName }, LoadSceneMode.Single);
    }
}
