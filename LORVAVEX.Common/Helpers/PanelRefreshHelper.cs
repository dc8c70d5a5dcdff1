using System;
using System.Windows;

namespace LORVAVEX.Common.Helpers
{
    /// <summary>
    /// Runs a panel's refresh when its data changed: at once while the view is loaded, else when the
    /// view next loads. Changes made before that are drawn by one refresh.
    /// </summary>
    public class PanelRefreshHelper
    {
        private readonly Action _refresh;
        private FrameworkElement _view;
        private bool _isDirty;

        public PanelRefreshHelper(Action refresh)
        {
            if (refresh == null) throw new ArgumentNullException("refresh");
            _refresh = refresh;
        }

        public FrameworkElement View
        {
            get { return _view; }
            set
            {
                if (_view != null)
                    _view.Loaded -= OnViewLoaded;
                _view = value;
                if (_view == null)
                    return;
                _view.Loaded += OnViewLoaded;
                if (_view.IsLoaded)
                    RefreshIfDirty();
            }
        }

        public void DataChanged()
        {
            _isDirty = true;
            if (_view != null && _view.IsLoaded)
                RefreshIfDirty();
        }

        private void OnViewLoaded(object sender, RoutedEventArgs e)
        {
            RefreshIfDirty();
        }

        private void RefreshIfDirty()
        {
            if (!_isDirty)
                return;
            _isDirty = false;
            _refresh();
        }
    }
}
