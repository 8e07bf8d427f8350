/*
 * Builds in code a detail page for one class record: a header with a title, a back icon and an
 * edit icon, a card of four bound fields, a card of two link rows, and a delete button. The
 * constructor builds the whole visual tree first, then passes the content grid to the base page
 * through PageContent, and finally sets a view model as BindingContext. Every binding made by the
 * builder methods is a bare path string, such as "ClassDetail.name" or "BackCommand", so it
 * resolves against that view model. Taps reach the view model only through command bindings on
 * gesture recognizers. Colours and styles are looked up in the page's resources first, then in the
 * application's.
 */
using RallaTec.Models.Class;
using RallaTec.ViewModels.Classes;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace RallaTec.Views.Classes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassDetailPage : ContentPageBase
    {
        /// <summary>
        /// The same view model instance is set as BindingContext; OnAppearing reaches it through
        /// this field.
        /// </summary>
        ClassDetailPageVM ClassDetailVM;
        /// <summary>
        /// Stays null until InitializeComponent builds it, so the constructor may only read it
        /// after that call.
        /// </summary>
        private Grid MyContent;
        public ClassDetailPage(ClassModel classDetail)
        {
            InitializeComponent();

            // Must follow InitializeComponent, because assigning it earlier would pass null to the
            // base page.
            PageContent = MyContent;
            // The bindings built by the helpers have had no source until now; setting
            // BindingContext last lets them all resolve at once. The view model gets this page's
            // Navigation and the class model passed in.
            this.BindingContext = ClassDetailVM = new ClassDetailPageVM(this.Navigation, classDetail);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on each appearance, including a return from a pushed page, so the counter
            // starts again from 0 every time.
            this.ClassDetailVM.ClassDetailPageCount = 0;
        }

        /// <summary>
        /// Root is a single-cell grid, so the background image, the 50-unit dark header strip and
        /// MyContent all overlap; later children draw on top, so the order of adds matters. The
        /// system navigation bar is hidden because the header row supplies its own back icon.
        /// MyContent is registered under "MyContent" in the page's name scope, and an existing
        /// scope is reused if one is present.
        /// </summary>
        private void InitializeComponent()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            var root = new Grid { ColumnSpacing = 0, RowSpacing = 0 };

            root.Children.Add(new Image { Aspect = Aspect.Fill, Source = "innerpagebg.png" });

            var headerBackground = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            headerBackground.Children.Add(new BoxView { BackgroundColor = GetResource<Color>("AppDarkBlueColor") });
            root.Children.Add(headerBackground);

            MyContent = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnSpacing = 0,
                RowSpacing = 0,
                StyleId = "MyContent"
            };
            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("MyContent", MyContent);

            MyContent.Children.Add(CreateHeader());
            MyContent.Children.Add(CreateBody());

            root.Children.Add(MyContent);
            Content = root;
        }

        /// <summary>
        /// Three columns of 50, star and 50. The title spans all three, so it is centred across the
        /// full width while the icons sit over its edges.
        /// </summary>
        private Grid CreateHeader()
        {
            var header = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 50 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 50 }
                },
                ColumnSpacing = 0,
                RowSpacing = 0,
                BackgroundColor = GetResource<Color>("AppDarkBlueColor")
            };
            // Puts the header in the 50-unit top row of MyContent, lined up with the dark strip
            // drawn behind it.
            Grid.SetRow(header, 0);

            var titleLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 30,
                TextColor = GetResource<Color>("AppWhiteColor")
            };
            // Spanning all columns keeps the title centred on the page, not just in the narrower
            // middle column.
            Grid.SetColumnSpan(titleLabel, 3);
            titleLabel.SetBinding(Label.TextProperty, "TitleClass");
            header.Children.Add(titleLabel);

            var backImage = new Image
            {
                Margin = 10,
                Source = new FontImageSource { Glyph = AllIcons.BackAwesomeIcon, Color = Color.White, FontFamily = "FontAwesomeSolid" }
            };
            // No column is set, so the back icon stays in column 0.
            backImage.GestureRecognizers.Add(CreateTap("BackCommand"));
            header.Children.Add(backImage);

            var editImage = new Image
            {
                Margin = 15,
                Source = new FontImageSource { Glyph = "\uF303", FontFamily = "FontAwesomeSolid", Color = Color.Orange }
            };
            // The edit icon goes in the right-hand 50-unit column.
            Grid.SetColumn(editImage, 2);
            editImage.GestureRecognizers.Add(CreateTap("EditCommand"));
            header.Children.Add(editImage);

            return header;
        }

        /// <summary>
        /// Three Auto rows hold the details card, the links card and the delete button. The star
        /// row takes the leftover height, so these sections stay packed at the top. Each child sets
        /// its own row in its builder.
        /// </summary>
        private Grid CreateBody()
        {
            var body = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            // Row 1 of MyContent is the star row under the header.
            Grid.SetRow(body, 1);

            body.Children.Add(CreateDetailSection());
            body.Children.Add(CreateLinkSection());
            body.Children.Add(CreateDeleteButton());

            return body;
        }

        private Grid CreateDetailSection()
        {
            // Content rows of 45 alternate with 1-unit rows that hold the separators. Rows 0, 2, 4
            // and 6 get fields, and rows 1, 3 and 5 get separators, so the fields take 4×45 + 3×1
            // = 183 units before the frame's padding of 15.
            var detailGrid = new Grid
            {
                ColumnSpacing = 10,
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = 45 },
                    new RowDefinition { Height = 1 },
                    new RowDefinition { Height = 45 },
                    new RowDefinition { Height = 1 },
                    new RowDefinition { Height = 45 },
                    new RowDefinition { Height = 1 },
                    new RowDefinition { Height = 45 },
                    new RowDefinition { Height = 0 }
                }
            };

            // Name, Code and Start Date pass true so their text aligns to the end; Teacher passes
            // false.
            detailGrid.Children.Add(CreateDetailRow(0, CreateIcon("classnameicon.png"), "Name",
                CreateValueLabel("ClassDetail.name", null, true)));
            detailGrid.Children.Add(CreateSeparator(1));

            // Unlike the other icons, this one is a font glyph with a fixed height of 15, not an
            // image file.
            var codeIcon = new Image
            {
                HeightRequest = 15,
                Source = new FontImageSource { Glyph = "\uF292", Color = Color.Black, FontFamily = "FontAwesomeSolid" }
            };
            detailGrid.Children.Add(CreateDetailRow(2, codeIcon, "Code",
                CreateValueLabel("ClassDetail.code", null, true)));
            detailGrid.Children.Add(CreateSeparator(3));

            // If the bound value is a DateTime, the standard "d" specifier renders it as the
            // current culture's short date.
            detailGrid.Children.Add(CreateDetailRow(4, CreateIcon("calendaricon.png"), "Start Date",
                CreateValueLabel("ClassDetail.startDate", "{0:d}", true)));
            detailGrid.Children.Add(CreateSeparator(5));

            detailGrid.Children.Add(CreateDetailRow(6, CreateIcon("teachernameicon.png"), "Teacher",
                CreateValueLabel("ClassDetail.teacherName", null, false)));

            var detailFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Style = GetResource<Style>("WhitePrimaryFrame"),
                Padding = 15,
                Content = detailGrid
            };

            // Wraps the card in a grid with padding 20 on every side, and places it in row 0 of
            // the body.
            var section = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 20,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } }
            };
            Grid.SetRow(section, 0);
            section.Children.Add(detailFrame);

            return section;
        }

        private Grid CreateLinkSection()
        {
            // Rows of 50 for the links alternate with 1-unit rows for the separators.
            var linkGrid = new Grid
            {
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = 1 },
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = 1 }
                }
            };

            // A bottom margin of 5 here and a top margin of 5 on the second link keep both rows
            // clear of the separator between them.
            linkGrid.Children.Add(CreateLinkRow(0, "assessmentschecklisticon.png", "Assessments", "AssessmentCommand",
                new Thickness(0, 0, 0, 5)));

            var separator = CreateSeparator(1);
            // The negative margin of 15 cancels the frame's horizontal padding of 15, so the line
            // reaches both edges of the card.
            separator.Margin = new Thickness(-15, 0, -15, 0);
            linkGrid.Children.Add(separator);

            linkGrid.Children.Add(CreateLinkRow(2, "studentsicon.png", "Students", "StudentCommand",
                new Thickness(0, 5, 0, 0)));

            var linkFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Style = GetResource<Style>("WhitePrimaryFrame"),
                Padding = new Thickness(15, 10, 15, 10),
                Content = linkGrid
            };

            // Uses less top padding (5) than the details section above it, and places this card in
            // row 1 of the body.
            var section = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20, 5, 20, 10),
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } }
            };
            Grid.SetRow(section, 1);
            section.Children.Add(linkFrame);

            return section;
        }

        /// <summary>
        /// Fills row 2 of the body. The image and the label share one grid cell; the image is
        /// pushed to the start and the label is centred.
        /// </summary>
        private Frame CreateDeleteButton()
        {
            var deleteFrame = new Frame
            {
                Style = GetResource<Style>("SecondaryFrame"),
                BackgroundColor = GetResource<Color>("AppDarkPinkColor"),
                HeightRequest = 45,
                Margin = new Thickness(20, 10, 20, 0),
                BorderColor = GetResource<Color>("AppDarkPinkColor")
            };
            Grid.SetRow(deleteFrame, 2);

            var deleteGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(15, 0, 10, 0)
            };
            // The tap recognizer sits on the inner grid, so the delete command fires on taps over
            // the area that grid covers.
            deleteGrid.GestureRecognizers.Add(CreateTap("DeleteCommand"));
            deleteGrid.Children.Add(new Image
            {
                Source = "deleteicon.png",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Aspect = Aspect.AspectFit
            });
            deleteGrid.Children.Add(new Label
            {
                Text = "Delete",
                TextColor = GetResource<Color>("AppWhiteColor"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            });

            deleteFrame.Content = deleteGrid;
            return deleteFrame;
        }

        /// <summary>
        /// Columns are Auto for the icon, Auto for the caption and star for the value. This lets an
        /// end-aligned value push its text to the right edge. The caller chooses the row index.
        /// </summary>
        private Grid CreateDetailRow(int row, View icon, string caption, Label value)
        {
            var grid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid.SetRow(grid, row);

            // Sets attached properties on the view the caller passed in, not on a copy.
            Grid.SetColumn(icon, 0);
            grid.Children.Add(icon);

            var captionLabel = new Label
            {
                Text = caption,
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                TextColor = GetResource<Color>("AppDarkBlueColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 0)
            };
            Grid.SetColumn(captionLabel, 1);
            Grid.SetRow(captionLabel, 0);
            grid.Children.Add(captionLabel);

            Grid.SetColumn(value, 2);
            grid.Children.Add(value);

            return grid;
        }

        /// <summary>
        /// The path is relative to the inherited BindingContext. A null stringFormat leaves the
        /// value unformatted.
        /// </summary>
        private Label CreateValueLabel(string path, string stringFormat, bool alignTextEnd)
        {
            var label = new Label
            {
                FontSize = 16,
                TextColor = GetResource<Color>("AppBlackColor"),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            if (alignTextEnd)
            {
                label.HorizontalTextAlignment = TextAlignment.End;
            }
            label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
            return label;
        }

        /// <summary>
        /// The recognizer is on the whole row grid, so a tap anywhere on the icon, caption or arrow
        /// runs the command. The arrow sits in the trailing Auto column.
        /// </summary>
        private Grid CreateLinkRow(int row, string iconSource, string caption, string commandPath, Thickness margin)
        {
            var grid = new Grid
            {
                ColumnSpacing = 10,
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = margin,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            Grid.SetRow(grid, row);
            grid.GestureRecognizers.Add(CreateTap(commandPath));

            var icon = CreateIcon(iconSource);
            Grid.SetColumn(icon, 0);
            grid.Children.Add(icon);

            var captionLabel = new Label
            {
                Text = caption,
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                TextColor = GetResource<Color>("AppDarkBlueColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 0)
            };
            Grid.SetColumn(captionLabel, 1);
            Grid.SetRow(captionLabel, 0);
            grid.Children.Add(captionLabel);

            var arrow = CreateIcon("nextarrowicon.png");
            Grid.SetColumn(arrow, 2);
            grid.Children.Add(arrow);

            return grid;
        }

        /// <summary>
        /// The separator is an empty grid whose background colour fills whatever row height the
        /// caller's grid gives it, for example 1 unit.
        /// </summary>
        private Grid CreateSeparator(int row)
        {
            var separator = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = GetResource<Color>("AppDarkGrayColor")
            };
            Grid.SetRow(separator, row);
            return separator;
        }

        /// <summary>
        /// The string is converted implicitly to an ImageSource.
        /// </summary>
        private static Image CreateIcon(string source)
        {
            return new Image
            {
                Source = source,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Aspect = Aspect.AspectFit
            };
        }

        /// <summary>
        /// Only a path is bound, so the command is found on the BindingContext the recognizer
        /// inherits once the view model is set.
        /// </summary>
        private static TapGestureRecognizer CreateTap(string commandPath)
        {
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            return tap;
        }

        /// <summary>
        /// The page dictionary is checked first; if the key is not there, the application
        /// dictionary is used with no further fallback. The cast to T fails at run time when the
        /// stored value has a different type.
        /// </summary>
        private T GetResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (T)value;
            }
            return (T)Application.Current.Resources[key];
        }
    }
}
