/*
 * Holds the students of one class returned with a message. Each student has profile, login and
 * audit fields plus three read-only display helpers. ProfilePicture falls back to a bundled icon
 * name when no picture is set. The two date helpers turn nullable dates into short date text, or
 * an empty string when the date is null.
 */
using System;
using System.Collections.Generic;

namespace RallaTec.Models.Student
{
    public class GetStudentByClassIdResponseModel
    {
        public string message { get; set; }
        public List<GetStudentByClassId> data { get; set; }
    }
    public class GetStudentByClassId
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
        public string userId { get; set; }

        /// <summary>
        /// Computed on each read, so a later change to profilePic changes what it returns.
        /// </summary>
        public string ProfilePicture
        {
            get
            {
                string profilePictureUrl = string.Empty;
                // IsNullOrEmpty sends both null and an empty string to the default icon.
                if (string.IsNullOrEmpty(profilePic))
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
                    // ToShortDateString follows the current culture, so the same date reads
                    // differently by device locale; for example, 2 January 2020 shows as 1/2/2020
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
                    // Same culture-dependent format as DobInString; a null joinDate leaves the
                    // empty string.
                    dateInString = joinDate?.ToShortDateString();
                }
                return dateInString;
            }
        }
    }
}
