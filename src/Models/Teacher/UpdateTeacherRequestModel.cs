/*
 * Data sent to update a teacher: the id naming the record plus profile, login, role, active flag,
 * audit fields and activationId. It carries dob and address, which TeacherModel lacks, so a
 * request filled only from a fetched TeacherModel would leave those two null.
 */
using System;

namespace RallaTec.Models.Teacher
{
    public class UpdateTeacherRequestModel
    {
        public string id { get; set; }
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
        public bool isActive { get; set; }
        public string createdBy { get; set; }
        public DateTime? createdDate { get; set; }
        public string updatedBy { get; set; }
        public DateTime? updatedDate { get; set; }        
        public string activationId { get; set; }
    }
}
