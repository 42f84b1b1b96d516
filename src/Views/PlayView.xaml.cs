/*
 * Shows playback for the MainPage it is navigated with, sharing that page's view model and handing
 * the view model this page's media element and the tap events of its repeat image.
 */
using KMusic.ViewModels;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace KMusic.Views
{
    public sealed partial class PlayView : Page
    {
        public PlayView()
        {
            this.InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The navigation parameter must be a MainPage or the cast throws; a DataContext of
            // another type becomes null here.
            ViewModel = ((MainPage)e.Parameter).DataContext as MainPageViewModel;
        }

        public MainPageViewModel ViewModel
        {
            get
            {
                return base.DataContext as MainPageViewModel;
            }

            set
            {
                base.DataContext = value;
                // A null view model throws here; afterwards the view model controls this page's
                // mePlayer element.
                value.ME = mePlayer;
                imgRepeat.Tapped += value.RepeatTapped;
            }
        }
    }
}
