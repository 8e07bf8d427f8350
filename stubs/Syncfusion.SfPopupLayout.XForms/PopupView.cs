// Stand-in for Syncfusion's PopupView (not served here): the popup's settings, and Accept/Decline
// for what a person's tap on its footer buttons would do.
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.XForms.PopupLayout
{
    public enum AppearanceMode
    {
        OneButton,
        TwoButton
    }

    public class PopupView : ContentView
    {
        public static readonly BindableProperty AcceptCommandProperty =
            BindableProperty.Create(nameof(AcceptCommand), typeof(ICommand), typeof(PopupView), null);

        public PopupView()
        {
            IsVisible = false;
        }

        public ICommand AcceptCommand
        {
            get => (ICommand)GetValue(AcceptCommandProperty);
            set => SetValue(AcceptCommandProperty, value);
        }

        public DataTemplate ContentTemplate { get; set; }

        public bool ShowHeader { get; set; } = true;

        public AppearanceMode AppearanceMode { get; set; } = AppearanceMode.OneButton;

        public string AcceptButtonText { get; set; } = "ACCEPT";

        public string DeclineButtonText { get; set; } = "DECLINE";

        /// <summary>
        /// The accept button: runs AcceptCommand (when it can execute) and closes the popup.
        /// </summary>
        public void Accept()
        {
            if (AcceptCommand != null && AcceptCommand.CanExecute(null))
            {
                AcceptCommand.Execute(null);
            }
            Close();
        }

        /// <summary>
        /// The decline button: closes the popup without running AcceptCommand.
        /// </summary>
        public void Decline()
        {
            Close();
        }

        private void Close()
        {
            if (Parent is SfPopupLayout layout)
            {
                layout.IsOpen = false;
            }
        }
    }
}
