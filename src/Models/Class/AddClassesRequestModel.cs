/*
 * Data sent to create a class: its name, optional start and end dates, teacher name and id, and
 * creator.
 */
using System;

namespace RallaTec.Models.Class
{
    public class AddClassesRequestModel
    {        
        public string name { get; set; }
        public DateTime? startDate { get; set; }
        public DateTime? endDate { get; set; }
        public string teacherName { get; set; }
        public string teacherId { get; set; }
        public string createdBy { get; set; }
    }
}
