/*
 * Covers the teacher marking a student's submitted work, reached from the student detail page. The
 * constructor seeds a class with one student, and SubmittedPdf or SubmittedOwnExam puts a
 * submitted assessment on the server through the same calls the student pages make. OpenRow signs
 * in and navigates only when the current page is not already the student detail page, so one
 * session can open several rows. Results are checked on screen and in the student-assessment row
 * on the server.
 */
using System.IO;
using Newtonsoft.Json;
using RallaTec.Common;
using RallaTec.CustomControls;
using RallaTec.Models.AssessmentQuestion;
using RallaTec.Models.Class;
using RallaTec.Models.Student;
using RallaTec.Models.StudentAssessment;
using RallaTec.Views.Assesments;
using RallaTec.Views.Students;
using RallaTec.Views.TeacherMarking;
using Syncfusion.SfImageEditor.XForms;
using Xamarin.Forms;

namespace RallaTec.Tests
{
    public class MarkingTests : TestApp
    {
        readonly ClassModel _class;
        readonly GetStudentByClassId _student;

        /// <summary>
        /// xUnit runs this once per test, so each test marks against its own class and student.
        /// </summary>
        public MarkingTests()
        {
            (_class, _student) = AddClassWithStudent();
        }

        [Fact]
        public void TeacherMarksOwnExamQuestionByQuestion()
        {
            var examId = SubmittedOwnExam();
            OpenRow("Own Exam");
            Assert.IsType<MultipleChoicesQuestion>(Page);
            Driver.Tap("Back");
            Assert.IsType<StudentDetailPage>(Page);

            OpenRow("Own Exam");
            // Reopened from the detail page without a new sign-in; the correct choice is shown
            // with the highlight colour behind it.
            Assert.Equal(Color.FromHex("#4CD964"), ((VisualElement)Driver.Find("Red").Parent).BackgroundColor);
            // Marks of 2, 0 and 3 for the three questions add up to the score of 5 out of the
            // total of 6.
            Driver.Type("Mark", "2");
            Driver.Tap("Next");
            var boxes = Page.FindByName<MatchTheBoxesSkia>("matchTheBoxesView");
            // The teacher's view of the boxes takes no touches and shows the student's pairing of
            // Dog with Meow, not the key's.
            Assert.False(boxes.EnableTouchEvents);
            Assert.Equal("Meow", boxes.Connections.Single(c => c.Key.ToString() == "Dog").Value.ToString());
            // Drawing the surface on the UI thread must raise no error, which the Errors check at
            // the end catches.
            FormsPlatform.Invoke(boxes.InvalidateSurface);
            Driver.Type("Mark", "0");
            Driver.Tap("Next");
            // The editor's saved edits must hold the student's lower-case text and the drawn path,
            // so the page loaded both answers onto the picture.
            var edits = FormsPlatform.Invoke(() => new StreamReader(Page.FindByName<SfImageEditor>("ImageEditor").SaveEdits()).ReadToEnd());
            Assert.Contains("\"heart\"", edits);
            Assert.Contains("\"path\"", edits);
            Driver.Type("Mark", "3");
            Driver.Tap("Next");

            Driver.Find("Ann Lee has a score of 5");
            Driver.Tap("OK");
            Assert.IsType<StudentDetailPage>(Page);
            Driver.Find("5/6");
            var row = StudentAssessmentRow(_student.id, examId);
            Assert.Equal(StudentAssessmentStatus.Marked, row.assessmentStatus);
            Assert.Equal("5", row.obtainedMarks);
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void TeacherScoresSubmittedPdf()
        {
            var pdfId = SubmittedPdf();
            OpenRow("Pdf Quiz");
            Assert.IsType<AssessmentPage>(Page);
            Driver.TapIcon("f05a");
            Assert.IsType<StudentAssessmentDetailPage>(Page);
            // The timeAway of 4 set by SubmittedPdf is shown in minutes.
            Driver.Find("4 min");
            Driver.Type("Score", "7");
            Driver.TapIcon("submiticon.png");

            Assert.IsType<AssessmentPage>(Page);
            var row = StudentAssessmentRow(_student.id, pdfId);
            Assert.Equal(StudentAssessmentStatus.Marked, row.assessmentStatus);
            Assert.Equal("7", row.obtainedMarks);
            Assert.False(row.isScrorePending);
            Assert.Equal(PdfBytes, Call(b => b.GetStudentAssessmentFile(row.id)));
            Driver.TapIcon("f104");
            Driver.Find("7/10");
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void BadScoreAndUnansweredExamAreRefusedWithAlerts()
        {
            var pdfId = SubmittedPdf();
            AddAssessment(_class.id, "Own Exam", AssessmentType.SelfCreated, 6);
            OpenRow("Pdf Quiz");
            Driver.TapIcon("f05a");
            UserDialogs.Shown.Clear();
            // An empty score, then a non-number: each submit raises its own alert, and the server
            // row stays submitted.
            Driver.TapIcon("submiticon.png");
            Driver.Type("Score", "seven");
            Driver.TapIcon("submiticon.png");
            Assert.Equal(new[] { "alert: Alert: Please enter score.", "alert: Alert: Please enter a valid score." }, UserDialogs.Shown);
            Assert.IsType<StudentAssessmentDetailPage>(Page);
            Assert.Equal(StudentAssessmentStatus.Submitted, StudentAssessmentRow(_student.id, pdfId).assessmentStatus);

            Driver.TapIcon("f104");
            Driver.TapIcon("f104");
            // Two back taps bring back the detail page, so OpenRow taps the row at once; an exam
            // with no answers is refused with an alert.
            OpenRow("Own Exam");
            Assert.Contains("alert: Alert: The student has not answered this assessment yet.", UserDialogs.Shown);
            Assert.IsType<StudentDetailPage>(Page);
            Assert.Empty(FormsPlatform.Errors);
        }

        /// <summary>
        /// The teacher goes class, Students, the student, then taps the row of this assessment.
        /// </summary>
        void OpenRow(string assessment)
        {
            if (!(Page is StudentDetailPage))
            {
                SignInAsTeacher();
                Driver.Tap(_class.name);
                Driver.Tap("Students");
                Driver.Tap(_student.name);
            }
            Driver.Tap(_class.name + " - " + assessment);
        }

        /// <summary>
        /// A PDF the student submitted 4 minutes away from the app, as StudentAssessmentPageVM sends it.
        /// </summary>
        string SubmittedPdf()
        {
            var id = AddAssessment(_class.id, "Pdf Quiz", AssessmentType.Pdf, 10);
            var row = StudentAssessmentRow(_student.id, id);
            // The file is sent as base64, with the pending-score flag set and 4 minutes away.
            Call(b => b.UpdateStudentAssessmentApi(new UpdateStudentAssessmentRequestModel
            {
                id = row.id, assessmentFile = System.Convert.ToBase64String(PdfBytes), assessmentStatus = 2, isScrorePending = true, timeAway = 4,
            }));
            return id;
        }

        /// <summary>
        /// An own exam of a multiple-choice, a match-the-box and a text-box question with a picture,
        /// answered and submitted as the student pages send them.
        /// </summary>
        string SubmittedOwnExam()
        {
            var id = AddAssessment(_class.id, "Own Exam", AssessmentType.SelfCreated, 6);
            // The student's answer for the choices equals the key, so this question is right.
            var choices = JsonConvert.SerializeObject(new[] { new { text = "Red", value = true }, new { text = "Blue", value = false } });
            var cat = new MatchBoxPart { Text = "Cat" };
            var dog = new MatchBoxPart { Text = "Dog" };
            var meow = new MatchBoxPart { Text = "Meow" };
            var woof = new MatchBoxPart { Text = "Woof" };
            var key = new MatchBoxModel { Answers = { new MatchBox { PartA = cat, PartB = meow }, new MatchBox { PartA = dog, PartB = woof } } };
            key.GenerateRandomPartB();
            // The student pairs both Cat and Dog with Meow, so the Dog pair is wrong.
            var pairs = new MatchBoxModel { Answers = { new MatchBox { PartA = cat, PartB = meow }, new MatchBox { PartA = dog, PartB = meow } } };
            // Builds JSON for one shape at ratio frame 10,10; with a null text, the concatenation
            // writes an empty Text.
            string Text(string type, string text) => "{\"shapes\":[{\"Type\":\"" + type + "\",\"Text\":\"" + text + "\",\"RatioFrame\":{\"x\":10,\"y\":10}}]}";
            var questions = new[]
            {
                (QuestionType.MultipleChoices, choices, choices, (string)null, (string)null),
                (QuestionType.MatchTheBoxes, JsonConvert.SerializeObject(key), JsonConvert.SerializeObject(pairs), null, null),
                (QuestionType.TextBoxes, Text("text", "Heart"), Text("text", "heart"), Text("path", null), System.Convert.ToBase64String(PngBytes)),
            };
            // Each tuple holds type, answer key, student answer, drawing and background picture;
            // each question is stored and then answered with 1 of 2 marks.
            foreach (var (type, answer, studentAnswer, drawing, picture) in questions)
            {
                var question = new ExamQuestion { id = System.Guid.NewGuid().ToString(), assessmentID = id, questionType = type, question = type + "?", answerJson = answer, backgroundImage = picture, backgroundImageType = "png" };
                Call(b => b.AddAssessmentQuestion(question));
                Call(b => b.SubmitAnswer(new
                {
                    studentId = _student.id, assessmentId = id, assessmentQuestionId = question.id, correctAnswer = answer, userAnswer = studentAnswer,
                    drawingAnswer = drawing, submissionDate = System.DateTimeOffset.Now, questionType = type, question = question.question, marks = 1, totalMarks = 2,
                }));
            }
            // The student's row is set to Submitted and sent only after every answer is in.
            var row = StudentAssessmentRow(_student.id, id);
            row.assessmentStatus = StudentAssessmentStatus.Submitted;
            Call(b => b.SubmitAssessment(row));
            return id;
        }
    }
}
