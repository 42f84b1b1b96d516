using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace KMusic.Common
{
    /// <summary>
    /// Page that goes back through its frame, and that keeps its visual state on the one named by
    /// the window's view (FullScreenLandscape, Filled, FullScreenPortrait or Snapped), from when it
    /// is loaded and whenever the window's size changes.
    /// </summary>
    public class LayoutAwarePage : Page
    {
        public LayoutAwarePage()
        {
            this.Loaded += (sender, e) =>
            {
                Window.Current.SizeChanged += (s, args) => InvalidateVisualState();
                InvalidateVisualState();
            };
        }

        protected virtual void GoBack(object sender, RoutedEventArgs e)
        {
            if (this.Frame != null && this.Frame.CanGoBack) this.Frame.GoBack();
        }

        public void InvalidateVisualState()
        {
            VisualStateManager.GoToState(this, ApplicationView.Value.ToString(), false);
        }
    }
}
