using System.Collections.ObjectModel;
using RallaTec.Models.Class;

namespace RallaTec.Helpers
{
    /// <summary>
    /// Values shared between pages for the running session.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// "Teacher" or "Student": who signed in.
        /// </summary>
        public static string LoggedInAs { get; set; }
        public static string UserProfilePic { get; set; }
        public static string TextBoxPic { get; set; }
        /// <summary>
        /// The class being edited or worked on.
        /// </summary>
        public static ClassModel CurrentClass { get; set; }
        public static ObservableCollection<ClassModel> GetAllClassList { get; set; } = new ObservableCollection<ClassModel>();
    }
}
