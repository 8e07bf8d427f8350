namespace RallaTec.Models.Accounts
{
    /// <summary>
    /// Body of a teacher sign-in call.
    /// </summary>
    public class LoginRequestModel
    {
        public string email { get; set; }
        public string password { get; set; }
    }
}
