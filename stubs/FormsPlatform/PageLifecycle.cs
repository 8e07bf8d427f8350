// Stand-in for the phone platform: the page lifecycle a renderer plays. It works out which pages
// are on screen (MainPage, or the top modal page; inside it a MasterDetailPage's Detail, and its
// Master while IsPresented; a NavigationPage's top page), marks them IsPlatformEnabled, and sends
// Disappearing to pages that left the screen and Appearing to pages that came on it; each page that
// comes on screen is laid out at the phone's screen size (a menu at the full screen too). Like the
// phone's platform it is the application's navigation root: it keeps the modal stack, drops it when
// MainPage changes, and refuses PushAsync outside a NavigationPage.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace RallaTec.Platform
{
    internal class PageLifecycle : INavigation
    {
        private static readonly string[] ShownProperties = { "MainPage", "CurrentPage", "Detail", "Flyout", "Master", "IsPresented" };

        private readonly Application _application;
        private readonly List<Page> _modals = new List<Page>();
        private List<Page> _shown = new List<Page>();
        private bool _refreshing;
        private bool _again;

        public PageLifecycle(Application application)
        {
            _application = application;
            _application.PropertyChanged += OnPropertyChanged;
            _application.NavigationProxy.Inner = this;
        }

        public Page CurrentPage { get; private set; }

        public IReadOnlyList<Page> ModalStack => _modals.ToList();

        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        public void Detach()
        {
            _application.PropertyChanged -= OnPropertyChanged;
            foreach (var page in _shown)
            {
                page.PropertyChanged -= OnPropertyChanged;
            }
            _shown = new List<Page>();
        }

        public void Refresh()
        {
            if (_refreshing)
            {
                _again = true;
                return;
            }
            _refreshing = true;
            try
            {
                do
                {
                    _again = false;
                    RefreshOnce();
                }
                while (_again);
            }
            finally
            {
                _refreshing = false;
            }
        }

        public Task PushModalAsync(Page modal, bool animated)
        {
            // The animated flag is ignored: the modal page is on screen and has had its Appearing
            // before this call returns, and the task is already complete, whereas a phone
            // completes it only once the page is shown.
            _modals.Add(modal);
            Refresh();
            return Task.CompletedTask;
        }

        public Task PushModalAsync(Page modal)
        {
            return PushModalAsync(modal, true);
        }

        public Task<Page> PopModalAsync(bool animated)
        {
            if (_modals.Count == 0)
            {
                return Task.FromResult<Page>(null);
            }
            var modal = _modals[_modals.Count - 1];
            _modals.RemoveAt(_modals.Count - 1);
            Refresh();
            return Task.FromResult(modal);
        }

        public Task<Page> PopModalAsync()
        {
            return PopModalAsync(true);
        }

        public Task PushAsync(Page page)
        {
            return PushAsync(page, true);
        }

        public Task PushAsync(Page page, bool animated)
        {
            throw new InvalidOperationException("PushAsync is not supported globally on the phone, please use a NavigationPage.");
        }

        public Task<Page> PopAsync()
        {
            return PopAsync(true);
        }

        public Task<Page> PopAsync(bool animated)
        {
            throw new InvalidOperationException("PopAsync is not supported globally on the phone, please use a NavigationPage.");
        }

        public Task PopToRootAsync()
        {
            return PopToRootAsync(true);
        }

        public Task PopToRootAsync(bool animated)
        {
            throw new InvalidOperationException("PopToRootAsync is not supported globally on the phone, please use a NavigationPage.");
        }

        public void InsertPageBefore(Page page, Page before)
        {
            throw new InvalidOperationException("InsertPageBefore is not supported globally on the phone, please use a NavigationPage.");
        }

        public void RemovePage(Page page)
        {
            throw new InvalidOperationException("RemovePage is not supported globally on the phone, please use a NavigationPage.");
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!ShownProperties.Contains(e.PropertyName))
            {
                return;
            }
            if (sender == _application && e.PropertyName == "MainPage")
            {
                _modals.Clear();
            }
            Refresh();
        }

        private void RefreshOnce()
        {
            var shown = new List<Page>();
            var root = _modals.Count > 0 ? _modals[_modals.Count - 1] : _application.MainPage;
            Page top = null;
            if (root != null)
            {
                top = AddShown(root, shown);
            }
            var gone = _shown.Where(page => !shown.Contains(page)).ToList();
            var come = shown.Where(page => !_shown.Contains(page)).ToList();
            _shown = shown;
            CurrentPage = top;
            foreach (var page in gone)
            {
                page.PropertyChanged -= OnPropertyChanged;
            }
            foreach (var page in come)
            {
                page.PropertyChanged += OnPropertyChanged;
                page.IsPlatformEnabled = true;
                // Every page gets the whole 360 by 640 scaled screen in this stub, including one
                // inside a NavigationPage, whereas on a phone such a page is laid out below the
                // navigation bar.
                var screen = new Rectangle(Point.Zero, Device.Info.ScaledScreenSize);
                if (page is IFlyoutPageController flyout)
                {
                    flyout.FlyoutBounds = screen;
                    flyout.DetailBounds = screen;
                }
                page.Layout(screen);
            }
            for (int i = gone.Count - 1; i >= 0; i--)
            {
                gone[i].SendDisappearing();
            }
            foreach (var page in come)
            {
                page.SendAppearing();
                if (!(page is FlyoutPage) && !(page is IPageContainer<Page>))
                {
                    FormsPlatform.OnPageShown(page);
                }
            }
        }

        // Adds the page and the pages shown inside it; returns the top page of the main (detail) path.
        private static Page AddShown(Page page, List<Page> shown)
        {
            shown.Add(page);
            if (page is FlyoutPage flyoutPage)
            {
                if (flyoutPage.IsPresented && flyoutPage.Flyout != null)
                {
                    AddShown(flyoutPage.Flyout, shown);
                }
                return flyoutPage.Detail != null ? AddShown(flyoutPage.Detail, shown) : page;
            }
            if (page is IPageContainer<Page> container && container.CurrentPage != null)
            {
                return AddShown(container.CurrentPage, shown);
            }
            return page;
        }
    }
}
