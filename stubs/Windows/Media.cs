// Part of the stand-in for the Windows Runtime: the media element and the system's media
// controls, images, and the storyboards of visual states. It plays no sound: a playing media
// element moves on when the host's `wait` lets time pass.
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;

namespace Windows.Media
{
    public static class MediaControl
    {
        public static event EventHandler<object> PlayPressed, PausePressed, PlayPauseTogglePressed,
            StopPressed, NextTrackPressed, PreviousTrackPressed;
        public static bool IsPlaying { get; set; }
        public static string ArtistName { get; set; }
        public static string TrackName { get; set; }

        internal static void Reset()
        {
            PlayPressed = PausePressed = PlayPauseTogglePressed = StopPressed = NextTrackPressed = PreviousTrackPressed = null;
            IsPlaying = false;
            ArtistName = TrackName = null;
        }

        /// <summary>A media key: play, pause, playpause, stop, next or previous.</summary>
        internal static void Press(string key)
        {
            var pressed = key == "play" ? PlayPressed : key == "pause" ? PausePressed
                : key == "playpause" ? PlayPauseTogglePressed : key == "stop" ? StopPressed
                : key == "next" ? NextTrackPressed : key == "previous" ? PreviousTrackPressed
                : throw new ArgumentException("no media key " + key);
            pressed?.Invoke(null, null);
        }
    }
}

namespace Windows.UI.Xaml.Media
{
    public enum MediaElementState { Closed, Opening, Buffering, Playing, Paused, Stopped }
}

namespace Windows.UI.Xaml.Media.Imaging
{
    public sealed class BitmapImage
    {
        internal IRandomAccessStream Source;

        /// <summary>
        /// Only keeps the stream and decodes nothing, while Windows decodes the image for display.
        /// </summary>
        public void SetSource(IRandomAccessStream streamSource) { Source = streamSource; }
    }
}

namespace Windows.UI.Xaml.Controls
{
    public sealed class MediaElement : FrameworkElement
    {
        private RandomAccessStream source;
        private TimeSpan position, duration;

        public bool AutoPlay { get; set; } = true;
        public MediaElementState CurrentState { get; private set; }
        public event RoutedEventHandler CurrentStateChanged, MediaOpened, MediaEnded;

        /// <summary>Opens the file, reading its duration from its tags, and plays it with AutoPlay.</summary>
        public void SetSource(IRandomAccessStream stream, string mimeType)
        {
            source = (RandomAccessStream)stream;
            using (var file = TagLib.File.Create(source.FilePath)) duration = file.Properties.Duration;
            position = TimeSpan.Zero;
            // Opening, MediaOpened and AutoPlay's start all happen before SetSource returns, while
            // in Windows the media opens asynchronously and MediaOpened is raised later.
            SetState(MediaElementState.Opening);
            MediaOpened?.Invoke(this, new RoutedEventArgs());
            if (AutoPlay) Play();
        }

        public void Play() { SetState(MediaElementState.Playing); }
        public void Pause() { SetState(MediaElementState.Paused); }

        public void Stop()
        {
            position = TimeSpan.Zero;
            SetState(MediaElementState.Stopped);
        }

        private void SetState(MediaElementState state)
        {
            if (source == null || CurrentState == state) return;
            CurrentState = state;
            CurrentStateChanged?.Invoke(this, new RoutedEventArgs());
        }

        /// <summary>Lets playing time pass; at the end of the media it stops and raises MediaEnded.</summary>
        internal void Advance(TimeSpan time)
        {
            if (CurrentState != MediaElementState.Playing) return;
            position += time;
            if (position < duration) return;
            Stop();
            MediaEnded?.Invoke(this, new RoutedEventArgs());
        }

        internal override string Shows()
        {
            return source == null ? CurrentState.ToString()
                : string.Format(@"{0} {1} {2:m\:ss} / {3:m\:ss}", CurrentState, source.FilePath, position, duration);
        }
    }
}

namespace Windows.UI.Xaml.Media.Animation
{
    public class Timeline : DependencyObject
    {
        internal string TargetName, TargetProperty;
    }

    [ContentProperty(Name = "Children")]
    public sealed class Storyboard : Timeline
    {
        public IList<Timeline> Children { get; } = new List<Timeline>();

        public static void SetTargetName(Timeline element, string name) { element.TargetName = name; }
        public static void SetTargetProperty(Timeline element, string path) { element.TargetProperty = path; }

        /// <summary>Sets each animation's last key frame value on its target, keeping how to undo it.</summary>
        internal void Apply(FrameworkElement scope, List<Action> undo)
        {
            // Only object key-frame animations are applied, and they jump straight to the last
            // frame's value, while a Windows storyboard runs every kind of animation over time.
            foreach (var animation in Children.OfType<ObjectAnimationUsingKeyFrames>())
            {
                object target = scope.FindName(animation.TargetName);
                var property = target.GetType().GetProperty(animation.TargetProperty);
                object old = property.GetValue(target);
                property.SetValue(target, XamlLoader.Convert(animation.KeyFrames.Last().Value, property.PropertyType));
                undo.Add(() => property.SetValue(target, old));
            }
        }
    }

    [ContentProperty(Name = "KeyFrames")]
    public sealed class ObjectAnimationUsingKeyFrames : Timeline
    {
        public IList<ObjectKeyFrame> KeyFrames { get; } = new List<ObjectKeyFrame>();
    }

    public class ObjectKeyFrame : DependencyObject
    {
        public object Value { get; set; }
    }

    public sealed class DiscreteObjectKeyFrame : ObjectKeyFrame { }
}
