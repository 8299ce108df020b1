// Stand-in for the Unity engine's sprite rendering and sound: values only (nothing is drawn or
// heard). Sorting layers are defined by the host; an AudioSource plays for its clip's length.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingLayerID;
        public int sortingOrder;
        public string sortingLayerName
        {
            get => SortingLayer.layers.FirstOrDefault(l => l.id == sortingLayerID).name;
            set => sortingLayerID = SortingLayer.NameToID(value);
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public SpriteMaskInteraction maskInteraction;
    }

    public struct SortingLayer
    {
        static readonly List<SortingLayer> defined = new List<SortingLayer> { new SortingLayer { name = "Default", id = 0, value = 0 } };
        public string name { get; private set; }
        public int id { get; private set; }
        public int value { get; private set; }
        /// <summary>The layers in drawing order.</summary>
        public static SortingLayer[] layers => defined.ToArray();
        /// <summary>Host side: defines the layers in drawing order after "Default".</summary>
        public static void Define(params string[] names)
        {
            defined.RemoveRange(1, defined.Count - 1);
            foreach (var n in names) defined.Add(new SortingLayer { name = n, id = defined.Count * 1000 + 7, value = defined.Count });
        }
        public static int NameToID(string name) => defined.FirstOrDefault(l => l.name == name).id;
        public static int GetLayerValueFromID(int id) => defined.FirstOrDefault(l => l.id == id).value;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        /// <summary>Host side: a clip of the given length in seconds.</summary>
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        float until = -1f;
        /// <summary>True while the clip plays (its length, at pitch 1), or always once started when looping.</summary>
        public bool isPlaying => until >= 0 && (loop || Time.time < until);
        public void Play()
        {
            until = Time.time + (clip == null ? 0f : clip.length / System.Math.Max(0.01f, System.Math.Abs(pitch)));
            Debug.Log("Sound: " + (clip == null ? "none" : clip.name) + " on " + name);
        }
        public void Stop() => until = -1f;
    }
}
