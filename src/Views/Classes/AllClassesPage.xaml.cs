/*
 * Loads the page's XAML, passes its content to the base page and binds a view model built with
 * this page's Navigation; class details are fetched each time the page appears, and constructor
 * errors go to App Center Crashes.
 */
using System;
using RallaTec.ViewModels.Classes;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RallaTec.Views.Classes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllClassesPage : ContentPageBase
    {
        private AllClassesPageVM _vm;

        public AllClassesPage()
        {
            try
            {
                InitializeComponent();
                // MyContent exists only after InitializeComponent has run.
                this.PageContent = MyContent;
                this.BindingContext = _vm = new AllClassesPageVM(Navigation);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        protected override async void OnAppearing()
        {
            // Class details are awaited before the base OnAppearing runs.
            await _vm.GetAllClassDetail();
            base.OnAppearing();
        }
    }
}
