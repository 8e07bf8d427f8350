/*
 * Base page that sets the iOS safe-area insets as the margin of a view chosen by a subclass. Each
 * time the page appears, it checks whether the login token has expired; if so, it alerts the user,
 * clears local records and shows a login page.
 */
using System;
using System.ComponentModel;
using RallaTec.Utilities;
using RallaTec.Views.Login;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace RallaTec.Views
{
    public class ContentPageBase : ContentPage
    {
        public ContentPageBase()
        {
            PropertyChanged += ContentPageBase_PropertyChanged;
        }

        /// <summary>
        /// Subclasses assign this; until they do, inset changes are ignored.
        /// </summary>
        protected View PageContent { get; set; }

        private void ContentPageBase_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SafeAreaInsets" && PageContent != null)
            {
                var inset = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<Xamarin.Forms.PlatformConfiguration.iOS>());

                // An empty inset keeps whatever margin the content already has.
                if (!inset.IsEmpty)
                    PageContent.Margin = inset;
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // OnAppearing is async void, so any exception is caught here and sent to crash
            // tracking instead of being thrown.
            try
            {
                if (await Utility.IsTokenExpired())
                {
                    await DisplayAlert("Login expired", "You need to login again", "Ok");
                    Utility.RemoveAllLocalRecord();
                    Application.Current.MainPage = new NavigationPage(new LoginPage()); ;
                    App.masterDetailPage.IsPresented = false;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
