// Stand-ins for Spine (SkeletonGraphic only records the animation set on it), TextMesh Pro (TextMeshProUGUI
// keeps its text) and Visual Scripting's AddComponent extension.
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public string Name { get; internal set; }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
    }

    public class AnimationState
    {
        readonly System.Collections.Generic.Dictionary<int, TrackEntry> m_tracks = new System.Collections.Generic.Dictionary<int, TrackEntry>();

        /// <summary>
        /// The loop flag is ignored and any name is accepted. Spine looks the name up in the
        /// skeleton data and throws when it is not found.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) =>
            m_tracks[trackIndex] = new TrackEntry { Animation = new Animation { Name = animationName } };

        public TrackEntry GetCurrent(int trackIndex) => m_tracks.TryGetValue(trackIndex, out var entry) ? entry : null;
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : UnityEngine.UI.Graphic
    {
        public AnimationState AnimationState { get; } = new AnimationState();
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        [SerializeField] string m_text = "";
        public string text { get => m_text; set => m_text = value; }
        public void SetText(string sourceText) => m_text = sourceText;
    }
}

namespace Unity.VisualScripting
{
    public static class ComponentHolderProtocol
    {
        public static T AddComponent<T>(this Component component) where T : Component => component.gameObject.AddComponent<T>();
    }
}
