using RallaTec.Models.Student;

namespace RallaTec.Models.Accounts
{
    /// <summary>
    /// Server reply holding the signed-in user's profile.
    /// </summary>
    public class GetProfileDetailResponseModel
    {
        public string message { get; set; }
        public GetProfileDetail data { get; set; }
    }
    /// <summary>
    /// The profile has a student row's fields and display properties.
    /// </summary>
    public class GetProfileDetail : GetStudentByClassId
    {
    }
}
