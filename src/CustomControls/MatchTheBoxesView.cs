/*
 * Shows one tappable box per item of two lists in two columns, and lets the user link a left box
 * to a right box with a drawn line. SetList builds the boxes in a grid, and the lines sit in an
 * absolute layout over that grid. Each line is stored with the items and boxes it joins, and
 * GetConnections reads the pairs back from there. Tapping a left box and then a right box replaces
 * any line touching either box, so tapped links stay one-to-one. Pairs passed to SetConnections
 * are drawn on the first size allocation, and every size change rebuilds all lines from the boxes'
 * current positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace RallaTec.CustomControls
{
    public class MatchTheBoxesView : ContentView
    {
        #region Members

        /// <summary>
        /// These start at -1, so the first real size always counts as a change. DrawBoxes also
        /// reads _width for column spacing.
        /// </summary>
        private double _width = -1;
        private double _height = -1;

        /// <summary>
        /// Set once the preset pairs are drawn. SetConnections clears it, but DrawConnections runs
        /// only on the first size allocation.
        /// </summary>
        private bool _setConnectionDrawn = false;
        private IList<object> _setConnectionsListA;
        private IList<object> _setConnectionsListB;

        /// <summary>
        /// Maps each drawn line to its A item, A box, B item and B box. Keying by Line lets a line
        /// be taken out of the layout when its link is replaced or redrawn.
        /// </summary>
        private Dictionary<Line, Tuple<object, RelativeLayout, object, RelativeLayout>> _connections = new Dictionary<Line, Tuple<object, RelativeLayout, object, RelativeLayout>>();
        private Dictionary<object, RelativeLayout> _listADic = new Dictionary<object, RelativeLayout>();
        private Dictionary<object, RelativeLayout> _listBDic = new Dictionary<object, RelativeLayout>();
        private bool _loaded = false;

        private IList<object> _listA;
        private IList<object> _listB;

        private AbsoluteLayout _absLayout;
        private Grid _grid;

        #endregion // Members
        #region Constructors

        public MatchTheBoxesView()
        {
            // Two equal columns, A on the left and B on the right. The grid fills the absolute
            // layout from its origin, so box positions in the grid are also positions in the layer
            // the lines are drawn on.
            _grid = new Grid()
            {
                ColumnDefinitions = {
                    new ColumnDefinition(){Width=GridLength.Star},
                    new ColumnDefinition(){Width=GridLength.Star}
                },
                RowSpacing = 20
            };
            _absLayout = new AbsoluteLayout
            {
                Children = { _grid }
            };
            AbsoluteLayout.SetLayoutBounds(_grid, new Xamarin.Forms.Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(_grid, AbsoluteLayoutFlags.All);
            Content = (_absLayout);
            this.Interactive = true;
        }

        #endregion // Constructors

        #region Properties

        public bool Interactive { get; set; }

        /// <summary>
        /// The left item and box picked by the last A tap, still waiting for a B tap. It is null
        /// when nothing is pending.
        /// </summary>
        private Tuple<object, RelativeLayout> selectedASide = null;

        #endregion // Properties

        #region Public Methods

        public void SetList(IList<object> listA, IList<object> listB)
        {
            if (listA == null)
            {
                throw new ArgumentNullException(nameof(listA));
            }
            if (listB == null)
            {
                throw new ArgumentNullException(nameof(listB));
            }

            // Either branch leaves the field referring to the argument, and the boxes are rebuilt
            // on every call.
            if (!ReferenceEquals(_listA, listA))
            {
                _listA = listA;
            }
            if (!ReferenceEquals(_listB, listB))
            {
                _listB = listB;
            }

            DrawBoxes();
        }

        /// <summary>
        /// If two lines start at the same A item, the indexer keeps only one of their B items.
        /// </summary>
        public Dictionary<object, object> GetConnections()
        {
            Dictionary<object, object> connections = new Dictionary<object, object>();

            foreach (var kv in _connections)
            {
                connections[kv.Value.Item1] = kv.Value.Item3;
            }

            return connections;
        }

        /// <summary>
        /// Pairs are matched by index, listA[i] with listB[i]. They are drawn only by the first
        /// size allocation, so this call and SetList must both come before the view is first laid
        /// out.
        /// </summary>
        public void SetConnections(IList<object> listA, IList<object> listB)
        {
            _setConnectionsListA = listA;
            _setConnectionsListB = listB;

            _setConnectionDrawn = false;
        }

        #endregion // Public Methods
        #region Protected Methods

        protected override void OnSizeAllocated(double width, double height)
        {
            try
            {
                base.OnSizeAllocated(width, height);

                // Nothing is done unless the size really changes. The first allocation adds the
                // preset lines, and then every line is rebuilt from the boxes' laid-out positions.
                if (_width != width || _height != height)
                {
                    _width = width;
                    _height = height;

                    if (!_loaded)
                    {
                        _loaded = true;
                        DrawConnections();
                    }

                    RedrawLines();
                }
            }
            catch (Exception e)
            {
                // Exceptions are reported to App Center rather than escaping the layout pass. One
                // example is a null box for a preset item that has no box.
                Crashes.TrackError(e);
            }
        }

        #endregion // Protected Methods
        #region Private Methods

        private void DrawConnections()
        {
            // A missing list counts as empty, and pairs past the shorter list are ignored. For
            // example, 3 A items and 2 B items give 2 lines.
            int count = Math.Min(_setConnectionsListA?.Count ?? 0, _setConnectionsListB?.Count ?? 0);

            if (count == 0)
            {
                return;
            }

            if (_setConnectionDrawn)
            {
                return;
            }
            // The flag is set before the loop, so a failure part-way through still blocks a second
            // attempt.
            _setConnectionDrawn = true;

            for (int i = 0; i < count; i++)
            {
                var objA = _setConnectionsListA[i];
                var objB = _setConnectionsListB[i];

                // An item that has no box leaves its box null, and GetEndPoints then throws.
                _listADic.TryGetValue(objA, out RelativeLayout rectA);
                _listBDic.TryGetValue(objB, out RelativeLayout rectB);
                var points = GetEndPoints(rectA, rectB);
                Line line = new Line()
                {
                    X1 = points.Item1.X,
                    Y1 = points.Item1.Y,
                    X2 = points.Item2.X,
                    Y2 = points.Item2.Y,
                    Stroke = Brush.Blue,
                    StrokeThickness = 2,
                };

                _connections.Add(line, Tuple.Create(objA, rectA, objB, rectB));
                _absLayout.Children.Add(line);
                // With no flags and default bounds, the line sits at the layout's origin, so its
                // end points share the boxes' coordinates.
                AbsoluteLayout.SetLayoutFlags(line, AbsoluteLayoutFlags.None);
            }
        }

        /// <summary>
        /// Clears the cells, the row definitions and the item-to-box maps, so each call builds the
        /// boxes afresh.
        /// </summary>
        private void DrawBoxes()
        {
            _grid.Children.Clear();
            _grid.RowDefinitions.Clear();
            _listADic.Clear();
            _listBDic.Clear();

            // Rows are 100 high and 20 apart. Column spacing is a fifth of the last width, with a
            // floor of 50: a width of 600 gives 120, and the -1 width before layout gives 50.
            double height = 100;
            _grid.ColumnSpacing = Math.Max(_width * 0.2, 50);
            // One row is made per item of the longer list. For example, 3 A items and 5 B items
            // give 5 rows, with two empty left cells.
            for (int i = Math.Max(_listA?.Count ?? 0, _listB?.Count ?? 0); i-- > 0;)
            {
                _grid.RowDefinitions.Add(new RowDefinition() { Height = height });
            }

            if (_listA != null)
            {
                int row = 0;
                foreach (var i in _listA)
                {
                    BoxView border = new BoxView
                    {
                        BackgroundColor = Color.Black,
                        CornerRadius = 10
                    };

                    BoxView box = new BoxView
                    {
                        BackgroundColor = Color.White,
                        CornerRadius = 10
                    };

                    // The black box fills the layout, and the white box is inset 2 on every side,
                    // which leaves a border. The white box is child 1, which the tap handlers rely
                    // on when recolouring it.
                    RelativeLayout rect = new RelativeLayout();

                    rect.Children.Add(
                        border,
                        null,
                        null,
                        Constraint.RelativeToParent((l) => { return l.Width; }),
                        Constraint.RelativeToParent((l) => { return l.Height; })
                        );
                    rect.Children.Add(
                        box,
                        Constraint.Constant(2),
                        Constraint.Constant(2),
                        Constraint.RelativeToView(border, (l, v) => { return v.Width - 4; }),
                        Constraint.RelativeToView(border, (l, v) => { return v.Height - 4; }));

                    // The tap carries the item together with its box, which the handlers unpack
                    // and which a new line records.
                    var tap = new TapGestureRecognizer()
                    {
                        Command = new Command(BoxATapped),
                        CommandParameter = Tuple.Create(i, rect),
                    };
                    box.GestureRecognizers.Add(tap);

                    // Items are used as keys, so two equal items in one list make Add throw.
                    _listADic.Add(i, rect);
                    _grid.Children.Add(rect, 0, row);

                    // The label shares the cell on top of the box, and being input-transparent, it
                    // lets taps through to the white box.
                    var label = new Label
                    {
                        Text = $"{i}",
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        InputTransparent = true,
                    };
                    _grid.Children.Add(label, 0, row);

                    ++row;
                }
            }
            // Builds the B column the same way as the A column, but in column 1 and with taps sent
            // to BoxBTapped.
            if (_listB != null)
            {
                int row = 0;
                foreach (var i in _listB)
                {
                    BoxView border = new BoxView
                    {
                        BackgroundColor = Color.Black,
                        CornerRadius = 10
                    };

                    BoxView box = new BoxView
                    {
                        BackgroundColor = Color.White,
                        CornerRadius = 10
                    };

                    RelativeLayout rect = new RelativeLayout();

                    rect.Children.Add(
                        border,
                        null,
                        null,
                        Constraint.RelativeToParent((l) => { return l.Width; }),
                        Constraint.RelativeToParent((l) => { return l.Height; })
                        );
                    rect.Children.Add(
                        box,
                        Constraint.Constant(2),
                        Constraint.Constant(2),
                        Constraint.RelativeToView(border, (l, v) => { return v.Width - 4; }),
                        Constraint.RelativeToView(border, (l, v) => { return v.Height - 4; }));

                    var tap = new TapGestureRecognizer()
                    {
                        Command = new Command(BoxBTapped),
                        CommandParameter = Tuple.Create(i, rect),
                    };
                    box.GestureRecognizers.Add(tap);

                    _listBDic.Add(i, rect);
                    _grid.Children.Add(rect, 1, row);

                    var label = new Label
                    {
                        Text = $"{i}",
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        InputTransparent = true,
                    };
                    _grid.Children.Add(label, 1, row);

                    ++row;
                }
            }
        }

        /// <summary>
        /// New entries go into a fresh dictionary that replaces _connections afterwards, because
        /// changing a dictionary while enumerating it throws.
        /// </summary>
        private void RedrawLines()
        {
            Dictionary<Line, Tuple<object, RelativeLayout, object, RelativeLayout>> connections = new Dictionary<Line, Tuple<object, RelativeLayout, object, RelativeLayout>>();
            foreach (var kv in _connections)
            {
                // Remove old connections
                _absLayout.Children.Remove(kv.Key);

                var points = GetEndPoints(kv.Value.Item2, kv.Value.Item4);
                Line line = new Line()
                {
                    X1 = points.Item1.X,
                    Y1 = points.Item1.Y,
                    X2 = points.Item2.X,
                    Y2 = points.Item2.Y,
                    Stroke = Brush.Blue,
                    StrokeThickness = 2,
                };

                _absLayout.Children.Add(line);
                AbsoluteLayout.SetLayoutFlags(line, AbsoluteLayoutFlags.None);

                connections.Add(line, kv.Value);
            }
            _connections = connections;
        }

        /// <summary>
        /// The previous left box turns back to white and the tapped one turns green, so at most one
        /// box is highlighted. Tapping the same box again keeps it selected.
        /// </summary>
        private void BoxATapped(object arg)
        {
            var selectedItem = arg as Tuple<object, RelativeLayout>;

            lock (_listA)
            {

                if (selectedASide != null)
                {
                    var box = (BoxView)selectedASide.Item2.Children[1];
                    box.BackgroundColor = Color.White;
                }
                selectedASide = selectedItem;
                var box1 = (BoxView)selectedItem.Item2.Children[1];
                box1.BackgroundColor = Color.Green;
            }
        }

        private void BoxBTapped(object arg)
        {
            var selectedItem = arg as Tuple<object, RelativeLayout>;
            var rect = selectedItem.Item2;

            lock (_listB)
            {
                if (selectedASide == null)
                {
                    return;
                }

                // Drops any line from the selected left box or into this right box. For example,
                // with A1–B2 and A2–B3 drawn, tapping A1 then B3 removes both lines before drawing
                // A1–B3.
                RemoveConnection(selectedASide.Item2, rect);

                var points = GetEndPoints(selectedASide.Item2, rect);
                Line line = new Line()
                {
                    X1 = points.Item1.X,
                    Y1 = points.Item1.Y,
                    X2 = points.Item2.X,
                    Y2 = points.Item2.Y,
                    Stroke = Brush.Blue,
                    StrokeThickness = 2,
                };

                _connections.Add(line, Tuple.Create(selectedASide.Item1, selectedASide.Item2, selectedItem.Item1, selectedItem.Item2));
                AbsoluteLayout.SetLayoutFlags(line, AbsoluteLayoutFlags.None);

                _absLayout.Children.Add(line);

                // Clearing the selection means the next link needs a fresh left tap.
                var box = (BoxView)selectedASide.Item2.Children[1];
                box.BackgroundColor = Color.White;
                selectedASide = null;
            }
        }

        /// <summary>
        /// Joins the middle of the left box's right edge to the middle of the right box's left
        /// edge. For example, a width of 500 gives 200-wide columns 100 apart, so row 1 (Y 120,
        /// height 100) maps to (200,170) and (300,170).
        /// </summary>
        private Tuple<Point, Point> GetEndPoints(VisualElement rectA, VisualElement rectB)
        {
            var pointA = new Point
            {
                X = rectA.X + rectA.Width,
                Y = rectA.Height / 2 + rectA.Y
            };
            var pointB = new Point
            {
                X = rectB.X,
                Y = rectB.Y + rectB.Height / 2,
            };

            return Tuple.Create(pointA, pointB);
        }

        private void RemoveConnection(VisualElement rectA, VisualElement rectB)
        {
            // Matches are gathered first and removed after the loop, since removing during
            // enumeration throws. A line matches if it shares either box by reference.
            List<Line> toRemove = new List<Line>();
            foreach (var kv in _connections)
            {
                if (kv.Value.Item2 == rectA || kv.Value.Item4 == rectB)
                {
                    toRemove.Add(kv.Key);
                }
            }

            if (toRemove.Count > 0)
            {
                foreach (var line in toRemove)
                {
                    _absLayout.Children.Remove(line);
                    _connections.Remove(line);
                }
            }
        }

        #endregion // Private Methods
    }
}
