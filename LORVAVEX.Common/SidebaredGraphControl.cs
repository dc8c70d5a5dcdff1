/*
 * A templated WPF content control that holds a chart in Graph beside other object slots, an issue
 * list and several commands. Its template must supply PART_LayoutRoot, which OnApplyTemplate finds
 * and stores; the save, high-resolution save and clipboard commands render that element to a
 * bitmap, and without it they do nothing. The control is also a drop target for student sources:
 * DragOver decides whether a source may be added and records the verdict, and Drop then either
 * warns or passes the source to the GroupingControl's view model. Holding the left button over a
 * hooked chart starts an outgoing drag that carries a PNG and a CF_HTML fragment.
 */
using LORVAVEX.Common.StudentGroupingControl;
using LORVAVEX.Core.Models;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Application = System.Windows.Application;
using DataFormats = System.Windows.DataFormats;
using DragDrop = System.Windows.DragDrop;
using Point = System.Windows.Point;
using GongSolutions.Wpf.DragDrop;
using Microsoft.Win32;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using System.Drawing;

namespace LORVAVEX.Common
{
    /// <summary>
    /// OnApplyTemplate looks this part up by name. Without it there is no Ctrl+wheel zoom and no
    /// chart drag, and saving and copying return early. Content set in XAML goes to Graph.
    /// </summary>
    [TemplatePart(Name = "PART_LayoutRoot", Type = typeof(FrameworkElement))]
	[ContentProperty("Graph")]
    public class SidebaredGraphControl : ContentControl, IDropTarget
    {
        public static readonly DependencyProperty GraphProperty = DependencyProperty.Register("Graph", typeof(object), typeof(SidebaredGraphControl), new PropertyMetadata(null));
        public static readonly DependencyProperty PresentationGraphProperty = DependencyProperty.Register("PresentationGraph", typeof(object), typeof(SidebaredGraphControl), new PropertyMetadata(null));
        public static readonly DependencyProperty OptionsProperty = DependencyProperty.Register("Options", typeof(object), typeof(SidebaredGraphControl), new PropertyMetadata(null));
        public static readonly DependencyProperty ExtrasProperty = DependencyProperty.Register("Extras", typeof(object), typeof(SidebaredGraphControl), new PropertyMetadata(null));
        public static readonly DependencyProperty GroupingControlProperty = DependencyProperty.Register("GroupingControl", typeof(StudentGroupingControl.StudentGroupingControl), typeof(SidebaredGraphControl), new PropertyMetadata(null));
        public static readonly DependencyProperty IssuesProperty = DependencyProperty.Register("Issues", typeof(ObservableCollection<Issue>), typeof(SidebaredGraphControl), new PropertyMetadata(null));
        public static readonly DependencyProperty GraphTitleProperty = DependencyProperty.Register("GraphTitle", typeof(string), typeof(SidebaredGraphControl), new PropertyMetadata(null));
        public static readonly DependencyProperty GraphDescriptionProperty = DependencyProperty.Register("GraphDescription", typeof(string), typeof(SidebaredGraphControl), new PropertyMetadata(null));
        public static readonly DependencyProperty GraphVisibleProperty = DependencyProperty.Register("GraphVisible", typeof(bool), typeof(SidebaredGraphControl), new PropertyMetadata(false));
        /// <summary>
        /// Starts at 1. Ctrl+mouse wheel over the layout root changes it by Delta/900 per wheel
        /// event.
        /// </summary>
        public static readonly DependencyProperty GraphZoomProperty = DependencyProperty.Register("GraphZoom", typeof(double), typeof(SidebaredGraphControl), new PropertyMetadata((double)1));
        public static readonly DependencyProperty SaveImageCommandProperty = DependencyProperty.Register("SaveImageCommand", typeof(ICommand), typeof(SidebaredGraphControl), new PropertyMetadata(null));
        public static readonly DependencyProperty SaveImageHiResCommandProperty = DependencyProperty.Register("SaveImageHiResCommand", typeof(ICommand), typeof(SidebaredGraphControl), new PropertyMetadata(null));
        /// <summary>
        /// The constructor creates the other commands but not this one, so it stays null unless it
        /// is set from outside.
        /// </summary>
        public static readonly DependencyProperty NewGraphCommandProperty = DependencyProperty.Register("NewGraphCommand", typeof(DelegateCommand<PanelInfo>), typeof(SidebaredGraphControl), new PropertyMetadata(null));
        public static readonly DependencyProperty CopyToClipboardCommandProperty = DependencyProperty.Register("CopyToClipboardCommand", typeof(ICommand), typeof(SidebaredGraphControl), new PropertyMetadata(null));
        public static readonly DependencyProperty CalculatedScaleProperty = DependencyProperty.Register("CalculatedScale", typeof(double), typeof(SidebaredGraphControl), new PropertyMetadata((double)0));
        public static readonly DependencyProperty SaveChartButtonTextProperty = DependencyProperty.Register("SaveChartButtonText", typeof(string), typeof(SidebaredGraphControl), new PropertyMetadata(LORVAVEX.Common.Properties.Resources.SidebaredGraphControl_SaveChartButtonTextProperty_Zapisz_wykres_jako_obrazek));

        /// <summary>
        /// Defaults to true. Its accessor sits in the drag-and-drop region, but nothing in this
        /// class reads it.
        /// </summary>
        public static DependencyProperty ShowExamListProperty = DependencyProperty.Register("ShowExamList", typeof(bool), typeof(SidebaredGraphControl), new PropertyMetadata(true));


        /// <summary>
        /// Overriding the default style key makes WPF look up this type's theme style, which must
        /// define the template with PART_LayoutRoot.
        /// </summary>
        static SidebaredGraphControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SidebaredGraphControl), new FrameworkPropertyMetadata(typeof(SidebaredGraphControl)));
        }

        /// <summary>
        /// Each instance gets its own command objects. Because they are dependency properties, a
        /// binding or setter can still replace them.
        /// </summary>
        public SidebaredGraphControl()
        {
            SaveImageCommand = new DelegateCommand(SaveImageDefault);
            SaveImageHiResCommand = new DelegateCommand(SaveImageHiRes);
            CopyToClipboardCommand = new DelegateCommand(CopyToClipboard);
            GraphZoom = 1;
        }

        public object Graph
        {
            get { return GetValue(GraphProperty); }
            set { SetValue(GraphProperty, value); }
        }

        public object PresentationGraph
        {
            get { return GetValue(PresentationGraphProperty); }
            set { SetValue(PresentationGraphProperty, value); }
        }

        public object Options
        {
            get { return GetValue(OptionsProperty); }
            set { SetValue(OptionsProperty, value); }
        }

        public object Extras
        {
            get { return GetValue(ExtrasProperty); }
            set { SetValue(ExtrasProperty, value); }
        }

        public StudentGroupingControl.StudentGroupingControl GroupingControl
        {
            get { return (StudentGroupingControl.StudentGroupingControl) GetValue(GroupingControlProperty); }
            set { SetValue(GroupingControlProperty, value); }
        }

        public ObservableCollection<Issue> Issues
        {
            get { return (ObservableCollection<Issue>)GetValue(IssuesProperty); }
            set { SetValue(IssuesProperty, value); }
        }

        public string GraphTitle
        {
            get { return (string) GetValue(GraphTitleProperty); }
            set { SetValue(GraphTitleProperty, value); }
        }

        public string GraphDescription
        {
            get { return (string) GetValue(GraphDescriptionProperty); }
            set { SetValue(GraphDescriptionProperty, value); }
        }

        public bool GraphVisible
        {
            get { return (bool) GetValue(GraphVisibleProperty); }
            set { SetValue(GraphVisibleProperty, value); }
        }

        public double GraphZoom
        {
            get { return (double) GetValue(GraphZoomProperty); }
            set { SetValue(GraphZoomProperty, value); }
        }

        public ICommand SaveImageCommand
        {
            get { return (ICommand) GetValue(SaveImageCommandProperty); }
            set { SetValue(SaveImageCommandProperty, value); }
        }

        public ICommand SaveImageHiResCommand
        {
            get { return (ICommand) GetValue(SaveImageHiResCommandProperty); }
            set { SetValue(SaveImageHiResCommandProperty, value); }
        }

        public DelegateCommand<PanelInfo> NewGraphCommand
        {
            get { return (DelegateCommand<PanelInfo>) GetValue(NewGraphCommandProperty); }
            set { SetValue(NewGraphCommandProperty, value); }
        }

        public ICommand CopyToClipboardCommand
        {
            get { return (ICommand) GetValue(CopyToClipboardCommandProperty); }
            set { SetValue(CopyToClipboardCommandProperty, value); }
        }

        public double CalculatedScale
        {
            get { return (double)GetValue(CalculatedScaleProperty); }
            set { SetValue(CalculatedScaleProperty, value); }
        }

        public string SaveChartButtonText
        {
            get { return (string) GetValue(SaveChartButtonTextProperty); }
            set { SetValue(SaveChartButtonTextProperty, value); }
        }

        /// <summary>
        /// Null until OnApplyTemplate finds PART_LayoutRoot, and also null when the template lacks
        /// that part.
        /// </summary>
        public FrameworkElement LayoutRoot
        {
            get { return _layoutRoot; }
        }
        FrameworkElement _layoutRoot;

        #region Drag & drop
        /// <summary>
        /// Shared state between the two drop callbacks. DragOver writes it on each hover over an
        /// accepted source, and Drop reads the last value written.
        /// </summary>
        DropBlockedInfo IsDropEnabled { get; set; }

        /// <summary>
        /// Only data that implements IStudentSource is handled, and only while GroupingControl is
        /// set. Any other data leaves dropInfo untouched. All three outcomes set the Copy effect,
        /// so a blocked drop still reaches Drop, where the user is told why it failed.
        /// </summary>
        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            if (dropInfo.Data is IStudentSource sourceItem && GroupingControl != null)
            {
                // The source is offered to the view model as an IStudentGroup, and the view model
                // decides whether it may be added.
                if (GroupingControl.ViewModel.CanAddSource(sourceItem as IStudentGroup))
                {
                    Type adornerType = typeof(GraphAreaDropAdorner);

                    // A grouping control can name its own adorner type in place of the default.
                    if (GroupingControl.PreferredDropAdorner != null)
                        adornerType = GroupingControl.PreferredDropAdorner;

                    dropInfo.DropTargetAdorner = adornerType;
                    IsDropEnabled = DropBlockedInfo.NotBlocked;
                    dropInfo.Effects = DragDropEffects.Copy;
                }
                else
                {
                    // The source counts as already present when it is in Context.Sources itself or
                    // is wrapped there by a SourceStudentGroup whose Source is the same object.
                    // Any other refusal is reported as a different-type block.
                    if (GroupingControl.ViewModel.Context.Sources.Any(s =>
                        ReferenceEquals(s, sourceItem) ||
                        s is SourceStudentGroup sourceGroup && ReferenceEquals(sourceGroup.Source, sourceItem)))
                    {
                        dropInfo.DropTargetAdorner = typeof(GraphAreaDropAdornerBlockedExists);
                        IsDropEnabled = DropBlockedInfo.BlockedExist;
                        dropInfo.Effects = DragDropEffects.Copy;
                    }
                    else
                    {
                        dropInfo.DropTargetAdorner = typeof(GraphAreaDropAdornerBlocked);
                        IsDropEnabled = DropBlockedInfo.BlockedDifferentType;
                        dropInfo.Effects = DragDropEffects.Copy;
                    }
                }
            }
        }
        /// <summary>
        /// Acts on the verdict DragOver stored, not on a fresh check. BlockedExist shows the
        /// data-exists warning, and any other blocked value shows the different-type warning.
        /// </summary>
        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            if (IsDropEnabled != DropBlockedInfo.NotBlocked)
            {
                string message = IsDropEnabled == DropBlockedInfo.BlockedExist ?
                    LORVAVEX.Common.Properties.Resources.SidebaredGraphControl_Drop_DataExistWarning : LORVAVEX.Common.Properties.Resources.SidebaredGraphControl_Drop_DataOfDifferentTypeWarning;
                MessageBox.Show(message, LORVAVEX.Common.Properties.Resources.SidebaredGraphControl_Drop_DropErrorTitle, MessageBoxButton.OK);
            }
            else
            {
                var sourceItem = dropInfo.Data as IStudentSource;
                if (GroupingControl != null)
                {
                    // The source goes in as a one-element array of IStudentGroup, the same cast
                    // used by CanAddSource in DragOver.
                    GroupingControl.ViewModel.AddSources(new[] { sourceItem as IStudentGroup });
                }
            }
        }

        public bool ShowExamList
        {
            get { return (bool) GetValue(ShowExamListProperty); }
            set { SetValue(ShowExamListProperty, value); }
        }
        #endregion

        /// <summary>
        /// Moves the graph object rather than sharing it, so it sits in only one slot at a time.
        /// Calls must alternate: calling this twice in a row would overwrite PresentationGraph with
        /// the now-null Graph.
        /// </summary>
        public void ChangeToPresentationMode()
        {
            PresentationGraph = Graph;
            Graph = null;
        }

        public void ChangeFromPresentationMode()
        {
            Graph = PresentationGraph;
            PresentationGraph = null;
        }

        /// <summary>
        /// The part is looked up again on every template application, and new handlers are attached
        /// to whichever element is found.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _layoutRoot = Template.FindName("PART_LayoutRoot", this) as FrameworkElement;
            if (_layoutRoot != null)
            {
                _layoutRoot.MouseWheel += (sender, args) =>
                    {
                        // Only the left Ctrl key is checked. A standard wheel notch of Delta 120
                        // changes GraphZoom by 120/900 ≈ 0.133, and no bound is applied here.
                        if (Keyboard.IsKeyDown(Key.LeftCtrl))
                            GraphZoom += args.Delta / 900.0;
                    };

                // The drag handler is hooked only when Graph already holds a Visifire chart at
                // template time. A chart assigned to Graph later is not hooked.
                if (Graph is FrameworkElement chart && chart is Visifire.Charts.Chart)
                {
                    chart.MouseMove += Chart_OnMouseMove;
                }
            }
        }

        /// <summary>
        /// Runs on every mouse move while the left button is down. Each time, it writes the layout
        /// root to a PNG in the temp folder and builds a DataObject holding that bitmap plus an
        /// HTML fragment.
        /// </summary>
        private void Chart_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var data = new DataObject();

                // Every drag overwrites the same temp file. The HTML img tag refers to it through
                // a file URI, so the drop target reads whatever that file holds at that moment.
                var thumb = Path.GetTempPath() + "\\dragImage.png";
                var writeableBitmap = ExportToPng(thumb, LayoutRoot);
                var html = new System.Text.StringBuilder();
                // The notes come from a property named Data on the DataContext, found by
                // reflection. They are added only when that value is a PanelModel; otherwise the
                // HTML payload has an empty fragment.
                var dataProperty = DataContext.GetType().GetProperty("Data");
                if (dataProperty != null)
                {
                    if (dataProperty.GetValue(DataContext, null) is PanelModel panelModel)
                        html.AppendFormat("<img src=\"{0}\"/><p>{1}</p>", new Uri(thumb).AbsoluteUri, panelModel.Notes);
                }
                data.SetData(DataFormats.Html, MakeCFHTMLFormat(html.ToString()));
                data.SetImage(writeableBitmap);

                // The drag is queued on the dispatcher so the mouse-move handler returns first.
                // DoDragDrop then runs its own blocking loop until the drop ends, and COM errors
                // from it are swallowed.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        DragDrop.DoDragDrop(this, data, DragDropEffects.Copy);
                    }
                    catch (COMException)
                    {
                        
                    }
                }));
            }
        }

        /// <summary>
        /// Renders the visual and writes it to path, then returns the rendered bitmap; a null path
        /// returns null before anything is touched. The visual's LayoutTransform must be a
        /// ScaleTransform. It is detached while rendering and put back afterwards. Pixel size is
        /// ActualWidth or ActualHeight times the matching scale, a zero scale counting as unscaled.
        /// For example, ActualWidth 400 with ScaleX 1.5 gives 600 px.
        /// </summary>
        public static RenderTargetBitmap ExportToPng(string path, FrameworkElement visual, bool isHiRes = false)
        {
            if (path == null) return null;
            int widht;
            int height;
            var tempTransform = (ScaleTransform) visual.LayoutTransform;
            visual.LayoutTransform = null;
            if (Math.Abs(tempTransform.ScaleX - 0) > 0.00001)
                widht = (int) (visual.ActualWidth * tempTransform.ScaleX);
            else
                widht = (int)(visual.ActualWidth);

            if (Math.Abs(tempTransform.ScaleY - 0) > 0.00001)
                height = (int) (visual.ActualHeight * tempTransform.ScaleY);
            else
                height = (int) (visual.ActualHeight);
            // High resolution multiplies the pixel size by 300/96 = 3.125 and sets 300 dpi, so 600
            // px becomes 1875 px and the image keeps its physical size.
            var multiplier = isHiRes ? 300.0 / 96 : 1;
            widht = isHiRes ? (int) (widht * multiplier) : widht;
            height = isHiRes ? (int) (height * multiplier) : height;

            var dpi = isHiRes ? 300 : 96;
            var renderBitmap = new RenderTargetBitmap(widht, height, dpi, dpi, PixelFormats.Pbgra32);
            
            renderBitmap.Render(visual);

            if (isHiRes)
            {
                SaveImageHiRes(path, renderBitmap);
            }
            else
            {
                SaveImageDefault(path, renderBitmap);
            }
            visual.LayoutTransform = tempTransform;
            return renderBitmap;
        }

        /// <summary>
        /// Encodes to PNG in memory, reloads it as a GDI+ Bitmap and rescales it to a fixed height
        /// of 2917 px, or to a width of 4912 px if that height would make it wider. A 1.5 ratio
        /// gives 4375x2917, while a ratio of 2 would need 5834 px wide, so it becomes 4912x2456.
        /// Resizing happens inside the using block because a Bitmap built from a stream needs that
        /// stream open while it is used.
        /// </summary>
        private static void SaveImageHiRes(string path, RenderTargetBitmap renderBitmap)
        {
            using (var stream = new MemoryStream())
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(renderBitmap));
                encoder.Save(stream);
                var bmp = new Bitmap(stream);
                // Width and Height are in device-independent units, but both scale by the same dpi
                // factor, so this is the pixel aspect ratio.
                double ar = renderBitmap.Width / renderBitmap.Height;
                var resized = (int)(2917 * ar) <= 4912 ? 
                    ResizeBitmap(bmp, (int)(2917 * ar), 2917) : 
                    ResizeBitmap(bmp,4912, (int)(4912 / ar));
                resized.Save(path);
            }
        }
        /// <summary>
        /// Creates or overwrites the file at path and writes the bitmap unchanged as a single-frame
        /// PNG.
        /// </summary>
        private static void SaveImageDefault(string path, RenderTargetBitmap renderBitmap)
        {
            using (var stream = new FileStream(path, FileMode.Create))
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(renderBitmap));
                encoder.Save(stream);
            }
        }

        /// <summary>
        /// Stretches the whole source onto the new size. Keeping the aspect ratio is the caller's
        /// job.
        /// </summary>
        private static Bitmap ResizeBitmap(Bitmap sourceBMP, int width, int height)
        {
            Bitmap result = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(result))
                g.DrawImage(sourceBMP, 0, 0, width, height);
            return result;
        }
        /// <summary>
        /// Parameterless handlers for the two save commands; they share names with the static
        /// writers but differ in signature.
        /// </summary>
        private void SaveImageDefault()
        {
            SaveImage(false);
        }
        private void SaveImageHiRes()
        {
            SaveImage(true);
        }

        /// <summary>
        /// Asks the user for a file and exports the layout root there at normal or high resolution.
        /// </summary>
        private void SaveImage(bool isHiRes)
        {
            if (_layoutRoot == null)
                return;

            var filename = GraphTitle ?? string.Empty;
            // Characters that are invalid in file or path names are stripped from the title to
            // form the suggested file name; a graph without a title suggests none.
            var invalidChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
            // For example, a title of "Scores: A/B" loses ':' and '/' and suggests "Scores AB".
            filename = invalidChars.Aggregate(filename, (current, c) => current.Replace(c.ToString(CultureInfo.InvariantCulture), ""));

            SaveFileDialog dialog = new SaveFileDialog
            {
                DefaultExt = ".png",
                Filter = LORVAVEX.Common.Properties.Resources.SidebaredGraphControl_SaveImage_Obraz_PNG___png,
                FileName = filename,
            };

            // ShowDialog returns a nullable bool, and only an explicit true, meaning the user
            // confirmed a file, leads to export.
            if (dialog.ShowDialog() == true)
            {
                ExportToPng(dialog.FileName, _layoutRoot, isHiRes);
            }
        }
        /// <summary>
        /// Uses the same size rule and transform detach as ExportToPng, always at 96 dpi, and puts
        /// the bitmap on the clipboard instead of writing a file.
        /// </summary>
        private void CopyToClipboard()
        {
            if (_layoutRoot == null)
                return;
            var tempTransform = (ScaleTransform)_layoutRoot.LayoutTransform;
            _layoutRoot.LayoutTransform = null;
            int widht;
            if (Math.Abs(tempTransform.ScaleX - 0) > 0.00001)
                widht = (int)(_layoutRoot.ActualWidth * tempTransform.ScaleX);
            else
                widht = (int)(_layoutRoot.ActualWidth);

            int height;
            if (Math.Abs(tempTransform.ScaleY - 0) > 0.00001)
                height = (int)(_layoutRoot.ActualHeight * tempTransform.ScaleY);
            else
                height = (int)(_layoutRoot.ActualHeight);

            var renderBitmap = new RenderTargetBitmap(widht, height, 96, 96, PixelFormats.Pbgra32);

            renderBitmap.Render(_layoutRoot);

            Clipboard.SetImage(renderBitmap);
            _layoutRoot.LayoutTransform = tempTransform;
        }
        /// <summary>
        /// The header and markup literals are protocol text and are kept out of localization.
        /// </summary>
        [Localizable(false)]
        private string MakeCFHTMLFormat(string html)
        {
            // The CF_HTML header carries seven placeholders, each 8 characters long, matching the
            // 8-digit values that replace them. The selection fields reuse the fragment
            // placeholders, so the selection equals the fragment.
            var frame =
                            "Version:0.9\nStartHTML:<<<<<<<1\nEndHTML:<<<<<<<2\nStartFragment:<<<<<<<3\nEndFragment:<<<<<<<4\nStartSelection:<<<<<<<3\nEndSelection:<<<<<<<4\n" +
                            "<!DOCTYPE>\n" +
                            "<HTML>\n" +
                            "<HEAD>\n" +
                            "<TITLE> The HTML Clipboard and special characters</TITLE>\n" +
                            "</HEAD>\n" +
                            "<BODY>\n" +
                            "<!--StartFragment -->\n" +
                            html +
                            "\n<!--EndFragment -->\n" +
                            "</BODY>\n" +
                            "</HTML>";
            // Offsets are measured in frame before any replacement. This stays correct because
            // each placeholder and its 8-digit D8 replacement have the same length, so no text
            // after the header moves.
            var builder = new System.Text.StringBuilder();
            builder.Append(frame);
            // The header takes 138 characters and "<!DOCTYPE>\n" takes 11 more, so "<HTML>" starts
            // at index 149 and this offset becomes 00000155, just past that tag.
            builder.Replace("<<<<<<<1", (frame.IndexOf("<HTML>", StringComparison.Ordinal) + "<HTML>".Length).ToString("D8"));
            builder.Replace("<<<<<<<2", frame.IndexOf("</HTML>", StringComparison.Ordinal).ToString("D8"));
            builder.Replace("<<<<<<<3", (frame.IndexOf("<!--StartFragment -->", StringComparison.Ordinal) + "<!--StartFragment -->".Length).ToString("D8"));
            builder.Replace("<<<<<<<4", frame.IndexOf("<!--EndFragment -->", StringComparison.Ordinal).ToString("D8"));
            return builder.ToString();
        }
    }
}
