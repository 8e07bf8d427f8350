using RallaTec.ViewModels.Profile;
using Microsoft.AppCenter.Crashes;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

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

        #region Constructors  
        public StudentProfile()
        {
            // Set before InitializeComponent so the page is built without a navigation bar.
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            StudentProfileVM = new StudentProfileVM(this.Navigation);

            this.BindingContext = StudentProfileVM;
            // Any "LoadImage" message sent with a string sender closes the photo panel; this page
            // never unsubscribes, so the handler stays registered after the page is gone.
            MessagingCenter.Subscribe<string>("", "LoadImage", (sender) =>
            {
                // MessagingCenter may deliver on a background thread; the grids are UI elements
                // and must be changed on the main thread.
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
            // Runs on every appearance, so profile details are reloaded each time the page returns
            // to view.
            await StudentProfileVM.GetProfileDetail();
        }
        #endregion


        private void GalleryCancel_Tapped(object sender, EventArgs e)
        {
            this.GrdGallery.IsVisible = false;
            this.GrdGallery1.IsVisible = false;
        }

        private void SelectMediaType_Tapped(object sender, EventArgs e)
        {
            // Both grids together form the photo-choice panel and are always shown and hidden as a
            // pair.
            this.GrdGallery.IsVisible = true;
            this.GrdGallery1.IsVisible = true;
        }
    }
}
