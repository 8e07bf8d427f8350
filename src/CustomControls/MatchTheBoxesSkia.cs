/*
 * Draws two columns of rounded boxes, one per ListA item on the left and one per ListB item on the
 * right, each labelled with its item's ToString text wrapped to the box width, and lets the user
 * link them by touch. A touch inside a left box selects it. A later touch inside a right box
 * records the pair in Connections and drops any existing pair that used either item.
 * OnPaintSurface rebuilds the item-to-rectangle maps that OnTouch hit-tests, so touches only find
 * boxes laid out by the latest paint. Setting either list clears its map and all connections, then
 * asks for a redraw.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace RallaTec.CustomControls
{
    public class MatchTheBoxesSkia : SKCanvasView
    {
        /// <summary>
        /// Default -1 turns on the automatic row height in OnPaintSurface. These style properties
        /// have no change callback, so only a set through the CLR property redraws at once; a value
        /// from a binding shows on the next paint.
        /// </summary>
        public static readonly BindableProperty BoxHeightProperty =
            BindableProperty.Create(nameof(BoxHeight), typeof(int), typeof(MatchTheBoxesSkia), -1, BindingMode.OneWay);

        public static readonly BindableProperty BoxStrokeWidthProperty =
          BindableProperty.Create(nameof(BoxStrokeWidth), typeof(int), typeof(MatchTheBoxesSkia), 10, BindingMode.OneWay);

        public static readonly BindableProperty BoxStrokeColorProperty =
          BindableProperty.Create(nameof(BoxStrokeColor), typeof(Color), typeof(MatchTheBoxesSkia), Color.Black, BindingMode.OneWay);

        public static readonly BindableProperty ConnectionLineWidthProperty =
          BindableProperty.Create(nameof(ConnectionLineWidth), typeof(int), typeof(MatchTheBoxesSkia), 2, BindingMode.OneWay);

        public static readonly BindableProperty ConnectionLineColorProperty =
          BindableProperty.Create(nameof(ConnectionLineColor), typeof(Color), typeof(MatchTheBoxesSkia), Color.Blue, BindingMode.OneWay);

        public static readonly BindableProperty ColumnSpacingProperty =
         BindableProperty.Create(nameof(ColumnSpacing), typeof(int), typeof(MatchTheBoxesSkia), 200, BindingMode.OneWay);

        public static readonly BindableProperty RowSpacingProperty =
         BindableProperty.Create(nameof(RowSpacing), typeof(int), typeof(MatchTheBoxesSkia), 100, BindingMode.OneWay);

        public static readonly BindableProperty CornerRadiusProperty =
         BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(MatchTheBoxesSkia), 15, BindingMode.OneWay);

        /// <summary>
        /// The default instance is shared by every control that never sets the property. A binding
        /// or markup sets the value without the setter, so a change runs the setter from here, and
        /// a null keeps the list already set.
        /// </summary>
        public static readonly BindableProperty ListAProperty =
          BindableProperty.Create(nameof(ListA), typeof(IList<object>), typeof(MatchTheBoxesSkia), new List<object>(), BindingMode.OneWay,
              coerceValue: (b, v) => v ?? ((MatchTheBoxesSkia)b).ListA, propertyChanged: (b, o, n) => ((MatchTheBoxesSkia)b).ListA = (IList<object>)n);

        public static readonly BindableProperty ListBProperty =
          BindableProperty.Create(nameof(ListB), typeof(IList<object>), typeof(MatchTheBoxesSkia), new List<object>(), BindingMode.OneWay,
              coerceValue: (b, v) => v ?? ((MatchTheBoxesSkia)b).ListB, propertyChanged: (b, o, n) => ((MatchTheBoxesSkia)b).ListB = (IList<object>)n);

        /// <summary>
        /// Built per control by defaultValueCreator and keyed by the ListA item, with the matched
        /// ListB item as value; OnPaintSurface looks both up in the box maps, so every entry must
        /// name items of the current lists.
        /// </summary>
        public static readonly BindableProperty ConnectionsProperty =
         BindableProperty.Create(nameof(Connections), typeof(Dictionary<object, object>), typeof(MatchTheBoxesSkia), null, BindingMode.OneWay, defaultValueCreator: b => new Dictionary<object, object>());

        /// <summary>
        /// Surface size in pixels, as read at the start of the last paint.
        /// </summary>
        int canvasWidth, canvasHeight;

        /// <summary>
        /// Item-to-rectangle maps for the left and right columns, refilled on each paint and read
        /// by OnTouch for hit-testing.
        /// </summary>
        Dictionary<object, SKRect> lhsList = new Dictionary<object, SKRect>();
        Dictionary<object, SKRect> rhsList = new Dictionary<object, SKRect>();
        /// <summary>
        /// The left item and its rectangle chosen by the last touch on a left box; null at start
        /// and again once a connection is made.
        /// </summary>
        KeyValuePair<object, SKRect>? selectedLhs = null;

        /// <summary>
        /// Color and StrokeWidth are overwritten from BoxStrokeColor and BoxStrokeWidth at the
        /// start of each paint.
        /// </summary>
        SKPaint boxOutline = new SKPaint
        {
            Color = SKColors.Black,
            IsStroke = true,
            IsAntialias = true,
            StrokeWidth = 5
        };

        /// <summary>
        /// Fill painted under the outline of the selected left box.
        /// </summary>
        SKPaint boxSelectedPaint = new SKPaint
        {
            Color = SKColors.Green,
            Style = SKPaintStyle.Fill,
        };

        /// <summary>
        /// Color and StrokeWidth come from ConnectionLineColor and ConnectionLineWidth on each
        /// paint.
        /// </summary>
        SKPaint connectionLinePaint = new SKPaint
        {
            Color = SKColors.Blue,
            Style = SKPaintStyle.Stroke,
            StrokeWidth = 5,
            IsAntialias = true,
            StrokeCap = SKStrokeCap.Round
        };

        /// <summary>
        /// Text size is fixed here and tied to no bindable property; DrawText spaces lines at 1.2
        /// times it.
        /// </summary>
        SKPaint textPaint = new SKPaint
        {
            Color = SKColors.Black,
            StrokeWidth = 1,
            TextSize = 35,
            IsAntialias = true,
        };

        public MatchTheBoxesSkia()
        {
        }
        /// <summary>
        /// If =-1 the boxes are equally distibuted to fit into the Canvas
        /// </summary>
        public int BoxHeight
        {
            get => (int)GetValue(BoxHeightProperty);
            set
            {
                SetValue(BoxHeightProperty, value);
                InvalidateSurface();
            }
        }

        public int BoxStrokeWidth
        {
            get => (int)GetValue(BoxStrokeWidthProperty);
            set
            {
                SetValue(BoxStrokeWidthProperty, value);
                InvalidateSurface();
            }
        }

        public Color BoxStrokeColor
        {
            get => (Color)GetValue(BoxStrokeColorProperty);
            set
            {
                SetValue(BoxStrokeColorProperty, value);
                InvalidateSurface();
            }
        }

        public int ConnectionLineWidth
        {
            get => (int)GetValue(ConnectionLineWidthProperty);
            set
            {
                SetValue(ConnectionLineWidthProperty, value);
                InvalidateSurface();
            }
        }

        public Color ConnectionLineColor
        {
            get => (Color)GetValue(ConnectionLineColorProperty);
            set
            {
                SetValue(ConnectionLineColorProperty, value);
                InvalidateSurface();
            }
        }

        public int ColumnSpacing
        {
            get => (int)GetValue(ColumnSpacingProperty);
            set
            {
                SetValue(ColumnSpacingProperty, value);
                InvalidateSurface();
            }
        }

        public int RowSpacing
        {
            get => (int)GetValue(RowSpacingProperty);
            set
            {
                SetValue(RowSpacingProperty, value);
                InvalidateSurface();
            }
        }

        public int CornerRadius
        {
            get => (int)GetValue(CornerRadiusProperty);
            set
            {
                SetValue(CornerRadiusProperty, value);
                InvalidateSurface();
            }
        }

        public IList<object> ListA
        {
            get => (IList<object>)GetValue(ListAProperty);
            set
            {
                if (value == null)
                    return;
                SetValue(ListAProperty, value);
                // Until the next paint refills this map, touches on the left column find no box.
                lhsList.Clear();
                // This clears the dictionary held by the property; each control has its own.
                Connections.Clear();
                InvalidateSurface();
            }
        }

        public IList<object> ListB
        {
            get => (IList<object>)GetValue(ListBProperty);
            set
            {
                if (value == null)
                    return;
                SetValue(ListBProperty, value);
                rhsList.Clear();
                Connections.Clear();
                InvalidateSurface();
            }
        }

        public Dictionary<object, object> Connections
        {
            get => (Dictionary<object, object>)GetValue(ConnectionsProperty);
            set
            {
                if (value == null)
                    return;
                SetValue(ConnectionsProperty, value);
                InvalidateSurface();
            }
        }
        #region Touches
        /// <summary>
        /// Reacts to every touch event it receives without checking the action type, so a press,
        /// move or release inside a box each act the same way.
        /// </summary>
        protected override void OnTouch(SKTouchEventArgs e)
        {
            var lhsFound = false;

            // The first left box whose rectangle contains the point becomes the selection,
            // replacing any earlier one.
            foreach (var box in lhsList)
            {
                if (box.Value.Contains(e.Location))
                {
                    selectedLhs = box;
                    lhsFound = true;
                    break;
                }
            }

            // A point in no box leaves the selection and the connections unchanged.
            if (!lhsFound)
            {
                foreach (var box in rhsList)
                {
                    if (box.Value.Contains(e.Location))
                    {
                        var rhsId = box.Key;
                        if (selectedLhs.HasValue)
                        {
                            // Keys are gathered first and removed after the loop, because removing
                            // from a Dictionary while enumerating it throws.
                            var removeKeys = new List<object>();

                            foreach (var connection in Connections)
                            {
                                // These compare by Equals, as the dictionary does, so equal but
                                // separate items match.
                                if (Equals(connection.Key, selectedLhs?.Key))
                                {
                                    removeKeys.Add(connection.Key);
                                    continue;
                                }

                                // Dropping a pair whose value is the tapped right item keeps that
                                // item in a single link. Example: with {A→1, B→2}, selecting A and
                                // tapping 2 removes both pairs and leaves {A→2}.
                                if (Equals(connection.Value, rhsId))
                                {
                                    removeKeys.Add(connection.Key);
                                    continue;
                                }
                            }
                            foreach (var removeKey in removeKeys)
                            {
                                Connections.Remove(removeKey);
                            }
                            // Add meets no duplicate key here, since any entry for the selected
                            // item was removed above.
                            Connections.Add(selectedLhs?.Key, box.Key);
                            selectedLhs = null;
                            break;
                        }
                        // With no selection, a touch on a right box changes nothing beyond the
                        // redraw.
                        break;
                    }
                }
            }
            InvalidateSurface();
        }
        #endregion
        /// <summary>
        /// Lays out both columns, draws boxes and labels, and rebuilds the hit-test maps before
        /// drawing links, because the connection loop indexes those maps.
        /// </summary>
        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;
            canvas.Clear();
            canvasWidth = e.Info.Width;
            canvasHeight = e.Info.Height;
            // Two equal columns share the width left after ColumnSpacing. Example: 1000 px wide
            // with spacing 200 gives boxes 400 wide.
            var boxWidth = (canvasWidth - ColumnSpacing) / 2;
            var boxHeight = BoxHeight;
            // A BoxHeight of zero or less splits the height among the rows of the longer list.
            // Example: 1000 px high, 4 rows, RowSpacing 100 gives (1000 − 300) / 4 = 175; Math.Max
            // keeps the divisor at 1 when both lists are empty.
            if (boxHeight <= 0)
            {
                var rows = Math.Max(ListA.Count, ListB.Count);
                boxHeight = (canvasHeight - (rows - 1) * RowSpacing) / Math.Max(rows, 1);
            }
            // Starting half a stroke in and ending a full stroke short keeps the centred outline
            // inside its column: with stroke 10 and width 400 the left rectangle runs from 5 to
            // 395, so its painted edge spans 0 to 400.
            var x = BoxStrokeWidth / 2;
            var y = BoxStrokeWidth / 2;
            boxOutline.StrokeWidth = BoxStrokeWidth;
            boxOutline.Color = BoxStrokeColor.ToSKColor();
            connectionLinePaint.StrokeWidth = ConnectionLineWidth;
            connectionLinePaint.Color = ConnectionLineColor.ToSKColor();
            lhsList.Clear();
            foreach (var lhs in ListA)
            {
                var box = new SKRect(x, y, (x + boxWidth) - BoxStrokeWidth, (y + boxHeight) - BoxStrokeWidth);
                // == on object compares references; the selected key is the same item taken from
                // ListA when lhsList was filled. The fill is drawn before the outline so the
                // outline stays on top.
                if (lhs == (selectedLhs?.Key))
                {
                    canvas.DrawRoundRect(box, CornerRadius, CornerRadius, boxSelectedPaint);
                }
                canvas.DrawRoundRect(box, CornerRadius, CornerRadius, boxOutline);
                // Add throws on a null or repeated key, so ListA items must be non-null and
                // distinct under Equals.
                lhsList.Add(lhs, box);

                var lhsString = lhs.ToString();
                var bounds = new SKRect();
                textPaint.MeasureText(lhsString, ref bounds);

                DrawText(canvas, lhsString, box, textPaint);

                y += boxHeight + RowSpacing;
            }
            y = BoxStrokeWidth / 2;
            // The right column ends at the canvas width: x = 1000 − 400 = 600 in the example
            // above.
            x = canvasWidth - boxWidth;

            rhsList.Clear();
            foreach (var rhs in ListB)
            {
                var box = new SKRect(x, y, (x + boxWidth) - BoxStrokeWidth, (y + boxHeight) - BoxStrokeWidth);

                canvas.DrawRoundRect(box, CornerRadius, CornerRadius, boxOutline);
                // The same non-null, distinct rule holds for ListB items.
                rhsList.Add(rhs, box);

                var rhsString = rhs.ToString();
                var bounds = new SKRect();
                textPaint.MeasureText(rhsString, ref bounds);

                DrawText(canvas, rhsString, box, textPaint);

                y += boxHeight + RowSpacing;
            }
            foreach (var connection in Connections)
            {
                // The indexer throws KeyNotFoundException if a connection names an item absent
                // from the current lists.
                var lhsBox = lhsList[connection.Key];
                var rhsBox = rhsList[connection.Value];
                // The line runs from the middle of the left box's right edge to the middle of the
                // right box's left edge.
                var p1 = new SKPoint
                {
                    X = lhsBox.Right,
                    Y = lhsBox.Top + (lhsBox.Height / 2),
                };
                var p2 = new SKPoint
                {
                    X = rhsBox.Left,
                    Y = rhsBox.Top + (rhsBox.Height / 2),
                };
                canvas.DrawLine(p1, p2, connectionLinePaint);
            }
        }

        /// <summary>
        /// Centres a block of wrapped lines in the box, stepping each baseline one spacing below
        /// the last, starting from the block's top. For TextSize 35 the spacing is 42, so two lines
        /// in a box with MidY 100 start from 58 and sit on baselines 100 and 142.
        /// </summary>
        static void DrawText(SKCanvas canvas, string text, SKRect area, SKPaint paint)
        {
            var lineSpacing = paint.TextSize * 1.2f;
            var lines = SplitLines(text, paint, area.Width);

            var textHeight = lines.Count() * lineSpacing;
            var y = area.MidY - textHeight / 2;
            foreach (var line in lines)
            {
                y += lineSpacing;
                // Each line is centred on its own measured width, which SplitLines counts with its
                // trailing space.
                var x = area.MidX - line.Width / 2;
                canvas.DrawText(line.Value, x, y, paint);
            }
        }

        /// <summary>
        /// Breaks on newlines first, then wraps on single spaces. A word wider than maxWidth still
        /// gets a line of its own.
        /// </summary>
        static Line[] SplitLines(string text, SKPaint paint, float maxWidth)
        {
            var spaceWidth = paint.MeasureText(" ");

            return
                text
                .Split('\n')
                .SelectMany(line =>
                {
                    var lines = new List<Line>();
                    // Splitting on single spaces keeps empty words from repeated spaces, and each
                    // adds only a space width. Empty text still yields one line holding a single
                    // space.
                    var words = line.Split(new[] { " " }, StringSplitOptions.None);

                    var current = new StringBuilder();
                    float currentWidth = 0;
                    foreach (var word in words)
                    {
                        var wordWidth = paint.MeasureText(word);
                        var fullWidth = wordWidth + spaceWidth;
                        var wordAndSpace = word + " ";
                        // A word wraps when adding it would pass maxWidth, measured against a
                        // width that already counts trailing spaces. Example: maxWidth 100, space
                        // 10, three words 40 wide: widths go 50, then 100, then 100 + 40 > 100
                        // wraps, giving a two-word line of width 100 and a one-word line of width
                        // 50.
                        if (currentWidth + wordWidth > maxWidth && current.Length > 0)
                        {
                            lines.Add(new Line
                            {
                                Value = current.ToString(),
                                Width = currentWidth
                            });
                            current = new StringBuilder(wordAndSpace);
                            currentWidth = fullWidth;
                        }
                        else
                        {
                            current.Append(wordAndSpace);
                            currentWidth += fullWidth;
                        }
                    }
                    // The remaining words always close the segment, so every newline-separated
                    // part yields at least one line.
                    lines.Add(new Line
                    {
                        Value = current.ToString(),
                        Width = currentWidth
                    });

                    return lines.ToArray();
                })
                .ToArray();
        }

        /// <summary>
        /// Holds one wrapped line and its measured width, trailing space included, for centring in
        /// DrawText.
        /// </summary>
        private class Line
        {
            public string Value { get; set; }
            public float Width { get; set; }
        }
    }
}
