// Plain stand-in for MahApps.Metro.Controls.FlipView: a selector that shows its selected item between a
// "back" and a "forward" button (in that order in the visual tree), hidden until ShowControlButtons().
// Stepping wraps around at either end. Only the members LORVAVEX uses, written from its callers.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace MahApps.Metro.Controls
{
    public class FlipView : Selector
    {
        public static readonly DependencyProperty ControlButtonsVisibilityProperty =
            DependencyProperty.Register("ControlButtonsVisibility", typeof(Visibility), typeof(FlipView), new PropertyMetadata(Visibility.Collapsed));

        public FlipView()
        {
            var root = new FrameworkElementFactory(typeof(DockPanel));
            root.AppendChild(CreateButton(Dock.Left, (s, e) => GoBack()));
            root.AppendChild(CreateButton(Dock.Right, (s, e) => GoForward()));
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding("SelectedItem") { RelativeSource = RelativeSource.TemplatedParent });
            root.AppendChild(presenter);
            // Unlike MahApps, whose FlipView takes its template from its theme style, this stub
            // builds the template in code and sets it as a local value, which outranks a Style's
            // Template setter, so a style cannot replace it.
            Template = new ControlTemplate(typeof(FlipView)) { VisualTree = root };
        }

        public void GoBack()
        {
            if (Items.Count > 0)
                SelectedIndex = (SelectedIndex - 1 + Items.Count) % Items.Count;
        }

        public void GoForward()
        {
            if (Items.Count > 0)
                SelectedIndex = (SelectedIndex + 1) % Items.Count;
        }

        public void ShowControlButtons()
        {
            SetValue(ControlButtonsVisibilityProperty, Visibility.Visible);
        }

        private static FrameworkElementFactory CreateButton(Dock dock, RoutedEventHandler click)
        {
            var button = new FrameworkElementFactory(typeof(Button));
            button.SetValue(DockPanel.DockProperty, dock);
            button.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            button.SetBinding(UIElement.VisibilityProperty, new Binding("ControlButtonsVisibility") { RelativeSource = RelativeSource.TemplatedParent });
            button.AddHandler(ButtonBase.ClickEvent, click);
            return button;
        }
    }
}
