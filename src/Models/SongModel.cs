/*
 * Represents one song backed by a storage file and exposes its music metadata and album art as
 * bindable properties, each setter raising a change notification. The constructor only stores the
 * file; getMusicPropertiesAsync must be awaited afterwards to fill artist, album, title, rating,
 * duration and the thumbnail. IsPlaying is a plain flag kept alongside the metadata.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.UI.Xaml.Media.Imaging;

namespace KMusic.Models
{
    public class SongModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Setters do not compare old and new values, so this fires on every assignment, even when
        /// nothing changed.
        /// </summary>
        public virtual void FirePropertyChange(string PropertyName)
        {
            if (PropertyChanged != null)
            {

                try
                {

                    PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));

                }
                catch (Exception)
                {

                    // Swallow this since it's for the parent binding and means there's no one listening for the event anymore.

                }

            }
        }

        private StorageFile file;

        public StorageFile File
        {
            get { return file; }
            set { file = value; FirePropertyChange("File"); }
        }

        private string artist;

        public string Artist
        {
            get { return artist; }
            set { artist = value; FirePropertyChange("Artist"); }
        }

        private string album;
        public string Album
        {
            get { return album; }
            set{album = value; FirePropertyChange("Album");}
        }

        private string title;
        public string Title
        {
            get { return title; }
            set { title = value; FirePropertyChange("Title"); }
        }

        private uint rating;
        public uint Rating
        {
            get { return rating; }
            set { rating = value; FirePropertyChange("Rating"); }
        }

        private BitmapImage albumImage;
        public BitmapImage AlbumImage
        {
            get { return albumImage; }
            set { albumImage = value; FirePropertyChange("AlbumImage"); }
        }

        private TimeSpan duration;
        public TimeSpan Duration
        {
            get { return duration; }
            set { duration = value; FirePropertyChange("Duration"); }
        }

        public SongModel(StorageFile file)
        {
            // Goes through the setter, but no handler can be attached yet, so PropertyChanged is
            // null and no notification is raised.
            File = file;
        }

        private bool isPlaying;

        public bool IsPlaying
        {
            get { return isPlaying; }
            set { isPlaying = value; FirePropertyChange("IsPlaying"); }
        }

        /// <summary>
        /// File must be non-null here. Each property is assigned one at a time, so bound views
        /// update field by field rather than all at once.
        /// </summary>
        public async Task getMusicPropertiesAsync()
        {
            var properties = await File.Properties.GetMusicPropertiesAsync();

            Artist = properties.Artist;
            Album = properties.Album;
            Title = properties.Title;
            Rating = properties.Rating;
            Duration = properties.Duration;
            
            // Requests a music-view thumbnail sized 250, and the stream is disposed when the
            // method returns.
            using var thumbnail = await File.GetThumbnailAsync( Windows.Storage.FileProperties.ThumbnailMode.MusicView, 250 );
            var img = new BitmapImage();
            // With no thumbnail, an empty BitmapImage is still assigned, so AlbumImage is never
            // null after this method completes.
            if (thumbnail != null) img.SetSource( thumbnail );
            AlbumImage = img;
        }
    }
}
