/*
 * Data sent to update a student: the id naming the record plus every field of the add request and
 * the audit fields. Dates are nullable, and isActive is a plain bool, so an unset flag goes out as
 * false.
 */
using System;

namespace RallaTec.Models.Student
{
    public class UpdateStudentRequestModel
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
    }
}
