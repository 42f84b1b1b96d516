// Written by hand: what the XAML compiler would generate for App.xaml.
using System;
using Windows.UI.Xaml;

namespace KMusic
{
    partial class App
    {
        public void InitializeComponent()
        {
            Application.LoadComponent(this, new Uri("ms-appx:///App.xaml"));
        }

        static void Main(string[] args)
        {
            Application.Start(p => new App());
        }
    }
}
