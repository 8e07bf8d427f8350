using System.Collections.Generic;

namespace RallaTec.Models.Assessment
{
    /// <summary>
    /// Server replies of the assessment calls that carry only a message.
    /// </summary>
    public class AddAssessmentResponseModel
    {
        public string message { get; set; }
    }
    public class UpdateAssessmentQuestionResponseModel
    {
        public string message { get; set; }
    }
    public class UpdateAssessmentQuestionByIdResponseModel
    {
        public string message { get; set; }
    }
    public class DeleteAssessmentByIdResponseModel
    {
        public string message { get; set; }
    }
    public class UpdateStudentDeviceTokenResponseModel
    {
        public string message { get; set; }
    }
    /// <summary>
    /// Server reply listing the assessments of one class.
    /// </summary>
    public class GetAllAssessmentByClassIdResponseModel
    {
        public string message { get; set; }
        public List<AssessmentModel> data { get; set; }
    }
    /// <summary>
    /// Body sending a student's device and push token.
    /// </summary>
    public class UpdateStudentDeviceTokenRequestModel
    {
        public string id { get; set; }
        public string studentDeviceId { get; set; }
        public string studentDeviceType { get; set; }
        public string studentDeviceToken { get; set; }
    }
}
