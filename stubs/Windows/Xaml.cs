// Part of the stand-in for the Windows Runtime: the XAML framework's base types, the application,
// its window and visual states. It draws nothing; the host (Host.cs) prints what would be shown.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Windows.ApplicationModel.Activation;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media.Animation;

namespace Windows.Foundation
{
    /// <summary>
    /// Empty in this stub; the Windows Rect holds X, Y, Width and Height.
    /// </summary>
    public struct Rect { }
}

namespace Windows.ApplicationModel
{
    public static class DesignMode
    {
        /// <summary>
        /// Always false in this stub. On Windows it is true while the code runs inside a XAML
        /// designer.
        /// </summary>
        public static bool DesignModeEnabled { get { return false; } }
    }
}

namespace Windows.ApplicationModel.Activation
{
    public sealed class LaunchActivatedEventArgs { }
}

namespace Windows.UI.Core
{
    public sealed class CoreWindow { }
    public sealed class WindowSizeChangedEventArgs { }
}

namespace Windows.UI.ViewManagement
{
    public enum ApplicationViewState { FullScreenLandscape, Filled, Snapped, FullScreenPortrait }

    public sealed class ApplicationView
    {
        public static ApplicationViewState Value { get; internal set; }
    }
}

namespace Windows.UI.Xaml.Markup
{
    /// <summary>Names the property that a XAML element's children go to.</summary>
    public sealed class ContentPropertyAttribute : Attribute
    {
        public string Name { get; set; }
    }
}

namespace Windows.UI.Xaml.Data
{
    /// <summary>A {Binding Path}: sets an element's property from its DataContext's, again on each change.</summary>
    public class Binding
    {
        private INotifyPropertyChanged source;
        internal FrameworkElement Target;
        internal PropertyInfo TargetProperty;
        internal string Path;

        internal void Update()
        {
            object context = Target.DataContext;
            if (source != context)
            {
                if (source != null) source.PropertyChanged -= SourceChanged;
                source = context as INotifyPropertyChanged;
                if (source != null) source.PropertyChanged += SourceChanged;
            }
            if (context != null)
                TargetProperty.SetValue(Target, context.GetType().GetProperty(Path)?.GetValue(context));
        }

        private void SourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Path) Update();
        }
    }
}

namespace Windows.UI.Xaml
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
    public delegate void WindowSizeChangedEventHandler(object sender, WindowSizeChangedEventArgs e);
    public delegate void ApplicationInitializationCallback(ApplicationInitializationCallbackParams p);
    public class RoutedEventArgs : EventArgs { }
    public sealed class ApplicationInitializationCallbackParams { }
    public enum Visibility { Visible, Collapsed }

    public class DependencyObject { }
    public class Style : DependencyObject { }
    public class ResourceDictionary : Dictionary<object, object> { }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public event TappedEventHandler Tapped;

        internal void RaiseTapped()
        {
            Tapped?.Invoke(this, new TappedRoutedEventArgs());
        }
    }

    public class FrameworkElement : UIElement
    {
        private object dataContext;
        private bool hasDataContext, isLoaded;
        internal FrameworkElement Parent;
        internal Dictionary<string, object> Scope;
        internal readonly List<Data.Binding> Bindings = new List<Data.Binding>();
        internal readonly List<VisualStateGroup> StateGroups = new List<VisualStateGroup>();

        public string Name { get; set; }
        public Style Style { get; set; }
        public event RoutedEventHandler Loaded;

        /// <summary>Set here, or else the parent's: a new value updates the bindings below.</summary>
        public object DataContext
        {
            get { return hasDataContext ? dataContext : Parent?.DataContext; }
            set { dataContext = value; hasDataContext = true; UpdateBindings(); }
        }

        public object FindName(string name)
        {
            object found = null;
            Scope?.TryGetValue(name, out found);
            return found;
        }

        /// <summary>The elements this one holds, in the order they are shown.</summary>
        internal virtual IEnumerable<FrameworkElement> Visuals() { return Enumerable.Empty<FrameworkElement>(); }

        /// <summary>What the element shows on the screen, or null where it shows nothing itself.</summary>
        internal virtual string Shows() { return null; }

        internal bool InWindow()
        {
            for (FrameworkElement e = this; e != null; e = e.Parent)
                if (e == Window.Current.Content) return true;
            return false;
        }

        private void UpdateBindings()
        {
            foreach (var binding in Bindings) binding.Update();
            foreach (var child in Visuals()) child.UpdateBindings();
        }

        /// <summary>Raises Loaded once for this element and each one below it.</summary>
        internal void RaiseLoaded()
        {
            if (!isLoaded)
            {
                isLoaded = true;
                Loaded?.Invoke(this, new RoutedEventArgs());
            }
            foreach (var child in Visuals().ToList()) child.RaiseLoaded();
        }
    }

    public class Application
    {
        public static Application Current { get; private set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        public Application() { Current = this; }

        protected virtual void OnLaunched(LaunchActivatedEventArgs args) { }

        internal void Launch() { OnLaunched(new LaunchActivatedEventArgs()); }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        /// <summary>Starts the app in a new window, then runs the typed commands (Host.cs).</summary>
        public static void Start(ApplicationInitializationCallback callback)
        {
            Host.Run(callback);
        }
    }

    public sealed class Window
    {
        internal bool IsActivated;
        public static Window Current { get; internal set; }
        public UIElement Content { get; set; }
        public CoreWindow CoreWindow { get; } = new CoreWindow();
        public event WindowSizeChangedEventHandler SizeChanged;

        public void Activate()
        {
            IsActivated = true;
            (Content as FrameworkElement)?.RaiseLoaded();
        }

        internal void Resize(double width, double height)
        {
            // Here the view state is worked out from the size alone, whereas on Windows the system
            // reports it. With these checks, 320 by 768 gives Snapped, 768 by 1024 gives
            // FullScreenPortrait, 1024 by 768 gives Filled and 1366 by 768 gives
            // FullScreenLandscape.
            ApplicationView.Value = width <= 320 ? ApplicationViewState.Snapped
                : width < height ? ApplicationViewState.FullScreenPortrait
                : width < 1366 ? ApplicationViewState.Filled : ApplicationViewState.FullScreenLandscape;
            SizeChanged?.Invoke(this, new WindowSizeChangedEventArgs());
        }
    }

    public sealed class VisualStateManager
    {
        public static IList<VisualStateGroup> GetVisualStateGroups(FrameworkElement obj)
        {
            return obj.StateGroups;
        }

        /// <summary>Enters the state of that name among the groups of the control's content.</summary>
        public static bool GoToState(Control control, string stateName, bool useTransitions)
        {
            // Only a UserControl's Content is searched for state groups in this stub. On Windows,
            // a control's visual states are found on the root of its template.
            var root = (control as UserControl)?.Content as FrameworkElement;
            foreach (var group in root?.StateGroups ?? new List<VisualStateGroup>())
            {
                var state = group.States.FirstOrDefault(s => s.Name == stateName);
                if (state != null)
                {
                    group.GoTo(state, control);
                    return true;
                }
            }
            return false;
        }
    }

    [ContentProperty(Name = "States")]
    public sealed class VisualStateGroup : DependencyObject
    {
        private readonly List<Action> undo = new List<Action>();
        public string Name { get; set; }
        public IList<VisualState> States { get; } = new List<VisualState>();

        /// <summary>Undoes what the state before set, then applies the new state's storyboard.</summary>
        internal void GoTo(VisualState state, FrameworkElement scope)
        {
            undo.ForEach(action => action());
            undo.Clear();
            state.Storyboard?.Apply(scope, undo);
        }
    }

    [ContentProperty(Name = "Storyboard")]
    public sealed class VisualState : DependencyObject
    {
        public string Name { get; set; }
        public Storyboard Storyboard { get; set; }
    }
}
