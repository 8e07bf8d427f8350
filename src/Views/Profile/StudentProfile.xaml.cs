/*
 * Builds a student profile page in code: a header with a menu button, a round profile picture, and
 * a card of detail rows, with a hidden photo-source sheet on top. A StudentProfileVM created with
 * the page's Navigation is the binding context, and labels, the picture and the option taps bind
 * to its members by path. Each time the page appears it asks the view model to load profile
 * details. The camera icon shows the dimmed overlay and the sheet together, and Cancel or a
 * "LoadImage" message hides both.
 */
using RallaTec.ViewModels.Profile;
using Microsoft.AppCenter.Crashes;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ImageCircle.Forms.Plugin.Abstractions;

namespace RallaTec.Views.Profile
{
    /// <summary>  
    /// Class for Student Profile.  
    /// </summary>  
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StudentProfile : ContentPage
    {
        #region Declaration  
        /// <summary>  
        /// ViewModel reference for the Page.  
        /// </summary>  
        StudentProfileVM StudentProfileVM;
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Assigned in InitializeComponent, so they are null until it has run.
        /// </summary>
        private CircleImage imgUserProfile;
        private Grid GrdGallery;
        private Grid GrdGallery1;
        private Grid BtnCancel;

        /// <summary>
        /// Shared by the sheet's option labels and the line between them, so both stay the same
        /// color.
        /// </summary>
        private static readonly Color OptionTextColor = Color.FromHex("#132146");
        #endregion

        #region Constructors  
        public StudentProfile()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            // Must run before the subscription below, because its handler and the tap handlers use
            // GrdGallery and GrdGallery1, which are created here.
            InitializeComponent();
            StudentProfileVM = new StudentProfileVM(this.Navigation);

            // The path bindings set up while building the layout resolve only once this context is
            // assigned.
            this.BindingContext = StudentProfileVM;
            // Any "LoadImage" message sent with a string sender closes the photo panel. The page
            // itself is the subscriber, which MessagingCenter holds weakly, so a closed page can be
            // freed and its handler goes with it.
            MessagingCenter.Subscribe<string>(this, "LoadImage", (sender) =>
            {
                // The message can arrive on any thread, so the visibility changes are moved to the
                // UI thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        GrdGallery.IsVisible = false;
                        GrdGallery1.IsVisible = false;
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                });
            });
        }
        #endregion

        #region Overridden Methods  
        /// <summary>  
        /// When overridden, allows application developers to customize behavior immediately prior to the  
        /// <see cref="T:Xamarin.Forms.Page" /> becoming visible.  
        /// </summary>  
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so returning to the page reloads the details.
            await StudentProfileVM.GetProfileDetail();
        }
        #endregion


        /// <summary>
        /// Both grids are hidden together, because the overlay alone would leave the screen dimmed
        /// with no options.
        /// </summary>
        private void GalleryCancel_Tapped(object sender, EventArgs e)
        {
            this.GrdGallery.IsVisible = false;
            this.GrdGallery1.IsVisible = false;
        }

        private void SelectMediaType_Tapped(object sender, EventArgs e)
        {
            this.GrdGallery.IsVisible = true;
            this.GrdGallery1.IsVisible = true;
        }

        #region LAYOUT
        /// <summary>
        /// The overlay and the sheet are added to pageGrid after contentGrid, so they draw on top
        /// and catch taps while visible. The details card is shifted up 60 so that it slides under
        /// the 100-high picture row. Rows 3, 5, 7 and 9 are 1-high separator lines between the
        /// detail rows.
        /// </summary>
        private void InitializeComponent()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            var pageGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var contentGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            contentGrid.Children.Add(new Image
            {
                Source = "innerpagebg.png",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.Fill
            });

            var mainGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            // header bar
            var headerGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = GetResource<Color>("AppDarkBlueColor")
            };
            Grid.SetRow(headerGrid, 0);

            var menuGrid = new Grid
            {
                WidthRequest = 50,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var menuTap = new TapGestureRecognizer();
            menuTap.SetBinding(TapGestureRecognizer.CommandProperty, "MenuCommand");
            menuGrid.GestureRecognizers.Add(menuTap);
            menuGrid.Children.Add(new Image
            {
                Source = "menuicon.png",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Aspect = Aspect.AspectFit
            });
            headerGrid.Children.Add(menuGrid);

            headerGrid.Children.Add(new Label
            {
                Text = "Profile",
                TextColor = GetResource<Color>("AppWhiteColor"),
                FontSize = 18,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            });
            mainGrid.Children.Add(headerGrid);

            // profile body
            var bodyGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20),
                RowDefinitions =
                {
                    new RowDefinition { Height = 100 },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            Grid.SetRow(bodyGrid, 1);

            var detailsGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 1 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 1 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 1 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 1 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 10 }
                }
            };

            var nameLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 20,
                TextColor = GetResource<Color>("AppPinkColor"),
                FontAttributes = FontAttributes.Bold
            };
            nameLabel.SetBinding(Label.TextProperty, "GetProfileDetailData.name");
            Grid.SetRow(nameLabel, 1);
            detailsGrid.Children.Add(nameLabel);

            detailsGrid.Children.Add(CreateDetailRow(2, "dobicon.png", "Date of birth", "GetProfileDetailData.DobInString"));
            detailsGrid.Children.Add(CreateSeparator(3));
            detailsGrid.Children.Add(CreateDetailRow(4, "emailicon.png", "Email", "GetProfileDetailData.email"));
            detailsGrid.Children.Add(CreateSeparator(5));
            detailsGrid.Children.Add(CreateDetailRow(6, "addressicon.png", "Address", "GetProfileDetailData.address"));
            detailsGrid.Children.Add(CreateSeparator(7));
            detailsGrid.Children.Add(CreateDetailRow(8, "datejoinedicon.png", "Date joined", "GetProfileDetailData.JoinDateInString"));
            detailsGrid.Children.Add(CreateSeparator(9));
            detailsGrid.Children.Add(CreateDetailRow(10, "classnameicon.png", "Class", "GetProfileDetailData.className"));

            var detailsFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Style = GetResource<Style>("WhitePrimaryFrame"),
                TranslationY = -60,
                Content = detailsGrid
            };
            Grid.SetRow(detailsFrame, 1);
            bodyGrid.Children.Add(detailsFrame);

            imgUserProfile = new CircleImage
            {
                BackgroundColor = Color.Transparent,
                BorderThickness = 0,
                BorderColor = Color.Blue,
                HeightRequest = 100,
                WidthRequest = 100,
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                StyleId = "imgUserProfile"
            };
            imgUserProfile.SetBinding(Image.SourceProperty, "StudentProfilePicture");
            Grid.SetRow(imgUserProfile, 0);
            bodyGrid.Children.Add(imgUserProfile);

            var cameraIcon = new Image
            {
                Source = "profilecameraicon.png",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HeightRequest = 30,
                WidthRequest = 30,
                TranslationY = -10,
                TranslationX = 40
            };
            var cameraTap = new TapGestureRecognizer();
            cameraTap.Tapped += SelectMediaType_Tapped;
            cameraIcon.GestureRecognizers.Add(cameraTap);
            Grid.SetRow(cameraIcon, 0);
            bodyGrid.Children.Add(cameraIcon);

            mainGrid.Children.Add(bodyGrid);
            contentGrid.Children.Add(mainGrid);
            pageGrid.Children.Add(contentGrid);

            // dimmed overlay behind the photo source sheet
            GrdGallery = new Grid
            {
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                BackgroundColor = Color.Black,
                Opacity = 0.5,
                StyleId = "GrdGallery"
            };
            pageGrid.Children.Add(GrdGallery);

            // photo source sheet
            GrdGallery1 = new Grid
            {
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                BackgroundColor = Color.Transparent,
                StyleId = "GrdGallery1",
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = 101 },
                    new RowDefinition { Height = 50 }
                }
            };

            var optionsGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                RowSpacing = 0,
                BackgroundColor = Color.White,
                RowDefinitions =
                {
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = 1 },
                    new RowDefinition { Height = 50 }
                }
            };
            Grid.SetRow(optionsGrid, 1);

            optionsGrid.Children.Add(CreateGalleryOption(0, "Take Photo", "CameraCommand"));

            var optionsSeparator = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = OptionTextColor,
                Margin = new Thickness(15, 0, 15, 0)
            };
            Grid.SetRow(optionsSeparator, 1);
            optionsGrid.Children.Add(optionsSeparator);

            optionsGrid.Children.Add(CreateGalleryOption(2, "Select photo from library", "GalleryCommand"));
            GrdGallery1.Children.Add(optionsGrid);

            BtnCancel = new Grid
            {
                HeightRequest = 50,
                IsVisible = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                BackgroundColor = GetResource<Color>("AppDarkBlueColor"),
                StyleId = "BtnCancel"
            };
            Grid.SetRow(BtnCancel, 2);
            var cancelTap = new TapGestureRecognizer();
            cancelTap.Tapped += GalleryCancel_Tapped;
            BtnCancel.GestureRecognizers.Add(cancelTap);
            BtnCancel.Children.Add(new Label
            {
                StyleId = "Heavy",
                Text = "Cancel",
                TextColor = Color.White,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            });
            GrdGallery1.Children.Add(BtnCancel);

            pageGrid.Children.Add(GrdGallery1);

            Content = pageGrid;
        }

        /// <summary>
        /// Throws if the key is missing or the value is of another type, rather than returning a
        /// default.
        /// </summary>
        private static T GetResource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// After the 10 right padding and the 40-wide icon column, the caption and value columns
        /// split the rest 1 : 1.5. For a row 300 wide, 250 is left, giving 100 for the caption and
        /// 150 for the value.
        /// </summary>
        private static Grid CreateDetailRow(int row, string icon, string caption, string bindingPath)
        {
            var rowGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 0,
                Padding = new Thickness(0, 0, 10, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 40 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) }
                }
            };
            Grid.SetRow(rowGrid, row);

            var iconImage = new Image
            {
                Source = icon,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(iconImage, 0);
            rowGrid.Children.Add(iconImage);

            var captionLabel = new Label
            {
                Text = caption,
                TextColor = GetResource<Color>("AppDarkBlueColor"),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(captionLabel, 1);
            rowGrid.Children.Add(captionLabel);

            var valueLabel = new Label
            {
                TextColor = GetResource<Color>("AppBlackColor"),
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            };
            // The path is resolved against the inherited binding context, which is the page's view
            // model.
            valueLabel.SetBinding(Label.TextProperty, bindingPath);
            Grid.SetColumn(valueLabel, 2);
            rowGrid.Children.Add(valueLabel);

            return rowGrid;
        }

        private static Grid CreateSeparator(int row)
        {
            var separator = new Grid
            {
                BackgroundColor = GetResource<Color>("AppLightGrayColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 0, 10, 0)
            };
            Grid.SetRow(separator, row);
            return separator;
        }

        /// <summary>
        /// The tap runs the bound view model command but does not hide the sheet. Only Cancel or a
        /// "LoadImage" message hides it.
        /// </summary>
        private static Grid CreateGalleryOption(int row, string text, string commandPath)
        {
            var optionGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };
            Grid.SetRow(optionGrid, row);

            var optionTap = new TapGestureRecognizer();
            optionTap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            optionGrid.GestureRecognizers.Add(optionTap);

            optionGrid.Children.Add(new Label
            {
                StyleId = "Heavy",
                Text = text,
                TextColor = OptionTextColor,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            });

            return optionGrid;
        }
        #endregion
    }
}
