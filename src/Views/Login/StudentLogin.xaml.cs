/*
 * Student login screen that binds its view model to the page's navigation and, on tap, replaces
 * the app's root page with a fresh navigation stack holding LoginPage, reporting any exception to
 * App Center.
 */
using System;
using RallaTec.ViewModels.Login;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RallaTec.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StudentLogin : ContentPage
    {
        public StudentLogin()
        {
            InitializeComponent();
            BindingContext = new StudentLoginViewModel(Navigation);
        }

        void TeacherLoginTapped(object sender, EventArgs e)
        {
            try
            {
                // Assigning MainPage swaps the root rather than pushing a page, so back navigation
                // cannot return to this screen.
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
