// Stand-in for the phone platform: where Application.Current.Properties are kept between runs. Like
// the phone's, a DataContractSerializer file ("PropertyStore.forms") in the data folder.
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml;
using Xamarin.Forms.Internals;

namespace RallaTec.Platform
{
    internal class PropertiesFile : IDeserializer
    {
        private readonly string _path;

        public PropertiesFile(string dataFolder)
        {
            _path = Path.Combine(dataFolder, "PropertyStore.forms");
        }

        // Read at once: Application.Properties blocks on this task.
        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(_path))
            {
                return Task.FromResult<IDictionary<string, object>>(null);
            }
            // An empty or unreadable file makes this throw, where the Xamarin.Forms Android
            // deserializer catches the error and gives null.
            using (var stream = File.OpenRead(_path))
            using (var reader = XmlDictionaryReader.CreateBinaryReader(stream, XmlDictionaryReaderQuotas.Max))
            {
                var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
                return Task.FromResult<IDictionary<string, object>>((Dictionary<string, object>)serializer.ReadObject(reader));
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            var temporary = _path + ".tmp";
            using (var stream = File.Create(temporary))
            using (var writer = XmlDictionaryWriter.CreateBinaryWriter(stream))
            {
                var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
                serializer.WriteObject(writer, new Dictionary<string, object>(properties));
            }
            File.Move(temporary, _path, true);
            return Task.CompletedTask;
        }
    }
}
