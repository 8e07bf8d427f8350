/*
 * Shows a student's assessment list: each time the page appears, its view model reloads the
 * assessment details, and a string message "UpdateAssessmentStudentList" triggers the same reload.
 * The constructor loads the XAML and subscribes to StudentSubmittedVM's completion message, which
 * pops this page. It then takes the view model from the factory as the binding context. Load
 * errors are reported to Crashes rather than thrown.
 */
using RallaTec.ViewModels;
using RallaTec.ViewModels.StudentAssessmentQuestion;
using RallaTec.ViewModels.Students;
using Microsoft.AppCenter.Crashes;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RallaTec.Views.Students
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StudentMainPage : ContentPageBase
    {
        public StudentMainPage()
        {
            InitializeComponent();

            // MyContent is only set once InitializeComponent has loaded the markup, so this
            // assignment must follow it.
            this.PageContent = MyContent;

            MessagingCenter.Subscribe<StudentSubmittedVM>(this, StudentSubmittedVM.CompleteExam, OnCompleteExam);

            BindingContext = ViewModel = ViewModelFactory.GetStudentMainPageVM(Navigation);
        }

        public IStudentMainPageVM ViewModel { get; private set; }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                ViewModel.PageAppearing();

                await ViewModel.GetAllStudentAssessmentDetail();

                // Subscribing runs on every appearance, so the subscription from an earlier visit
                // is removed first and one message reloads the list once.
                MessagingCenter.Unsubscribe<String>(this, "UpdateAssessmentStudentList");
                MessagingCenter.Subscribe<String>(this, "UpdateAssessmentStudentList", (sender) =>
                {
                    // The reload runs on the UI thread, whatever thread sent the message, because
                    // it changes bound data.
                    Device.BeginInvokeOnMainThread(async () => {
                        // The lambda is async void, so exceptions must be caught here; nothing
                        // awaits it.
                        try
                        {
                            await ViewModel.GetAllStudentAssessmentDetail();
                        }
                        catch (Exception ex)
                        {
                            Crashes.TrackError(ex);
                        }
                    });
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        void OnCompleteExam(object sender)
        {
            Navigation.PopAsync(true);
        }
    }
}
