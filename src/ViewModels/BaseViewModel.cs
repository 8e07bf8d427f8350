/*
 * Base class for the app's view models. The constructor stores the navigation object, resolves the
 * business-code service from the SimpleIoc default container and builds the back and menu
 * commands. Any failure during that setup is reported to App Center instead of being thrown. The
 * push and pop wrappers do nothing when Navigation is null. EnsureIsConnected throws
 * NetworkException when the device is offline, so callers must catch it.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using RallaTec.BusinessCode;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace RallaTec.ViewModels
{
    public class BaseViewModel : BindableObject
    {
        private INavigation _Navigation;
        /// <summary>
        /// Resolved once in the constructor. It stays null if the constructor's try block throws
        /// before or during GetInstance.
        /// </summary>
        protected readonly IBusinessCode _businessCode;

        public ICommand BackCommand { get; private set; }
        public ICommand MenuCommand { get; private set; }

        /// <summary>
        /// Navigation object, must be set by the View
        /// </summary>
        public INavigation Navigation
        {
            get
            {
                return _Navigation;
            }
            set
            {
                if (_Navigation != value)
                {
                    _Navigation = value;
                    OnPropertyChanged(nameof(Navigation));
                }
            }
        }

        /// <summary>
        /// Page object, should be set by the view model.
        /// Used for display alerts/confirms
        /// </summary>
        public ContentPage Page { get; protected set; }

        /// <summary>
        /// Page is called only once when we navigate back and forth
        /// We tackle that issue using this IsInitialized property
        /// </summary>
        public bool IsInitialized { get; set; }

        public BaseViewModel(INavigation navigation = null)
        {
            try
            {
                Navigation = navigation;
                BackCommand = new Command(BackAction);
                // If this throws, the catch swallows it, so MenuCommand on the next line is never
                // assigned and stays null.
                _businessCode = SimpleIoc.Default.GetInstance<IBusinessCode>();
                MenuCommand = new Command(MenuAction);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Runs as a command handler, so it is async void. Exceptions from PopAsync are caught
        /// here, because nothing awaits this method.
        /// </summary>
        protected virtual async void BackAction()
        {
            try
            {
                await PopAsync();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        protected virtual void MenuAction()
        {
            try
            {
                // Opens the side menu only when the app's root page is a MasterDetailPage. For any
                // other root page, the command does nothing.
                var masterDetailPage = Application.Current.MainPage as MasterDetailPage;
                if (masterDetailPage != null)
                    masterDetailPage.IsPresented = true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public IUserDialogs UserDialog
        {
            // Returns the shared Acr.UserDialogs instance on every read.
            get { return UserDialogs.Instance; }
        }

        public async Task PushModalAsync(Page page)
        {
            // With no Navigation set, the returned task completes without navigating. The same
            // guard applies to the three wrappers below.
            if (Navigation != null)
            {
                await Navigation.PushModalAsync(page);
            }
        }

        public async Task PopModalAsync()
        {
            if (Navigation != null)
            {
                await Navigation.PopModalAsync();
            }
        }

        public async Task PushAsync(Page page)
        {
            if (Navigation != null)
            {
                await Navigation.PushAsync(page);
            }
        }

        public async Task PopAsync()
        {
            if (Navigation != null)
            {
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Signals being offline by throwing, not by returning a value. The message is the same
        /// text the other view models show in their own offline alerts.
        /// </summary>
        public void EnsureIsConnected()
        {
            if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                throw new NetworkException("No Network Connection found, Please try again!");
            }
        }
    }

    /// <summary>
    /// Exception type thrown by EnsureIsConnected.
    /// </summary>
    public class NetworkException : Exception
    {
        public NetworkException(string message) : base(message)
        {

        }
    }
}
