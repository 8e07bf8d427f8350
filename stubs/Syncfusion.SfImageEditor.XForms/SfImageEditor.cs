// Stand-in for Syncfusion's SfImageEditor (not served here): a View that keeps the text and
// freehand path shapes placed on its picture and saves/loads them as JSON. The picture itself is
// not decoded or drawn: it counts as rendered over the view's bounds (or DefaultImageSize before
// layout) as soon as Source is set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Syncfusion.SfImageEditor.XForms
{
    public class SfImageEditor : View
    {
        /// <summary>
        /// Rendered picture size while the view has not been laid out.
        /// </summary>
        public static readonly Size DefaultImageSize = new Size(400, 300);

        private const double DefaultFontSize = 16;

        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(SfImageEditor), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SfImageEditor)bindable).LoadImage());

        public static readonly BindableProperty EnableZoomingProperty =
            BindableProperty.Create(nameof(EnableZooming), typeof(bool), typeof(SfImageEditor), true);

        public static readonly BindableProperty PanningModeProperty =
            BindableProperty.Create(nameof(PanningMode), typeof(PanningMode), typeof(SfImageEditor), PanningMode.SingleFinger);

        private static readonly BindablePropertyKey ActualImageRenderedBoundsPropertyKey =
            BindableProperty.CreateReadOnly(nameof(ActualImageRenderedBounds), typeof(Rectangle), typeof(SfImageEditor), Rectangle.Zero);

        public static readonly BindableProperty ActualImageRenderedBoundsProperty = ActualImageRenderedBoundsPropertyKey.BindableProperty;

        private readonly List<EditorShape> _shapes = new List<EditorShape>();
        private PenSettings _pen;

        public event EventHandler<ImageLoadedEventArgs> ImageLoaded;

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public bool EnableZooming
        {
            get => (bool)GetValue(EnableZoomingProperty);
            set => SetValue(EnableZoomingProperty, value);
        }

        public PanningMode PanningMode
        {
            get => (PanningMode)GetValue(PanningModeProperty);
            set => SetValue(PanningModeProperty, value);
        }

        /// <summary>
        /// Where the picture is drawn inside the view; empty until a Source is set.
        /// </summary>
        public Rectangle ActualImageRenderedBounds
        {
            get => (Rectangle)GetValue(ActualImageRenderedBoundsProperty);
            private set => SetValue(ActualImageRenderedBoundsPropertyKey, value);
        }

        public ToolbarSettings ToolbarSettings { get; set; } = new ToolbarSettings();

        /// <summary>
        /// Adds a text shape centred on the picture.
        /// </summary>
        public void AddText(string text, TextSettings settings)
        {
            var size = ImageSize();
            // Text is about 0.6 of the font size wide per character and 1.2 high per line.
            var width = Math.Min(100, text.Length * DefaultFontSize * 0.6 / size.Width * 100);
            var height = Math.Min(100, DefaultFontSize * 1.2 / size.Height * 100);
            _shapes.Add(new EditorShape
            {
                Type = "text",
                Text = text,
                Color = settings.Color.ToHex(),
                FontSize = DefaultFontSize,
                Opacity = 1,
                RatioFrame = new EditorRect { x = 50 - width / 2, y = 50 - height / 2, width = width, height = height }
            });
        }

        /// <summary>
        /// For ShapeType.Path: from now on, strokes drawn on the picture (DrawPath) become path
        /// shapes in this pen's colour.
        /// </summary>
        public void AddShape(ShapeType shapeType, PenSettings settings)
        {
            _pen = settings;
        }

        /// <summary>
        /// A finger stroke over the picture, in view coordinates. It is kept as a path shape only
        /// after AddShape(ShapeType.Path, ...); otherwise it is ignored.
        /// </summary>
        public void DrawPath(params Point[] points)
        {
            if (_pen == null || points.Length == 0)
            {
                return;
            }
            var ratioPoints = points.Select(ToRatio).ToList();
            var left = ratioPoints.Min(p => p.X);
            var top = ratioPoints.Min(p => p.Y);
            _shapes.Add(new EditorShape
            {
                Type = "path",
                Color = _pen.Color.ToHex(),
                Opacity = 1,
                RatioFrame = new EditorRect
                {
                    x = left,
                    y = top,
                    width = ratioPoints.Max(p => p.X) - left,
                    height = ratioPoints.Max(p => p.Y) - top
                },
                PathPoints = ratioPoints.Select(p => new EditorRect { x = p.X, y = p.Y }).ToList()
            });
        }

        /// <summary>
        /// A drag of the shape at index (in the order added or loaded) so that its top-left corner
        /// is at location, in view coordinates.
        /// </summary>
        public void MoveShape(int index, Point location)
        {
            var ratio = ToRatio(location);
            _shapes[index].RatioFrame.x = ratio.X;
            _shapes[index].RatioFrame.y = ratio.Y;
        }

        /// <summary>
        /// The editor's shapes as JSON, in a stream at position 0. RatioFrame and PathPoints are
        /// percentages of the rendered picture.
        /// </summary>
        public Stream SaveEdits()
        {
            var edits = new EditorEdits
            {
                BackgroundColor = BackgroundColor.IsDefault ? null : BackgroundColor.ToHex(),
                IsVisible = IsVisible,
                shapes = _shapes
            };
            return new MemoryStream(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(edits)));
        }

        /// <summary>
        /// Adds the shapes of JSON written by SaveEdits to those already on the picture.
        /// </summary>
        public void LoadEdits(Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 1024, true))
            {
                var edits = JsonConvert.DeserializeObject<EditorEdits>(reader.ReadToEnd());
                if (edits?.shapes != null)
                {
                    _shapes.AddRange(edits.shapes);
                }
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (Source != null)
            {
                ActualImageRenderedBounds = new Rectangle(0, 0, width, height);
            }
        }

        private void LoadImage()
        {
            // A new picture starts without edits.
            _shapes.Clear();
            if (Source == null)
            {
                ActualImageRenderedBounds = Rectangle.Zero;
                return;
            }
            ActualImageRenderedBounds = new Rectangle(Point.Zero, Width > 0 && Height > 0 ? new Size(Width, Height) : DefaultImageSize);
            ImageLoaded?.Invoke(this, new ImageLoadedEventArgs());
        }

        private Size ImageSize()
        {
            var bounds = ActualImageRenderedBounds;
            return bounds.Width > 0 && bounds.Height > 0 ? bounds.Size : DefaultImageSize;
        }

        private Point ToRatio(Point point)
        {
            var size = ImageSize();
            var bounds = ActualImageRenderedBounds;
            return new Point((point.X - bounds.X) / size.Width * 100, (point.Y - bounds.Y) / size.Height * 100);
        }
    }
}
