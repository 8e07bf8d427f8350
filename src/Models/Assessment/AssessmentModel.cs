using System;

namespace RallaTec.Models.Assessment
{
    /// <summary>
    /// An assessment of a class: a PDF (assessmentFile in base64) or an own exam of questions.
    /// </summary>
    public class AssessmentModel
    {
        public string id { get; set; }
        public string name { get; set; }
        public string classId { get; set; }
        public string className { get; set; }
        public string assessmentFile { get; set; }
        public string assessmentFileName { get; set; }
        public string createdBy { get; set; }
        public string createdByTeacherId { get; set; }
        public DateTime? createdDate { get; set; }
        public string updatedBy { get; set; }
        public DateTime? updatedDate { get; set; }
        /// <summary>
        /// AssessmentType.Pdf or AssessmentType.SelfCreated.
        /// </summary>
        public string examType { get; set; }
        public int totalMarks { get; set; }
    }
}
