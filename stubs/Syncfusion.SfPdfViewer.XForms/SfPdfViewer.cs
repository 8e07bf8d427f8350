// Stand-in for Syncfusion's SfPdfViewer (not served here): keeps a copy of the loaded document and
// hands it back, unchanged, when the document is saved. Nothing is drawn off a phone.
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    public class SfPdfViewer : View
    {
        public static readonly BindableProperty InputFileStreamProperty =
            BindableProperty.Create(nameof(InputFileStream), typeof(Stream), typeof(SfPdfViewer), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SfPdfViewer)bindable).LoadDocument((Stream)newValue));

        private byte[] _document;

        /// <summary>
        /// Raised by SaveDocumentAsync with the document as a MemoryStream.
        /// </summary>
        public event EventHandler<DocumentSaveInitiatedEventArgs> DocumentSaveInitiated;

        public Stream InputFileStream
        {
            get => (Stream)GetValue(InputFileStreamProperty);
            set => SetValue(InputFileStreamProperty, value);
        }

        public Toolbar Toolbar { get; } = new Toolbar();

        /// <summary>
        /// Copies the whole stream (from its start when it can seek); null unloads the document.
        /// </summary>
        public void LoadDocument(Stream stream)
        {
            if (stream == null)
            {
                _document = null;
                return;
            }
            if (stream.CanSeek)
            {
                stream.Position = 0;
            }
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                _document = copy.ToArray();
            }
        }

        /// <summary>
        /// Raises DocumentSaveInitiated before the task completes and returns the saved document;
        /// with no document loaded nothing is raised and the result is null.
        /// </summary>
        public Task<Stream> SaveDocumentAsync()
        {
            if (_document == null)
            {
                return Task.FromResult<Stream>(null);
            }
            DocumentSaveInitiated?.Invoke(this, new DocumentSaveInitiatedEventArgs(CopyOfDocument()));
            return Task.FromResult<Stream>(CopyOfDocument());
        }

        private MemoryStream CopyOfDocument()
        {
            var stream = new MemoryStream();
            stream.Write(_document, 0, _document.Length);
            stream.Position = 0;
            return stream;
        }
    }

    public class Toolbar
    {
        public bool Enabled { get; set; } = true;
    }

    public class DocumentSaveInitiatedEventArgs : EventArgs
    {
        public DocumentSaveInitiatedEventArgs(Stream saveStream)
        {
            SaveStream = saveStream;
        }

        public Stream SaveStream { get; }
    }
}
