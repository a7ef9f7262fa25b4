// Stands in for Xamarin.Forms' Android Deserializer (IDeserializer): Application.Properties kept in
// the file PropertyStore.forms of the app's storage, written with a DataContractSerializer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml;
using Xamarin.Forms.Internals;

namespace Host.Platform
{
    /// <summary>
    /// Saves the dictionary as binary XML in one file under the given folder and reads it back.
    /// Each call runs synchronously, and a save replaces the file through a .tmp copy.
    /// </summary>
    public class PropertiesDeserializer : IDeserializer
    {
        private readonly string path;

        public PropertiesDeserializer(string storageDir)
        {
            this.path = Path.Combine(storageDir, "PropertyStore.forms");
        }

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(this.path) || new FileInfo(this.path).Length == 0)
            {
                return Task.FromResult<IDictionary<string, object>>(null);
            }

            using (Stream stream = File.OpenRead(this.path))
            using (XmlDictionaryReader reader = XmlDictionaryReader.CreateBinaryReader(stream, XmlDictionaryReaderQuotas.Max))
            {
                try
                {
                    DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
                    return Task.FromResult((IDictionary<string, object>)serializer.ReadObject(reader));
                }
                catch (Exception e)
                {
                    // As on the phone, unreadable properties start empty.
                    Console.Error.WriteLine("Could not read Application.Properties: " + e.Message);
                    return Task.FromResult<IDictionary<string, object>>(null);
                }
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(this.path));
            // Written to a new file first, so a failed write leaves the old properties in place.
            string temporary = this.path + ".tmp";
            using (Stream stream = File.Create(temporary))
            using (XmlDictionaryWriter writer = XmlDictionaryWriter.CreateBinaryWriter(stream))
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
                serializer.WriteObject(writer, new Dictionary<string, object>(properties));
                writer.Flush();
            }

            File.Move(temporary, this.path, true);
            return Task.CompletedTask;
        }
    }
}
