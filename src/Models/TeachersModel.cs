/*
 * Describes a teacher for display, with dates kept as strings, and supplies a fixed sample of two
 * teachers through Teacher.
 */
using System.Collections.Generic;

namespace RallaTec.Models
{
   public class TeachersModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ClassName { get; set; }
        public string ProfilePic { get; set; }
        public string Detail { get; set; }
        public string DOB { get; set; }
        public string Note { get; set; }
        public string JoinDate { get; set; }
        public string Address { get; set; }
        public string Email { get; set; }

        /// <summary>
        /// Builds a new list on every call. Both entries have Id 1, so Id alone does not tell them
        /// apart; they differ in name, class and email.
        /// </summary>
        public static List<TeachersModel> Teacher() => new List<TeachersModel>()
        {
            new TeachersModel{ Id=1,Name="Ray Dalton", ClassName="Class 3A", Detail="Moorebank", ProfilePic="studentlistusericon.png" , DOB="01 Jan 1993", Address="1 Sample Rd, Sampleton, NSW0000", JoinDate="01 Jan 2020", Note="Good Behavior", Email="teacher1@mail.example"},
            new TeachersModel{ Id=1,Name="Nora Quinn", ClassName="Class 2A", Detail="Moorebank", ProfilePic="studentlistusericon.png" , DOB="01 Jan 1993", Address="1 Sample Rd, Sampleton, NSW0000", JoinDate="01 Jan 2020", Note="Good Behavior", Email="teacher2@mail.example"},
    };

    }
    
        
}
