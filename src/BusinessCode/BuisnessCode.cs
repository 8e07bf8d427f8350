/*
 * Wraps each server endpoint in one async method. Each method builds a URL from
 * WebServiceDetails.BaseUri, a fixed path and any query values, hands it to the injected
 * IApiProvider's GetAsync or PostAsync, and returns what that call yields. Every call except the
 * two logins sends an Authorization header whose bearer token is read from
 * LocalStorage.GeneralAuthorizationToken at call time, so a token stored after a login is used by
 * later calls without rebuilding this object. No method checks or reshapes the response, and with
 * no try/catch here any exception from the provider reaches the caller through the awaited task.
 */
using RallaTec.Providers;
using RallaTec.Models.Accounts;
using RallaTec.Models.Class;
using RallaTec.Models.Student;
using RallaTec.Models.Teacher;
using RallaTec.Models.Assessment;
using RallaTec.Models.AssessmentQuestion;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using RallaTec.ViewModels.Login;
using System.Net.Http;
using System.Net;
using RallaTec.Models.StudentAssessment;
using Microsoft.AppCenter.Crashes;
using RallaTec.Services;
using RallaTec.Helpers;

namespace RallaTec.BusinessCode
{
    /// <summary>
    /// Its only instance state is the provider; the base address and token come from static
    /// settings on every call.
    /// </summary>
    public class BuisnessCode:IBusinessCode
    {
        /// <summary>
        /// Set once by the constructor; every request in the class goes through it.
        /// </summary>
        IApiProvider _apiProvider;
        /// <summary>
        /// The provider is stored as given; a null one is not rejected here and would only fail on
        /// the first request.
        /// </summary>
        public BuisnessCode(IApiProvider apiProvider)
        {
            _apiProvider = apiProvider;

            var handler = new HttpClientHandler();
        }

        /// <summary>
        /// Posts the credentials with no header dictionary, so no Authorization header is added,
        /// and returns the parsed LoginResponseModel unchanged.
        /// </summary>
        public async Task<LoginResponseModel> LoginApi(LoginRequestModel  request)
        {
            // With a BaseUri of "B" this yields "B/Account/Login", so a BaseUri ending in a slash
            // would produce a double slash in every path.
            var URL = string.Format("{0}/Account/Login", WebServiceDetails.BaseUri);
            var response = await _apiProvider.PostAsync<LoginResponseModel, LoginRequestModel>(URL, request, null);
            return response;
        }


        /// <summary>
        /// Same flow as LoginApi, with the student-login path and a StudentLoginModel body; both
        /// return LoginResponseModel.
        /// </summary>
        public async Task<LoginResponseModel> StudentLogin(StudentLoginModel model)
        {
            var URL = string.Format("{0}/Account/student-login", WebServiceDetails.BaseUri);
            var response = await _apiProvider.PostAsync<LoginResponseModel, StudentLoginModel>(URL, model, null);
            return response;
        }




        public async Task<GetProfileDetailResponseModel> GetProfileDetailApi(string userId)
        {
            // userId is joined into the format string before BaseUri fills {0}; userId 42 gives
            // "{BaseUri}/Account/GetProfileDetail?userId=42".
            var URL = string.Format("{0}/Account/GetProfileDetail?userId=" + userId , WebServiceDetails.BaseUri);

            Dictionary<string, string> headers = new Dictionary<string, string>();
            // The token is read now, not at construction; if it is null, concatenation makes the
            // header value just "Bearer ".
            headers.Add("Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken);
            var response = await _apiProvider.GetAsync<GetProfileDetailResponseModel>(URL, headers);
            return response;
        }


        /// <summary>
        /// The body sent is of type UpdateProfileDetailResponseModel and the result is read as
        /// UpdateProfileDetailRequestModel, matching the interface signature.
        /// </summary>
        public async Task<UpdateProfileDetailRequestModel> UpdateProfileDetailApi(UpdateProfileDetailResponseModel request)
        {
            var URL = string.Format("{0}/Account/UpdateProfileDetail" , WebServiceDetails.BaseUri);
            Dictionary<string, string> headers = new Dictionary<string, string>() { { "Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken } };

            var response = await _apiProvider.PostAsync<UpdateProfileDetailRequestModel, UpdateProfileDetailResponseModel>(URL, request, headers);
            return response;
        }



        /// <summary>
        /// The email travels in the query string while the request model is posted as the body, and
        /// this call also sends the bearer token.
        /// </summary>
        public async Task<ForgotPasswordResponseModel> ForgotPasswordApi(ForgotPasswordRequestModel request, string emailId)
        {
            // The email is escaped, so characters such as "+" or "&" reach the server unchanged.
            var URL = string.Format("{0}/Account/ForgotPassword?emailId=" + Uri.EscapeDataString(emailId), WebServiceDetails.BaseUri);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken);
            var response = await _apiProvider.PostAsync<ForgotPasswordResponseModel, ForgotPasswordRequestModel>(URL, request, headers);
            return response;
        }


        /// <summary>
        /// Plain GET of the whole class list; no paging or filter values are sent.
        /// </summary>
        public async Task<GetAllClassesResponseModel> GetAllClassesApi()
        {
            var URL = string.Format("{0}/Class/GetAllClasses", WebServiceDetails.BaseUri);

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken);
            var response = await _apiProvider.GetAsync<GetAllClassesResponseModel>(URL, headers);
            return response;
        }

        /// <summary>
        /// Creates a class by posting the ClassModel as the JSON body of the request.
        /// </summary>
        public async Task<AddClassesResponseModel> AddClassesApi(ClassModel request)
        {
            var URL = string.Format("{0}/Class/AddClasses", WebServiceDetails.BaseUri);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken);
            var response = await _apiProvider.PostAsync<AddClassesResponseModel, ClassModel>(URL, request, headers);
            return response;
        }


        /// <summary>
        /// Posts the same ClassModel type as AddClassesApi, and only the path differs, so create
        /// and update are told apart by endpoint alone.
        /// </summary>
        public async Task<UpdateClassesResponseModel> UpdateClassesApi(ClassModel request)
        {
            var URL = string.Format("{0}/Class/UpdateClass", WebServiceDetails.BaseUri);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken);
            var response = await _apiProvider.PostAsync<UpdateClassesResponseModel, ClassModel>(URL, request, headers);
            return response;
        }

        /// <summary>
        /// The class id goes in the query string while a DeleteClassesRequestModel is posted as the
        /// body; the student and teacher deletes reuse this same body type.
        /// </summary>
        public async Task<DeleteClassesResponseModel> DeleteClassesApi(DeleteClassesRequestModel request,  string classId)
        {
            var URL = string.Format("{0}/Class/DeleteClassById?classId=" +classId , WebServiceDetails.BaseUri);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken);
            var response = await _apiProvider.PostAsync<DeleteClassesResponseModel, DeleteClassesRequestModel>(URL, request, headers);
            return response;
        }



        public async Task<AddStudentResponseModel> AddStudentApi(AddStudentRequestModel request)
        {
            var URL = string.Format("{0}/Student/AddStudent", WebServiceDetails.BaseUri);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken);
            var response = await _apiProvider.PostAsync<AddStudentResponseModel, AddStudentRequestModel>(URL, request, headers);
            return response;
        }


        public async Task<GetStudentsResponseModel> GetStudentsApi()
        {
            // Built by plain concatenation instead of string.Format, which yields the same URL
            // shape as the other methods.
            var URL = WebServiceDetails.BaseUri + "/Student/GetStudents";
            Dictionary<string, string> headers = new Dictionary<string, string>() { { "Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken } };
            var response = await _apiProvider.GetAsync<GetStudentsResponseModel>(URL, headers);
            return response;

        }

        /// <summary>
        /// Posts the edited student; the server reply is returned as UpdateStudentResponseModel.
        /// </summary>
        public async Task<UpdateStudentResponseModel> UpdateStudentApi(UpdateStudentRequestModel request)
        {
            var URL = string.Format("{0}/Student/UpdateStudent", WebServiceDetails.BaseUri);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken);
            var response = await _apiProvider.PostAsync<UpdateStudentResponseModel, UpdateStudentRequestModel>(URL, request, headers);
            return response;
        }

        public async Task<GetStudentByClassIdResponseModel> GetStudentByClassIdApi(string classId)
        {
            // classId 5 gives "{BaseUri}/Student/GetStudentByClassId?classId=5", fetched by GET.
            var URL = string.Format("{0}/Student/GetStudentByClassId?classId=" +classId , WebServiceDetails.BaseUri);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken);
            var response = await _apiProvider.GetAsync<GetStudentByClassIdResponseModel>(URL, headers);
            return response;
        }

        public async Task<DeleteStudentResponseModel> DeleteStudentApi(DeleteClassesRequestModel request, string studentId)
        {
            var URL = string.Format("{0}/Student/DeleteStudent?studentId=" +studentId , WebServiceDetails.BaseUri);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken);
            var response = await _apiProvider.PostAsync<DeleteStudentResponseModel, DeleteClassesRequestModel>(URL, request, headers);
            return response;
        }




        /// <summary>
        /// Teacher calls follow the class pattern: GET for the list, and POST for add, update and
        /// delete.
        /// </summary>
        public async Task<GetTeachersResponseModel> GetTeachersApi()
        {
            var URL = string.Format("{0}/Teacher/GetTeachers", WebServiceDetails.BaseUri);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken);
            var response = await _apiProvider.GetAsync<GetTeachersResponseModel>(URL, headers);
            return response;
        }
        public async Task<AddTeacherResponseModel> AddTeacherApi(TeacherModel request)
        {
            var URL = string.Format("{0}/Teacher/AddTeacher", WebServiceDetails.BaseUri);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken);
            var response = await _apiProvider.PostAsync<AddTeacherResponseModel, TeacherModel>(URL, request, headers);
            return response;
        }

        public async Task<UpdateTeacherResponseModel> UpdateTeacherApi(TeacherModel request)
        {
            var URL = string.Format("{0}/Teacher/UpdateTeacher", WebServiceDetails.BaseUri);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken);
            var response = await _apiProvider.PostAsync<UpdateTeacherResponseModel, TeacherModel>(URL, request, headers);
            return response;
        }

        /// <summary>
        /// The teacher id is in the query string, with a DeleteClassesRequestModel body like the
        /// other deletes.
        /// </summary>
        public async Task<DeleteTeacherResponseModel> DeleteTeacherApi(DeleteClassesRequestModel request, string teacherId)
        {
            var URL = string.Format("{0}/Teacher/DeleteTeacher?teacherId=" + teacherId, WebServiceDetails.BaseUri);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken);
            var response = await _apiProvider.PostAsync<DeleteTeacherResponseModel, DeleteClassesRequestModel>(URL, request, headers);
            return response;
        }



        public async Task<AddAssessmentResponseModel> AddAssessmentApi(AssessmentModel request)
        {
            var URL = string.Format("{0}/Assessment/AddAssessment", WebServiceDetails.BaseUri);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken);
            var response = await _apiProvider.PostAsync<AddAssessmentResponseModel, AssessmentModel>(URL, request, headers);
            return response;
        }

  

        /// <summary>
        /// The path segment reads GetAllAssessmentByQuestionId while the value sent is named
        /// assessmentId; the questions come back in one GET.
        /// </summary>
        public async Task<GetAllAssessmnetQuestionResponseModel> GetAllAssessmentQuestionApi(string assessmentId)
        {
            var URL = WebServiceDetails.BaseUri + "/Assessment/GetAllAssessmentByQuestionId?assessmentId=" + assessmentId;
            Dictionary<string, string> headers = new Dictionary<string, string>() { { "Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken } };
            var response = await _apiProvider.GetAsync<GetAllAssessmnetQuestionResponseModel>(URL, headers);
            return response;
        }


        /// <summary>
        /// The reply is read as a plain object, so callers get no typed result, and the interface
        /// exposes it the same way.
        /// </summary>
        public async Task<object> UpdateAssessmentApi(AssessmentModel model)
        {
            var URL = string.Format("{0}/Assessment/UpdateAssessment", WebServiceDetails.BaseUri);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken);
            var response = await _apiProvider.PostAsync<object, AssessmentModel>(URL, model, headers);
            return response;
        }

        /// <summary>
        /// Posts one ExamQuestion to the update path; AddAssessmentQuestion posts the same type to
        /// the add path.
        /// </summary>
        public async Task<UpdateAssessmentQuestionByIdResponseModel> UpdateAssessmentQuestionByIdApi(ExamQuestion request)
        {
            var URL = string.Format("{0}/Assessment/UpdateAssessmentQuestion", WebServiceDetails.BaseUri);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken);
            var response = await _apiProvider.PostAsync<UpdateAssessmentQuestionByIdResponseModel, ExamQuestion>(URL, request, headers);
            return response;
        }


        /// <summary>
        /// The result is typed UpdateAssessmentQuestionResponseModel even though this call adds a
        /// question.
        /// </summary>
        public async Task<UpdateAssessmentQuestionResponseModel> AddAssessmentQuestion(ExamQuestion request)
        {
            var URL = string.Format("{0}/Assessment/AddAssessmentQuestion", WebServiceDetails.BaseUri);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken);
            var response = await _apiProvider.PostAsync<UpdateAssessmentQuestionResponseModel, ExamQuestion>(URL, request, headers);
            return response;
        }


        public async Task<DeleteAssessmentByIdResponseModel> DeleteAssessmentByIdApi(string assessmentId)
        {
            var URL = string.Format("{0}/Assessment/DeleteAssessmentById?assessmentId=" +assessmentId , WebServiceDetails.BaseUri);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken);
            // Null is passed as the body, so the id in the query string is the only data sent; how
            // null is serialized is up to the provider.
            var response = await _apiProvider.PostAsync<DeleteAssessmentByIdResponseModel, object>(URL, null, headers);
            return response;
        }


        public async Task<GetAllAssessmentByClassIdResponseModel>GetAllAssessmentByClassIdApi(string classId)
        {
            var URL = string.Format("{0}/Assessment/GetAllAssessmentByClassId?classId=" +classId, WebServiceDetails.BaseUri);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken);
            var response = await _apiProvider.GetAsync<GetAllAssessmentByClassIdResponseModel>(URL, headers);
            return response;
        }

        /// <summary>
        /// Posts the student's device token record to the Student controller and returns its typed
        /// reply.
        /// </summary>
        public async Task<UpdateStudentDeviceTokenResponseModel> UpdateStudentDeviceTokenApi(UpdateStudentDeviceTokenRequestModel request)
        {
            var URL = string.Format("{0}/Student/UpdateStudentDeviceToken" ,WebServiceDetails.BaseUri);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken);
            var response = await _apiProvider.PostAsync<UpdateStudentDeviceTokenResponseModel, UpdateStudentDeviceTokenRequestModel>(URL, request,
                headers);

            return response;
        }

        /// <summary>
        /// Returns a bare Task: the reply is discarded, but awaiting still surfaces any exception
        /// the provider throws.
        /// </summary>
        public async Task DeleteQuestion(string questionId)
        {
            var URL = WebServiceDetails.BaseUri  + "/Assessment/DeleteAssessmentQuestionById?questionId=" + questionId;
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken);
            await _apiProvider.PostAsync<object, object>(URL, null, headers);
        }


        public async Task<GetAllStudentAssessmentResponseModel> GetAllStudentAssessmentApi(string studentId)
        {
            // studentId is appended as the only query value, and all of that student's assessments
            // come back in one response.
            var URL = string.Format("{0}/StudentAssessment/GetAllStudentAssessment?studentId=" + studentId, WebServiceDetails.BaseUri);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken);
            var response = await _apiProvider.GetAsync<GetAllStudentAssessmentResponseModel>(URL, headers);
            return response;
        }

        public async Task<UpdateStudentAssessmentResponseModel> UpdateStudentAssessmentApi(UpdateStudentAssessmentRequestModel request)
        {
            var URL = string.Format("{0}/StudentAssessment/UpdateStudentAssessment", WebServiceDetails.BaseUri);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken);
            var response = await _apiProvider.PostAsync<UpdateStudentAssessmentResponseModel, UpdateStudentAssessmentRequestModel>(URL, request, headers);
            return response;
        }

        /// <summary>
        /// Downloads a stored assessment file as a raw byte array selected by its id.
        /// </summary>
        public async Task<byte[]> GetStudentAssessmentFile(string id)
        {
            var URL = WebServiceDetails.BaseUri + "/StudentAssessment/GetAssessmentFile?id=" + id;
            // Alongside the token it asks for gzip or deflate transfer; whether the bytes arrive
            // decompressed depends on the provider's HTTP client.
            Dictionary<string, string> headers = new Dictionary<string, string>() { { "Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken },
                                                                                    {"Accept-Encoding", "gzip, deflate" }
            };
            var response = await _apiProvider.GetAsync<byte[]>(URL, headers);
            return response;
        }

        /// <summary>
        /// Posts an untyped answer payload and ignores the reply, so the shape of data is set
        /// entirely by the caller.
        /// </summary>
        public async Task SubmitAnswer(object data)
        {
            var URL = string.Format("{0}/StudentAssessment/SubmitAnswer", WebServiceDetails.BaseUri);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken);
            await _apiProvider.PostAsync<object, object>(URL, data, headers);
        }

        public async Task<List<StudentAssessmentAnswer>> GetStudentAnswers(string studentId, string assessmentId)
        {
            // Two query values joined by "&": studentId 3 and assessmentId 9 give
            // "?studentId=3&assessmentId=9".
            var URL = WebServiceDetails.BaseUri + "/StudentAssessment/GetStudentAnswers?studentId=" + studentId + "&assessmentId=" + assessmentId;
            Dictionary<string, string> headers = new Dictionary<string, string>() { { "Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken } };
            var response = await _apiProvider.GetAsync<List<StudentAssessmentAnswer>>(URL, headers);
            return response;
        }

        /// <summary>
        /// The assessment is posted and the reply is read as a StudentAssessment, then handed back
        /// typed only as object.
        /// </summary>
        public async Task<object> SubmitAssessment(StudentAssessment studentAssessment)
        {
            var URL = WebServiceDetails.BaseUri + "/StudentAssessment/SubmitAssessment";
            Dictionary<string, string> headers = new Dictionary<string, string>() { { "Authorization", "Bearer " + LocalStorage.GeneralAuthorizationToken },
            {"Accept-Encoding", "gzip, deflate" }
            };
            var response = await _apiProvider.PostAsync<StudentAssessment, object>(URL, studentAssessment, headers);
            return response;
        }
    }
}
