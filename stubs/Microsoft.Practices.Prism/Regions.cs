// Stand-in for Prism 4's Microsoft.Practices.Prism.Regions: named regions that hold views, a region manager
// exported through MEF, RegisterViewWithRegion, and the attached property RegionManager.RegionName that shows a
// region's active view in a ContentControl. Only the members LORVAVEX calls, written from its callers.
// Unlike Prism, a region is made on first use of its name, so the order in which the shell and the modules
// start does not matter.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegion
    {
        string Name { get; }

        /// <summary>
        /// Every view added to the region.
        /// </summary>
        ObservableCollection<object> Views { get; }

        /// <summary>
        /// The view shown, or null.
        /// </summary>
        object ActiveView { get; }

        event EventHandler ActiveViewChanged;

        void Add(object view);

        void Remove(object view);
    }

    public interface IRegionCollection
    {
        IRegion this[string regionName] { get; }
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }
    }

    public class Region : IRegion
    {
        private object activeView;

        public Region(string name)
        {
            Name = name;
            Views = new ObservableCollection<object>();
        }

        public string Name { get; private set; }

        public ObservableCollection<object> Views { get; private set; }

        public object ActiveView
        {
            get { return activeView; }
            private set
            {
                if (ReferenceEquals(activeView, value)) return;
                activeView = value;
                var handler = ActiveViewChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler ActiveViewChanged;

        /// <summary>
        /// As in a single-view Prism region, a view added while none is shown is shown.
        /// </summary>
        public void Add(object view)
        {
            Views.Add(view);
            if (ActiveView == null) ActiveView = view;
        }

        public void Remove(object view)
        {
            Views.Remove(view);
            if (ReferenceEquals(ActiveView, view)) ActiveView = null;
        }
    }

    public class RegionCollection : IRegionCollection
    {
        private readonly Dictionary<string, IRegion> regions = new Dictionary<string, IRegion>();

        public IRegion this[string regionName]
        {
            get
            {
                IRegion region;
                if (!regions.TryGetValue(regionName, out region))
                    regions[regionName] = region = new Region(regionName);
                return region;
            }
        }
    }

    [Export(typeof(IRegionManager))]
    public class RegionManager : IRegionManager
    {
        public RegionManager()
        {
            Regions = new RegionCollection();
        }

        public IRegionCollection Regions { get; private set; }

        /// <summary>
        /// Put on a ContentControl, it shows the active view of the region with this name, taken from the
        /// IRegionManager that the ServiceLocator gives.
        /// </summary>
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager),
                                                new PropertyMetadata(null, OnRegionNameChanged));

        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            regionTarget.SetValue(RegionNameProperty, regionName);
        }

        public static string GetRegionName(DependencyObject regionTarget)
        {
            return (string)regionTarget.GetValue(RegionNameProperty);
        }

        private static void OnRegionNameChanged(DependencyObject target, DependencyPropertyChangedEventArgs args)
        {
            var host = target as ContentControl;
            var name = args.NewValue as string;
            if (host == null || name == null) return;

            var region = ServiceLocator.Current.GetInstance<IRegionManager>().Regions[name];
            host.Content = region.ActiveView;
            region.ActiveViewChanged += (s, e) => host.Content = region.ActiveView;
        }
    }

    public static class RegionManagerExtensions
    {
        /// <summary>
        /// Adds the view the factory makes to the named region.
        /// </summary>
        public static IRegionManager RegisterViewWithRegion(this IRegionManager regionManager, string regionName, Func<object> getContentDelegate)
        {
            regionManager.Regions[regionName].Add(getContentDelegate());
            return regionManager;
        }
    }
}
