// Part of the stand-in for the Windows Runtime: the host that starts the app in a window, prints
// what the window shows and reads typed commands from standard input (see README.md).
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Media;
using Windows.Storage;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;

namespace Windows.UI.Xaml
{
    internal static class Host
    {
        internal static void Run(ApplicationInitializationCallback callback)
        {
            Window.Current = new Window();
            Window.Current.Resize(1366, 768);
            MediaControl.Reset();
            callback(new ApplicationInitializationCallbackParams());
            Application.Current.Launch();
            PrintScreen();
            for (string line; (line = Console.ReadLine()) != null && line.Trim() != "exit";)
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                try
                {
                    Do(words);
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException || e is InvalidCastException || e is IndexOutOfRangeException)
                {
                    Console.WriteLine("error: " + e.Message);
                }
                PrintScreen();
            }
        }

        private static void Do(string[] words)
        {
            FrameworkElement Named() => Tree(Window.Current.Content as FrameworkElement, true)
                .FirstOrDefault(e => e.Name == words[1]) ?? throw new ArgumentException("nothing named " + words[1] + " shows");
            switch (words[0])
            {
                case "click": ((ButtonBase)Named()).RaiseClick(); break;
                case "select": ((ListViewBase)Named()).Select(words.Skip(2).Select(int.Parse)); break;
                case "item": ((ListViewBase)Named()).ClickItem(int.Parse(words[2])); break;
                case "tap": Named().RaiseTapped(); break;
                case "key": MediaControl.Press(words[1]); break;
                case "size": Window.Current.Resize(double.Parse(words[1]), double.Parse(words[2])); break;
                case "wait":
                    foreach (var media in Tree(Window.Current.Content as FrameworkElement, false).OfType<MediaElement>().ToList())
                        media.Advance(TimeSpan.FromSeconds(double.Parse(words[1])));
                    break;
                default: throw new ArgumentException("commands: click, select, item, tap, key, size, wait, exit");
            }
        }

        /// <summary>The element and all below it; with visibleOnly, none under a collapsed one.</summary>
        private static IEnumerable<FrameworkElement> Tree(FrameworkElement element, bool visibleOnly)
        {
            if (element == null || visibleOnly && element.Visibility == Visibility.Collapsed) return Enumerable.Empty<FrameworkElement>();
            return new[] { element }.Concat(element.Visuals().SelectMany(child => Tree(child, visibleOnly)));
        }

        private static void PrintScreen()
        {
            Console.WriteLine("----");
            Print(Window.Current.Content as FrameworkElement, 0);
            Console.WriteLine("MediaControl: " + (MediaControl.TrackName == null ? "" : MediaControl.TrackName + " - "
                + MediaControl.ArtistName + ", ") + (MediaControl.IsPlaying ? "playing" : "not playing"));
        }

        private static void Print(FrameworkElement element, int depth)
        {
            if (element == null || element.Visibility == Visibility.Collapsed) return;
            string shows = element.Shows();
            if (shows != null)
            {
                string indent = new string(' ', 2 * depth++);
                Console.WriteLine(indent + (element.Name ?? element.GetType().Name) + ": " + shows.Replace("\n", "\n  " + indent));
            }
            foreach (var child in element.Visuals()) Print(child, depth);
        }

        /// <summary>Reads paths (one, or many separated by ';') until all fit; null when the answer is empty.</summary>
        internal static List<string> AskPaths(string prompt, bool many, Func<string, bool> fits)
        {
            Console.WriteLine(prompt);
            for (string line; !string.IsNullOrWhiteSpace(line = Console.ReadLine()); Console.WriteLine("Not one to pick: " + line))
            {
                var paths = (many ? line.Split(';') : new[] { line }).Select(p => StorageFile.Local(p.Trim())).ToList();
                if (paths.All(fits)) return paths;
            }
            return null;
        }
    }
}
