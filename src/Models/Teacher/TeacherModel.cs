/*
 * One teacher as returned in the teacher list, with profile, class link, login, role, active flag,
 * audit fields and an activationId. It has no dob or address fields, and joinDate and the audit
 * dates are nullable.
 */
using System;

namespace RallaTec.Models.Teacher
{
    public class TeacherModel
    {
        public string id { get; set; }
        public string name { get; set; }
        public string className { get; set; }
        public string classId { get; set; }
        public string profilePic { get; set; }
        public string details { get; set; }
        public string note { get; set; }
        public DateTime? joinDate { get; set; }
        public string email { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public string userRole { get; set; }
        public bool isActive { get; set; }
        public string createdBy { get; set; }
        public DateTime? createdDate { get; set; }
        public string updatedBy { get; set; }
        public DateTime? updatedDate { get; set; }        
        public string activationId { get; set; }
    }
}
