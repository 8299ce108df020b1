// Stand-in for the Unity engine's UI (UnityEngine.UI and RectTransform), written from the game's
// callers: values only, except the text generator, which lays a Text out in lines that fit its
// RectTransform's width at its font size and counts only the lines that fit its height.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        /// <summary>Anchors and pivot at the centre: the local position's x and y, as in Unity.</summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 offsetMax;
    }

    public static class RectTransformUtility
    {
        /// <summary>Screen point to world point on the rectangle's plane, through the given camera (or screen space).</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = cam == null ? new Vector3(screenPoint.x, screenPoint.y, rect.position.z) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z - cam.transform.position.z));
            return true;
        }
    }

    public class Canvas : Behaviour
    {
        /// <summary>Text layouts are computed when read, so there is nothing to bring up to date.</summary>
        public static void ForceUpdateCanvases() { }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public struct UILineInfo
    {
        public int startCharIdx;
    }

    public class TextGenerator
    {
        public IList<UILineInfo> lines { get; internal set; } = new List<UILineInfo>();
        public int lineCount => lines.Count;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;

        /// <summary>Lays the text out: full-width characters take the font size, others half of it;
        /// a line breaks at '\n' or where the next character would pass the width.</summary>
        public TextGenerator cachedTextGenerator
        {
            get
            {
                var rt = rectTransform;
                float width = rt == null ? float.PositiveInfinity : rt.sizeDelta.x;
                float height = rt == null ? float.PositiveInfinity : rt.sizeDelta.y;
                var lines = new List<UILineInfo>();
                string s = text ?? "";
                int start = 0; float x = 0;
                lines.Add(new UILineInfo { startCharIdx = 0 });
                for (int i = 0; i < s.Length; i++)
                {
                    if (s[i] == '\n') { start = i + 1; x = 0; lines.Add(new UILineInfo { startCharIdx = start }); continue; }
                    float w = s[i] < 0x2E80 ? fontSize * 0.5f : fontSize;
                    if (x + w > width && i > start) { start = i; x = 0; lines.Add(new UILineInfo { startCharIdx = start }); }
                    x += w;
                }
                int fit = float.IsInfinity(height) ? lines.Count : System.Math.Max(0, (int)(height / fontSize));
                if (lines.Count > fit) lines.RemoveRange(fit, lines.Count - fit);
                return new TextGenerator { lines = lines };
            }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        /// <summary>Sizes the RectTransform to the sprite; placeholder sprites keep the current size.</summary>
        public void SetNativeSize() { }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Copy();
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
        internal override UnityEventBase Copy()
        {
            var copy = (UnityEvent)MemberwiseClone();
            copy.calls = new List<UnityAction>(calls);
            return copy;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public Camera pressEventCamera;
        public GameObject pointerEnter;
    }
    public interface IEventSystemHandler { }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
