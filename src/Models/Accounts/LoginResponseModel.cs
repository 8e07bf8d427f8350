namespace RallaTec.Models.Accounts
{
    /// <summary>
    /// Server reply to a sign-in; userType is "T" for a teacher and "S" for a student.
    /// </summary>
    public class LoginResponseModel
    {
        public string access_token { get; set; }
        public string userType { get; set; }
        public string userId { get; set; }
        public string teacherId { get; set; }
        public string studentId { get; set; }
        public string realName { get; set; }
        /// <summary>
        /// Set on a student sign-in when an assessment is to open at once.
        /// </summary>
        public StudentAssessment.StudentAssessment studentAssessment { get; set; }
    }
}
