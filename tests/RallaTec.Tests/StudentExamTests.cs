/*
 * Exercises the student exam flow on self-created assessments: the home list, paging through
 * multiple-choice, match-the-boxes and text-box questions, offline and failing loads, submission,
 * and the marks the server records. The constructor gives each test a class with one student. The
 * static builders make the answerJson payloads the app reads as answer keys, and Answers reads
 * back what the app saved per question. Offline cuts connectivity for a single action and then
 * checks for the no-network alert.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Plugin.Connectivity;
using RallaTec.Common;
using RallaTec.Models.AssessmentQuestion;
using RallaTec.Models.Class;
using RallaTec.Models.Student;
using RallaTec.Models.StudentAssessment;
using RallaTec.Views.StudentAssessmentQuestion;
using RallaTec.Views.Students;
using Syncfusion.SfImageEditor.XForms;
using Xamarin.Forms;

namespace RallaTec.Tests
{
    public class StudentExamTests : TestApp
    {
        /// <summary>
        /// These are created per test, since xUnit builds a new instance for each test method.
        /// </summary>
        readonly ClassModel _class;
        readonly GetStudentByClassId _student;

        public StudentExamTests()
        {
            (_class, _student) = AddClassWithStudent();
        }

        [Fact]
        public void StudentOpensOwnExamFromHomeAnswersAndSubmits()
        {
            // Added first and with no questions, so the automatic open at login hits it and the
            // home list stays showing.
            AddAssessment(_class.id, "Empty quiz", AssessmentType.SelfCreated, 5);
            var quizId = AddAssessment(_class.id, "Body quiz", AssessmentType.SelfCreated, 5, MultipleChoice(), MatchBox(("Cat", "Meow")), TextBox("Heart"));
            SignInAsStudent(_class.code);

            // The login opens the first new assessment, which has no questions: the home list stays.
            Assert.Contains("alert: No questions: This assessment has no questions yet", UserDialogs.Shown);
            Assert.IsType<StudentMainPage>(Page);
            Assert.Contains("Hello, Ann Lee", Driver.Screen());
            Assert.Equal(Color.FromHex("#fc2852"), ((Label)Driver.Find("(New Assessment)")).TextColor);
            // An empty value means no exam is in progress; it becomes "True" once a question page
            // opens.
            Assert.Equal("", LocalStorage.GeneralIsExamStarted);

            Driver.Tap("Body quiz");
            Assert.IsType<StudentMultipleChoiceQuestion>(Page);
            Assert.Equal("True", LocalStorage.GeneralIsExamStarted);
            Driver.Tap("Heart");
            Driver.Tap("Next");
            Assert.IsType<StudentMatchBoxQuestionPage>(Page);
            Driver.Tap("Back");
            Assert.IsType<StudentMultipleChoiceQuestion>(Page);
            Driver.Tap("Next");
            Driver.Tap("Next");
            Driver.Type("type answer here", "heart");
            Driver.Tap("Next");
            Assert.Contains("You have reached the end of Body quiz. Tap Submit to send your answers.", Driver.Screen());
            // A submit while offline must leave the row New and the exam flag set, so the student
            // can submit again once connected.
            Offline(() => Driver.Tap("Submit"));
            Assert.Equal(StudentAssessmentStatus.New, StudentAssessmentRow(_student.id, quizId).assessmentStatus);
            Assert.Equal("True", LocalStorage.GeneralIsExamStarted);
            Driver.Tap("Submit");
            Driver.Tap("OK");

            Assert.IsType<StudentMainPage>(Page);
            Assert.Contains("(submitted - pending score)", Driver.Screen());
            Assert.Equal("", LocalStorage.GeneralIsExamStarted);
            Assert.Equal(StudentAssessmentStatus.Submitted, StudentAssessmentRow(_student.id, quizId).assessmentStatus);
            // There is one mark per question in order. Heart was chosen and scores 1; the match
            // box was left unpaired and scores 0; the typed heart matches the key text Heart
            // despite its case and scores 1.
            Assert.Equal(new[] { 1, 0, 1 }, Answers(quizId).Select(a => a.Mark));
            Driver.Tap("Body quiz");
            Assert.Contains("alert: You have already submitted this assessment: Please wait for your teacher to mark", UserDialogs.Shown);

            // The home page has shown twice; an update message reloads its list once.
            var reloads = 0;
            ((INotifyPropertyChanged)((StudentMainPage)Page).ViewModel).PropertyChanged += (s, e) => reloads += e.PropertyName == "GetAllStudentAssessmentList" ? 1 : 0;
            FormsPlatform.Invoke(() => MessagingCenter.Send("", "UpdateAssessmentStudentList"));
            FormsPlatform.WaitIdle();
            Assert.Equal(1, reloads);

            // A question load that is offline or fails opens nothing, not the last exam's questions.
            Offline(() => Driver.Tap("Empty quiz"));
            Assert.IsType<StudentMainPage>(Page);
            // A token the server never issued makes the question request fail, as opposed to the
            // offline refusal above.
            FormsPlatform.Invoke(() => LocalStorage.GeneralAuthorizationToken = "not issued");
            Driver.Tap("Empty quiz");
            Assert.Equal("alert: Alert: Unable to get assessment questions", UserDialogs.Shown.Last());
            Assert.Equal("", LocalStorage.GeneralIsExamStarted);
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void MultipleChoiceScoresOnlyTheChosenOption()
        {
            var quizId = AddAssessment(_class.id, "Choice quiz", AssessmentType.SelfCreated, 5, MultipleChoice(), MultipleChoice());
            SignInAsStudent(_class.code);

            // Next while offline saves nothing and keeps the question on screen.
            Offline(() => Driver.Tap("Next"));
            Assert.IsType<StudentMultipleChoiceQuestion>(Page);
            Assert.Empty(Answers(quizId));

            // Next without a choice: the key's correct option is not taken as chosen.
            Driver.Tap("Next");
            var answer = Answers(quizId).Single();
            Assert.Equal(0, answer.Mark);
            Assert.DoesNotContain(JsonConvert.DeserializeObject<List<MultipleChoiceModel>>(answer.StudentAnswerJson), o => o.value);

            Driver.Tap("Back");
            // Lung is tapped and then Heart, so only the last choice should count: the saved
            // answer has Heart alone set and earns the mark.
            Driver.Tap("Lung");
            Driver.Tap("Heart");
            Driver.Tap("Next");
            answer = Answers(quizId).Single();
            Assert.Equal(1, answer.Mark);
            Assert.Equal(new[] { "Heart" }, JsonConvert.DeserializeObject<List<MultipleChoiceModel>>(answer.StudentAnswerJson).Where(o => o.value).Select(o => o.text));
        }

        [Fact]
        public void MatchBoxScoresEachRightPairAndTheNextQuestionStartsWithoutPairs()
        {
            var first = MatchBox(("Cat", "Meow"), ("Dog", "Woof"));
            var second = MatchBox(("Hen", "Cluck"), ("Cow", "Moo"));
            var quizId = AddAssessment(_class.id, "Match quiz", AssessmentType.SelfCreated, 5, first, second);
            SignInAsStudent(_class.code);

            // Cat is first joined to Woof and then Dog to Woof; after Cat is rejoined to Meow,
            // only Cat-Meow and Dog-Woof remain. This shows that a new link drops an earlier one
            // sharing either of its boxes.
            Connect(first, "Cat", "Woof");
            Connect(first, "Dog", "Woof");
            Connect(first, "Cat", "Meow");
            Driver.Tap("Next");
            // The second question's canvas must start with no connections carried over from the
            // first.
            Assert.Empty(FormsPlatform.Invoke(() => ((StudentMatchBoxQuestionPage)Page).FindByName<CustomControls.MatchTheBoxesSkia>("matchTheBoxesView").Connections));
            Connect(second, "Hen", "Moo");
            Driver.Tap("Next");

            var answers = Answers(quizId);
            // The first question scores one per right pair, 2 here; the second's only pair, Hen to
            // Moo, is wrong and scores 0.
            Assert.Equal(new[] { 2, 0 }, answers.Select(a => a.Mark));
            Assert.Equal(new[] { "Cat-Meow", "Dog-Woof" }, Pairs(answers[0]).OrderBy(p => p));
            Assert.Equal(new[] { "Hen-Moo" }, Pairs(answers[1]));
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void TextBoxPlacesAnEntryPerTextAndScoresMatchingTexts()
        {
            var quizId = AddAssessment(_class.id, "Label quiz", AssessmentType.SelfCreated, 5, TextBox("Heart", "Lung"));
            SignInAsStudent(_class.code);

            var page = (StudentTextBoxQuestionPage)Page;
            var editor = FormsPlatform.Invoke(() => page.FindByName<SfImageEditor>("ImageEditor"));
            // The stand-in platform lays out pages, not the views in them: size the picture's layout,
            // then lay the page out again, as a renderer's layout pass would.
            FormsPlatform.Invoke(() => ((AbsoluteLayout)editor.Parent).Layout(new Rectangle(0, 40, 360, 540)));
            FormsPlatform.Invoke(page.ForceLayout);
            var entries = FormsPlatform.Invoke(() => ((AbsoluteLayout)editor.Parent).Children.OfType<Entry>().ToList());
            Assert.Equal(2, entries.Count);
            var bounds = editor.ActualImageRenderedBounds;
            // The first shape's frame is x 10, y 20, so its entry sits 0.1 of the rendered width
            // and 0.2 of the height from the image's corner.
            Assert.Equal(new Point(bounds.X + 0.1 * bounds.Width, bounds.Y + 0.2 * bounds.Height), AbsoluteLayout.GetLayoutBounds(entries[0]).Location);

            // HEART matches its key Heart despite the case, while liver misses Lung, giving a mark
            // of 1. The drawn path is saved separately as the drawing.
            FormsPlatform.Invoke(() => entries[0].Text = "HEART");
            FormsPlatform.Invoke(() => entries[1].Text = "liver");
            FormsPlatform.Invoke(() => editor.DrawPath(new Point(10, 10), new Point(40, 30)));
            Driver.Tap("Next");

            var answer = Answers(quizId).Single();
            Assert.Equal(1, answer.Mark);
            Assert.Equal(new[] { "HEART", "liver" }, JsonConvert.DeserializeObject<SfImageEditorModel>(answer.StudentAnswerJson).shapes.Select(s => s.Text));
            Assert.Equal("path", JsonConvert.DeserializeObject<SfImageEditorModel>(answer.StudentDrawing).shapes.Single().Type);
            Assert.Empty(FormsPlatform.Errors);
        }

        /// <summary>
        /// Runs the action while the connectivity plugin reports no network and restores it even if
        /// the action throws. It then checks that the no-network alert is among the alerts shown so
        /// far.
        /// </summary>
        static void Offline(Action action)
        {
            CrossConnectivity.Current.IsConnected = false;
            try
            {
                action();
            }
            finally
            {
                CrossConnectivity.Current.IsConnected = true;
            }
            Assert.Contains("alert: Alert: No Network Connection found, Please try again!", UserDialogs.Shown);
        }

        /// <summary>
        /// Reads back, through the app's own service code, the answers the fixture student has
        /// saved for this assessment.
        /// </summary>
        List<StudentAssessmentAnswer> Answers(string assessmentId) => Call(b => b.GetStudentAnswers(_student.id, assessmentId));

        /// <summary>
        /// Builds a three-option question whose key marks only Heart as true; each call gets a new
        /// id.
        /// </summary>
        static ExamQuestion MultipleChoice() => new ExamQuestion
        {
            id = Guid.NewGuid().ToString(),
            questionType = QuestionType.MultipleChoices,
            question = "Which organ pumps blood?",
            answerJson = JsonConvert.SerializeObject(new[] { new { text = "Lung", value = false }, new { text = "Heart", value = true }, new { text = "Liver", value = false } })
        };

        /// <summary>
        /// Builds a match question from left-right pairs in key order; GenerateRandomPartB fills
        /// RandomPartB, the right-column order that Connect uses to find each box.
        /// </summary>
        static ExamQuestion MatchBox(params (string a, string b)[] pairs)
        {
            var model = new MatchBoxModel();
            model.Answers.AddRange(pairs.Select(p => new MatchBox { PartA = new MatchBoxPart { Text = p.a }, PartB = new MatchBoxPart { Text = p.b } }));
            model.GenerateRandomPartB();
            return new ExamQuestion { questionType = QuestionType.MatchTheBoxes, question = "Match them", answerJson = JsonConvert.SerializeObject(model) };
        }

        static ExamQuestion TextBox(params string[] texts)
        {
            // Each text gets its own frame, moving 50 right and 30 down per index, so two texts
            // sit at 10,20 and 60,50.
            var shapes = texts.Select((t, i) => new SfShape { Type = "text", Text = t, FontSize = 16, Opacity = 1, RatioFrame = new SfRect { x = 10 + 50 * i, y = 20 + 30 * i, width = 12, height = 6 } });
            return new ExamQuestion
            {
                questionType = QuestionType.TextBoxes,
                question = "Label the organs",
                answerJson = JsonConvert.SerializeObject(new SfImageEditorModel { IsVisible = true, shapes = shapes.ToList() }),
                backgroundImage = Convert.ToBase64String(PngBytes),
                backgroundImageType = ".png"
            };
        }

        // Taps the left box showing a, then the right box showing b, on the default 1000x800 canvas
        // (two rows: boxes 350 high, 100 apart; columns 400 wide).
        static void Connect(ExamQuestion question, string a, string b)
        {
            var model = JsonConvert.DeserializeObject<MatchBoxModel>(question.answerJson);
            // Row i is touched at y = 180 + 450 i, a point inside that row's box; Dog, at index 1,
            // gives 630. The left column is touched at x 200 and the right at 800.
            Driver.Touch(200, 180 + 450 * model.Answers.FindIndex(x => x.PartA.Text == a));
            Driver.Touch(800, 180 + 450 * model.RandomPartB.FindIndex(x => x.Text == b));
        }

        /// <summary>
        /// Turns a saved match answer into "left-right" strings so the tests can compare pairs.
        /// </summary>
        static IEnumerable<string> Pairs(StudentAssessmentAnswer answer) =>
            JsonConvert.DeserializeObject<MatchBoxModel>(answer.StudentAnswerJson).Answers.Select(x => x.PartA.Text + "-" + x.PartB.Text);
    }
}
