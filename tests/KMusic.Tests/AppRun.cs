/*
 * Gives each test its own temporary folder, points XDG_DATA_HOME inside it and writes three tagged
 * MP3 songs there. It then runs the app's entry point on scripted console lines and splits what
 * the app printed into screens. Run swaps Console.In and Console.Out only for the call and
 * restores them even when the app throws. Tests must not run in parallel, because the console, the
 * environment and the static Window.Current are shared by all of them.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using KMusic.ViewModels;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KMusic.Tests
{
    /// <summary>Runs the app as its Main does, with a local folder and songs of the test's own.</summary>
    public class AppRun : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("kmusic").FullName;
        public readonly string[] Songs;

        public AppRun()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Folder, "data"));
            // Only song A gets a popularimeter, rated 255, so tests can tell a rated song from the
            // unrated B and C.
            Songs = new[] { "A", "B", "C" }.Select(title => Song(title, title == "A" ? (byte)255 : (byte)0)).ToArray();
        }

        public static MainPageViewModel ViewModel
        {
            get { return ((MainPage)((Frame)Window.Current.Content).Content).ViewModel; }
        }

        /// <summary>A 2 s MP3 of silent MPEG frames under an ID3v2 tag; rating 0 writes no popularimeter.</summary>
        private string Song(string title, byte rating)
        {
            string path = Path.Combine(Folder, title + ".mp3");
            var frame = new byte[104];
            new byte[] { 0xFF, 0xFB, 0x10, 0xC4 }.CopyTo(frame, 0);
            // The file is 77 frames of 104 bytes, 8008 bytes in all, before TagLib adds the tag.
            File.WriteAllBytes(path, Enumerable.Repeat(frame, 77).SelectMany(f => f).ToArray());
            using (var file = TagLib.File.Create(path))
            {
                file.Tag.Title = title;
                file.Tag.Performers = new[] { "Artist " + title };
                file.Tag.Album = "Album";
                var id3 = (TagLib.Id3v2.Tag)file.GetTag(TagLib.TagTypes.Id3v2, true);
                if (rating > 0) TagLib.Id3v2.PopularimeterFrame.Get(id3, "test", true).Rating = rating;
                file.Save();
            }
            return path;
        }

        public string List(int count)
        {
            // List(2) gives the paths of A and B joined by a semicolon, the form in which the
            // tests answer the Add prompt.
            return string.Join(";", Songs.Take(count));
        }

        /// <summary>Runs the app on the lines; gives what each one printed with the screen after it (0: the start).</summary>
        public string[] Run(params string[] lines)
        {
            TextReader input = Console.In;
            TextWriter output = Console.Out;
            var printed = new StringWriter();
            // The trailing exit line follows the scripted ones so that the app's run ends once
            // they are used up.
            Console.SetIn(new StringReader(string.Join("\n", lines) + "\nexit\n"));
            Console.SetOut(printed);
            try
            {
                typeof(MainPage).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(output);
            }
            // The lookbehind cuts just after each MediaControl line, so every piece ends with the
            // MediaControl line of its screen.
            return Regex.Split(printed.ToString(), @"(?<=MediaControl: [^\n]*\n)");
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
