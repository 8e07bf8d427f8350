/*
 * Shows a question for teacher marking. The view model is built from the answer list, index and
 * assessment. When the image loads, the student's saved answer edits and then drawing edits are
 * replayed into the image editor. Entry boxes are repositioned over the rendered image whenever
 * the layout width or the image's rendered bounds change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Syncfusion.SfImageEditor.XForms;
using Newtonsoft.Json;
using System.ComponentModel;
using RallaTec.Models.AssessmentQuestion;
using RallaTec.ViewModels.TeacherMarking;
using RallaTec.Models.StudentAssessment;

namespace RallaTec.Views.TeacherMarking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextBoxQuestion : ContentPageBase
    {
        /// <summary>
        /// Pairs an Entry with the shape whose RatioFrame, in percent of the rendered image size,
        /// places that Entry.
        /// </summary>
        List<Tuple<Entry, SfShape>> textBoxes;
        TeacherMarkingTextBoxQuestionVM _vm;

        public TextBoxQuestion(List<StudentAssessmentAnswer> answers, int index, StudentAssessment studentAssessment)
        {
            InitializeComponent();
            PageContent = MyContent;
            // The view model's CurrentAnswer supplies the saved edits read in
            // ImageEditor_ImageLoaded.
            BindingContext = _vm = new TeacherMarkingTextBoxQuestionVM(Navigation, answers, index, studentAssessment);
            textBoxes = new List<Tuple<Entry, SfShape>>();
        }

        void ImageEditor_ImageLoaded(System.Object sender, Syncfusion.SfImageEditor.XForms.ImageLoadedEventArgs args)
        {
            Stream streamAnswer = null;
            Stream streamDrawings = null;

            try
            {
                // Answer edits load before drawing edits, so the drawings are applied on top.
                if (!string.IsNullOrWhiteSpace(_vm.CurrentAnswer.StudentAnswerJson))
                {
                    streamAnswer = new MemoryStream(Encoding.UTF8.GetBytes(_vm.CurrentAnswer.StudentAnswerJson));
                    ImageEditor.LoadEdits(streamAnswer);
                }

                if (!string.IsNullOrWhiteSpace(_vm.CurrentAnswer.StudentDrawing))
                {
                    streamDrawings = new MemoryStream(Encoding.UTF8.GetBytes(_vm.CurrentAnswer.StudentDrawing));
                    ImageEditor.LoadEdits(streamDrawings);
                }
            }
            catch (Exception ex)
            {
                // Errors are reported to App Center and not rethrown, so edits loaded before the
                // failure stay shown.
                Crashes.TrackError(ex);
            }
            finally
            {
                // The streams are disposed whether or not loading failed.
                if (streamAnswer != null)
                    streamAnswer.Dispose();

                if (streamDrawings != null)
                    streamDrawings.Dispose();
            }
        }

        private void absLayout_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A new layout width can move the rendered image, so the boxes are placed again.
            if (e.PropertyName == "Width")
            {
                LayoutTextBoxes();
            }
        }

        private void ImageEditor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ActualImageRenderedBounds")
            {
                LayoutTextBoxes();
            }
        }

        void LayoutTextBoxes()
        {
            Double x;
            Double y;


            // Until the image has a rendered size, every box would land at the image origin, so
            // layout waits.
            if (ImageEditor.ActualImageRenderedBounds.Width <= 0 || ImageEditor.ActualImageRenderedBounds.Height <= 0)
            {
                return;
            }


            if (absLayout.Width <= 0 || absLayout.Height <= 0)
            {
                return;
            }

            foreach (var tb in textBoxes)
            {
                // Percent to position, e.g. bounds X 10, Width 300 and ratio x 50 give 10 + 0.5 ×
                // 300 = 160.
                x = ImageEditor.ActualImageRenderedBounds.X + (tb.Item2.RatioFrame.x / 100) * ImageEditor.ActualImageRenderedBounds.Width;
                y = ImageEditor.ActualImageRenderedBounds.Y + (tb.Item2.RatioFrame.y / 100) * ImageEditor.ActualImageRenderedBounds.Height;

                // The size is a fixed 120 by 40, and flags None keep these bounds absolute, not
                // proportional.
                AbsoluteLayout.SetLayoutBounds(tb.Item1, new Rectangle(x, y, 120, 40));
                AbsoluteLayout.SetLayoutFlags(tb.Item1, AbsoluteLayoutFlags.None);
            }
        }
    }
}
