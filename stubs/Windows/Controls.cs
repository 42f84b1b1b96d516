// Part of the stand-in for the Windows Runtime: the XAML controls that the app's pages use, and
// frame navigation. Each control says through Shows() what a screen would show of it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Navigation;

namespace Windows.UI.Xaml.Input
{
    public delegate void TappedEventHandler(object sender, TappedRoutedEventArgs e);
    public sealed class TappedRoutedEventArgs : RoutedEventArgs { }
}

namespace Windows.UI.Xaml.Navigation
{
    public sealed class NavigationEventArgs
    {
        internal NavigationEventArgs(object parameter) { Parameter = parameter; }
        public object Parameter { get; }
    }
}

namespace Windows.UI.Xaml.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }

        internal override string Shows() { return "[" + Content + "]"; }

        /// <summary>A click: Click, then the Command with the CommandParameter.</summary>
        internal void RaiseClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
            // CanExecute is asked only at the click, and IsEnabled never follows it, whereas a
            // Windows button listens to CanExecuteChanged and disables itself while the command
            // cannot run.
            if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
        }
    }
}

namespace Windows.UI.Xaml.Controls
{
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);
    public enum ListViewSelectionMode { None, Single, Multiple, Extended }

    public sealed class ItemClickEventArgs : RoutedEventArgs
    {
        public object ClickedItem { get; internal set; }
    }

    public class Control : FrameworkElement { }

    [ContentProperty(Name = "Content")]
    public class ContentControl : Control
    {
        public object Content { get; set; }

        internal override IEnumerable<FrameworkElement> Visuals() { return new[] { Content }.OfType<FrameworkElement>(); }
    }

    [ContentProperty(Name = "Content")]
    public class UserControl : Control
    {
        public UIElement Content { get; set; }

        internal override IEnumerable<FrameworkElement> Visuals() { return new[] { Content }.OfType<FrameworkElement>(); }
    }

    public class Page : UserControl
    {
        public Frame Frame { get; internal set; }
        public AppBar BottomAppBar { get; set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }

        internal void NavigatedTo(object parameter) { OnNavigatedTo(new NavigationEventArgs(parameter)); }

        internal override IEnumerable<FrameworkElement> Visuals() { return base.Visuals().Concat(new[] { BottomAppBar }.OfType<FrameworkElement>()); }
    }

    public class Button : ButtonBase { }
    public class ScrollViewer : ContentControl { }
    public class AppBar : ContentControl { }

    public class Frame : ContentControl
    {
        private readonly Stack<Tuple<Type, object>> backStack = new Stack<Tuple<Type, object>>();
        private Tuple<Type, object> current;

        public bool CanGoBack { get { return backStack.Count > 0; } }

        /// <summary>Creates the page, shows it and calls its OnNavigatedTo with the parameter.</summary>
        public bool Navigate(Type sourcePageType, object parameter = null)
        {
            // Here the result is always true and the page being left gets no OnNavigatedFrom,
            // while Windows calls OnNavigatedFrom and can report a failed or cancelled navigation.
            if (current != null) backStack.Push(current);
            Show(Tuple.Create(sourcePageType, parameter));
            return true;
        }

        /// <summary>Returns to a new page of the type shown before, as the page cache is off.</summary>
        public void GoBack()
        {
            // The page left is dropped rather than kept for going forward, so this frame has no
            // forward stack, unlike the Windows frame.
            Show(backStack.Pop());
        }

        private void Show(Tuple<Type, object> entry)
        {
            current = entry;
            var page = (Page)Activator.CreateInstance(entry.Item1);
            page.Frame = this;
            page.Parent = this;
            Content = page;
            page.NavigatedTo(entry.Item2);
            if (Window.Current.IsActivated && InWindow()) page.RaiseLoaded();
        }

        internal override string Shows() { return Content?.GetType().Name; }
    }

    [ContentProperty(Name = "Children")]
    public class Panel : FrameworkElement
    {
        public IList<UIElement> Children { get; } = new List<UIElement>();

        internal override IEnumerable<FrameworkElement> Visuals() { return Children.OfType<FrameworkElement>(); }
    }

    public class Grid : Panel { }
    public class StackPanel : Panel { }

    [ContentProperty(Name = "Child")]
    public sealed class Border : FrameworkElement
    {
        public UIElement Child { get; set; }

        internal override IEnumerable<FrameworkElement> Visuals() { return new[] { Child }.OfType<FrameworkElement>(); }
    }

    public sealed class TextBlock : FrameworkElement
    {
        public string Text { get; set; }

        internal override string Shows() { return Text; }
    }

    public sealed class Image : FrameworkElement
    {
        internal override string Shows() { return "(image)"; }
    }

    public class ItemsControl : Control
    {
        public object ItemsSource { get; set; }
        public string DisplayMemberPath { get; set; }

        internal List<object> Items()
        {
            return (ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
        }

        internal string Show(object item)
        {
            // DisplayMemberPath is read here as a single property name, while Windows accepts a
            // property path.
            return (DisplayMemberPath == null ? item : item.GetType().GetProperty(DisplayMemberPath)?.GetValue(item))?.ToString();
        }
    }

    public class ListViewBase : ItemsControl
    {
        private List<object> selected = new List<object>();
        public ListViewSelectionMode SelectionMode { get; set; } = ListViewSelectionMode.Single;
        public bool IsItemClickEnabled { get; set; }
        public event ItemClickEventHandler ItemClick;

        /// <summary>The selected items that are still in the list.</summary>
        public IList<object> SelectedItems { get { return selected.Where(Items().Contains).ToList(); } }

        internal void Select(IEnumerable<int> indexes)
        {
            var items = Items();
            selected = indexes.Take(SelectionMode == ListViewSelectionMode.Single ? 1 : int.MaxValue).Select(i => items[i]).ToList();
        }

        internal void ClickItem(int index)
        {
            var item = Items()[index];
            if (IsItemClickEnabled) ItemClick?.Invoke(this, new ItemClickEventArgs { ClickedItem = item });
        }

        internal override string Shows()
        {
            var items = Items();
            return items.Count + " items" + string.Concat(items.Select((item, i) =>
                "\n" + i + " " + Show(item) + (selected.Contains(item) ? " (selected)" : "")));
        }
    }

    public class GridView : ListViewBase { }
    public class ListView : ListViewBase { }
}
