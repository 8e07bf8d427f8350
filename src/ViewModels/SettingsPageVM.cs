/*
 * View model for the settings page; passes navigation to the base.
 */
using RallaTec.Models;
using Xamarin.Forms;

namespace RallaTec.ViewModels
{
    public class SettingsPageVM : BaseViewModel
    {
        public SettingsPageVM(INavigation nav) : base(nav)
        {

        }
    }
}
