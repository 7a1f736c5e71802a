// Stands in for the Unity engine's UnityEngine.UI graphics (Graphic, Image, RawImage, Text) and the layout
// groups. Nothing is drawn: a graphic keeps its colour, sprite, texture or text, SetNativeSize sizes the
// RectTransform to the art, and a layout group places its active children once per frame.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { MiddleCenter = 4 }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

        /// <summary>Sizes the rect to the sprite's pixels (100 pixels per unit on a 100 reference canvas).</summary>
        public void SetNativeSize()
        {
            if (m_Sprite == null) return;
            rectTransform.sizeDelta = m_Sprite.rect.size;
        }
    }

    public class RawImage : Graphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }

        public void SetNativeSize()
        {
            if (m_Texture == null) return;
            rectTransform.sizeDelta = new Vector2(m_Texture.width, m_Texture.height);
        }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public TextAnchor alignment { get; set; }
    }

    /// <summary>Places the active children of its RectTransform at the end of every frame (Unity rebuilds
    /// layouts before drawing).</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        protected void LateUpdate()
        {
            var children = new List<RectTransform>();
            foreach (Transform child in transform)
                if (child.gameObject.activeSelf && child is RectTransform rt) children.Add(rt);
            Arrange(((RectTransform)transform).rect, children);
        }

        protected abstract void Arrange(Rect area, List<RectTransform> children);
    }

    /// <summary>Stacks the children downward from the top edge; only the vertical placement is driven,
    /// x stays as the child has it.</summary>
    public class VerticalLayoutGroup : LayoutGroup
    {
        protected override void Arrange(Rect area, List<RectTransform> children)
        {
            float top = area.yMax;
            foreach (var child in children)
            {
                float h = child.sizeDelta.y;
                child.localPosition = new Vector3(child.localPosition.x, top - h / 2f, child.localPosition.z);
                top -= h;
            }
        }
    }

    /// <summary>Cells of Unity's default 100x100, filled row by row from the upper left; as many columns as fit
    /// the width.</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        const float Cell = 100f;

        protected override void Arrange(Rect area, List<RectTransform> children)
        {
            int columns = Math.Max(1, (int)(area.width / Cell));
            for (int i = 0; i < children.Count; i++)
            {
                int col = i % columns, row = i / columns;
                children[i].sizeDelta = new Vector2(Cell, Cell);
                children[i].localPosition = new Vector3(area.xMin + (col + 0.5f) * Cell, area.yMax - (row + 0.5f) * Cell, children[i].localPosition.z);
            }
        }
    }
}
