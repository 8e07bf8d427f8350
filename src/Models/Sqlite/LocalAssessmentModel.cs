/*
 * A row in a local SQLite table that stores an assessment's raw bytes under its assessment id.
 */
using System.IO;

namespace RallaTec.Models.Sqlite
{
    public class LocalAssessmentModel
    {
        /// <summary>
        /// Assigned by SQLite on insert and separate from AssessmentId.
        /// </summary>
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int Id { get; set; }
        public int AssessmentId { get; set; }
        public byte[] AssessmentStream { get; set; }
    }
}
