// Stand-in for Unity's UI (UnityEngine.UI): graphics keep their state, and the canvas rebuild in Engine.RunFrame
// calls OnPopulateMesh on changed ones; TextGenerator lays text out in fixed square cells of fontSize.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public bool overrideSorting;
        public int sortingOrder;
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public struct TextGenerationSettings
    {
        public int fontSize;
        public bool resizeTextForBestFit;
        public Vector2 generationExtents;
    }

    public class TextGenerator
    {
        readonly List<UIVertex> m_verts = new List<UIVertex>();

        public int characterCountVisible { get; private set; }
        public int lineCount { get; private set; }
        public IList<UIVertex> verts => m_verts;

        /// <summary>
        /// Each character takes a fontSize square: floor(width / fontSize) to a line, floor(height / fontSize)
        /// lines fit; "\n" ends a line. Four verts for each character that fits.
        /// </summary>
        public void PopulateWithErrors(string str, TextGenerationSettings settings, GameObject context)
        {
            m_verts.Clear();
            // settings.resizeTextForBestFit is ignored, so text never shrinks to fit. Unity's
            // generator picks a size between the min and max sizes when best fit is on.
            int size = System.Math.Max(1, settings.fontSize);
            var extents = settings.generationExtents;
            int perLine = (int)(extents.x / size), lines = (int)(extents.y / size);
            int line = 0, column = 0;
            characterCountVisible = lineCount = 0;
            foreach (var ch in str ?? "")
            {
                if (ch != '\n' && column >= perLine) { line++; column = 0; }
                if (line >= lines || perLine == 0) break;
                float x = -extents.x / 2 + column * size, y = extents.y / 2 - line * size;
                foreach (var (dx, dy) in new[] { (0, 0), (size, 0), (size, -size), (0, -size) })
                    m_verts.Add(new UIVertex { position = new Vector3(x + dx, y + dy) });
                characterCountVisible++;
                lineCount = line + 1;
                if (ch == '\n') { line++; column = 0; }
                else column++;
            }
        }
    }

    public struct UIVertex
    {
        public Vector3 position;
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<UIVertex> m_verts = new List<UIVertex>();
        public void Clear() => m_verts.Clear();
        public void AddUIVertexQuad(UIVertex[] verts) => m_verts.AddRange(verts);
    }

    public class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        internal bool m_dirty = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => transform as RectTransform;
        /// <summary>
        /// Both are fixed here: there is always 1 pixel per unit and points are never snapped.
        /// Unity derives the first from the canvas and snaps points on pixel-perfect canvases.
        /// </summary>
        public float pixelsPerUnit => 1;

        public Vector2 PixelAdjustPoint(Vector2 point) => point;

        /// <summary>
        /// The base mesh here is empty, whereas Unity's Graphic fills its rect with one quad of its
        /// color.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper toFill) => toFill.Clear();

        internal void Rebuild()
        {
            m_dirty = false;
            OnPopulateMesh(new VertexHelper());
        }

        void OnEnable() => m_dirty = true;
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Font m_Font = Font.Default;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] bool m_BestFit;
        [SerializeField] int m_MinSize = 10;
        [SerializeField] int m_MaxSize = 40;
        protected bool m_DisableFontTextureRebuiltCallback;
        TextGenerator m_generator;

        public virtual string text
        {
            get => m_Text;
            set { m_Text = value ?? ""; m_dirty = true; }
        }

        public Font font => m_Font;
        public int fontSize { get => m_FontSize; set { m_FontSize = value; m_dirty = true; } }
        public bool resizeTextForBestFit { get => m_BestFit; set { m_BestFit = value; m_dirty = true; } }
        public int resizeTextMinSize { get => m_MinSize; set => m_MinSize = value; }
        public int resizeTextMaxSize { get => m_MaxSize; set => m_MaxSize = value; }
        public TextGenerator cachedTextGenerator => m_generator ??= new TextGenerator();

        public TextGenerationSettings GetGenerationSettings(Vector2 extents) =>
            new TextGenerationSettings { fontSize = m_FontSize, resizeTextForBestFit = m_BestFit, generationExtents = extents };
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public class Slider : MonoBehaviour
    {
        /// <summary>
        /// This value is a plain field, so it is never clamped. Unity's Slider.value clamps to the
        /// slider's min and max and fires onValueChanged.
        /// </summary>
        public float value;
        public float maxValue = 1;
    }

    public class Button : MonoBehaviour, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => m_OnClick;

        /// <summary>
        /// Every click invokes onClick here. Unity's Button ignores clicks other than the left
        /// button and clicks while it is inactive or not interactable.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) => m_OnClick.Invoke();
    }

    public class GraphicRaycaster : MonoBehaviour
    {
        /// <summary>The object the host names under the pointer, if any.</summary>
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            if (EventSystem.s_over != null && EventSystem.s_over.activeInHierarchy)
                resultAppendList.Add(new RaycastResult { gameObject = EventSystem.s_over });
        }
    }
}
