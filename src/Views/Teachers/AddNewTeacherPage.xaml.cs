/*
 * Builds a teacher edit form in code: a header with a back icon, a framed form (name, email,
 * class, date joined, note) and a save button, all bound to a view model. The constructor builds
 * the layout first, passes its content grid to the base page, then sets the binding context and
 * class list. The class and date rows show labels. Tapping a label focuses a hidden picker, and
 * the picker's events restyle or rewrite the label.
 */
using System;
using RallaTec.CustomControls;
using RallaTec.Common;
using RallaTec.Helpers;
using RallaTec.Models.Teacher;
using RallaTec.ViewModels.Teachers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RallaTec.Views.Teachers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddNewTeacherPage : ContentPageBase
    {
        AddNewTeacherPageVM AddNewTeacherVM;
        private Grid MyContent;
        private Label LblClass;
        private CustomPicker PckClass;
        private Label LblJoinDate;
        private DatePicker DtPckJoin;
        public AddNewTeacherPage(TeacherModel teacherDetail, bool isUpdate)
        {
            InitializeComponent();
            // MyContent is only assigned inside InitializeComponent, so this line must come after
            // that call.
            this.PageContent = MyContent;
            BindingContext = AddNewTeacherVM = new AddNewTeacherPageVM(Navigation, teacherDetail, isUpdate);
            // The hidden class picker binds its ItemsSource to ClassList, so this list is what the
            // user can choose from.
            AddNewTeacherVM.ClassList = Constants.GetAllClassList;
        }
        #region Event

        private void DtPckJoin_DateSelected(object sender, DateChangedEventArgs e)
        {
            // The label starts in a lighter color; darkening it once a date is picked signals that
            // a value is set. The picked date is written into the label, as the model does not notify.
            LblJoinDate.Text = DtPckJoin.Date.ToString("MM/dd/yyyy");
            LblJoinDate.TextColor = Colors.AppBlackColor;
        }

        void JoinDate_Tapped(object sender, EventArgs e)
        {
            // The date picker is invisible. Focusing it is how its dialog opens from the visible
            // label row.
            DtPckJoin.Focus();
        }

        private void PckClass_SelectedIndexChanged(object sender,EventArgs e)
        {
            // The label's text comes from its SelectedClass.name binding; this handler only
            // changes its color.
            if (sender is CustomPicker picker)
            {
                LblClass.TextColor = Colors.AppBlackColor;
            }
        }

        void Class_Tapped(object sender, EventArgs e)
        {
            PckClass.Focus();
        }
        #endregion 

        #region Layout

        private void InitializeComponent()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            var root = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            root.Children.Add(new Image { Aspect = Aspect.Fill, Source = "innerpagebg.png" });

            var headerBackground = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            headerBackground.Children.Add(new BoxView { BackgroundColor = ResourceColor("AppDarkBlueColor") });
            root.Children.Add(headerBackground);

            MyContent = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            var header = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = 50 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 50 }
                },
                ColumnSpacing = 0,
                RowSpacing = 0,
                BackgroundColor = ResourceColor("AppDarkBlueColor")
            };
            Grid.SetRow(header, 0);

            var title = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "Edit Teacher",
                FontSize = 30,
                TextColor = ResourceColor("AppWhiteColor")
            };
            Grid.SetColumnSpan(title, 3);
            header.Children.Add(title);

            var back = new Image { Margin = new Thickness(10) };
            var backTap = new TapGestureRecognizer();
            backTap.SetBinding(TapGestureRecognizer.CommandProperty, "BackCommand");
            back.GestureRecognizers.Add(backTap);
            back.Source = new FontImageSource
            {
                Glyph = AllIcons.BackAwesomeIcon,
                Color = Color.White,
                FontFamily = "FontAwesomeSolid"
            };
            header.Children.Add(back);
            MyContent.Children.Add(header);

            var body = new Grid
            {
                Padding = new Thickness(20),
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 60 }
                }
            };
            Grid.SetRow(body, 1);

            var frame = new Frame
            {
                Padding = new Thickness(15),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)Application.Current.Resources["WhitePrimaryFrame"],
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(frame, 0);

            var form = new Grid
            {
                ColumnSpacing = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = 15 }
                }
            };

            // Name
            Grid nameField;
            form.Children.Add(CreateFieldRow(0, "Name", out nameField));
            nameField.Children.Add(CreateEntry("Teacher Name", "Teacher.name"));
            nameField.Children.Add(CreateUnderline());

            // Email
            Grid emailField;
            form.Children.Add(CreateFieldRow(1, "Email", out emailField));
            var emailEntry = CreateEntry("Email", "Teacher.email");
            emailEntry.Keyboard = Keyboard.Email;
            emailField.Children.Add(emailEntry);
            emailField.Children.Add(CreateUnderline());

            // Class
            Grid classField;
            form.Children.Add(CreateFieldRow(2, "Class", out classField));
            var classTap = new TapGestureRecognizer();
            classTap.Tapped += Class_Tapped;
            classField.GestureRecognizers.Add(classTap);

            var classDisplay = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 15 }
                }
            };
            Grid.SetRow(classDisplay, 0);

            LblClass = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = ResourceColor("AppBlackColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(LblClass, 0);
            LblClass.SetBinding(Label.TextProperty, "SelectedClass.name");
            classDisplay.Children.Add(LblClass);

            var classArrow = new Image { Aspect = Aspect.AspectFit, Source = "formdropdownarrowicon.png" };
            Grid.SetColumn(classArrow, 1);
            classDisplay.Children.Add(classArrow);

            classField.Children.Add(classDisplay);
            classField.Children.Add(CreateUnderline());

            PckClass = new CustomPicker { IsVisible = false };
            PckClass.ItemDisplayBinding = new Binding("name");
            PckClass.SetBinding(Picker.ItemsSourceProperty, "ClassList");
            PckClass.SelectedIndexChanged += PckClass_SelectedIndexChanged;
            PckClass.SetBinding(Picker.SelectedItemProperty, "SelectedClass");
            classField.Children.Add(PckClass);

            // Date joined
            Grid joinField;
            form.Children.Add(CreateFieldRow(3, "Date joined", out joinField));

            var joinDisplay = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 20 }
                }
            };
            Grid.SetRow(joinDisplay, 0);
            var joinTap = new TapGestureRecognizer();
            joinTap.Tapped += JoinDate_Tapped;
            joinDisplay.GestureRecognizers.Add(joinTap);

            LblJoinDate = new Label
            {
                Margin = new Thickness(0, 15, 0, 15),
                FontSize = 16,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = ResourceColor("AppNormalGrayColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(LblJoinDate, 0);
            LblJoinDate.SetBinding(Label.TextProperty, "Teacher.joinDate");
            joinDisplay.Children.Add(LblJoinDate);

            var joinIcon = new Image { Aspect = Aspect.AspectFit, Source = "formdatejoinedicon.png" };
            Grid.SetColumn(joinIcon, 1);
            joinDisplay.Children.Add(joinIcon);

            DtPckJoin = new DatePicker();
            DtPckJoin.SetBinding(DatePicker.DateProperty, "Teacher.joinDate");
            DtPckJoin.DateSelected += DtPckJoin_DateSelected;
            DtPckJoin.IsVisible = false;
            joinDisplay.Children.Add(DtPckJoin);

            joinField.Children.Add(joinDisplay);
            joinField.Children.Add(CreateUnderline());

            // Note
            Grid noteField;
            form.Children.Add(CreateFieldRow(4, "Note", out noteField));
            noteField.Children.Add(CreateEntry("Note                                                           ", "Teacher.note"));
            noteField.Children.Add(CreateUnderline());

            frame.Content = form;
            body.Children.Add(frame);

            var save = new Button
            {
                Text = "SAVE",
                CornerRadius = 10,
                TextColor = Color.White,
                BackgroundColor = ResourceColor("AppDarkBlueColor")
            };
            Grid.SetRow(save, 1);
            save.SetBinding(Button.CommandProperty, "SaveCommand");
            body.Children.Add(save);

            MyContent.Children.Add(body);
            root.Children.Add(MyContent);

            Content = root;
        }

        /// <summary>
        /// The cast throws if the key is missing or the resource is not a Color.
        /// </summary>
        private static Color ResourceColor(string key)
        {
            return (Color)Application.Current.Resources[key];
        }

        /// <summary>
        /// Returns a two-column row: an 80-wide bold caption and, through the out parameter, a
        /// field grid. The field grid's star row holds the control (row 0), and its 1-high row
        /// holds the underline that CreateUnderline places in row 1.
        /// </summary>
        private static Grid CreateFieldRow(int row, string caption, out Grid field)
        {
            var rowGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = 80 },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid.SetRow(rowGrid, row);

            var label = new Label
            {
                Margin = new Thickness(0),
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = caption,
                TextColor = ResourceColor("AppDarkBlueColor"),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, 0);
            rowGrid.Children.Add(label);

            field = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = 1 }
                }
            };
            Grid.SetColumn(field, 1);
            rowGrid.Children.Add(field);

            return rowGrid;
        }

        private static CustomEntry CreateEntry(string placeholder, string bindingPath)
        {
            var entry = new CustomEntry
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = placeholder,
                PlaceholderColor = ResourceColor("AppNormalGrayColor"),
                TextColor = ResourceColor("AppBlackColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(entry, 0);
            // The path is resolved against the page's BindingContext, so "Teacher.email" reads the
            // view model's Teacher.email.
            entry.SetBinding(Entry.TextProperty, bindingPath);
            return entry;
        }

        private static Grid CreateUnderline()
        {
            var line = new Grid
            {
                BackgroundColor = ResourceColor("AppDarkGrayColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Row 1 of a field grid is 1 unit high, so this filling grid draws as a thin line
            // under the control.
            Grid.SetRow(line, 1);
            return line;
        }

        #endregion
    }
}
