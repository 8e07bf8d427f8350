/*
 * Data sent to create a student account: profile fields, class link, login name and password,
 * role, active flag and creator.
 */
using System;

namespace RallaTec.Models.Student
{
    public class AddStudentRequestModel
    {
        public string name { get; set; }
        public string className { get; set; }
        public string classId { get; set; }
        public string profilePic { get; set; }
        public string detail { get; set; }
        /// <summary>
        /// dob and joinDate are nullable, so a student can be sent without them. isActive is a
        /// plain bool and goes out as false unless set.
        /// </summary>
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
    }
}
