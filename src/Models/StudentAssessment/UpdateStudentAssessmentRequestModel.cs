/*
 * Data sent to update a student's assessment row. Copy builds one from a fetched
 * StudentAssessment: identity, class, names, dates and totals come from the row, while marks,
 * pending flag, file, status and time away come from the caller. The status enum is sent as its
 * int value.
 */
using System;

namespace RallaTec.Models.StudentAssessment
{
    public class UpdateStudentAssessmentRequestModel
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
        /// An int here, where the fetched row holds the nullable enum; Copy casts the enum to int.
        /// </summary>
        public int assessmentStatus { get; set; }
        public string userId { get; set; }
        public int timeAway { get; set; }
        public int totalMarks { get; set; }

        /// <summary>
        /// The whole row, updated now by updatedBy, with the marks, file, status and time away given.
        /// </summary>
        public static UpdateStudentAssessmentRequestModel Copy(StudentAssessment row, string updatedBy, string obtainedMarks, bool isScrorePending, string assessmentFile, Common.StudentAssessmentStatus assessmentStatus, int timeAway)
        {
            // createdBy and createdDate are carried over unchanged, and updatedDate takes local
            // DateTime.Now. The row's own obtainedMarks, assessmentFile and status are not used,
            // and examType has no field here. Example: a row with totalMarks 10, copied with
            // obtainedMarks "8" and status Marked, gives obtainedMarks "8", totalMarks 10 and
            // assessmentStatus equal to (int)Marked. A null row throws a NullReferenceException.
            return new UpdateStudentAssessmentRequestModel
            {
                id = row.id,
                studentName = row.studentName,
                studentId = row.studentId,
                obtainedMarks = obtainedMarks,
                isScrorePending = isScrorePending,
                className = row.className,
                classId = row.classId,
                assessmentFile = assessmentFile,
                assessmentFileName = row.assessmentFileName,
                startDate = row.startDate,
                endDate = row.endDate,
                assesmentId = row.assesmentId,
                assessmentName = row.assessmentName,
                createdBy = row.createdBy,
                createdDate = row.createdDate,
                updatedBy = updatedBy,
                updatedDate = DateTime.Now,
                assessmentStatus = (int)assessmentStatus,
                userId = row.userId,
                timeAway = timeAway,
                totalMarks = row.totalMarks,
            };
        }
    }
}
