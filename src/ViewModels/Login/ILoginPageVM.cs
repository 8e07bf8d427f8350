/*
 * Exposes settable user name, password, login and forgot-password commands, and a PageAppearing
 * hook.
 */
using Xamarin.Forms;

namespace RallaTec.ViewModels.Login
{
    public interface ILoginPageVM
    {
        Command LoginCommand { get; set; }

        Command ForgetPasswordCommand { get; set; }

        string UserName { get; set; }

        string Password { get; set; }
        void PageAppearing();
    }
}
