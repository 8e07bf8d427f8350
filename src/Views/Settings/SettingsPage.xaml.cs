/*
 * Builds a settings screen with no navigation bar, loads its XAML layout, then binds it to a view
 * model given the page's Navigation.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RallaTec.ViewModels;

namespace RallaTec.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        SettingsPageVM SettingVM;

        public SettingsPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            SettingVM = new SettingsPageVM(Navigation);
            // Setting the context after InitializeComponent lets the XAML bindings resolve against
            // this view model.
            BindingContext = SettingVM;
        }
    }
}
