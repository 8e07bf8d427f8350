/*
 * Builds the app menu page, binds it to a MenuPageVM and shows either the teacher grid or the
 * student grid based on the logged-in role. When the page appears, it sets the view model's item
 * height to half the page width minus 45. Errors from setup and sizing are reported to App Center
 * instead of being thrown.
 */
using RallaTec.Helpers;
using Microsoft.AppCenter.Crashes;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace RallaTec.Views.Menu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
         MenuPageVM MenuVM;
        public MenuPage()
        {
            try
            {
                InitializeComponent();
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
                MenuVM = new MenuPageVM(Navigation, this);
                BindingContext = MenuVM;
                // Any value other than exactly "Teacher", including null, shows the student menu.
                if (Constants.LoggedInAs == "Teacher")
                {
                    GrdStudentMenu.IsVisible = false;
                    GrdTeacherMenu.IsVisible = true;
                    
                }
                else
                {
                    GrdStudentMenu.IsVisible = true;
                    GrdTeacherMenu.IsVisible = false;
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Page Width is -1 until layout runs, so this short pause gives layout a chance to
                // set it first.
                await Task.Delay(10);
                int deviceWidth = Convert.ToInt32(Width) - 45;
                // For example, a width of 375 gives 330, and integer division then gives 165.
                MenuVM.ItemHeight = deviceWidth / 2;

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
