/*
 * Holds the teacher list returned with a message.
 */
using System.Collections.Generic;

namespace RallaTec.Models.Teacher
{
    public class GetTeachersResponseModel
    {
        public string message { get; set; }
        public List<TeacherModel> data { get; set; }
    }
}
