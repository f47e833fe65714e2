// Plain stand-in for Urho's UI elements (see Urho.cs): they keep their state and raise their
// events when the host calls them; nothing is drawn.
using System;
using System.Collections.Generic;

namespace Urho.Gui
{
    /// <summary>
    /// Elements only store what they are set: SetStyleAuto and SetFont do nothing and SetMinSize
    /// never grows Size, unlike Urho, which applies style and font and clamps size.
    /// </summary>
    public enum HorizontalAlignment { Left, Center, Right }
    public enum VerticalAlignment { Top, Center, Bottom }

    public class ElementEventArgs
    {
        public UIElement Element { get; set; }
    }

    public class HoverBeginEventArgs : ElementEventArgs { }
    public class HoverEndEventArgs : ElementEventArgs { }
    public class PressedEventArgs : ElementEventArgs { }
    public class ReleasedEventArgs : ElementEventArgs { }

    public class ItemSelectedEventArgs
    {
        public int Selection { get; set; }
    }

    public class UIElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();
        public Context Context { get; } = new Context();
        public IntVector2 Position { get; set; }
        public IntVector2 Size { get; private set; }
        public IntVector2 MinSize { get; private set; }
        public Color Color { get; private set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }

        /// <summary>
        /// Nothing here raises these events; Urho raises them from input.
        /// </summary>
        public event Action<HoverBeginEventArgs> HoverBegin;
        public event Action<HoverEndEventArgs> HoverEnd;

        public void AddChild(UIElement element) => Children.Add(element);
        public void SetColor(Color color) => Color = color;
        public void SetSize(int width, int height) => Size = new IntVector2(width, height);
        public void SetMinSize(int width, int height) => MinSize = new IntVector2(width, height);
        public void SetPosition(int x, int y) => Position = new IntVector2(x, y);
        public void SetStyleAuto(XmlFile style) { }
    }

    public class Button : UIElement
    {
        public event Action<PressedEventArgs> Pressed;
        public event Action<ReleasedEventArgs> Released;
    }

    public class Text : UIElement
    {
        public string Value { get; set; }
        public void SetFont(Font font, float size) { }
    }

    public class DropDownList : UIElement
    {
        private readonly List<UIElement> _items = new List<UIElement>();

        public DropDownList(Context context) { }

        public bool ResizePopup { get; set; }
        public string PlaceholderText { get; set; }
        public event Action<ItemSelectedEventArgs> ItemSelected;

        public void AddItem(UIElement item) => _items.Add(item);
        public UIElement GetItem(uint index) => _items[(int)index];
    }
}
