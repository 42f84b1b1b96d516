using KMusic.Models;
using KMusic.ViewModels;
using kaki104.MetroCL;
using KMusic.Views;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace KMusic
{
    public sealed partial class MainPage : KMusic.Common.LayoutAwarePage
    {
        public MainPage()
        {
            this.InitializeComponent();
            DataContext = new MainPageViewModel();
        }

        public MainPageViewModel ViewModel { get{ return DataContext as MainPageViewModel; } }

        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The PlayView frame receives this page as its navigation parameter, so it can reach
            // back to the page and its view model.
            fPlayInfoGridViewer.Navigate(typeof (PlayView), this);
            // Grid and list share one click handler, so snapped and full views act the same;
            // ViewModel is null unless DataContext is a MainPageViewModel.
            gvPlayList.ItemClick += ViewModel.GridViewItemClick;
            itemListView.ItemClick += ViewModel.GridViewItemClick;

            Remove.Click += (ss, ee) =>
            {
                // Deletion reads the list that is showing: the snapped list view, else the grid view.
                ViewModel.DeletePlaylist(itemListScrollViewer.Visibility == Visibility.Visible ? itemListView : gvPlayList);
            };

            // Runs after the handlers are attached, so items loaded here already respond to
            // clicks.
            ViewModel.Loaded();
        }

        /// <summary>
        /// Invoked when this page is about to be displayed in a Frame.
        /// </summary>
        /// <param name="e">Event data that describes how this page was reached.
        /// This parameter is typically used to configure the page.</param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
        }
    }
}
