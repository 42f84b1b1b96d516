// Written by hand: what the XAML compiler would generate for MainPage.xaml.
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace KMusic
{
    partial class MainPage
    {
        private Frame fPlayInfoGridViewer;
        private GridView gvPlayList;
        private ScrollViewer itemListScrollViewer;
        private ListView itemListView;
        private Button Remove;

        public void InitializeComponent()
        {
            Application.LoadComponent(this, new Uri("ms-appx:///MainPage.xaml"));
            fPlayInfoGridViewer = (Frame)this.FindName("fPlayInfoGridViewer");
            gvPlayList = (GridView)this.FindName("gvPlayList");
            itemListScrollViewer = (ScrollViewer)this.FindName("itemListScrollViewer");
            itemListView = (ListView)this.FindName("itemListView");
            Remove = (Button)this.FindName("Remove");
        }
    }
}
