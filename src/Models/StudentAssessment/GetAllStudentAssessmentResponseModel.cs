/*
 * Holds one student's assessment rows returned with a message. Each row is a BindableObject so its
 * status color can drive the UI. StatusText maps the nullable status to a label and, as a side
 * effect, sets StatusTextColor, which raises a change notification. The color therefore stays
 * unset until StatusText is first read. StudentMarkText gives the mark or a pending note, and two
 * helpers give short date text.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace RallaTec.Models.StudentAssessment
{
    public class GetAllStudentAssessmentResponseModel
    {
        public string message { get; set; }
        public List<StudentAssessment> data { get; set; }
    }
    public class StudentAssessment : BindableObject
    {
        public string id { get; set; }        //id
        public string studentName { get; set; }        
        public string studentId { get; set; }
        public string obtainedMarks { get; set; }
        public bool isScrorePending { get; set; }
        public string className { get; set; }
        public string classId { get; set; }
        public string assessmentFile { get; set; }
        public string assessmentFileName { get; set; }
        public DateTime? startDate { get; set; }
        public DateTime? endDate { get; set; }
        public string assesmentId { get; set; }
        public string assessmentName { get; set; }
        public string createdBy { get; set; }
        public DateTime? createdDate { get; set; }
        public string updatedBy { get; set; }
        public DateTime? updatedDate { get; set; }      
        /// <summary>
        /// Nullable, so a row without a status holds null; StatusText then returns an empty string
        /// and StudentMarkText returns the pending note.
        /// </summary>
        public Common.StudentAssessmentStatus? assessmentStatus { get; set; }
        public string userId { get; set; }
        public int timeAway { get; set; }
        public int totalMarks { get; set; }
        public string examType { get; set; }

        private string _StatusTextColor;
        public string StatusTextColor
        {
            get => _StatusTextColor;
            set
            {
                if (_StatusTextColor != value)
                {
                    _StatusTextColor = value;
                    OnPropertyChanged("StatusTextColor");
                }
            }
        }
        /// <summary>
        /// A null status, or any value other than the three cases, yields an empty string and
        /// leaves the color as it was. Example: Marked with obtainedMarks "7" and totalMarks 10
        /// gives "7/10" and a grey color.
        /// </summary>
        public string StatusText 
        {         
            get
            {
                string statusText = string.Empty;
                switch (assessmentStatus)
                {

                    case Common.StudentAssessmentStatus.New:
                        statusText = "(New Assessment)";
                        StatusTextColor = "#fc2852";
                        break;
                    case Common.StudentAssessmentStatus.Submitted:
                        statusText = "(submitted - pending score)";
                        StatusTextColor = "#E1A029";
                        break;
                    case Common.StudentAssessmentStatus.Marked:
                        // obtainedMarks is a string joined as it is; a null value gives "/10" for
                        // totalMarks 10.
                        statusText = obtainedMarks + "/" + totalMarks.ToString();
                        StatusTextColor = "#9b9b9b";
                        break;
                }
                return statusText;
            }
        }
        public string StartDateInString 
        {
            get
            {
                string dateInString = string.Empty;
                if (startDate != null)
                {
                    // Culture-dependent short date; a null startDate leaves the empty string.
                    dateInString = startDate?.ToShortDateString();
                }
                return dateInString;
            }
        }
        public string EndDateInString 
        {
            get
            {
                string dateInString = string.Empty;
                if (endDate != null)
                {
                    // Culture-dependent short date; a null endDate leaves the empty string.
                    dateInString = endDate?.ToShortDateString();
                }
                return dateInString;
            }
        }
        public string StudentMarkText 
        {
            // Any status other than Marked, null included, gives the pending note. Marked gives
            // text such as "7 / 10", with spaces, while StatusText gives "7/10".
            get => (assessmentStatus != Common.StudentAssessmentStatus.Marked) ? "Pending teacher marking" : $"{obtainedMarks} / {totalMarks}"; 
        }
    }
}
