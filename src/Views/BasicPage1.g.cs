// Written by hand: what the XAML compiler would generate for BasicPage1.xaml.
using System;
using Windows.UI.Xaml;

namespace KMusic.Views
{
    partial class BasicPage1
    {
        public void InitializeComponent()
        {
            Application.LoadComponent(this, new Uri("ms-appx:///Views/BasicPage1.xaml"));
        }
    }
}
