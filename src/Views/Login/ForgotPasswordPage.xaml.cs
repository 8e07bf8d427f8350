/*
 * Sets up the forgot-password page by loading its compiled XAML, then creating a view model that
 * receives the page's Navigation.
 */
using RallaTec.ViewModels.Login;

using Xamarin.Forms;

using Xamarin.Forms.Xaml;

namespace RallaTec.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordPage : ContentPage
    {
        protected ForgotPasswordPageVM ForgotPasswordPageVM = null;
        public ForgotPasswordPage()
        {
            InitializeComponent();

            ForgotPasswordPageVM = new ForgotPasswordPageVM(Navigation);
            // Bindings declared in the XAML resolve against this view model.
            this.BindingContext = ForgotPasswordPageVM;
        }
    }
}
