/*
 * Holds the full student list returned with a message, with the same fields and display helpers as
 * the per-class student model except userId. Its picture helper differs: only a null profilePic
 * takes the bundled icon. The date helpers give short date text in the current culture, or an
 * empty string when the date is null.
 */
using System;
using System.Collections.Generic;

namespace RallaTec.Models.Student
{
    public class GetStudentsResponseModel
    {
        public string message { get; set; }
        public List<GetStudents> data { get; set; }
    }
    public class GetStudents
    {
        public string id { get; set; }
        public string name { get; set; }
        public string className { get; set; }
        public string classId { get; set; }
        public string profilePic { get; set; }
        public string detail { get; set; }
        public DateTime? dob { get; set; }
        public string note { get; set; }
        public DateTime? joinDate { get; set; }
        public string address { get; set; }
        public string email { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public string userRole { get; set; }
        public bool isActive { get; set; }
        public string createdBy { get; set; }
        public DateTime? createdDate { get; set; }
        public string updatedBy { get; set; }
        public DateTime? updatedDate { get; set; }        
        /// <summary>
        /// Computed on each read from profilePic; it has no setter.
        /// </summary>
        public string ProfilePicture
        {
            get
            {
                string profilePictureUrl = string.Empty;
                // Only null takes the default icon; an empty string passes through and is returned
                // as the picture value.
                if (profilePic == null)
                {
                    profilePictureUrl = "studentlistusericon.png";
                }
                else
                {
                    profilePictureUrl = profilePic;
                }
                return profilePictureUrl;
            }
        }
        public string DobInString
        {
            get
            {
                string dateInString = string.Empty;
                if (dob != null)
                {
                    // Culture-dependent short date; for example, 2 January 2020 shows as 1/2/2020
                    // under en-US.
                    dateInString = dob?.ToShortDateString();
                }
                return dateInString;
            }
        }
        public string JoinDateInString
        {
            get
            {
                string dateInString = string.Empty;
                if (joinDate != null)
                {
                    dateInString = joinDate?.ToShortDateString();
                }
                return dateInString;
            }
        }
    }
}
