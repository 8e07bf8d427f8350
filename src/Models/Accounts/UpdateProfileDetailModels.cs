namespace RallaTec.Models.Accounts
{
    /// <summary>
    /// Server reply to a profile update (UpdateProfileDetailApi swaps the two names).
    /// </summary>
    public class UpdateProfileDetailRequestModel
    {
        public string message { get; set; }
    }
    /// <summary>
    /// The profile sent with a profile update.
    /// </summary>
    public class UpdateProfileDetailResponseModel : GetProfileDetail
    {
    }
}
