/*
 * Drives the side menu of a master-detail layout. Each Command exposed here is bound by the menu
 * view. When run, a command swaps the detail pane of the shared App.masterDetailPage for a new
 * navigation stack rooted at a freshly built page. Every navigation handler hides the menu pane,
 * installs the new detail, makes the shared master-detail page the application root again and
 * hides the pane once more. Logout leaves this layout after the user confirms, replacing the root
 * with a login stack. ItemHeight is a bindable value that notifies only when it changes.
 */
using System;
using RallaTec.ViewModels;
using RallaTec.Views.Classes;
using RallaTec.Views.Login;
using RallaTec.Views.Profile;
using RallaTec.Views.Settings;
using RallaTec.Views.Students;
using RallaTec.Views.Teachers;
using Xamarin.Forms;

namespace RallaTec.Views.Menu
{
    public class MenuPageVM : BaseViewModel
    {
        /// <summary>
        /// Commands are created here with their handlers, so a view binding to this instance finds
        /// them ready; the base receives null.
        /// </summary>
        public MenuPageVM(INavigation nav, MenuPage menupage) : base(null)
        {
            this.Navigation = nav;
            this.CloseCommand = new Command(OnCloseAsync);
            this.TeacherCommand = new Command(OnTeacherAsync);
            this.SettingCommand = new Command(OnSettingAsync);
            this.ClassesCommand = new Command(OnClassesAsync);
            this.ProfileCommand = new Command(OnProfileAsync);
            this.HomeCommand = new Command(OnHomeAsync);
            this.LogoutCommand = new Command(OnLogoutAsync);
        }

        public Command CloseCommand
        {
            get; set;
        }

        public Command TeacherCommand
        {
            get; set;
        }

        public Command SettingCommand
        {
            get; set;
        }

        public Command ClassesCommand
        {
            get; set;
        }

        public Command ProfileCommand
        {
            get; set;
        }

        public Command HomeCommand
        {
            get; set;
        }

        public Command LogoutCommand
        {
            get; set;
        }
        int _ItemHeight;
        public int ItemHeight
        {
            get => _ItemHeight;
            set
            {
                // Assigning the same height again raises no PropertyChanged, so bindings are not
                // refreshed for nothing.
                if (_ItemHeight != value)
                {
                    _ItemHeight = value;
                    OnPropertyChanged(nameof(ItemHeight));
                }
            }
        }

        void OnClassesAsync()
        {
            // Each visit builds a new page inside a new NavigationPage, so the back stack of the
            // previous detail is dropped. Assigning MainPage puts the master-detail page back as
            // root, and the pane is closed again after that assignment; the other navigation
            // handlers follow the same steps.
            App.masterDetailPage.IsPresented = false;
            App.masterDetailPage.Detail = new NavigationPage(new AllClassesPage());
            Application.Current.MainPage = App.masterDetailPage;
            App.masterDetailPage.IsPresented = false;
        }

        void OnTeacherAsync(object obj)
        {
            App.masterDetailPage.IsPresented = false;
            App.masterDetailPage.Detail = new NavigationPage(new AllTeachersPage());
            Application.Current.MainPage = App.masterDetailPage;
            App.masterDetailPage.IsPresented = false;
        }

        void OnSettingAsync(object obj)
        {
            App.masterDetailPage.IsPresented = false;
            App.masterDetailPage.Detail = new NavigationPage(new SettingsPage());
            Application.Current.MainPage = App.masterDetailPage;
            App.masterDetailPage.IsPresented = false;
        }

        void OnCloseAsync(object obj)
        {
            // When the root is not a master-detail page, such as the login stack, the command does
            // nothing.
            if (Application.Current.MainPage is MasterDetailPage master)
            {
                master.IsPresented = false;
            }
        }

        void OnProfileAsync(object obj)
        {
            App.masterDetailPage.IsPresented = false;
            App.masterDetailPage.Detail = new NavigationPage(new StudentProfile());
            Application.Current.MainPage = App.masterDetailPage;
            App.masterDetailPage.IsPresented = false;
        }

        void OnHomeAsync(object obj)
        {
            App.masterDetailPage.IsPresented = false;
            App.masterDetailPage.Detail = new NavigationPage(new StudentMainPage());
            Application.Current.MainPage = App.masterDetailPage;
            App.masterDetailPage.IsPresented = false;
        }

        async void OnLogoutAsync(object obj)
        {
            // ConfirmAsync gives true for the YES button, which is mapped to the string checked
            // below; any other result leaves the user logged in.
            var action = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync("Are you sure, you want to logout ?", null, "YES", "NO") ? "YES" : "NO";

            if (action == "YES")
            {
                // Local records are removed first; then the root becomes a login stack, which
                // replaces the master-detail layout and its detail history.
                Utilities.Utility.RemoveAllLocalRecord();
                Application.Current.MainPage = new NavigationPage(new LoginPage());
                App.masterDetailPage.IsPresented = false;
            }
        }
    }
}
