using System.Threading.Tasks;

namespace RallaTec.Interfaces
{
    /// <summary>
    /// Declares platform media operations: showing bytes as a PDF, loading a file's bytes, and
    /// resizing image bytes.
    /// </summary>
    public interface IMediaService
    {

        string ViewMediaInPdf(byte[] fileStream, string fileName);

        Task<byte[]> GetMediaInBytes(string filePath);

        Task<byte[]> ResizeImage(byte[] imageStream, float width, float height);
    }
}
