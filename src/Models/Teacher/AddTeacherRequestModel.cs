/*
 * Data sent to create a teacher account: profile fields, class link, login name and password,
 * role, creator and currentUserId. Its names differ from the student request: it has details
 * rather than detail, and no isActive flag.
 */
using System;

namespace RallaTec.Models.Teacher
{
    public class AddTeacherRequestModel
    {
        public string name { get; set; }
        public string className { get; set; }
        public string classId { get; set; }
        public string profilePic { get; set; }
        public string details { get; set; }
        public DateTime? dob { get; set; }
        public string note { get; set; }
        public DateTime? joinDate { get; set; }
        public string address { get; set; }
        public string email { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public string userRole { get; set; }     
        public string createdBy { get; set; }        
        public string currentUserId { get; set; }
    }
}
