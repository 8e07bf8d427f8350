/*
 * Shows a question image in an image editor and overlays one text Entry for each text-box shape
 * the view model supplies. Each Entry is two-way bound to its shape's Text. LayoutTextBoxes turns
 * each shape's RatioFrame percentages into a position inside the image's rendered area. It runs on
 * appearing, on size allocation, on a layout width change and when the rendered bounds change, and
 * it returns early until both the editor and the layout have nonzero size. The view model gets
 * GetStudentDrawing so it can read the student's drawing back as a string.
 */
using RallaTec.Models.AssessmentQuestion;
using RallaTec.Models.StudentAssessment;
using RallaTec.ViewModels;
using RallaTec.ViewModels.StudentAssessmentQuestion;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Syncfusion.SfImageEditor.XForms;
using Xamarin.Forms;

namespace RallaTec.Views.StudentAssessmentQuestion
{
    public partial class StudentTextBoxQuestionPage : ContentPageBase
    {
        /// <summary>
        /// Pairs each Entry with the shape it edits, so layout can place the entry from that
        /// shape's RatioFrame.
        /// </summary>
        private List<Tuple<Entry, SfShape>> textBoxes;
        private IStudentTextBoxQuestionVM _vm;
        private ExamQuestion _question;
        private StudentAssessment _studentAssessment;
        double _width = -1;
        double _height = -1;

        public StudentTextBoxQuestionPage(List<ExamQuestion> questions, int index, StudentAssessment studentAssessment)
        {
            InitializeComponent();
            PageContent = MyContent;
            _studentAssessment = studentAssessment;
            _question = questions[index];
            // GetStudentDrawing is handed to the view model right after it is created, so the view
            // model can pull the drawing on demand.
            BindingContext = _vm = ViewModelFactory.GetStudentTextBoxQuestionPageVM(Navigation, questions, index, studentAssessment);
            _vm.GetStudentDrawing = GetStudentDrawing;
            textBoxes = new List<Tuple<Entry, SfShape>>();
            foreach (SfShape sTextField in _vm.TextBoxes)
            {
                Entry entry = new Entry
                {
                    Placeholder = "type answer here",
                };
                entry.BindingContext = sTextField;
                // With the shape as binding context, text the student types is written straight
                // into the shape's Text property.
                entry.SetBinding(Entry.TextProperty, "Text", BindingMode.TwoWay);
                absLayout.Children.Add(entry);
                textBoxes.Add(Tuple.Create(entry, sTextField));
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            LayoutTextBoxes();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // The last size is recorded, but LayoutTextBoxes runs on every allocation whether or
            // not the size changed.
            if (width != _width || height != _height)
            {
                _width = width;
                _height = height;
            }
            LayoutTextBoxes();
        }

        private string GetStudentDrawing()
        {
            // SaveEdits yields a stream, which is read to the end; disposing the reader also
            // closes that stream.
            using (var sr = new System.IO.StreamReader(ImageEditor.SaveEdits()))
            {
                return sr.ReadToEnd();
            }
        }

        private void ImageEditor_ImageLoaded(object sender, ImageLoadedEventArgs args)
        {
            // Once the image loads, a blue freehand path shape is added so the student can draw on
            // the image.
            ImageEditor.AddShape(ShapeType.Path, new PenSettings { Color = Color.Blue });            
        }

        private void absLayout_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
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

        private void LayoutTextBoxes()
        {
            // The rendered bounds stay zero until the image is drawn, so entries are not placed
            // before then.
            if (ImageEditor.ActualImageRenderedBounds.Width <= 0 || ImageEditor.ActualImageRenderedBounds.Height <= 0)
            {
                return;
            }
            if (absLayout.Width <= 0 || absLayout.Height <= 0)
            {
                return;
            }
            foreach (Tuple<Entry, SfShape> item in textBoxes)
            {
                // RatioFrame x and y are percentages of the rendered image. For example, bounds X
                // = 10, Width = 400 and x = 25 give 10 + 0.25 × 400 = 110.
                double x = ImageEditor.ActualImageRenderedBounds.X + ((item.Item2.RatioFrame.x / 100) * ImageEditor.ActualImageRenderedBounds.Width);
                double y = ImageEditor.ActualImageRenderedBounds.Y + ((item.Item2.RatioFrame.y / 100) * ImageEditor.ActualImageRenderedBounds.Height);
                Entry entry = item.Item1;
                // Each entry gets a fixed 150 × 40 size whatever the image scale, and flags None
                // make the bounds absolute units.
                AbsoluteLayout.SetLayoutBounds(entry, new Rectangle(x, y, 150, 40));
                AbsoluteLayout.SetLayoutFlags(item.Item1, AbsoluteLayoutFlags.None);
            }
        }
    }
}
