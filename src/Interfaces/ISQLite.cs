using SQLite;

namespace RallaTec.Interfaces
{
    /// <summary>
    /// Platform projects implement this so shared code can open the local SQLite database without
    /// knowing file paths.
    /// </summary>
    public interface ISQLite
    {
        /// <summary>
        /// Method to get Sqlite object to do crud operation in database.
        /// </summary>
        /// <returns>SQLiteConnection</returns>
        SQLiteConnection GetConnection();
    }
}
