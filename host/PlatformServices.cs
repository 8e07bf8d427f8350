// The phone platform's services for the app, as MainActivity would register them: files and a
// SQLite database in the host's data folder, and pictures read and resized with SkiaSharp.
using System;
using System.IO;
using System.Threading.Tasks;
using RallaTec.Interfaces;
using SkiaSharp;
using SQLite;

namespace RallaTec.Host
{
    public class SQLiteService : ISQLite
    {
        readonly string _path;

        public SQLiteService(string folder)
        {
            // The database file name is fixed, so every connection opens the same file in the data
            // folder.
            _path = Path.Combine(folder, "rallatec.db3");
        }

        public SQLiteConnection GetConnection()
        {
            // Each call opens a new connection, which the caller must close.
            return new SQLiteConnection(_path);
        }
    }

    /// <summary>
    /// Keeps a saved PDF as a file and reads the last one back.
    /// </summary>
    public class SaveService : ISave
    {
        readonly string _folder;
        /// <summary>
        /// Set only by Save, so GetFileStream reads back the most recent PDF saved through this
        /// instance.
        /// </summary>
        string _lastPath;

        public SaveService(string folder)
        {
            _folder = folder;
        }

        public string Save(MemoryStream fileStream)
        {
            // The tick count makes each saved name new, e.g. "Assessment" followed by the current
            // ticks and ".pdf".
            _lastPath = Path.Combine(_folder, "Assessment" + DateTime.Now.Ticks + ".pdf");
            // ToArray copies the whole stream whatever its current position.
            File.WriteAllBytes(_lastPath, fileStream.ToArray());
            return _lastPath;
        }

        public MemoryStream GetFileStream()
        {
            return new MemoryStream(File.ReadAllBytes(_lastPath));
        }
    }

    public class SavePdfFileService : ISavePdfFile
    {
        readonly string _folder;

        public SavePdfFileService(string folder)
        {
            _folder = folder;
        }

        public void Save(string filename, string contentType, MemoryStream stream)
        {
            // The file name is joined to the data folder, and an existing file of that name is
            // overwritten.
            File.WriteAllBytes(Path.Combine(_folder, filename), stream.ToArray());
        }

        /// <summary>
        /// There is no screen here to capture.
        /// </summary>
        public byte[] Capture()
        {
            // An empty array is returned instead of null.
            return Array.Empty<byte>();
        }
    }

    public class MediaService : IMediaService
    {
        readonly string _folder;

        public MediaService(string folder)
        {
            _folder = folder;
        }

        public string ViewMediaInPdf(byte[] fileStream, string fileName)
        {
            var path = Path.Combine(_folder, fileName);
            File.WriteAllBytes(path, fileStream);
            return path;
        }

        public Task<byte[]> GetMediaInBytes(string filePath)
        {
            // The path is read as given, not joined to the data folder.
            return File.ReadAllBytesAsync(filePath);
        }

        public Task<byte[]> ResizeImage(byte[] imageStream, float width, float height)
        {
            // Width and height are truncated to whole pixels (99.9 becomes 99), the aspect ratio
            // is not kept, and the output is always JPEG at quality 90.
            using (var original = SKBitmap.Decode(imageStream))
            using (var resized = original.Resize(new SKImageInfo((int)width, (int)height), SKFilterQuality.Medium))
            using (var image = SKImage.FromBitmap(resized))
            using (var data = image.Encode(SKEncodedImageFormat.Jpeg, 90))
            {
                // The bytes are copied out before the using blocks dispose the encoded data, and
                // the task is already complete when returned.
                return Task.FromResult(data.ToArray());
            }
        }
    }
}
