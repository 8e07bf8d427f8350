/*
 * Hosts an image editor for a text-box question and links it to its view model through two
 * delegates. The view model can read the editor's current edits as a string or add text to the
 * image. When the editor finishes loading its image, any saved answer is replayed into it as
 * edits. Errors while loading or adding text are sent to App Center Crashes instead of being
 * thrown.
 */
using Autofac;
using RallaTec.Models.Assessment;
using RallaTec.Models.AssessmentQuestion;
using RallaTec.ViewModels.AssessmentQuestion;
using ImageCircle.Forms.Plugin.Abstractions;
using System;
using System.IO;
using System.Text;
using Microsoft.AppCenter.Crashes;
using Syncfusion.SfImageEditor.XForms;
using Xamarin.Forms.Xaml;

namespace RallaTec.Views.AssessmentQuestion
{
    /// <summary>
    /// Text box question page
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextBoxQuestionPage : ContentPageBase
    {
        protected TextBoxQuestionPageVM TextBoxQuestionPageVM;
        ExamQuestion ExamQuestion;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="assessmentDetail"></param>
        /// <param name="examQuestion"></param>
        public TextBoxQuestionPage(AssessmentModel assessmentDetail, ExamQuestion examQuestion)
        {
            InitializeComponent();
            PageContent = MyContent;
            TextBoxQuestionPageVM = new TextBoxQuestionPageVM(Navigation, assessmentDetail, examQuestion);
            ExamQuestion = TextBoxQuestionPageVM.ExamQuestion;
            TextBoxQuestionPageVM.GetTextBoxLayout = GetTextBoxLayout;
            TextBoxQuestionPageVM.AddTextBox = AddTextBox;
            BindingContext = TextBoxQuestionPageVM;
        }

        private void ImageEditor_ImageLoaded(object sender, ImageLoadedEventArgs args)
        {
            try
            {
                // Runs only after the image is loaded, because edits need a loaded image to land
                // on.
                if (!String.IsNullOrWhiteSpace(ExamQuestion?.answerJson))
                {
                    // "textboxes: " is 11 characters, so Substring(11) removes exactly that
                    // prefix. Writing the result back means a later load won't strip it again.
                    if (ExamQuestion?.answerJson?.StartsWith("textboxes: ") == true)
                    {
                        ExamQuestion.answerJson = ExamQuestion.answerJson.Substring(11);
                    }
                    // The stored text is turned into UTF-8 bytes, since LoadEdits reads its input
                    // from a stream.
                    using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(ExamQuestion.answerJson)))
                    {
                        ImageEditor.LoadEdits(stream);
                    }
                }
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
        }

        /// <summary>
        /// Serializes the editor's current edits through SaveEdits into a string. Nothing here
        /// catches exceptions, so they reach the view model that calls it.
        /// </summary>
        private string GetTextBoxLayout()
        {
            using (var stream = ImageEditor.SaveEdits())
            {
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        private async void AddTextBox(string text, bool useWhiteText)
        {
            // Blank or whitespace-only text adds nothing to the image.
            if (!string.IsNullOrWhiteSpace(text))
            {
                try
                {
                    ImageEditor.AddText(text, new TextSettings()
                    {
                        Color = useWhiteText ? Xamarin.Forms.Color.White : Xamarin.Forms.Color.Black
                    });
                }
                catch (Exception exc)
                {
                    Crashes.TrackError(exc);
                }
            }
        }
    }
}
