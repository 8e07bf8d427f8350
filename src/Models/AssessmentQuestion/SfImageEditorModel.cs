/*
 * Plain data shapes for an image editor's saved state. The model holds a background image and its
 * type, a background color, a visibility flag and a list of shapes. Each shape carries color,
 * font, mode, opacity, text settings, a frame and path points.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace RallaTec.Models.AssessmentQuestion
{

    /// <summary>
    /// A rectangle given as height, width and an x, y position. It serves both as a shape's frame
    /// and as each of its path points.
    /// </summary>
    public class SfRect
    {
        public double height { get; set; }
        public double width { get; set; }
        public double x { get; set; }
        public double y { get; set; }
    }
    public class SfShape
    {
        public string Color { get; set; }
        public double FontSize { get; set; }
        public string Mode { get; set; }
        public int Opacity { get; set; }
        public SfRect RatioFrame { get; set; }
        public string Text { get; set; }
        public string TextAlignment { get; set; }
        public string TextEffects { get; set; }
        public string Type { get; set; }
        public string internalFontFamily { get; set; }
        public List<SfRect> PathPoints { get; set; }
        /// <summary>
        /// Points is a list of plain objects, so its items have no fixed type here.
        /// </summary>
        public List<object> Points { get; set; }
    }

    public class SfImageEditorModel
    {
        public string backgroundImage { get; set; }
        public string backgroundImageType { get; set; }
        public string BackgroundColor { get; set; }
        public bool IsVisible { get; set; }
        public IList<SfShape> shapes { get; set; }
    }
}
