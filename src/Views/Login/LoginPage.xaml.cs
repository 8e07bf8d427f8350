/*
 * Code-behind for the login screen. It binds a factory-built view model, tells it each time the
 * page appears and logs that to analytics; tapping the student option swaps the app's root page
 * and reports any exception to crash tracking.
 */
using RallaTec.ViewModels;
using RallaTec.ViewModels.Login;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RallaTec.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        ILoginPageVM _loginVm;
        public LoginPage()
        {
            InitializeComponent();
            // One instance serves as binding context and receives PageAppearing calls, so both
            // share its state.
            BindingContext = _loginVm = ViewModelFactory.GetLoginPageVM(Navigation);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _loginVm.PageAppearing();
            Analytics.TrackEvent("LoginPage Appearing");
        }

        private void StudentLoginTapped(object sender, EventArgs e)
        {
            try
            {
                // Replacing MainPage discards this page rather than pushing onto Navigation, so
                // there is no back step here.
                Application.Current.MainPage = new StudentLogin();
            }
            catch (System.Exception ex)
            {
                // Handle the exception if one occurs
                Crashes.TrackError(ex);
            }
        }

    }
}
