/*
 * Text-box or drawing answer for marking. BackgroundImageUrl builds the question's
 * background-image request URL. GetSfImageEdit combines the image-editor JSON stored in the
 * student's answer with the shapes from the student's separate drawing, then returns the merged
 * JSON as a UTF-8 stream.
 */
using RallaTec.Models.AssessmentQuestion;
using RallaTec.Models.StudentAssessment;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xamarin.Forms;

namespace RallaTec.ViewModels.TeacherMarking
{
    public class TeacherMarkingTextBoxQuestionVM : TeacherMarkingViewModelBase
    {

        public TeacherMarkingTextBoxQuestionVM(INavigation nav, List<StudentAssessmentAnswer> answers, int index, RallaTec.Models.StudentAssessment.StudentAssessment studentAssessment) : base(nav, answers, index, studentAssessment)
        {

        }

        public string BackgroundImageUrl
        {
            get
            {
                // The t query value comes from UpdatedDate's ticks. Without a date, it uses the
                // current time's ticks, so the URL differs on each read.
                var ticks = CurrentAnswer.UpdatedDate != null ? CurrentAnswer.UpdatedDate.Value.Ticks : DateTime.Now.Ticks;

                return $"{Services.WebServiceDetails.BaseUri}/Assessment/QuestionBackgroundImage?questionId={CurrentAnswer.QuestionID}&t={ticks}";
            }

        }
        public Stream GetSfImageEdit()
        {
            // Every shape from StudentDrawing is appended after the shapes already in
            // StudentAnswerJson. The result is serialized again, and the stream is rewound to
            // position 0 for reading.
            var model = JsonConvert.DeserializeObject<SfImageEditorModel>(CurrentAnswer.StudentAnswerJson);

            var annotation = JsonConvert.DeserializeObject<SfImageEditorModel>(CurrentAnswer.StudentDrawing);
            foreach (var shape in annotation.shapes)
            {
                model.shapes.Add(shape);
            }

            var json = JsonConvert.SerializeObject(model);

            return new MemoryStream(Encoding.UTF8.GetBytes(json))
            {
                Position = 0
            };
        }
       
    }
}
