/*
 * A page built on LayoutAwarePage that only creates its XAML-declared layout; its navigation
 * override ignores the navigation parameter.
 */
using KMusic.Common;
using KMusic.ViewModels;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;

namespace KMusic.Views
{
    public sealed partial class BasicPage1 : LayoutAwarePage
    {
        public BasicPage1()
        {
            // Creates the controls declared in XAML, so named elements are null until this has
            // run.
            this.InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            
        }
    }
}
