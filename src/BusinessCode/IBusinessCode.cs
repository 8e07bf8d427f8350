/*
 * Declares the app's server calls for accounts, classes, students, teachers, assessments and
 * student assessments, each as one async method returning the server's reply. BuisnessCode
 * implements it by turning each method into a single HTTP request through an IApiProvider, so code
 * written against this interface can be given another implementation.
 */
using RallaTec.Models.Accounts;
using RallaTec.Models.Assessment;
using RallaTec.Models.AssessmentQuestion;
using RallaTec.Models.Class;
using RallaTec.Models.Student;
using RallaTec.Models.StudentAssessment;
using RallaTec.Models.Teacher;
using RallaTec.ViewModels.Login;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RallaTec.BusinessCode
{
    public interface IBusinessCode
    {
        Task<LoginResponseModel> LoginApi(LoginRequestModel request);


        Task<GetProfileDetailResponseModel> GetProfileDetailApi(string userId);

        /// <summary>
        /// The parameter type is the response model and the result is the request model;
        /// implementations must keep this exact signature.
        /// </summary>
        Task<UpdateProfileDetailRequestModel> UpdateProfileDetailApi(UpdateProfileDetailResponseModel request);

        Task<ForgotPasswordResponseModel> ForgotPasswordApi(ForgotPasswordRequestModel request, string emailId);


        Task<LoginResponseModel> StudentLogin(StudentLoginModel model);
        Task<GetAllClassesResponseModel> GetAllClassesApi();

        Task<AddClassesResponseModel> AddClassesApi(ClassModel request);

        Task<UpdateClassesResponseModel> UpdateClassesApi(ClassModel request);

        /// <summary>
        /// The id travels separately from the request object; the delete methods for students and
        /// teachers take the same body type.
        /// </summary>
        Task<DeleteClassesResponseModel> DeleteClassesApi(DeleteClassesRequestModel request, string classId);



        Task<AddStudentResponseModel> AddStudentApi(AddStudentRequestModel request);

        Task<GetStudentsResponseModel> GetStudentsApi();



        Task<UpdateStudentResponseModel> UpdateStudentApi(UpdateStudentRequestModel request);

        Task<GetStudentByClassIdResponseModel> GetStudentByClassIdApi(string classId);


        /// <summary>
        /// studentId is sent in the query string; the request body carries no id.
        /// </summary>
        Task<DeleteStudentResponseModel> DeleteStudentApi(DeleteClassesRequestModel request, string studentId);




        Task<GetTeachersResponseModel> GetTeachersApi();
        Task<AddTeacherResponseModel> AddTeacherApi(TeacherModel request);
        Task<UpdateTeacherResponseModel> UpdateTeacherApi(TeacherModel request);
        Task<DeleteTeacherResponseModel> DeleteTeacherApi(DeleteClassesRequestModel request, string teacherId);


        Task<AddAssessmentResponseModel> AddAssessmentApi(AssessmentModel request);
        Task<GetAllAssessmnetQuestionResponseModel> GetAllAssessmentQuestionApi(string assessmentId);

        /// <summary>
        /// Returns an untyped object, so callers must cast or inspect the result themselves.
        /// </summary>
        Task<object> UpdateAssessmentApi(AssessmentModel model);


        Task<UpdateAssessmentQuestionResponseModel> AddAssessmentQuestion(ExamQuestion request);


        Task<UpdateAssessmentQuestionByIdResponseModel> UpdateAssessmentQuestionByIdApi(ExamQuestion request);

        Task<DeleteAssessmentByIdResponseModel> DeleteAssessmentByIdApi(string assessmentId);

        Task<GetAllAssessmentByClassIdResponseModel> GetAllAssessmentByClassIdApi(string classId);


        Task<UpdateStudentDeviceTokenResponseModel> UpdateStudentDeviceTokenApi(UpdateStudentDeviceTokenRequestModel request);


        /// <summary>
        /// Yields no result; completion only means the request finished without an exception.
        /// </summary>
        Task DeleteQuestion(string questionId);

        Task<GetAllStudentAssessmentResponseModel> GetAllStudentAssessmentApi(string studentId);

        Task<UpdateStudentAssessmentResponseModel> UpdateStudentAssessmentApi(UpdateStudentAssessmentRequestModel request);

        Task<byte[]> GetStudentAssessmentFile(string id);

        /// <summary>
        /// Accepts any object as the answer payload; nothing here constrains its shape.
        /// </summary>
        Task SubmitAnswer(object data);

        Task<List<StudentAssessmentAnswer>> GetStudentAnswers(string studentId, string assessmentId);

        /// <summary>
        /// The result is typed object even though implementations read the reply as a
        /// StudentAssessment.
        /// </summary>
        Task<object> SubmitAssessment(StudentAssessment studentAssessment);
    }

}
