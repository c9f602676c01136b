// Stand-in for Unity's UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, RawImage, Text) (headless): hold their values, draw nothing.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        // The native size comes from the sprite's pixels, which the stand-in does not hold: the rect keeps its size.
        public virtual void SetNativeSize()
        {
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }
    }

    public class Text : MaskableGraphic, IShowable
    {
        [SerializeField] protected string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public string Show()
        {
            return ShowText.OneLine(m_Text);
        }
    }

    // The one-line form of a label as the screen shows it: rich-text tags hidden, line breaks as " / ".
    internal static class ShowText
    {
        private static readonly Regex Tags = new Regex(@"<\/?[a-zA-Z#][^<>]*>");

        public static string OneLine(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            string visible = Tags.Replace(text, string.Empty);
            return visible.Replace("\r\n", "\n").Replace("\r", "\n").Trim().Replace("\n", " / ");
        }
    }
}
