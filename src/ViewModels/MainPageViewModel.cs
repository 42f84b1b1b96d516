/*
 * Drives a music player page. It keeps an observable list of songs, loads one song at a time into
 * a MediaElement, and mirrors play state to the system media transport controls. Songs enter the
 * list from a file picker or from a .wpl playlist. Both paths go through createPlaylist and then
 * setCurrentPlayingAsync, which opens the file stream and sets the element's source. The shared
 * fields currentSongIndex and wasPlaying carry state between the track, transport and media-ended
 * handlers, and wasPlaying decides whether a newly opened source starts playing. The playlist
 * location and song index are stored through SuspensionManager under string keys and read back in
 * Loaded, so ME must be assigned before Loaded or any command runs.
 */
using kaki104.MetroCL;
using KMusic.Common;
using KMusic.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.ApplicationModel;
using Windows.Media;
using Windows.Media.Playlists;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;

namespace KMusic.ViewModels
{
    public class MainPageViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private CoreWindow _cw;
        /// <summary>
        /// File types offered by the picker behind AddPlaylistCommand; each entry is added to the
        /// picker's type filter.
        /// </summary>
        private static string[] audioExtensions = new string[] { ".wma", ".mp3", ".mp2", ".aac", ".adt", ".adts", ".m3u", ".zpl", ".m4a" };
        /// <summary>
        /// Only .wpl files are offered when opening a playlist, matching the extension that Loaded
        /// and OpenPlaylistCommand append when rebuilding the path.
        /// </summary>
        private static string[] playlistExtensions = new string[] { ".wpl" };
        private Windows.UI.Xaml.Controls.MediaElement _ME;
        /// <summary>
        /// Position of the loaded song in SongCollection. It is -1 after createPlaylist receives no
        /// files, and it is saved as a string under "currentSongIndex" each time a song is loaded.
        /// </summary>
        private int currentSongIndex;
        /// <summary>
        /// Set by the play, pause and toggle handlers and forced to true by setCurrentPlayingAsync;
        /// ME_MediaOpened and ME_MediaEnded read it to decide whether to call Play on the new
        /// source.
        /// </summary>
        private bool wasPlaying;
        private string currentPlaylistFolderName;
        private string currentPlaylistFileName;
        private repeatMode repeat;
        private ObservableCollection<SongModel> songCollection;
        private SongModel songCurrent;

        public virtual void FirePropertyChange(string PropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this,
                    new PropertyChangedEventArgs(PropertyName));
        }

        public Windows.UI.Xaml.Controls.MediaElement ME
        {
            get { return _ME; }
            set
            {
                _ME = value;
                // The state, opened and ended handlers drive the whole playback loop, so nothing
                // advances or auto-plays until this setter has run.
                _ME.CurrentStateChanged += ME_CurrentStateChanged;
                _ME.MediaOpened += ME_MediaOpened;
                _ME.MediaEnded += ME_MediaEnded;

                FirePropertyChange("ME");
            }
        }

        public string CurrentPlaylistFileName
        {
            get { return currentPlaylistFileName; }
            set
            {
                currentPlaylistFileName = value;
                FirePropertyChange("CurrentPlaylistFileName");
            }
        }

        public repeatMode Repeat
        {
            get { return repeat; }
            set
            {
                repeat = value;
                FirePropertyChange("Repeat");
            }
        }

        public ObservableCollection<SongModel> SongCollection
        {
            get { return songCollection; }
            set
            {
                songCollection = value;
                FirePropertyChange("SongCollection");
            }
        }

        public SongModel SongCurrent
        {
            get { return songCurrent; }
            set
            {
                songCurrent = value;
                FirePropertyChange("SongCurrent");
            }
        }

        public MainPageViewModel()
        {
            // Skipped at design time, so in the designer SongCollection stays null and no system
            // media handlers are attached.
            if (!DesignMode.DesignModeEnabled)
            {
                _cw = Window.Current.CoreWindow;
                SongCollection = new ObservableCollection<SongModel>();
                // These hardware and system transport buttons route to the same handlers the page
                // uses, so both inputs share wasPlaying and currentSongIndex.
                MediaControl.PlayPressed += PlayPressed;
                MediaControl.PausePressed += PausePressed;
                MediaControl.PlayPauseTogglePressed += PlayPauseTogglePressed;
                MediaControl.StopPressed += StopPressed;
                MediaControl.NextTrackPressed += NextTrackPressed;
                MediaControl.PreviousTrackPressed += PreviousTrackPressed;
            }
        }

        public async void Loaded()
        {
            // The keys read below must match the ones written by SavePlaylistCommand,
            // OpenPlaylistCommand and setCurrentPlayingAsync, or restore silently finds nothing.
            await SuspensionManager.RestoreSetting(typeof(string));
            await SuspensionManager.RestoreAsync();
            string fileName = SuspensionManager.GetData("CurrentPlaylistFileName") as string;
            string folderName = SuspensionManager.GetData("currentPlaylistFolderName") as string;
            string songIndex = SuspensionManager.GetData("currentSongIndex") as string;
            if ((fileName != null) && (fileName != ""))
            {
                CurrentPlaylistFileName = fileName;
                currentPlaylistFolderName = folderName;
                StorageFile sf = null;
                try
                {
                    // The path is rebuilt as folder + "\" + name + ".wpl". For example, folder
                    // "D:\Music" and name "Mix" give "D:\Music\Mix.wpl".
                    sf = await StorageFile.GetFileFromPathAsync(currentPlaylistFolderName + "\\" + CurrentPlaylistFileName + ".wpl");
                }
                catch (System.IO.FileNotFoundException)
                {
                }
                // sf stays null when the saved playlist file is gone, because
                // FileNotFoundException is swallowed above. The list then stays empty and nothing
                // is loaded.
                if (sf != null)
                {
                    Playlist pl = await Playlist.LoadAsync(sf);
                    await createPlaylist(pl);
                    // Convert.ToInt32 turns a missing (null) index into 0, so a restored playlist
                    // with no saved index starts at its first song.
                    currentSongIndex = Convert.ToInt32(songIndex);
                    await setCurrentPlayingAsync(currentSongIndex);
                }
            }
        }

        private void dTimer_Tick(object sender, object e)
        {
        }

        private void ME_CurrentStateChanged(object sender, RoutedEventArgs e)
        {
            // Only Playing marks the song and the system controls as playing. Opening, Buffering,
            // Paused, Closed and Stopped all clear the flag, and any other state leaves both flags
            // untouched.
            switch (ME.CurrentState)
            {
                case Windows.UI.Xaml.Media.MediaElementState.Playing:
                    if (SongCurrent != null)
                        SongCurrent.IsPlaying = true;
                    MediaControl.IsPlaying = true;
                    break;
                case Windows.UI.Xaml.Media.MediaElementState.Opening:
                case Windows.UI.Xaml.Media.MediaElementState.Buffering:
                    if (SongCurrent != null)
                        SongCurrent.IsPlaying = false;
                    MediaControl.IsPlaying = false;
                    break;
                case Windows.UI.Xaml.Media.MediaElementState.Paused:
                    if (SongCurrent != null)
                        SongCurrent.IsPlaying = false;
                    MediaControl.IsPlaying = false;
                    break;
                case Windows.UI.Xaml.Media.MediaElementState.Closed:
                    if (SongCurrent != null)
                        SongCurrent.IsPlaying = false;
                    MediaControl.IsPlaying = false;
                    break;
                case Windows.UI.Xaml.Media.MediaElementState.Stopped:
                    if (SongCurrent != null)
                        SongCurrent.IsPlaying = false;
                    MediaControl.IsPlaying = false;
                    break;
            }
        }

        private void ME_MediaOpened(object sender, RoutedEventArgs e)
        {
            // Fires after setCurrentPlayingAsync sets a new source; because that method sets
            // wasPlaying to true, a newly loaded song starts on its own once opened.
            if (wasPlaying)
            {
                ME.Play();
            }
        }

        private async void ME_MediaEnded(object sender, RoutedEventArgs e)
        {
            if (SongCurrent != null)
                SongCurrent.IsPlaying = false;
            if (SongCollection.Count != 0)
            {

                // Advances to the next song. For example, with 3 songs, ending index 1 moves to 2.
                if (currentSongIndex < SongCollection.Count - 1) // this isn't the last track
                {
                    currentSongIndex++;
                }
                else // last track in playlist
                {
                    // At the last song, allRepeat wraps to index 0 and keeps playing. Otherwise
                    // the index is reset to 0 and the method returns without loading anything, so
                    // playback halts at the end of the list.
                    if (Repeat == repeatMode.allRepeat)
                    {
                        currentSongIndex = 0;
                    }
                    else
                    {
                        currentSongIndex = 0;
                        return;
                    }
                }
                // The source set here raises MediaOpened, which also calls Play when wasPlaying is
                // true.
                await setCurrentPlayingAsync(currentSongIndex);
                if (wasPlaying)
                {
                    ME.Play();
                }
            }
        }
        #region SystemMediaControl Handlers

        public void StopPressed(object sender, object e)
        {
            if (SongCurrent != null) SongCurrent.IsPlaying = false;
            ME.Stop();
        }

        public void PlayPauseTogglePressed(object sender, object e)
        {
            // The toggle follows the wasPlaying flag rather than the element's actual state, so
            // the two can drift if ME changes state by itself.
            if (wasPlaying)
            {
                if (SongCurrent != null) 
                    SongCurrent.IsPlaying = false;
                ME.Pause();
                wasPlaying = false;
            }
            else
            {
                if (SongCurrent != null) SongCurrent.IsPlaying = true;
                ME.Play();
                wasPlaying = true;
            }
        }

        public void PausePressed(object sender, object e)
        {
            if (SongCurrent != null) SongCurrent.IsPlaying = false;
            ME.Pause();
            wasPlaying = false;
        }

        public void PlayPressed(object sender, object e)
        {
            if (SongCurrent != null) SongCurrent.IsPlaying = true;
            ME.Play();
            wasPlaying = true;
        }
        #endregion

        #region HeaderBar Button Behavior

        public async void PreviousTrackPressed(object sender, object e)
        {
            // Previous wraps regardless of Repeat. For example, with 4 songs, index 0 goes to 3.
            if (SongCollection.Count != 0)
            {
                if (currentSongIndex == 0)
                {
                    currentSongIndex = SongCollection.Count - 1;
                }
                else
                {
                    currentSongIndex--;
                }
                await setCurrentPlayingAsync(currentSongIndex);
            }
        }

        public async void NextTrackPressed(object sender, object e)
        {
            if (SongCollection.Count != 0)
            {
                // Next also wraps regardless of Repeat. For example, with 4 songs, index 3 goes
                // back to 0.
                if (currentSongIndex == SongCollection.Count - 1)
                {
                    currentSongIndex = 0;
                }
                else
                {
                    currentSongIndex++;
                }
                await setCurrentPlayingAsync(currentSongIndex);
            }
        }
        #endregion

        #region  playlist load and save, add
        /// <summary>
        /// Builds a picker that starts in the Music library and accepts only the given extensions.
        /// </summary>
        private FileOpenPicker CreateFilePicker(string[] extensions)
        {
            FileOpenPicker picker = new FileOpenPicker();
            picker.SuggestedStartLocation = PickerLocationId.MusicLibrary;
            foreach (string ext in extensions)
                picker.FileTypeFilter.Add(ext);

            return picker;
        }

        private async Task createPlaylist(Playlist pl)
        {
            // The index is reset before the list is cleared, so a playlist with no files leaves it
            // at -1, which setCurrentPlayingAsync treats as nothing to load.
            currentSongIndex = -1; //nothing is playing
            SongCollection.Clear();
            if (pl.Files.Count > 0)
            {
                // Music properties are read one file at a time, each awaited before the song is
                // added, so the list fills in playlist order.
                foreach (StorageFile file in pl.Files)
                {
                    SongModel song = new SongModel(file);
                    await song.getMusicPropertiesAsync();
                    SongCollection.Add(song);
                }
                currentSongIndex = 0;
            }
        }

        /// <summary>
        /// Same steps as the Playlist overload, for files picked directly by the user.
        /// </summary>
        private async Task createPlaylist(IReadOnlyList<StorageFile> files)
        {
            currentSongIndex = -1; //nothing is playing
            SongCollection.Clear();
            if (files.Count > 0)
            {
                foreach (StorageFile file in files)
                {
                    SongModel song = new SongModel(file); 
                    await song.getMusicPropertiesAsync();
                    SongCollection.Add(song);
                }
                currentSongIndex = 0;
            }
        }

        private async Task setCurrentPlayingAsync(int playlistIndex)
        {
            // A negative index (an empty list) does nothing. Any other value must be a valid
            // position in SongCollection.
            if (playlistIndex > -1)
            {
                // Clears the playing flag on the first song that has it, so the highlight moves to
                // the new song.
                SongModel sm = SongCollection.FirstOrDefault(p => p.IsPlaying);
                if (sm != null)
                {
                    sm.IsPlaying = false;
                }
                SongCurrent = SongCollection[playlistIndex];
                SongCurrent.IsPlaying = true;
                IRandomAccessStream stream =
                    await SongCurrent.File.OpenAsync(FileAccessMode.Read);
                // The content type from the file tells the element how to decode the stream.
                // Setting the source starts the Opening state and later MediaOpened.
                ME.SetSource(stream, SongCurrent.File.ContentType);

                MediaControl.ArtistName = SongCurrent.Artist;
                MediaControl.TrackName = SongCurrent.Title;
                // Forcing wasPlaying to true means every song loaded here, including one restored
                // in Loaded, plays once opened.
                if (!wasPlaying)
                    wasPlaying = true;
                // Persisting the index on each load lets Loaded resume at this song after the app
                // restarts.
                await SuspensionManager.SaveSetting(typeof(string), "currentSongIndex", currentSongIndex.ToString());
                await SuspensionManager.SaveAsync();
            }
        }

        private void dispatchMessage(string message)
        {
        }

        public async void GridViewItemClick(object sender, Windows.UI.Xaml.Controls.ItemClickEventArgs e)
        {
            SongModel song = e.ClickedItem as SongModel;
            if (song != null)
            {
                // IndexOf finds the clicked song's position, which then becomes the shared current
                // index.
                currentSongIndex = SongCollection.IndexOf(song);
                await setCurrentPlayingAsync(currentSongIndex);
            }
        }

        #endregion

        #region playlist command
        public void RepeatTapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            // Any value other than noRepeat switches back to noRepeat, so the button cycles
            // between two modes only.
            if (Repeat == repeatMode.noRepeat)
                Repeat = repeatMode.allRepeat;
            else
                Repeat = repeatMode.noRepeat;
        }
        private ICommand addPlaylist;
        public ICommand AddPlaylistCommand
        {
            get
            {
                // The command is created on first access and the same instance is returned after
                // that.
                if (addPlaylist == null)
                {
                    addPlaylist = new DelegateCommand(async delegate(Object obj)
                    {
                        FileOpenPicker fop = CreateFilePicker(audioExtensions);
                        IReadOnlyList<StorageFile> files = await fop.PickMultipleFilesAsync();
                        if ((files != null) && (files.Count > 0))
                        {
                            // The new files replace the whole list; the first song is then loaded
                            // and, through wasPlaying, started.
                            await createPlaylist(files);
                            await setCurrentPlayingAsync(currentSongIndex);
                        }
                    });
                }

                return addPlaylist;
            }
        }
        private ICommand newPlaylist;
        public ICommand NewPlaylistCommand
        {
            get
            {
                if (newPlaylist == null)
                {
                    newPlaylist = new DelegateCommand(delegate(Object obj)
                    {
                        // Clearing is refused while the current song is flagged as playing;
                        // otherwise the list and the stored playlist location are emptied.
                        if (SongCurrent != null && SongCurrent.IsPlaying)
                        {
                            MsgBox("Stop playing and try again please.");
                        }
                        else
                        {
                            SongCollection.Clear();
                            SongCurrent = null;
                            CurrentPlaylistFileName = "";
                            currentPlaylistFolderName = "";
                        }
                    });
                }

                return newPlaylist;
            }
        }
        private ICommand savePlaylist;
        public ICommand SavePlaylistCommand
        {
            get
            {
                if (savePlaylist == null)
                {
                    savePlaylist = new DelegateCommand(async delegate(Object obj)
                    {
                        string str = obj as string;
                        // When the parameter is not "SaveAs" and a playlist name is already known,
                        // the existing name and folder are reused. A "SaveAs" request or a missing
                        // name opens the save picker instead.
                        if (((str == null) || (str != "SaveAs")) &&
                            (CurrentPlaylistFileName != null) && (CurrentPlaylistFileName != ""))
                        {
                        }
                        else
                        {
                            FileSavePicker fsp = new FileSavePicker();
                            fsp.SuggestedStartLocation = PickerLocationId.MusicLibrary;
                            fsp.FileTypeChoices.Add("WPL", new List<string>() { ".wpl" });
                            fsp.DefaultFileExtension = ".wpl";

                            StorageFile fl = await fsp.PickSaveFileAsync();
                            // Cancelling the picker returns before anything is written or
                            // persisted.
                            if (fl == null) return;
                            // The name is kept without its extension. For example,
                            // "D:\Music\Mix.wpl" gives name "Mix" and folder "D:\Music", taken up
                            // to the last backslash.
                            CurrentPlaylistFileName = fl.Name.Replace(".wpl", "");
                            currentPlaylistFolderName = 
                                fl.Path.Substring(0, fl.Path.LastIndexOf("\\"));
                            fl = null;
                        }
                        Playlist playlist = new Playlist();
                        foreach (SongModel sm in SongCollection)
                        {
                            playlist.Files.Add(sm.File);
                        }
                        StorageFolder sf = await
                            StorageFolder.GetFolderFromPathAsync(currentPlaylistFolderName);

                        
                        // An existing playlist with the same name is overwritten.
                        await playlist.SaveAsAsync(sf, CurrentPlaylistFileName, NameCollisionOption.ReplaceExisting, PlaylistFormat.WindowsMedia);
                        

                        // These keys are the ones Loaded reads to reopen this playlist on the next
                        // start.
                        await SuspensionManager.SaveSetting(typeof(string), "CurrentPlaylistFileName", CurrentPlaylistFileName);
                        await SuspensionManager.SaveSetting(typeof(string), "currentPlaylistFolderName", currentPlaylistFolderName);
                        await SuspensionManager.SaveAsync();
                        MsgBox("Save complete");
                    });
                }

                return savePlaylist;
            }
        }
        private ICommand openPlaylist;
        public ICommand OpenPlaylistCommand
        {
            get
            {
                if (openPlaylist == null)
                {
                    openPlaylist = new DelegateCommand(async delegate(Object obj)
                    {
                        FileOpenPicker op = CreateFilePicker(playlistExtensions);
                        StorageFile sf = await op.PickSingleFileAsync();
                        if (sf != null)
                        {
                            // The name and folder are split from the chosen path in the same way
                            // the save command does, and the file is then fetched again by its
                            // rebuilt path.
                            CurrentPlaylistFileName = sf.Name.Replace(".wpl", "");
                            currentPlaylistFolderName = sf.Path.Substring(0, sf.Path.LastIndexOf("\\"));
                            sf = await StorageFile.GetFileFromPathAsync(currentPlaylistFolderName + "\\" + CurrentPlaylistFileName + ".wpl");

                            if (sf != null)
                            {
                                Playlist pl = await Playlist.LoadAsync(sf);
                                // The opened playlist replaces the current list and its first song
                                // is loaded. Its location is persisted only after loading
                                // succeeds.
                                await createPlaylist(pl);
                                await setCurrentPlayingAsync(currentSongIndex);
                                await SuspensionManager.SaveSetting(typeof(string), "CurrentPlaylistFileName", CurrentPlaylistFileName);
                                await SuspensionManager.SaveSetting(typeof(string), "currentPlaylistFolderName", currentPlaylistFolderName);
                                await SuspensionManager.SaveAsync();
                            }
                        }
                    });
                }
                return openPlaylist;
            }
        }
        public async void DeletePlaylist(Windows.UI.Xaml.Controls.ListViewBase gv)
        {
            if (gv.SelectedItems.Count != 0)
            {
                // The whole deletion is refused if any selected song is flagged as playing, so the
                // current song is never removed here.
                foreach (var o in gv.SelectedItems)
                {
                    if ((o as SongModel).IsPlaying)
                    {
                        MsgBox("You can not remove song that are playing.");
                        return;
                    }
                }
                MessageDialog dlg = new MessageDialog("Are you sure you want to remove?", "Confirm");
                dlg.Commands.Add(new UICommand("Yes"));
                dlg.Commands.Add(new UICommand("No"));

                var result = await dlg.ShowAsync();

                if (result.Label == "Yes")
                {
                    // The selection is copied first, because removing items from SongCollection
                    // also changes the view's SelectedItems.
                    List<SongModel> list = gv.SelectedItems.Cast<SongModel>().ToList();
                    foreach (SongModel item in list)
                    {
                        // Each removed song before the current one shifts the index down. For
                        // example, with current index 3, removing the items at 0 and 1 moves it to
                        // 2 and then to 1, and it still points to the same song.
                        if (SongCollection.IndexOf(item) < currentSongIndex) currentSongIndex--;
                        SongCollection.Remove(item);
                    }
                    // Pulls the index back if it now sits one past the end of the shortened list.
                    if (currentSongIndex == SongCollection.Count) currentSongIndex--;
                }
            }
        }
        private void MsgBox(string message)
        {
            // The dialog is shown without being awaited, so callers continue at once and this
            // method returns before the user dismisses it.
            var dlg = new MessageDialog(message);
            var _result = dlg.ShowAsync();
        }

        public bool ButtonEnabled(object obj)
        {
            Windows.UI.Xaml.Controls.Button btn = obj as Windows.UI.Xaml.Controls.Button;
            bool enabled = false;
            switch (btn.Name)
            {
                case "Delete":
                    break;
                default:
                    break;
            }
            return enabled;
        }
        #endregion

        #region HelpApp
        private ICommand help;
        public ICommand HelpCommand
        {
            get
            {
                if (help == null)
                {
                    // Opens the help page in the default browser. The command is created once on
                    // first access, like the other commands here.
                    help = new DelegateCommand(async delegate(Object obj)
                    {
                        await Windows.System.Launcher.LaunchUriAsync(new Uri("http://musicplayer.example/102"));
                    });
                }
                return help;
            }
        }
        #endregion
    }
}
