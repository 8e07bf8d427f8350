// Stand-in for Syncfusion's SfImageEditor settings and event types (not served here), plus the
// JSON shape of its saved edits.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syncfusion.SfImageEditor.XForms
{
    public enum PanningMode
    {
        SingleFinger,
        TwoFinger
    }

    /// <summary>
    /// Only Path is declared here, while Syncfusion's ShapeType also has Circle, Rectangle and
    /// Arrow.
    /// </summary>
    public enum ShapeType
    {
        Path
    }

    public class ToolbarSettings
    {
        public bool IsVisible { get; set; } = true;
    }

    public class TextSettings
    {
        public Color Color { get; set; } = Color.Black;
    }

    public class PenSettings
    {
        public Color Color { get; set; } = Color.Black;
    }

    public class ImageLoadedEventArgs : EventArgs
    {
    }

    // Saved edits; member names are those of the JSON.
    internal class EditorEdits
    {
        public string backgroundImage { get; set; }
        public string backgroundImageType { get; set; }
        public string BackgroundColor { get; set; }
        public bool IsVisible { get; set; }
        public List<EditorShape> shapes { get; set; }
    }

    internal class EditorShape
    {
        public string Color { get; set; }
        public double FontSize { get; set; }
        public string Mode { get; set; }
        public int Opacity { get; set; }
        public EditorRect RatioFrame { get; set; }
        public string Text { get; set; }
        public string TextAlignment { get; set; }
        public string TextEffects { get; set; }
        public string Type { get; set; }
        public string internalFontFamily { get; set; }
        public List<EditorRect> PathPoints { get; set; }
        public List<object> Points { get; set; }
    }

    internal class EditorRect
    {
        public double height { get; set; }
        public double width { get; set; }
        public double x { get; set; }
        public double y { get; set; }
    }
}
