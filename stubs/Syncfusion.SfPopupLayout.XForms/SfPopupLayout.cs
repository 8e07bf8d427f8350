// Stand-in for Syncfusion's SfPopupLayout (not served here): holds its PopupView as content, shows
// it only while IsOpen, and builds the popup's content from ContentTemplate each time it opens, with
// its footer buttons (AcceptButtonText, DeclineButtonText) under it.
using Xamarin.Forms;

namespace Syncfusion.XForms.PopupLayout
{
    public class SfPopupLayout : ContentView
    {
        public static readonly BindableProperty IsOpenProperty =
            BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfPopupLayout), false, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((SfPopupLayout)bindable).ShowPopup((bool)newValue));

        public SfPopupLayout()
        {
            PopupView = new PopupView();
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        /// <summary>
        /// The popup; it is this layout's content, so it shares the layout's BindingContext.
        /// </summary>
        public PopupView PopupView
        {
            get => (PopupView)Content;
            set
            {
                Content = value;
                ShowPopup(IsOpen);
            }
        }

        private void ShowPopup(bool open)
        {
            var popup = PopupView;
            if (popup == null)
            {
                return;
            }
            var accept = new Button { Text = popup.AcceptButtonText };
            var decline = new Button { Text = popup.DeclineButtonText, IsVisible = popup.AppearanceMode == AppearanceMode.TwoButton };
            accept.Clicked += (sender, e) => popup.Accept();
            decline.Clicked += (sender, e) => popup.Decline();
            popup.Content = open ? new StackLayout { Children = { popup.ContentTemplate?.CreateContent() as View ?? new ContentView(), accept, decline } } : null;
            popup.IsVisible = open;
        }
    }
}
