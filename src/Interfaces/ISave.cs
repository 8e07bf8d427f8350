using System.IO;

namespace RallaTec.Interfaces
{
    /// <summary>
    /// Platform-specific image storage; shared code passes encoded bytes and receives a path.
    /// </summary>
    public interface ISave
    {
        /// <summary>
        /// Method to save image file and return saved file path.
        /// </summary>
        /// <param name="fileStream">fileStream</param>    
        /// <returns>file path</returns>
        string Save(MemoryStream fileStream);

        /// <summary>
        /// Returns a stream for a file picked or captured on the platform.
        /// </summary>
        MemoryStream GetFileStream();
    }
}
