// Stand-in for SkiaSharp.Views.Forms' SKCanvasView (not served here): with no phone renderer,
// InvalidateSurface paints straight away into a real SkiaSharp raster surface, and touches come in
// through ISKCanvasViewController.OnTouch, as a renderer would deliver them.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    /// <summary>
    /// What a renderer (here: a host or a test) calls on the view.
    /// </summary>
    public interface ISKCanvasViewController : IViewController
    {
        /// <summary>
        /// Hands a touch to the view; it is dropped unless EnableTouchEvents is true.
        /// </summary>
        void OnTouch(SKTouchEventArgs e);
    }

    public class SKCanvasView : View, ISKCanvasViewController
    {
        /// <summary>
        /// Canvas size in pixels used while the view has not been laid out.
        /// </summary>
        public static readonly SKSizeI DefaultCanvasSize = new SKSizeI(1000, 800);

        public static readonly BindableProperty EnableTouchEventsProperty =
            BindableProperty.Create(nameof(EnableTouchEvents), typeof(bool), typeof(SKCanvasView), false);

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public event EventHandler<SKTouchEventArgs> Touch;

        public bool EnableTouchEvents
        {
            get => (bool)GetValue(EnableTouchEventsProperty);
            set => SetValue(EnableTouchEventsProperty, value);
        }

        /// <summary>
        /// Size in pixels of the last painted surface (empty before the first paint).
        /// </summary>
        public SKSize CanvasSize { get; private set; }

        /// <summary>
        /// Paints at once: the view's Width and Height (rounded up) when laid out, otherwise
        /// DefaultCanvasSize.
        /// </summary>
        public void InvalidateSurface()
        {
            var size = Width > 0 && Height > 0
                ? new SKSizeI((int)Math.Ceiling(Width), (int)Math.Ceiling(Height))
                : DefaultCanvasSize;
            var info = new SKImageInfo(size.Width, size.Height);
            using (var surface = SKSurface.Create(info))
            {
                CanvasSize = new SKSize(info.Width, info.Height);
                OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
                surface.Canvas.Flush();
            }
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            PaintSurface?.Invoke(this, e);
        }

        protected virtual void OnTouch(SKTouchEventArgs e)
        {
            Touch?.Invoke(this, e);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // A renderer repaints when the view's size changes.
            InvalidateSurface();
        }

        void ISKCanvasViewController.OnTouch(SKTouchEventArgs e)
        {
            if (EnableTouchEvents)
            {
                // A person touches what is on screen: a renderer has painted the view by then.
                if (CanvasSize.IsEmpty)
                {
                    InvalidateSurface();
                }
                OnTouch(e);
            }
        }
    }
}
