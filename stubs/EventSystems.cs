// Stand-in for Unity's mouse input, EventSystem and UnityEvents. There is no mouse: the host names the object
// under the pointer (EventSystem.Hover/Leave/Press/Release) and the pointer events go to it.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Only the pointer calls below exist: UI objects never receive OnDrag, and non-UI objects
    /// never receive OnMouseUp or OnMouseOver, both of which Unity sends.
    /// </summary>
    public static class Input
    {
        internal static bool s_released, s_upThisFrame;

        public static Vector3 mousePosition { get; internal set; }

        /// <summary>True in the frame after a release.</summary>
        public static bool GetMouseButtonUp(int button) => button == 0 && s_upThisFrame;
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public class PointerEventData
    {
        public enum InputButton { Left, Right, Middle }

        public PointerEventData(EventSystem eventSystem) { }

        public Vector2 position;
        public InputButton button;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem
    {
        internal static GameObject s_over, s_pressed;

        /// <summary>
        /// Always null, unlike Unity, which returns the active EventSystem.
        /// </summary>
        public static EventSystem current => null;

        public static void Hover(GameObject go)
        {
            Point(go);
            // Only the nearest enter handler is called; Unity also sends enter to the parents of
            // the new object.
            if (IsUI(go)) Execute<IPointerEnterHandler>(go, h => h.OnPointerEnter(Data()));
            else Message(go, "OnMouseEnter");
        }

        public static void Leave(GameObject go)
        {
            if (IsUI(go)) Execute<IPointerExitHandler>(go, h => h.OnPointerExit(Data()));
            else Message(go, "OnMouseExit");
            s_over = null;
        }

        public static void Press(GameObject go)
        {
            Point(go);
            s_pressed = go;
            if (IsUI(go)) Execute<IPointerDownHandler>(go, h => h.OnPointerDown(Data()));
            else Message(go, "OnMouseDown");
        }

        /// <summary>Releases the pressed button over go: up to the pressed object, a click when it is the same one.</summary>
        public static void Release(GameObject go)
        {
            var pressed = s_pressed;
            Point(go);
            s_pressed = null;
            Input.s_released = true;
            if (pressed == null) return;
            if (!IsUI(pressed))
            {
                if (pressed == go) Message(pressed, "OnMouseUpAsButton");
                return;
            }
            Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(Data()));
            if (Handler<IPointerClickHandler>(pressed) == Handler<IPointerClickHandler>(go))
                Execute<IPointerClickHandler>(pressed, h => h.OnPointerClick(Data()));
        }

        internal static void BeforeUpdate()
        {
            Input.s_upThisFrame = Input.s_released;
            Input.s_released = false;
            if (s_pressed != null && !IsUI(s_pressed)) Message(s_pressed, "OnMouseDrag");
        }

        static void Point(GameObject go)
        {
            s_over = go;
            var camera = Camera.main;
            Input.mousePosition = go.transform.position - (camera != null ? camera.transform.position : Vector3.zero);
        }

        /// <summary>
        /// The transform type alone decides this; Unity needs a raycast hit, on a Graphic for UI
        /// events or on a Collider for OnMouse messages.
        /// </summary>
        static bool IsUI(GameObject go) => go.transform is RectTransform;

        static PointerEventData Data() => new PointerEventData(current) { position = Input.mousePosition };

        static void Message(GameObject go, string name)
        {
            foreach (var b in go.GetComponents<MonoBehaviour>()) Engine.Send(b, name);
        }

        // The object itself if it has a handler of that kind, else its nearest parent that has one.
        static GameObject Handler<T>(GameObject go)
        {
            for (var t = go?.transform; t != null; t = t.parent)
                if (t.GetComponent<T>() != null) return t.gameObject;
            return null;
        }

        static void Execute<T>(GameObject go, System.Action<T> call)
        {
            var target = Handler<T>(go);
            if (target == null || !target.activeInHierarchy) return;
            foreach (var handler in target.GetComponents<T>()) call(handler);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        internal readonly System.Collections.Generic.List<(Object target, string method)> m_persistent = new System.Collections.Generic.List<(Object, string)>();
        UnityAction m_calls;

        public void AddListener(UnityAction call) => m_calls += call;

        /// <summary>The listeners wired in a layout first, then those added at run time.</summary>
        public void Invoke()
        {
            foreach (var (target, method) in m_persistent.ToArray())
                if (target != null) Engine.Send(target, method);
            m_calls?.Invoke();
        }
    }
}
