namespace RallaTec.Models.Accounts
{
    /// <summary>
    /// Empty body of a forgot-password call; the address goes in the query string.
    /// </summary>
    public class ForgotPasswordRequestModel
    {
    }
    public class ForgotPasswordResponseModel
    {
        public string message { get; set; }
    }
}
