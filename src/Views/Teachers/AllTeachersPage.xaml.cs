/*
 * Code-behind for a teacher list page: the constructor hides the navigation bar, hands the XAML
 * content to the base page and binds a view model. Each appearance resets a tap counter and
 * reloads teachers, and tapping a teacher pushes a detail page.
 */
using RallaTec.ViewModels.Teachers;
using Microsoft.AppCenter.Crashes;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RallaTec.Views.Teachers
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AllTeachersPage : ContentPageBase
	{
		AllTeacherPageVM TeacherVM;
		public AllTeachersPage()
		{
			try
			{
				NavigationPage.SetHasNavigationBar(this, false);
				InitializeComponent();
				base.PageContent = MyContent;

				TeacherVM = new AllTeacherPageVM(base.Navigation);
				base.BindingContext = TeacherVM;
			}
			catch (Exception ex)
			{
				Crashes.TrackError(ex);
			}
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			// Resetting to zero lets a tap navigate again after coming back from a detail page.
			TeacherVM.AllTeacherPageCount = 0;

			await TeacherVM.GetAllTeachersDetail();
		}

        private void Teacher_Tapped(object sender, EventArgs e)
		{
			var teacherDetail = (sender as Grid).BindingContext as RallaTec.Models.Teacher.TeacherModel;

			if (teacherDetail != null)
			{
				// The first tap raises the count to one, so further taps before the next
				// OnAppearing push no extra pages.
				if (TeacherVM.AllTeacherPageCount == 0)
				{
					TeacherVM.AllTeacherPageCount++;
					Navigation.PushAsync(new TeacherDetailPage(teacherDetail));
				}
			}

		}
	}
}
