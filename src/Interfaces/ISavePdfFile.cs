namespace RallaTec.Interfaces
{
    /// <summary>
    /// Platform-specific PDF storage; Save returns nothing, so callers get no saved path back.
    /// </summary>
    public interface ISavePdfFile
    {
        /// <summary>
        /// Method to save pdf file and return saved file path.
        /// </summary>
        /// <param name="filename">The resource filename.</param>
        /// <param name="contentType">The type of resource.</param>
        /// <param name="stream">The stream information to save</param>
        void Save(string filename, string contentType, System.IO.MemoryStream stream);

        /// <summary>
        /// Returns the captured screen or view as raw bytes, usable as image input for a PDF.
        /// </summary>
        byte[] Capture();
    }
}
