using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml;
using Windows.Storage;

namespace KMusic.Common
{
    /// <summary>
    /// Keeps the app's settings by key, and saves them to one file in the local folder so that the
    /// next start can read them back.
    /// </summary>
    internal sealed class SuspensionManager
    {
        private const string sessionStateFilename = "_sessionState.xml";
        private static Dictionary<string, object> _sessionState = new Dictionary<string, object>();
        private static List<Type> _knownTypes = new List<Type>();

        public static Task SaveSetting(Type type, string key, object value)
        {
            RestoreSetting(type);
            _sessionState[key] = value;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Makes values of the type readable from and writable to the file.
        /// </summary>
        public static Task RestoreSetting(Type type)
        {
            if (!_knownTypes.Contains(type)) _knownTypes.Add(type);
            return Task.CompletedTask;
        }

        public static object GetData(string key)
        {
            object value;
            return _sessionState.TryGetValue(key, out value) ? value : null;
        }

        public static async Task SaveAsync()
        {
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text)) Serializer().WriteObject(writer, _sessionState);
            StorageFile file = await ApplicationData.Current.LocalFolder.CreateFileAsync(sessionStateFilename, CreationCollisionOption.ReplaceExisting);
            await FileIO.WriteTextAsync(file, text.ToString());
        }

        /// <summary>
        /// Reads the settings saved before; with nothing saved yet, they stay empty.
        /// </summary>
        public static async Task RestoreAsync()
        {
            _sessionState = new Dictionary<string, object>();
            try
            {
                StorageFile file = await ApplicationData.Current.LocalFolder.GetFileAsync(sessionStateFilename);
                using (var reader = XmlReader.Create(new StringReader(await FileIO.ReadTextAsync(file))))
                    _sessionState = (Dictionary<string, object>)Serializer().ReadObject(reader);
            }
            catch (FileNotFoundException)
            {
            }
        }

        private static DataContractSerializer Serializer()
        {
            return new DataContractSerializer(typeof(Dictionary<string, object>), _knownTypes);
        }
    }
}
