/*
 * Tests drive the teacher's assessment pages with Driver taps, swipes and typing. Each test first
 * queues the answers that dialogs, action sheets, the file picker and the gallery will take.
 * Afterwards the test checks the screen text, the alerts and what the web service stored, read
 * back through Call. The constructor gives every test a fresh class with one student.
 * OpenClassAssessments and OpenQuestions seed data through the web service before signing in, so
 * the pages load it as stored data. Options queues an action-sheet choice and then opens the
 * Options sheet. An empty answer queue makes that sheet come back as Cancel.
 */
using System.Collections.ObjectModel;
using System.Net.Http;
using Newtonsoft.Json;
using Plugin.FilePicker;
using Plugin.Media;
using RallaTec.Common;
using RallaTec.Models.AssessmentQuestion;
using RallaTec.Models.Class;
using RallaTec.Models.Student;
using RallaTec.ViewModels.AssessmentQuestion;
using RallaTec.Views.Assesments;
using RallaTec.Views.AssessmentQuestion;
using RallaTec.Views.Classes;
using Xamarin.Forms;

namespace RallaTec.Tests
{
    /// <summary>
    /// A class's assessments (PDF and own exams) and the questions of an own exam.
    /// </summary>
    public class AssessmentTests : TestApp
    {
        /// <summary>
        /// The toolbar buttons are found by these exact texts, so each string must match what the
        /// pages display.
        /// </summary>
        const string Plus = "\uf067", Back = "\uf104", Edit = "\uf303";
        /// <summary>
        /// The question field is addressed by this exact text, line break included.
        /// </summary>
        const string McQuestion = "Please write your question here \nthen tap + icon to add choices";
        readonly ClassModel _class;
        readonly GetStudentByClassId _student;

        /// <summary>
        /// xUnit builds a new instance per test, so every test starts with its own class and
        /// student.
        /// </summary>
        public AssessmentTests()
        {
            (_class, _student) = AddClassWithStudent();
        }

        [Fact]
        public void ListShowsNameAndTypeAndAddWorksAgainAfterCancel()
        {
            OpenClassAssessments(("Quiz A", AssessmentType.Pdf), ("Own A", AssessmentType.SelfCreated));
            Assert.IsType<ClassAssessmentPage>(Page);
            // Each assessment is listed as its name followed by its type.
            Assert.Contains("Quiz A\nPdf\nOwn A\nSelf Created", Driver.Screen().Replace("\r", ""));
            // No action-sheet answer is queued yet, so this first sheet is cancelled. The second
            // tap checks that adding still works after the cancel.
            Driver.Tap(Plus);
            UserDialogs.ActionSheetAnswers.Enqueue("Create my own questions");
            Driver.Tap(Plus);
            Assert.IsType<CreateMyExamPage>(Page);
        }

        [Fact]
        public void PdfAddSendsFileAndGivesEachStudentANewAssessment()
        {
            OpenClassAssessments();
            // The answer must be queued before the tap, because the sheet takes it as soon as it
            // opens.
            UserDialogs.ActionSheetAnswers.Enqueue("Upload a PDF file");
            Driver.Tap(Plus);
            Assert.IsType<AddNewAssessmentPage>(Page);
            // The form opens with the current class both in its label and among the picker's
            // items.
            Assert.Equal(_class.name, FormsPlatform.Invoke(() => Page.FindByName<Label>("LblClass").Text));
            Assert.Contains(_class.name, FormsPlatform.Invoke(() => Page.FindByName<Picker>("PckClass").Items.ToList()));
            Driver.Type("Assessment Name", "Unit 1");
            Driver.Type("Total Marks", "40");
            // The picked file is the one attachicon.png takes, and the bytes must reach the server
            // unchanged.
            CrossFilePicker.Files.Enqueue(TempFile("unit1.pdf", PdfBytes));
            Driver.Tap("attachicon.png");
            Driver.Tap("submiticon.png");

            Assert.IsType<ClassAssessmentPage>(Page);
            Driver.Find("Unit 1");
            var mine = Call(b => b.GetAllStudentAssessmentApi(_student.id)).data.Single();
            // Adding the assessment also gives the class's student an entry in state New with the
            // same name and marks.
            Assert.Equal(("Unit 1", StudentAssessmentStatus.New, 40), (mine.assessmentName, mine.assessmentStatus.Value, mine.totalMarks));
            Assert.Equal(PdfBytes, Call(b => b.GetStudentAssessmentFile(mine.id)));
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void PdfFormRefusesMissingFieldsAndNonPdfFile()
        {
            OpenClassAssessments();
            var classes = Constants.GetAllClassList;
            // The shared class list is emptied so that the form has no class and the class-name
            // check fires. It is put back before the form is opened again.
            Constants.GetAllClassList = new ObservableCollection<ClassModel>();
            UserDialogs.ActionSheetAnswers.Enqueue("Upload a PDF file");
            Driver.Tap(Plus);
            Driver.Tap("submiticon.png");
            Driver.Type("Assessment Name", "Unit 1");
            Driver.Tap("submiticon.png");
            Driver.Tap(Back);
            Constants.GetAllClassList = classes;
            UserDialogs.ActionSheetAnswers.Enqueue("Upload a PDF file");
            Driver.Tap(Plus);
            Driver.Type("Assessment Name", "Unit 1");
            // Submitting a second time with only a name now stops at the missing marks, because
            // the class is set again.
            Driver.Tap("submiticon.png");
            Driver.Type("Total Marks", "40");
            // A file that is not a .pdf is refused with a platform alert. It is not kept, so the
            // next submit reports that no file is selected.
            CrossFilePicker.Files.Enqueue(TempFile("notes.txt", PdfBytes));
            Driver.Tap("attachicon.png");
            Driver.Tap("submiticon.png");

            // There are two alert channels here: the form's checks go to UserDialogs, which
            // records them with the prefix "alert: ", and the non-PDF refusal goes to
            // FormsPlatform.Alerts.
            Assert.Equal(new[] { "Please enter assessment name.", "Please enter class name.", "Please enter total marks.", "Please select file." },
                UserDialogs.Shown.Where(l => l.StartsWith("alert: ")).Select(l => l.Substring(7)));
            Assert.Equal("Please Select pdf file only", FormsPlatform.Alerts.Last().Message);
            Assert.IsType<AddNewAssessmentPage>(Page);
            // None of the refused attempts created an assessment.
            Assert.Empty(Call(b => b.GetAllAssessmentByClassIdApi(_class.id)).data);
        }

        [Fact]
        public void OwnExamIsAddedOnceThenUpdatedAndOpensQuestions()
        {
            OpenClassAssessments();
            UserDialogs.ActionSheetAnswers.Enqueue("Create my own questions");
            Driver.Tap(Plus);
            Driver.Find(_class.name);
            // Saving without a name is refused before anything is stored.
            Driver.Tap("Save");
            Assert.Equal("alert: Please enter assessment name.", UserDialogs.Shown.Last());
            Driver.Type("Assessment Name", "Own 1");
            Driver.Tap("Save");
            // After the first save, changing the name and opening the questions must update that
            // same assessment, not add a second one. Single() and the stored name "Own 2" check
            // this.
            Driver.Type("Assessment Name", "Own 2");
            Driver.Tap("Tap to edit questions");

            Assert.IsType<ExamQuestionPage>(Page);
            var stored = Call(b => b.GetAllAssessmentByClassIdApi(_class.id)).data.Single();
            Assert.Equal(("Own 2", AssessmentType.SelfCreated), (stored.name, stored.examType));
            // The rename also reaches the student's copy of the assessment.
            Assert.Equal("Own 2", Call(b => b.GetAllStudentAssessmentApi(_student.id)).data.Single().assessmentName);
        }

        [Fact]
        public void EditShowsStoredValuesAndKeepsTheFile()
        {
            OpenClassAssessments(("Unit 2", AssessmentType.Pdf));
            Driver.Tap("Unit 2");
            Assert.IsType<AssessmentDetailPage>(Page);
            // The detail page shows the stored values, and the 50 marks come from
            // OpenClassAssessments.
            Assert.Contains("Name\nUnit 2\nClass\n" + _class.name + "\nType\nPdf\nTotal marks\n50\nQuestions", Driver.Screen().Replace("\r", ""));
            Driver.Tap(Edit);
            Driver.Type("Assessment Name", "Unit 2b");
            Driver.Type("Total Marks", "60");
            Driver.Tap("submiticon.png");

            Assert.IsType<AssessmentDetailPage>(Page);
            // The new name is polled for, because the detail text is not necessarily refreshed by
            // the time the tap returns.
            WaitUntil(() => Driver.Screen().Contains("Unit 2b"));
            Assert.Contains("Unit 2b\nClass\n" + _class.name + "\nType\nPdf\nTotal marks\n60", Driver.Screen().Replace("\r", ""));
            var mine = Call(b => b.GetAllStudentAssessmentApi(_student.id)).data.Single();
            // No file was picked while editing, yet the student's file is still the original PDF.
            Assert.Equal(PdfBytes, Call(b => b.GetStudentAssessmentFile(mine.id)));
        }

        [Fact]
        public void DeleteFromDetailAfterConfirmAndBySwipe()
        {
            OpenClassAssessments(("Unit 3", AssessmentType.Pdf), ("Unit 4", AssessmentType.Pdf));
            Driver.Tap("Unit 3");
            // No confirmation is queued, so this Delete is declined and the page stays.
            Driver.Tap("Delete");
            Assert.IsType<AssessmentDetailPage>(Page);
            UserDialogs.ConfirmAnswers.Enqueue(true);
            Driver.Tap("Delete");
            Assert.IsType<ClassAssessmentPage>(Page);
            // The swipe deletes Unit 4 without a confirmation being queued.
            Driver.Swipe("Unit 4");

            Assert.DoesNotContain("Unit", Driver.Screen().Replace("Exams for", ""));
            Assert.Empty(Call(b => b.GetAllAssessmentByClassIdApi(_class.id)).data);
            // Deleting also removes each student's copy, so both lists end empty.
            Assert.Empty(Call(b => b.GetAllStudentAssessmentApi(_student.id)).data);
        }

        [Fact]
        public void MultipleChoiceWithPictureIsAddedOnceUpdatedAndReopened()
        {
            var exam = OpenQuestions();
            UserDialogs.ActionSheetAnswers.Enqueue("Multiple choices");
            Driver.Tap(Plus);
            Driver.Type(McQuestion, "Capital of France?");
            // Three taps add three empty choices, which the next three Type calls fill in order.
            Driver.Tap(Plus);
            Driver.Tap(Plus);
            Driver.Tap(Plus);
            Driver.Type("Please enter text", "Paris");
            Driver.Type("Please enter text", "Rome");
            Driver.Type("Please enter text", "Oslo");
            // The swipe removes Oslo, so only Paris and Rome are stored.
            Driver.Swipe("Oslo");
            // The off_bt.png tap marks Paris, the first choice, as correct, which is the true
            // value in answerJson.
            Driver.Tap("off_bt.png");
            CrossMedia.Pictures.Enqueue(TempFile("map.png", PngBytes));
            Options("Add Photo From Gallery");
            Options("Save");
            // After the first Save the question text is changed and saved again. Single() below
            // shows this updates the question rather than adding one.
            Driver.Type(McQuestion, "Capital city of France?");
            Options("Save");

            var question = Call(b => b.GetAllAssessmentQuestionApi(exam)).data.Single();
            Assert.Equal(("Capital city of France?", "[{\"text\":\"Paris\",\"value\":true},{\"text\":\"Rome\",\"value\":false}]", ".png"),
                (question.question, question.answerJson, question.backgroundImageType));
            // The picture is read back through the stored URL, relative to BaseUri, and must match
            // the bytes picked from the gallery.
            Assert.Equal(PngBytes, new HttpClient().GetByteArrayAsync(BaseUri + question.backgroundImageUrl).Result);
            Driver.Tap(Back);
            Driver.Tap("Q1. Capital city of France?");
            Assert.IsType<MultipleChoiceQuestion>(Page);
            Assert.Contains("Capital city of France?\nParis\nRome\nOptions", Driver.Screen().Replace("\r", ""));
            // Reopening the question restores the choices and reports that a photo is attached.
            Assert.True(FormsPlatform.Invoke(() => ((MultipleChoiceQuestionVM)Page.BindingContext).HasPhoto));
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void MultipleChoiceSaveRefusesIncompleteQuestions()
        {
            var exam = OpenQuestions();
            UserDialogs.ActionSheetAnswers.Enqueue("Multiple choices");
            Driver.Tap(Plus);
            // The steps follow the checks in order: an empty question, then no choices, then a
            // blank choice, then no correct choice. The last step adds a second "Paris" marked
            // correct, which trips the duplicate check.
            Options("Save");
            Driver.Type(McQuestion, "Capital of France?");
            Options("Save");
            Driver.Tap(Plus);
            Options("Save");
            Driver.Type("Please enter text", "Paris");
            Options("Save");
            Driver.Tap(Plus);
            Driver.Type("Please enter text", "Paris");
            Driver.Tap("off_bt.png");
            Options("Save");

            // Each alert is recorded as "title: message". The correct-choice alert appears as a
            // single text.
            Assert.Equal(new[] { "Question is blank: Please enter your question", "Choices: Please add choices", "Please provide a value: A choice cannot be blank",
                "Please indicate one correct choice only", "The following choices are duplicated, please correct.: Paris" },
                UserDialogs.Shown.Where(l => l.StartsWith("alert: ")).Select(l => l.Substring(7)));
            // None of the refused saves stored a question.
            Assert.Empty(Call(b => b.GetAllAssessmentQuestionApi(exam)).data);
        }

        [Fact]
        public void MatchBoxIsAddedUpdatedReopenedAndAnEmptyOneOpens()
        {
            // A seeded match-the-boxes question has an empty answerJson, and opening it must not
            // fail.
            var exam = OpenQuestions(new ExamQuestion { questionType = QuestionType.MatchTheBoxes, question = "Old pairs", answerJson = "" });
            Driver.Tap("Q1. Old pairs");
            Assert.IsType<MatchBoxQuestionPage>(Page);
            Driver.Tap(Back);
            UserDialogs.ActionSheetAnswers.Enqueue("Match the boxes");
            Driver.Tap(Plus);
            Driver.Type("Please write your question here", "Match capitals");
            // Two taps add two pairs. Each pair of Type calls fills the next pair's first and
            // second part.
            Driver.Tap(Plus);
            Driver.Tap(Plus);
            Driver.Type("Please enter first part of the text here", "France");
            Driver.Type("Please enter second part of the text here", "Paris");
            Driver.Type("Please enter first part of the text here", "Italy");
            Driver.Type("Please enter second part of the text here", "Rome");
            Options("Save");
            // The swipe removes the Italy pair after the first save, and the second save updates
            // the stored question.
            Driver.Swipe("Italy");
            Options("Save");
            Driver.Tap(Back);
            // Swiping the seeded question deletes it, so Single() below finds only the new one.
            Driver.Swipe("Q1. Old pairs");

            var question = Call(b => b.GetAllAssessmentQuestionApi(exam)).data.Single();
            var pairs = JsonConvert.DeserializeObject<MatchBoxModel>(question.answerJson);
            // RandomPartB holds the shuffled second parts. With one pair left it can only be
            // Paris.
            Assert.Equal(("Match capitals", "France", "Paris", "Paris"), (question.question, pairs.Answers.Single().PartA.Text, pairs.Answers.Single().PartB.Text, pairs.RandomPartB.Single().Text));
            // The test expects the remaining question to keep the label Q2.
            Driver.Tap("Q2. Match capitals");
            Assert.Contains("Match capitals\nFrance\nParis\nOptions", Driver.Screen().Replace("\r", ""));
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void TextBoxKeepsItsTextsOnThePictureAndWithoutIt()
        {
            var exam = OpenQuestions();
            UserDialogs.ActionSheetAnswers.Enqueue("Text boxes");
            Driver.Tap(Plus);
            // This Save has no question text yet, and it produces the first alert the test checks
            // at the end.
            Options("Save");
            Driver.Type("Please write your question here", "Label the map");
            CrossMedia.Pictures.Enqueue(TempFile("map.png", PngBytes));
            Options("Add Photo From Gallery");
            Options("Add Text");
            Driver.Type("Please enter text", "Paris");
            // The typed text becomes one text shape on the picture, which answerJson stores as
            // shapes.
            Driver.Tap("OK");
            Options("Save");
            var question = Call(b => b.GetAllAssessmentQuestionApi(exam)).data.Single();
            Assert.Equal(PngBytes, new HttpClient().GetByteArrayAsync(BaseUri + question.backgroundImageUrl).Result);
            // Removing the photo and saving again must clear the stored picture but keep the text
            // shape.
            Options("Remove Photo");
            Options("Save");
            Driver.Tap(Back);
            Driver.Tap("Q1. Label the map");
            // The sheet is opened with no answer queued, so it is cancelled. It is opened only so
            // that its offered choices get recorded.
            Options(null);

            question = Call(b => b.GetAllAssessmentQuestionApi(exam)).data.Single();
            Assert.Null(question.backgroundImageUrl);
            Assert.Equal("Paris", JsonConvert.DeserializeObject<SfImageEditorModel>(question.answerJson).shapes.Single().Text);
            // GetTextBoxLayout on the reopened page must give back the same single text shape.
            var reopened = FormsPlatform.Invoke(() => ((TextBoxQuestionPageVM)Page.BindingContext).GetTextBoxLayout());
            Assert.Equal("Paris", JsonConvert.DeserializeObject<SfImageEditorModel>(reopened).shapes.Single().Text);
            Assert.Equal("alert: Question is blank: Please enter your question", UserDialogs.Shown.First(l => l.StartsWith("alert: ")));
            // The reopened question has no photo, and the sheet offers exactly these three
            // choices.
            Assert.EndsWith("[Add Text | Add Photo From Gallery | Save] -> Cancel", UserDialogs.Shown.Last());
            Assert.Empty(FormsPlatform.Errors);
        }

        /// <summary>
        /// Puts these assessments on the class (through the web service), signs in and opens the
        /// class's assessments.
        /// </summary>
        void OpenClassAssessments(params (string Name, string Type)[] assessments)
        {
            // Every seeded assessment gets 50 total marks, and is added before sign-in so the list
            // loads it from the server.
            foreach (var (name, type) in assessments)
            {
                AddAssessment(_class.id, name, type, 50);
            }
            SignInAsTeacher();
            Driver.Tap(_class.name);
            Driver.Tap("Assessments");
        }

        /// <summary>
        /// Opens the question list of a new own exam holding these questions.
        /// </summary>
        string OpenQuestions(params ExamQuestion[] questions)
        {
            // Returns the new exam's id, which the tests pass to GetAllAssessmentQuestionApi. The
            // seeded questions are stored with the exam before the page opens.
            var exam = AddAssessment(_class.id, "Exam Q", AssessmentType.SelfCreated, 50, questions);
            OpenClassAssessments();
            Driver.Tap("Exam Q");
            Driver.Tap("Questions");
            return exam;
        }

        static void Options(string choice)
        {
            // With null, no answer is queued, so the sheet is cancelled after showing its choices.
            if (choice != null)
            {
                UserDialogs.ActionSheetAnswers.Enqueue(choice);
            }
            Driver.Tap("Options");
        }
    }
}
