// Stands in for the Unity engine's UnityEngine.UI graphics (Graphic, Image, RawImage, Text) and the layout
// groups. Nothing is drawn: a graphic keeps its colour, sprite, texture or text, SetNativeSize sizes the
// RectTransform to the art, and a layout group places its active children once per frame.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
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

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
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

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }

        public void SetNativeSize()
        {
            if (m_Texture == null) return;
            rectTransform.sizeDelta = new Vector2(m_Texture.width, m_Texture.height);
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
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

    /// <summary>Stacks the children downward from the top edge, `spacing` apart; only the vertical
    /// placement is driven, x stays as the child has it.</summary>
    public class VerticalLayoutGroup : LayoutGroup
    {
        public float spacing;

        protected override void Arrange(Rect area, List<RectTransform> children)
        {
            float top = area.yMax;
            foreach (var child in children)
            {
                float h = child.sizeDelta.y;
                child.localPosition = new Vector3(child.localPosition.x, top - h / 2f, child.localPosition.z);
                top -= h + spacing;
            }
        }
    }

    /// <summary>Cells of cellSize, `spacing` apart, filled row by row from the upper left; as many columns as fit
    /// the width.</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;

        protected override void Arrange(Rect area, List<RectTransform> children)
        {
            int columns = Math.Max(1, (int)((area.width + spacing.x) / (cellSize.x + spacing.x)));
            for (int i = 0; i < children.Count; i++)
            {
                int col = i % columns, row = i / columns;
                children[i].sizeDelta = cellSize;
                children[i].localPosition = new Vector3(area.xMin + col * (cellSize.x + spacing.x) + cellSize.x / 2f,
                    area.yMax - row * (cellSize.y + spacing.y) - cellSize.y / 2f, children[i].localPosition.z);
            }
        }
    }
}
