// The host's part: small helpers that make the objects a scene file would hold.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    public static class Kit
    {
        /// <summary>An object under a parent (or a root), with components.</summary>
        public static GameObject Obj(string name, Transform parent = null, params Type[] components)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var t in components) go.AddComponent(t);
            return go;
        }

        /// <summary>A UI object with a RectTransform of the given size.</summary>
        public static GameObject UI(string name, Transform parent, float width = 100, float height = 100, params Type[] components)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
            foreach (var t in components) go.AddComponent(t);
            return go;
        }

        /// <summary>A button whose click calls the given action, with a Text child.</summary>
        public static Button Button(string name, Transform parent, UnityAction onClick = null, string label = "")
        {
            var go = UI(name, parent, 200, 80, typeof(Image));
            var b = go.AddComponent<Button>();
            if (onClick != null) b.onClick.AddListener(onClick);
            UI("Text", go.transform, 200, 80, typeof(Text)).GetComponent<Text>().text = label;
            return b;
        }

        public static Text Text(string name, Transform parent, string text = "", float width = 600, float height = 100, int fontSize = 30)
        {
            var t = UI(name, parent, width, height).AddComponent<Text>();
            t.text = text; t.fontSize = fontSize;
            return t;
        }

        /// <summary>A world object with a sprite and a box collider (2D or 3D).</summary>
        public static GameObject Sprite(string name, Transform parent, Vector3 position, bool collider3D = false, float w = 1, float h = 1, params Type[] components)
        {
            var go = Obj(name, parent);
            go.transform.position = position;
            go.AddComponent<SpriteRenderer>();
            if (collider3D) go.AddComponent<BoxCollider>().size = new Vector3(w, h, 1);
            else go.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
            foreach (var t in components) go.AddComponent(t);
            return go;
        }

        public static void Inactive(params GameObject[] gos) { foreach (var g in gos) g.SetActive(false); }

        public static GameObject Find(string path) => Engine.FindPath(path);
    }
}
