/*
 * Data sent to update a class: the id that names it plus every class field and the audit fields.
 * All dates and the student count are nullable, so they can be left unset.
 */
using System;

namespace RallaTec.Models.Class
{
    public class UpdateClassesRequestModel
    {
        public string id { get; set; }
        public string name { get; set; }
        public int? numberOfStudent { get; set; }
        public DateTime? startDate { get; set; }
        public DateTime? endDate { get; set; }
        public string teacherName { get; set; }
        public string teacherId { get; set; }
        public string createdBy { get; set; }
        public DateTime? createdDate { get; set; }
        public string updatedBy { get; set; }
        public DateTime? updatedDate { get; set; }       
    }
}
