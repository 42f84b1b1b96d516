// Written by hand: what the XAML compiler would generate for PlayView.xaml.
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace KMusic.Views
{
    partial class PlayView
    {
        private MediaElement mePlayer;
        private Image imgRepeat;

        public void InitializeComponent()
        {
            Application.LoadComponent(this, new Uri("ms-appx:///Views/PlayView.xaml"));
            mePlayer = (MediaElement)this.FindName("mePlayer");
            imgRepeat = (Image)this.FindName("imgRepeat");
        }
    }
}
