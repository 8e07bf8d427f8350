/*
 * Describes an assessment as shown for a class, with its dates kept as display strings. ClassData
 * supplies a fixed sample list.
 */
using System.Collections.Generic;

namespace RallaTec.Models
{
    public class ClassAssessmentModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string ClassName { get; set; }
        public string File { get; set; }
        public int ObtainedScore { get; set; }
        /// <summary>
        /// IsScorePending and IsScoreNotPending are separate fields. Each sample row sets them as
        /// opposites, but nothing else keeps them in step.
        /// </summary>
        public bool IsScorePending { get; set; }
        public bool IsScoreNotPending { get; set; }

        /// <summary>
        /// Builds a new list of four entries on every call, so a caller may change it without
        /// affecting later calls. All four entries share Id 1, so Id alone does not tell them
        /// apart. The one pending entry has ObtainedScore 0.
        /// </summary>
        public static List<ClassAssessmentModel> ClassData() => new List<ClassAssessmentModel>()
        {
            new ClassAssessmentModel{ Id=1,Name="Assessment 1", StartDate="03 Apr 2020", EndDate="25 May 2020",ClassName="3A",File="iCloud/Documents/Assement-3.pdf", ObtainedScore = 80,IsScorePending=false,IsScoreNotPending=true},
            new ClassAssessmentModel{ Id=1,Name="Assessment 2", StartDate="05 May 2020", EndDate="03 Apr 2020",ClassName="3A",File="iCloud/Documents/Assement-3.pdf", ObtainedScore = 90,IsScorePending=false,IsScoreNotPending=true},
            new ClassAssessmentModel{ Id=1,Name="Assessment 3", StartDate="07 Jun 2020", EndDate="05 May 2020",ClassName="3A",File="iCloud/Documents/Assement-3.pdf", ObtainedScore = 0,IsScorePending=true,IsScoreNotPending=false},
            new ClassAssessmentModel{ Id=1,Name="Assessment 4", StartDate="08 Feb 2020", EndDate="07 June 2020",ClassName="3A",File="iCloud/Documents/Assement-3.pdf",ObtainedScore = 80,IsScorePending=false,IsScoreNotPending=true},

        };
    }
}
