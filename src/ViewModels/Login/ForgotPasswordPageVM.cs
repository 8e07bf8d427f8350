using Acr.UserDialogs;
using RallaTec.Helpers;
using RallaTec.Models.Accounts;
using RallaTec.Views.Login;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace RallaTec.ViewModels.Login
{
    /// <summary>
    /// This ForgotPasswordPageVM class will be used to perform some event on Login Page
    /// </summary>
    public class ForgotPasswordPageVM : BaseViewModel
    {
        public ForgotPasswordPageVM(INavigation nav)
           : base(null)
        {
            this.Navigation = nav;
            SubmitCommand = new Command(OnSubmitAsync);
        }

        /// <summary>
        /// This SubmitCommand is used to execute action on submit  button click
        /// </summary>
        public Command SubmitCommand { get; set; }

        /// <summary>
        /// Backing field for property
        /// </summary>
        private string _UserEmail;

        /// <summary>
        /// The UserEmail
        /// </summary>
        public string UserEmail
        {
            get { return _UserEmail; }
            set
            {
                if (_UserEmail != value)
                {
                    _UserEmail = value;
                    OnPropertyChanged("UserEmail");
                }
            }
        }

        /// <summary>
        ///  This OnSubmitAsync method will use for OnSubmitAsync
        /// </summary>
        private async void OnSubmitAsync(object obj)
        {
            // Only empty input is rejected here; the address format is not checked on this screen.
            if (!string.IsNullOrEmpty(UserEmail))
            {
                await ForgotPassword();

            }
            else
            {
                    await UserDialog.AlertAsync($"Please enter your email address", "Alert","OK");
            }


        }

        /// <summary>
        /// Forgot password
        /// </summary>
        /// <returns></returns>
        public async Task ForgotPassword()
        {
            // Sends the reset request and then replaces the whole page stack with the login page,
            // so back navigation cannot return here.
            try
            {
                UserDialogs.Instance.ShowLoading("Sending...", MaskType.Black);
                if (CrossConnectivity.Current.IsConnected)
                {
                    #region Forgot password Api
                    var data = await _businessCode.ForgotPasswordApi(new ForgotPasswordRequestModel(), UserEmail);
                    // The server's message is shown without waiting, so the login page opens while
                    // the alert is still visible.
                    UserDialog.Alert(data.message, null, "OK");
                    
                    App.Current.MainPage = new NavigationPage(new LoginPage());

                    #endregion
                }
                else
                {
                    UserDialogs.Instance.Loading().Hide();
                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again!", "Alert", "Okay");
                }
            }
            catch (Exception ex)
            {
                // A failed request is logged, and the user stays on this page and is told.
                Crashes.TrackError(ex);
                UserDialogs.Instance.Loading().Hide();
                await UserDialogs.Instance.AlertAsync("Unable to send the reset email, Please try again!", "Alert", "DISMISS");
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }
    }
}
