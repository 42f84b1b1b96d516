/*
 * Drives the app through AppRun's scripted commands. It checks the printed screens, the view
 * model's songs, the MediaControl track and the saved .wpl playlists. A command that asks a
 * question takes the next line as its answer within the same screen. For example, "click Add"
 * followed by List(2) yields a single screen. After Run returns, the tests read the state left
 * behind through the static ViewModel and MediaControl, so each assertion sees only the run just
 * made.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using KMusic.Views;
using Windows.Media;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Xunit;

namespace KMusic.Tests
{
    public class AppTests : AppRun
    {
        private static string[] Titles()
        {
            // Reads the song collection left by the last Run call in this test.
            return ViewModel.SongCollection.Select(s => s.Title).ToArray();
        }

        // Build and start

        [Fact]
        public void StartsOnTheMainPageWithNothingSaved()
        {
            string screen = Run()[0];
            Assert.Contains("pageTitle: KMusic", screen);
            Assert.Contains("fPlayInfoGridViewer: PlayView\n    mePlayer: Closed", screen);
            Assert.Contains("gvPlayList: 0 items", screen);
        }

        // Songs and playback

        [Fact]
        public void AddReadsTheTagsAndPlaysTheFirstSong_EmptyAnswerCancels()
        {
            // Screen 1 is the first Add, answered with two songs. The second Add gets an empty
            // answer, so screen 2 still shows only those two.
            var screens = Run("click Add", List(2), "click Add", "");
            var songs = ViewModel.SongCollection;
            Assert.Equal(new[] { "A", "B" }, Titles());
            // A was written with rating 255 and B with no popularimeter; the view model reports
            // them as 99 and 0.
            Assert.Equal(("Artist A", "Album", 99u, 0u), (songs[0].Artist, songs[0].Album, songs[0].Rating, songs[1].Rating));
            // A range is used because the written file lasts about 2 s rather than an exact
            // length.
            Assert.InRange(songs[0].Duration.TotalSeconds, 1.9, 2.1);
            Assert.Equal(new[] { true, false }, songs.Select(s => s.IsPlaying));
            Assert.Contains("mePlayer: Playing " + Songs[0], screens[1]);
            Assert.Contains("MediaControl: A - Artist A, playing", screens[1]);
            Assert.Contains("gvPlayList: 2 items", screens[2]);
        }

        [Fact]
        public void ClickedSongPlaysInPlaceOfTheOneBefore()
        {
            Run("click Add", List(2), "item gvPlayList 1");
            Assert.Equal(new[] { false, true }, ViewModel.SongCollection.Select(s => s.IsPlaying));
            Assert.Equal("B", MediaControl.TrackName);
        }

        [Fact]
        public void MediaKeysPlayPauseStopAndWrapAround()
        {
            // The screens are: 2 pause, 3 play, 4 playpause toggling back to paused, 5 previous
            // wrapping from A to C, 6 next wrapping from C to A, 7 stop.
            var screens = Run("click Add", List(3), "key pause", "key play", "key playpause", "key previous", "key next", "key stop");
            Assert.Contains("MediaControl: A - Artist A, not playing", screens[2]);
            Assert.Contains("mePlayer: Paused", screens[2]);
            Assert.Contains("mePlayer: Playing", screens[3]);
            Assert.Contains("mePlayer: Paused", screens[4]);
            Assert.Contains("MediaControl: C - Artist C, playing", screens[5]);
            Assert.Contains("MediaControl: A - Artist A, playing", screens[6]);
            Assert.Contains("mePlayer: Stopped", screens[7]);
        }

        [Fact]
        public void SongEndPlaysTheNext_RepeatDecidesAtTheLast()
        {
            // Each song lasts about 2 s, so wait 3 lets the playing song end. Screen 2 shows B
            // after A ends. Screen 3 shows B stopped at the end with repeat off. After the
            // imgRepeat tap and playing B again, screen 6 shows A started anew.
            var screens = Run("click Add", List(2), "wait 3", "wait 3", "tap imgRepeat", "item gvPlayList 1", "wait 3");
            Assert.Contains("mePlayer: Playing " + Songs[1], screens[2]);
            Assert.Contains("mePlayer: Stopped " + Songs[1], screens[3]);
            Assert.Contains("mePlayer: Playing " + Songs[0], screens[6]);
        }

        [Fact]
        public void RemoveAsks_NoKeeps_PlayingSongIsRefused()
        {
            // Screen 3 is Remove answered No, so B stays at position 1. Screen 4 is Remove
            // answered Yes, after which C has moved there. Screen 6 refuses to remove A because A
            // is playing.
            var screens = Run("click Add", List(3), "select gvPlayList 1", "click Remove", "No", "click Remove", "Yes",
                "select gvPlayList 0", "click Remove");
            Assert.Contains("Are you sure you want to remove?", screens[3]);
            Assert.Contains("1 B", screens[3]);
            Assert.Contains("1 C", screens[4]);
            Assert.Contains("You can not remove song that are playing.", screens[6]);
            Assert.Equal(new[] { "A", "C" }, Titles());
        }

        [Fact]
        public void RemovingSongsKeepsTheNextTrackInTheList()
        {
            // With B playing and A removed, next gives C (screen 6). After the paused C is removed
            // too, next lands on B.
            var screens = Run("click Add", List(3), "item gvPlayList 1", "select gvPlayList 0", "click Remove", "Yes", "key next",
                "key pause", "select gvPlayList 1", "click Remove", "Yes", "key next");
            Assert.Contains("MediaControl: C", screens[6]);
            Assert.Equal("B", MediaControl.TrackName);
        }

        [Fact]
        public void NewRefusesWhilePlaying_EmptiesOnceStopped()
        {
            // Screen 2 shows New refused while the song plays, and screen 4 shows New taking
            // effect after the stop.
            var screens = Run("click Add", List(1), "click New", "key stop", "click New");
            Assert.Contains("Stop playing and try again please.", screens[2]);
            Assert.Contains("gvPlayList: 1 items", screens[2]);
            Assert.Contains("gvPlayList: 0 items", screens[4]);
        }

        // Playlist files and restore

        [Fact]
        public void SaveAsWritesThePlaylist_OpenReadsItBack_EmptyAnswersCancel()
        {
            string list = Path.Combine(Folder, "mine");
            // Screens 2 and 6 show the empty answers to SaveAs and Open doing nothing. Screen 3 is
            // the save, and screen 7 is the open that restores both songs and plays the first.
            var screens = Run("click Add", List(2), "click SaveAs", "", "click SaveAs", list,
                "key stop", "click New", "click Open", "", "click Open", list + ".wpl");
            Assert.DoesNotContain("Save complete", screens[2]);
            Assert.Contains("Save complete", screens[3]);
            var sources = XDocument.Load(list + ".wpl").Descendants("media").Select(m => (string)m.Attribute("src"));
            // The playlist holds backslash separators, so each expected path has its forward
            // slashes turned into backslashes.
            Assert.Equal(Songs.Take(2).Select(s => s.Replace('/', '\\')), sources);
            Assert.Contains("gvPlayList: 0 items", screens[6]);
            Assert.Contains("gvPlayList: 2 items", screens[7]);
            Assert.Contains("mePlayer: Playing " + Songs[0], screens[7]);
        }

        [Fact]
        public void SaveAsksOnlyWhileNoNameIsKnown()
        {
            string list = Path.Combine(Folder, "mine"), other = Path.Combine(Folder, "other");
            // Once mine.wpl is saved, the second Save writes there without asking, so the line
            // "other" never becomes a file name.
            Run("click Add", List(1), "click Save", list, "click Add", List(2), "click Save", other);
            Assert.False(File.Exists(other + ".wpl"));
            Assert.Equal(2, XDocument.Load(list + ".wpl").Descendants("media").Count());
        }

        [Fact]
        public void NextStartReopensThePlaylistAtTheCurrentSong()
        {
            // The first run saves the list and plays C. The second run then starts on C with all
            // three songs. A third run, after the file is deleted, starts empty.
            Run("click Add", List(3), "click SaveAs", Path.Combine(Folder, "mine"), "item gvPlayList 2");
            Assert.Contains("mePlayer: Playing " + Songs[2], Run()[0]);
            Assert.Equal(new[] { "A", "B", "C" }, Titles());
            File.Delete(Path.Combine(Folder, "mine.wpl"));
            Assert.Contains("gvPlayList: 0 items", Run()[0]);
        }

        [Fact]
        public void HelpLaunchesTheHelpPage()
        {
            Assert.Contains("Launcher: http://musicplayer.example/102", Run("click Help")[1]);
        }

        // Window states and the second page

        [Fact]
        public void SnappedViewShowsTheList_FullViewTheGrid()
        {
            // Following Resize, 320 by 768 is Snapped, which shows itemListView in place of the
            // grid. 1366 by 768 is FullScreenLandscape, which brings the grid back.
            var screens = Run("click Add", List(2), "size 320 768", "item itemListView 1", "size 1366 768");
            Assert.Contains("itemListView: 2 items", screens[2]);
            Assert.DoesNotContain("gvPlayList", screens[2]);
            Assert.Contains("MediaControl: B - Artist B, playing", screens[3]);
            Assert.Contains("gvPlayList: 2 items", screens[4]);
            Assert.DoesNotContain("itemListView", screens[4]);
        }

        [Fact]
        public void RemoveInSnappedViewRemovesTheListsSelection()
        {
            // The grid has C selected but the list has B selected, and B is the song removed.
            Run("click Add", List(3), "select gvPlayList 2", "size 320 768", "select itemListView 1", "click Remove", "Yes");
            Assert.Equal(new[] { "A", "C" }, Titles());
        }

        [Fact]
        public void BasicPageBackButtonReturnsToThePageBefore()
        {
            // A run with no lines leaves the window in Window.Current, so the frame can be driven
            // directly afterwards.
            Run();
            var frame = (Frame)Window.Current.Content;
            frame.Navigate(typeof(BasicPage1));
            ((Button)((BasicPage1)frame.Content).FindName("backButton")).RaiseClick();
            Assert.IsType<MainPage>(frame.Content);
        }
    }
}
