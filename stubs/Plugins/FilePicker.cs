// Stand-in for Plugin.FilePicker and Plugin.FilePicker.Abstractions: picking a file gives the
// next file queued in CrossFilePicker.Files, or null (the person cancelled) when none is queued.
//
// A test queues a file before the step that picks it:
//     CrossFilePicker.Files.Enqueue("/path/to/assessment.pdf");
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public FileData(string filePath)
        {
            FilePath = filePath;
            FileName = Path.GetFileName(filePath);
        }

        public string FileName { get; }
        public string FilePath { get; }
        public byte[] DataArray => File.ReadAllBytes(FilePath);

        public Stream GetStream()
        {
            return File.OpenRead(FilePath);
        }
    }
}

namespace Plugin.FilePicker
{
    public static class CrossFilePicker
    {
        public static DeviceFilePicker Current { get; } = new DeviceFilePicker();

        /// <summary>
        /// File paths that the person picks, in order.
        /// </summary>
        public static Queue<string> Files { get; } = new Queue<string>();
    }

    public class DeviceFilePicker
    {
        public Task<FileData> PickFile()
        {
            if (CrossFilePicker.Files.Count == 0)
            {
                Console.WriteLine("file picker: nothing picked");
                return Task.FromResult<FileData>(null);
            }
            string path = CrossFilePicker.Files.Dequeue();
            Console.WriteLine("file picker: picked " + path);
            return Task.FromResult(new FileData(path));
        }
    }
}
