/*
 * Declares camera and gallery commands, read-only text-box shapes and a background image URL.
 */
using RallaTec.Models.AssessmentQuestion;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace RallaTec.ViewModels.StudentAssessmentQuestion
{
    public interface IStudentTextBoxQuestionVM
    {
        Command CameraCommand { get; set; }

        Command GalleryCommand { get; set; }

        ObservableCollection<SfShape> TextBoxes { get; }

        string BackgroundImageUrl { get; }

        /// <summary>
        /// Set-only, so consumers supply the drawing source but cannot read it back.
        /// </summary>
        Func<string> GetStudentDrawing { set; }
    }
}
