// Part of the stand-in for the Windows Runtime: files, tags (TagLibSharp), pickers and dialogs
// (asking on the console), Windows Media playlists, and a launcher that only prints the URI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using IOPath = System.IO.Path;

namespace Windows.Storage.Streams
{
    public interface IRandomAccessStream { }

    internal sealed class RandomAccessStream : IRandomAccessStream
    {
        internal RandomAccessStream(string filePath) { FilePath = filePath; }
        internal string FilePath { get; }
    }
}

namespace Windows.Storage
{
    public enum FileAccessMode { Read }
    public enum NameCollisionOption { ReplaceExisting = 1 }
    public enum CreationCollisionOption { ReplaceExisting = 1 }

    public interface IStorageFile
    {
        string Name { get; }
        string Path { get; }
    }

    public sealed class StorageFile : IStorageFile
    {
        private static readonly Dictionary<string, string> contentTypes = new Dictionary<string, string>
        {
            { ".mp3", "audio/mpeg" }, { ".wma", "audio/x-ms-wma" }, { ".m4a", "audio/mp4" }, { ".aac", "audio/aac" }
        };

        internal StorageFile(string fullPath) { FullPath = fullPath; }
        internal string FullPath { get; }
        public string Name { get { return IOPath.GetFileName(FullPath); } }
        public string Path { get { return FullPath.Replace('/', '\\'); } }
        public StorageItemContentProperties Properties { get { return new StorageItemContentProperties(FullPath); } }

        public string ContentType
        {
            get { return contentTypes.TryGetValue(IOPath.GetExtension(FullPath).ToLowerInvariant(), out var type) ? type : "application/octet-stream"; }
        }

        /// <summary>A path of the host (either separator) as a full path of this machine.</summary>
        internal static string Local(string path, string basePath = null)
        {
            return IOPath.GetFullPath(path.Replace('\\', IOPath.DirectorySeparatorChar), basePath ?? Environment.CurrentDirectory);
        }

        public static Task<StorageFile> GetFileFromPathAsync(string path)
        {
            string local = Local(path);
            // A missing file throws at the call rather than from the returned task as in Windows;
            // callers that await the call get FileNotFoundException either way.
            return File.Exists(local) ? Task.FromResult(new StorageFile(local)) : throw new FileNotFoundException("No such file", path);
        }

        public Task<IRandomAccessStream> OpenAsync(FileAccessMode accessMode)
        {
            // The stream holds only the path and accessMode is ignored, so nothing is opened or
            // read, whereas Windows opens the file here.
            return Task.FromResult<IRandomAccessStream>(new RandomAccessStream(FullPath));
        }

        /// <summary>The picture embedded in the tags; empty where there is none.</summary>
        public Task<StorageItemThumbnail> GetThumbnailAsync(ThumbnailMode mode, uint requestedSize)
        {
            // mode and requestedSize are ignored and the picture is not scaled, while Windows
            // sizes the thumbnail toward the size requested.
            using (var file = TagLib.File.Create(FullPath))
                return Task.FromResult(new StorageItemThumbnail(file.Tag.Pictures.FirstOrDefault()?.Data.Data ?? new byte[0]));
        }
    }

    public sealed class StorageFolder
    {
        internal StorageFolder(string fullPath) { FullPath = fullPath; }
        internal string FullPath { get; }

        public static Task<StorageFolder> GetFolderFromPathAsync(string path)
        {
            string local = StorageFile.Local(path);
            return Directory.Exists(local) ? Task.FromResult(new StorageFolder(local)) : throw new FileNotFoundException("No such folder", path);
        }

        public Task<StorageFile> CreateFileAsync(string desiredName, CreationCollisionOption options)
        {
            string path = IOPath.Combine(FullPath, desiredName);
            File.WriteAllBytes(path, new byte[0]);
            return Task.FromResult(new StorageFile(path));
        }

        public Task<StorageFile> GetFileAsync(string name)
        {
            return StorageFile.GetFileFromPathAsync(IOPath.Combine(FullPath, name));
        }
    }

    public static class FileIO
    {
        public static Task WriteTextAsync(IStorageFile file, string contents)
        {
            File.WriteAllText(((StorageFile)file).FullPath, contents);
            return Task.CompletedTask;
        }

        public static Task<string> ReadTextAsync(IStorageFile file)
        {
            return Task.FromResult(File.ReadAllText(((StorageFile)file).FullPath));
        }
    }

    public sealed class ApplicationData
    {
        public static ApplicationData Current { get; } = new ApplicationData();

        /// <summary>KMusic under the user's local application data folder ($XDG_DATA_HOME on Linux).</summary>
        public StorageFolder LocalFolder
        {
            get
            {
                string path = IOPath.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "KMusic");
                return new StorageFolder(Directory.CreateDirectory(path).FullName);
            }
        }
    }
}

namespace Windows.Storage.FileProperties
{
    public enum ThumbnailMode { MusicView = 2 }

    public sealed class StorageItemThumbnail : IRandomAccessStream, IDisposable
    {
        internal StorageItemThumbnail(byte[] data) { Data = data; }
        internal byte[] Data { get; }
        /// <summary>
        /// Releases nothing, unlike a Windows thumbnail, whose Dispose closes its stream.
        /// </summary>
        public void Dispose() { }
    }

    public sealed class MusicProperties
    {
        public string Artist { get; internal set; }
        public string Album { get; internal set; }
        public string Title { get; internal set; }
        public uint Rating { get; internal set; }
        public TimeSpan Duration { get; internal set; }
    }

    public sealed class StorageItemContentProperties
    {
        private readonly string path;

        internal StorageItemContentProperties(string path) { this.path = path; }

        /// <summary>
        /// The tags: the rating comes from an ID3v2 popularimeter frame (0 to 255), given from 0 to
        /// 99 as on Windows; 0 where there is none.
        /// </summary>
        public Task<MusicProperties> GetMusicPropertiesAsync()
        {
            using (var file = TagLib.File.Create(path))
            {
                var id3 = file.GetTag(TagLib.TagTypes.Id3v2) as TagLib.Id3v2.Tag;
                var popularimeter = id3?.GetFrames<TagLib.Id3v2.PopularimeterFrame>().FirstOrDefault();
                return Task.FromResult(new MusicProperties
                {
                    Artist = file.Tag.FirstPerformer ?? "",
                    Album = file.Tag.Album ?? "",
                    Title = file.Tag.Title ?? "",
                    Rating = popularimeter == null ? 0u : popularimeter.Rating * 99u / 255u,
                    Duration = file.Properties.Duration
                });
            }
        }
    }
}

namespace Windows.Storage.Pickers
{
    public enum PickerLocationId { MusicLibrary = 4 }

    public sealed class FileOpenPicker
    {
        public PickerLocationId SuggestedStartLocation { get; set; }
        public IList<string> FileTypeFilter { get; } = new List<string>();

        public Task<StorageFile> PickSingleFileAsync()
        {
            return Task.FromResult(Pick("a file", false)?.Single());
        }

        public Task<IReadOnlyList<StorageFile>> PickMultipleFilesAsync()
        {
            return Task.FromResult<IReadOnlyList<StorageFile>>(Pick("files, separated by ';'", true) ?? new List<StorageFile>());
        }

        private List<StorageFile> Pick(string what, bool many)
        {
            // An entry of "*" matches no file here, while in Windows it lets any file type be
            // picked.
            return Host.AskPaths("Open " + what + " (" + string.Join(" ", FileTypeFilter) + "); empty cancels:", many,
                path => File.Exists(path) && FileTypeFilter.Contains(IOPath.GetExtension(path).ToLowerInvariant()))
                ?.Select(path => new StorageFile(path)).ToList();
        }
    }

    public sealed class FileSavePicker
    {
        public PickerLocationId SuggestedStartLocation { get; set; }
        public IDictionary<string, IList<string>> FileTypeChoices { get; } = new Dictionary<string, IList<string>>();
        public string DefaultFileExtension { get; set; }

        /// <summary>A path in a folder that exists; DefaultFileExtension is added where it has none.</summary>
        public Task<StorageFile> PickSaveFileAsync()
        {
            var paths = Host.AskPaths("Save as (" + DefaultFileExtension + "); empty cancels:",
                false, path => Directory.Exists(IOPath.GetDirectoryName(path)));
            if (paths == null) return Task.FromResult<StorageFile>(null);
            // FileTypeChoices is never consulted, so any extension typed is kept, while Windows
            // limits the choice to the types offered.
            string chosen = IOPath.HasExtension(paths[0]) ? paths[0] : paths[0] + DefaultFileExtension;
            return Task.FromResult(new StorageFile(chosen));
        }
    }
}

namespace Windows.Media.Playlists
{
    public enum PlaylistFormat { WindowsMedia }

    public sealed class Playlist
    {
        public IList<StorageFile> Files { get; } = new List<StorageFile>();

        /// <summary>Writes name.wpl: SMIL XML with one media element a file, in order.</summary>
        public Task<StorageFile> SaveAsAsync(StorageFolder saveLocation, string desiredName, NameCollisionOption option, PlaylistFormat playlistFormat)
        {
            string path = IOPath.Combine(saveLocation.FullPath, desiredName + ".wpl");
            new XDocument(new XProcessingInstruction("wpl", "version=\"1.0\""),
                new XElement("smil",
                    new XElement("head", new XElement("title", desiredName)),
                    new XElement("body", new XElement("seq", Files.Select(f => new XElement("media", new XAttribute("src", f.Path)))))))
                .Save(path);
            return Task.FromResult(new StorageFile(path));
        }

        /// <summary>Reads a Windows Media playlist; a relative src is taken from the playlist's folder.</summary>
        public static Task<Playlist> LoadAsync(IStorageFile file)
        {
            string path = ((StorageFile)file).FullPath;
            var playlist = new Playlist();
            foreach (var media in XDocument.Load(path).Descendants("media"))
                playlist.Files.Add(new StorageFile(StorageFile.Local((string)media.Attribute("src"), IOPath.GetDirectoryName(path))));
            return Task.FromResult(playlist);
        }
    }
}

namespace Windows.UI.Popups
{
    public interface IUICommand
    {
        string Label { get; }
    }

    public sealed class UICommand : IUICommand
    {
        public UICommand(string label) { Label = label; }
        public string Label { get; set; }
    }

    public sealed class MessageDialog
    {
        private readonly string content, title;

        public MessageDialog(string content, string title = "")
        {
            this.content = content;
            this.title = title;
        }

        public IList<IUICommand> Commands { get; } = new List<IUICommand>();

        /// <summary>Prints the message; with commands, reads the label chosen (the last one at the end of input).</summary>
        public Task<IUICommand> ShowAsync()
        {
            Console.WriteLine("MessageDialog" + (title == "" ? "" : " " + title) + ": " + content);
            // With no commands this returns null at once, while Windows shows the dialog with a
            // default close command.
            if (Commands.Count == 0) return Task.FromResult<IUICommand>(null);
            Console.WriteLine("Choose " + string.Join(" or ", Commands.Select(c => c.Label)) + ":");
            for (string line; (line = Console.ReadLine()) != null;)
            {
                var chosen = Commands.FirstOrDefault(c => c.Label == line.Trim());
                if (chosen != null) return Task.FromResult(chosen);
            }
            return Task.FromResult(Commands.Last());
        }
    }
}

namespace Windows.System
{
    public static class Launcher
    {
        public static Task<bool> LaunchUriAsync(Uri uri)
        {
            // Nothing is launched and the result is always true, while Windows opens the default
            // app for the URI and reports whether it did.
            Console.WriteLine("Launcher: " + uri);
            return Task.FromResult(true);
        }
    }
}
