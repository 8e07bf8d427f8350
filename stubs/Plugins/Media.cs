// Stand-in for Plugin.Media and Plugin.Media.Abstractions: there is no camera, so taking a photo
// is unsupported and gives null; picking a photo gives the next picture file queued in
// CrossMedia.Pictures, or null (the person left the gallery) when none is queued. The picture
// is returned as it is; the size options are not applied.
//
// A test queues a picture before the step that picks it:
//     CrossMedia.Pictures.Enqueue("/path/to/photo.jpg");
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        MaxWidthHeight
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int? MaxWidthHeight { get; set; }
    }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int? MaxWidthHeight { get; set; }
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream()
        {
            return File.OpenRead(Path);
        }

        /// <summary>
        /// Holds nothing open here: each stream that GetStream gives is the caller's to dispose.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static DeviceMedia Current { get; } = new DeviceMedia();

        /// <summary>
        /// Picture file paths that the person picks from the gallery, in order.
        /// </summary>
        public static Queue<string> Pictures { get; } = new Queue<string>();
    }

    public class DeviceMedia
    {
        public bool IsCameraAvailable => false;
        public bool IsTakePhotoSupported => false;
        public bool IsPickPhotoSupported => true;

        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            Console.WriteLine("camera: none on this device");
            return Task.FromResult<MediaFile>(null);
        }

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options)
        {
            if (CrossMedia.Pictures.Count == 0)
            {
                Console.WriteLine("gallery: nothing picked");
                return Task.FromResult<MediaFile>(null);
            }
            string path = CrossMedia.Pictures.Dequeue();
            Console.WriteLine("gallery: picked " + path);
            return Task.FromResult(new MediaFile(path));
        }
    }
}
