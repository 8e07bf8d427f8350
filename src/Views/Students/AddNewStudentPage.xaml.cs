/*
 * A student entry form whose whole layout is built in code: a dark-blue header with back and
 * submit icons over a framed grid of captions, text entries and two date fields. The page's
 * binding context is an AddNewStudentPageVM, so every entry binding and both header commands
 * resolve against that view model. Each date field is a read-only label plus an icon that open a
 * hidden DatePicker. The picker's handlers then write the chosen date back to the view model as a
 * short date string.
 */
using System;
using RallaTec.ViewModels.Students;
using RallaTec.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RallaTec.Views.Students
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddNewStudentPage : ContentPageBase
    {
        AddNewStudentPageVM AddNewStudentVM;
        private Grid MyContent;
        private Label LblDOB;
        private Label LblJoinDate;
        private DatePicker DtPckDOB;
        private DatePicker DtPckJoin;
        public AddNewStudentPage(Models.Student.GetStudentByClassId studentDetail, Models.Class.ClassModel classDetail)
        {
            // Must run before the next line, because MyContent is only assigned at the end of
            // InitializeComponent.
            InitializeComponent();
            PageContent = MyContent;
            AddNewStudentVM = new AddNewStudentPageVM(Navigation);
            // Set before the view model's properties are filled in, so the bound controls pick up
            // the values as they are assigned.
            BindingContext = AddNewStudentVM;
            AddNewStudentVM.StudentDetail = studentDetail;
            AddNewStudentVM.ClassDetail = classDetail;
             // A null classDetail throws here, after the page and view model are already built.
             AddNewStudentVM.ClassName = classDetail.name;
            }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            AddNewStudentVM.GetStudents();
        }
        private void DtPckDOB_DateSelected(object sender, DateChangedEventArgs e)
        {
            // ToShortDateString follows the current culture, as does DateTime.TryParse in the tap
            // handlers, so the stored text parses back to the same date on the next tap.
            AddNewStudentVM.DOB = DtPckDOB.Date.ToShortDateString();
            // The label starts in the gray placeholder color; turning it black marks that a date
            // has been chosen.
            LblDOB.TextColor = Common.Colors.AppBlackColor;
        }
        private void DtPckJoin_DateSelected(object sender, DateChangedEventArgs e)
        {
            AddNewStudentVM.JoinDate = DtPckJoin.Date.ToShortDateString();
            LblJoinDate.TextColor = Common.Colors.AppBlackColor;
        }
        /// <summary>
        /// Each picker opens on the date already stored, if it reads as one, so confirming or
        /// cancelling without a change keeps that date.
        /// </summary>
        private void DOB_Tapped(object sender, EventArgs e)
        {
            if (DateTime.TryParse(AddNewStudentVM.DOB, out DateTime dob))
                DtPckDOB.Date = dob;
            // Focus on the hidden picker opens its native date dialog.
            DtPckDOB.Focus();
        }

        private void JoinDate_Tapped(object sender, EventArgs e)
        {
            if (DateTime.TryParse(AddNewStudentVM.JoinDate, out DateTime joined))
                DtPckJoin.Date = joined;
            DtPckJoin.Focus();
        }

        private void DtPckDOB_Unfocused(object sender, FocusEventArgs e)
        {            
            // Also runs when the dialog closes without a new selection, so the label gets the
            // picker's date even if DateSelected never fired.
            AddNewStudentVM.DOB = DtPckDOB.Date.ToShortDateString();
            LblDOB.TextColor = Common.Colors.AppBlackColor;
        }

        /// <summary>
        /// The form grid has seven 50-unit field rows, each followed by a 1-unit separator row.
        /// Fields sit on even rows 0 to 12 and separators on odd rows 1 to 13.
        /// </summary>
        private void InitializeComponent()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            var root = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            root.Children.Add(new Image { Aspect = Aspect.Fill, Source = "innerpagebg.png" });

            var backdrop = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            backdrop.Children.Add(new BoxView { BackgroundColor = FromResources<Color>("AppDarkBlueColor") });
            root.Children.Add(backdrop);

            var content = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            var header = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                BackgroundColor = FromResources<Color>("AppDarkBlueColor"),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 50 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 50 }
                }
            };
            Grid.SetRow(header, 0);

            var title = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "New Student",
                FontSize = 30,
                TextColor = FromResources<Color>("AppWhiteColor")
            };
            Grid.SetColumnSpan(title, 3);
            header.Children.Add(title);

            var backTap = new TapGestureRecognizer();
            backTap.SetBinding(TapGestureRecognizer.CommandProperty, "BackCommand");
            var back = new Image
            {
                Margin = new Thickness(10),
                Source = new FontImageSource
                {
                    Glyph = AllIcons.BackAwesomeIcon,
                    Color = Color.White,
                    FontFamily = "FontAwesomeSolid"
                }
            };
            back.GestureRecognizers.Add(backTap);
            header.Children.Add(back);

            var submitTap = new TapGestureRecognizer();
            submitTap.SetBinding(TapGestureRecognizer.CommandProperty, "AddCommand");
            var submit = new Image { Margin = new Thickness(10), Source = "submiticon.png" };
            Grid.SetColumn(submit, 2);
            submit.GestureRecognizers.Add(submitTap);
            header.Children.Add(submit);

            content.Children.Add(header);

            var body = new Grid
            {
                Padding = new Thickness(20),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } }
            };
            Grid.SetRow(body, 1);

            var frame = new Frame
            {
                Padding = new Thickness(15),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = FromResources<Style>("WhitePrimaryFrame"),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(frame, 0);

            var form = new Grid
            {
                ColumnSpacing = 10,
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 80 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 20 }
                }
            };
            for (int i = 0; i < 7; i++)
            {
                form.RowDefinitions.Add(new RowDefinition { Height = 50 });
                form.RowDefinitions.Add(new RowDefinition { Height = 1 });
            }

            form.Children.Add(CreateCaption("Name", 0));
            form.Children.Add(CreateEntry("Student Name", "StudentName", 0, 1));
            form.Children.Add(CreateSeparator(1));

            form.Children.Add(CreateCaption("Date Of Birth", 2));
            LblDOB = CreateDateLabel("DOB", 2, new Thickness(0, 15, 0, 15), DOB_Tapped);
            form.Children.Add(LblDOB);
            form.Children.Add(CreateDateIcon("formdateofbirthicon.png", 2, DOB_Tapped));
            DtPckDOB = new DatePicker { IsVisible = false };
            DtPckDOB.DateSelected += DtPckDOB_DateSelected;
            DtPckDOB.Unfocused += DtPckDOB_Unfocused;
            form.Children.Add(DtPckDOB);
            form.Children.Add(CreateSeparator(3));

            form.Children.Add(CreateCaption("Email", 4));
            var email = CreateEntry("Email", "Email", 4, 2);
            email.Keyboard = Keyboard.Email;
            form.Children.Add(email);
            form.Children.Add(CreateSeparator(5));

            form.Children.Add(CreateCaption("Address", 6));
            form.Children.Add(CreateEntry("Address", "Address", 6, 2));
            form.Children.Add(CreateSeparator(7));

            form.Children.Add(CreateCaption("Class", 8));
            form.Children.Add(CreateEntry("Class Name", "ClassName", 8, 2));
            form.Children.Add(CreateSeparator(9));

            form.Children.Add(CreateCaption("Date joined", 10));
            LblJoinDate = CreateDateLabel("JoinDate", 10, new Thickness(0), JoinDate_Tapped);
            form.Children.Add(LblJoinDate);
            form.Children.Add(CreateDateIcon("formdatejoinedicon.png", 10, JoinDate_Tapped));
            DtPckJoin = new DatePicker { IsVisible = false };
            DtPckJoin.DateSelected += DtPckJoin_DateSelected;
            form.Children.Add(DtPckJoin);
            form.Children.Add(CreateSeparator(11));

            form.Children.Add(CreateCaption("Note", 12));
            form.Children.Add(CreateEntry("Note                                                           ", "Note", 12, 2));
            form.Children.Add(CreateSeparator(13));

            frame.Content = form;
            body.Children.Add(frame);
            content.Children.Add(body);
            root.Children.Add(content);

            MyContent = content;
            Content = root;
        }

        private static T FromResources<T>(string key)
        {
            // A resource whose value is not a T makes this cast throw.
            return (T)Application.Current.Resources[key];
        }

        private static Label CreateCaption(string text, int row)
        {
            var caption = new Label
            {
                Margin = new Thickness(0),
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = text,
                TextColor = FromResources<Color>("AppDarkBlueColor"),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(caption, row);
            return caption;
        }

        private static CustomEntry CreateEntry(string placeholder, string path, int row, int columnSpan)
        {
            var entry = new CustomEntry
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = placeholder,
                PlaceholderColor = FromResources<Color>("AppNormalGrayColor"),
                TextColor = FromResources<Color>("AppBlackColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            entry.SetBinding(Entry.TextProperty, path);
            Grid.SetRow(entry, row);
            Grid.SetColumn(entry, 1);
            // Name passes a span of 1, leaving its third column empty. The other entries pass 2
            // and cover the icon column.
            Grid.SetColumnSpan(entry, columnSpan);
            return entry;
        }

        private static BoxView CreateSeparator(int row)
        {
            var separator = new BoxView { BackgroundColor = FromResources<Color>("AppDarkGrayColor") };
            Grid.SetRow(separator, row);
            Grid.SetColumn(separator, 1);
            // Covers columns 1 and 2 only, so the caption column has no rule under it.
            Grid.SetColumnSpan(separator, 2);
            return separator;
        }

        private static Label CreateDateLabel(string path, int row, Thickness margin, EventHandler tapped)
        {
            var label = new Label
            {
                Margin = margin,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = FromResources<Color>("AppNormalGrayColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            label.SetBinding(Label.TextProperty, path);
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 1);
            var tap = new TapGestureRecognizer();
            // The label and its icon share one handler, so tapping either opens the same picker.
            tap.Tapped += tapped;
            label.GestureRecognizers.Add(tap);
            return label;
        }

        private static Image CreateDateIcon(string source, int row, EventHandler tapped)
        {
            var icon = new Image { Aspect = Aspect.AspectFit, Source = source };
            Grid.SetRow(icon, row);
            Grid.SetColumn(icon, 2);
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            icon.GestureRecognizers.Add(tap);
            return icon;
        }
    }
}
