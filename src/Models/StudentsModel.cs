/*
 * Describes a student for display, with dates kept as strings, and supplies a fixed sample of
 * three students through ClassData.
 */
using System.Collections.Generic;

namespace RallaTec.Models
{
    public class StudentsModel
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
        /// Builds a new list on every call. Ids are not unique: two entries share Id 2, so lookups
        /// by Id cannot tell them apart. Every entry uses the same bundled icon name, and the
        /// entries differ only in name, Id and Detail.
        /// </summary>
        public static List<StudentsModel> ClassData() => new List<StudentsModel>()
        {
            new StudentsModel{ Id=1,Name="Sam Carter", ClassName="Class 3A", Detail="Moorebank", ProfilePic="studentlistusericon.png" , DOB="01 Jan 1993", Address="1 Sample Rd, Sampleton, NSW0000", JoinDate="01 Jan 2020", Note="Good Behavior", Email="student1@mail.example"},
            new StudentsModel{ Id=2,Name="Leo Parker", ClassName="Class 3A", Detail="Fairfield", ProfilePic="studentlistusericon.png" , DOB="01 Jan 1993", Address="1 Sample Rd, Sampleton, NSW0000", JoinDate="01 Jan 2020", Note="Good Behavior", Email="student1@mail.example"},
            new StudentsModel{ Id=2,Name="Mia Brooks", ClassName="Class 3A", Detail="Liverpool", ProfilePic="studentlistusericon.png" , DOB="01 Jan 1993", Address="1 Sample Rd, Sampleton, NSW0000", JoinDate="01 Jan 2020", Note="Good Behavior", Email="student1@mail.example"},
        };
    }
}
