/*
 * Shows one multiple-choice exam question on a Xamarin.Forms page and lets the user remove choices
 * and switch on at most one of them. The constructor builds a MultipleChoiceQuestionVM from the
 * assessment and question and makes it the binding context, and OnAppearing asks it to bind the
 * question data. The tap handlers read the tapped row's MultipleChoiceModel from the sender's
 * BindingContext and edit the view model's lists. Any exception in a handler is sent to App Center
 * Crashes and is not rethrown.
 */
using RallaTec.CustomControls;
using RallaTec.Models.Assessment;
using RallaTec.Models.AssessmentQuestion;
using RallaTec.ViewModels.AssessmentQuestion;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RallaTec.Views.AssessmentQuestion
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultipleChoiceQuestion : ContentPageBase
    {
        #region Protected Fields
        protected MultipleChoiceQuestionVM MultipleChoiceQuestionVM;
        #endregion

        #region Private Properties
        private ExamQuestion ExamQuestion { get; set; }
        #endregion

        #region Constructor
        public MultipleChoiceQuestion(AssessmentModel assessmentDetail, ExamQuestion examQuestion)
        {
            InitializeComponent();
            PageContent = MyContent;
            ExamQuestion = examQuestion;
            MultipleChoiceQuestionVM = new MultipleChoiceQuestionVM(Navigation, assessmentDetail, examQuestion);
            BindingContext = MultipleChoiceQuestionVM;
        }
        #endregion

        #region Protected Methods
        protected override void OnAppearing()
        {
            // With a null question the view model is never asked to bind data. Otherwise this runs
            // on every appearance, not only the first.
            if(ExamQuestion != null)
            {
                MultipleChoiceQuestionVM.BindQuestionData();
            }
            base.OnAppearing();
        }
        #endregion

        #region Event Handler

        private void CrossIcon_Tapped(object sender, EventArgs e)
        {
            try
            {
                MultipleChoiceModel tappedChoice = (sender as Image).BindingContext as MultipleChoiceModel;

                // ToList iterates over a copy, so removing from the list inside the loop does not
                // break the enumeration.
                foreach (MultipleChoiceModel singlemc in MultipleChoiceQuestionVM.TempMultipleChoiceQuestionList.ToList())
                {
                    if (singlemc.Id == tappedChoice.Id)
                    {
                        MultipleChoiceQuestionVM.TempMultipleChoiceQuestionList.Remove(singlemc);
                        // The temporary list is the source of truth. The displayed list is rebuilt
                        // from it as a new collection after each removal.
                        MultipleChoiceQuestionVM.MultipleChoiceQuestionList = new ObservableCollection<MultipleChoiceModel>(MultipleChoiceQuestionVM.TempMultipleChoiceQuestionList);
                        // For example, removing one of three choices leaves two and the list stays
                        // visible. Removing the last choice hides it.
                        if (MultipleChoiceQuestionVM.MultipleChoiceQuestionList.Count > 0)
                        {
                            MultipleChoiceQuestionVM.IsMultipleChoiceListViewVisible = true;
                        }
                        else
                        {
                            MultipleChoiceQuestionVM.IsMultipleChoiceListViewVisible = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private void Switch_Tapped(object sender, EventArgs e)
        {
            try
            {
                // If the sender is not a Grid, the cast yields null and the resulting exception is
                // caught below.
                MultipleChoiceModel tappedChoice = (sender as Grid).BindingContext as MultipleChoiceModel;

                // Every choice other than the tapped one is switched off, so at most one stays on.
                foreach (MultipleChoiceModel item in MultipleChoiceQuestionVM.MultipleChoiceQuestionList)
                {
                    if (item.Id == tappedChoice.Id)
                    {
                        // Tapping a choice that is already on turns it off, which leaves no choice
                        // selected.
                        if (tappedChoice.IsSwitchOn)
                        {
                            // IsSwitchOff is always set opposite to IsSwitchOn, and value is
                            // always set equal to IsSwitchOn.
                            item.IsSwitchOff = true;
                            item.value = false;
                            item.IsSwitchOn = false;
                        }
                        else
                        {
                            item.IsSwitchOff = false;
                            item.value = true;
                            item.IsSwitchOn = true;
                        }
                    }
                    else
                    {
                        item.IsSwitchOff = true;
                        item.value = false;
                        item.IsSwitchOn = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        #endregion
    }
}
