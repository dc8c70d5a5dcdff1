/*
 * Holds the persisted settings of the dispersion graph. Every bindable property of
 * DispersionGraphPanel casts its Data to this Model and reads or writes these values, and the
 * panel rebuilds the chart after each change. Each setter compares the new value with the stored
 * one and raises OnPropertyChanged only when they differ. The data contract serializer stores only
 * the members marked DataMember. Clone and CopyFromRelatedPanel both give the copy its own
 * grouping model. PanelInfo is looked up in the service locator on first read and then cached.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;
using LORVAVEX.Common.StudentGroupingControl;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Workspace;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Common.Graph.DispersionGraph
{
    public partial class DispersionGraphPanel : Graph
    {
        /// <summary>
        /// Persisted state of the panel. Data member names such as Accumulator and
        /// SelectedDataTypeID are part of the stored format and must not change.
        /// </summary>
        [DataContract]
        public class Model : PanelModel, IGraphModel, IRelatablePanelModel
        {
            /// <summary>
            /// Cache for the PanelInfo getter. It is null until the first read and is not a data
            /// member, so a loaded model looks it up again.
            /// </summary>
            private PanelInfo _panelInfo;
            private bool _scale10015Selected;
            /// <summary>
            /// The four axis bound fields and _autoScaleSelected back properties that have no
            /// DataMember attribute. Their values are therefore not stored and are zero or false
            /// after loading.
            /// </summary>
            private double _maxAxisY;
            private string _description;
            /// <summary>
            /// The constructor replaces this null with a new grouping model. Clone,
            /// CopyFromRelatedPanel and the panel's MakeGraph all dereference GroupingModel, so it
            /// must not stay null.
            /// </summary>
            private StudentGroupingControlModel _groupingControlModel = null;
            private string _selectedExamId;
            private bool _resultDispersionSelected;
            private bool _predictedCurveSelected;
            private string _selectedPredictionCurve;
            private string _xAxisLabel;
            private string _yAxisLabel;
            private bool _scaleToMyData;
            private bool _force100AtCenter;
            private bool _autoScaleSelected;
            private double _minAxisY;
            private double _minAxisX;
            private double _maxAxisX;

            /// <summary>
            /// Defaults for a new panel: 100/15 scale, prediction curve on, jitter off, axes
            /// centred on 100.
            /// </summary>
            public Model(StudentGroupingControlModel groupingModel = null)
            {
                Name = Properties.Resources.DispersionGraph;

                // A caller-supplied grouping model is used as is, not cloned, so the caller and
                // this panel share it.
                GroupingModel = groupingModel ?? new StudentGroupingControlModel();
                Description = LORVAVEX.Common.Properties.Resources.GraphDescription;
                // The getter ignores the stored field unless Level is GIM. Setting true here
                // therefore changes the reported scale only for GIM panels.
                this.Scale10015Selected = true;
                this.ResultDispersionSelected = false;
                this.PredictedCurveSelected = true;
                this.Force100AtCenter = true;
            }

            /// <summary>
            /// Copies grouping, level, exam and scale from another graph panel; the grouping is
            /// cloned so the two panels do not share it. Other kinds of panel are ignored.
            /// </summary>
            public void CopyFromRelatedPanel(PanelModel related, SchoolType schoolType)
            {
                if (related is IGraphModel)
                {
                    // Calls Clone on the related panel's GroupingModel, so that model must be
                    // non-null.
                    GroupingModel = ((IGraphModel)related).GroupingModel.Clone();
                    this.Level = related.Level;
                    this.SelectedExamID = ((IGraphModel)related).SelectedExamID;
                    // This reads the related panel's getter, not its stored field. A non-GIM
                    // source therefore always passes true, whatever it had stored.
                    this.Scale10015Selected = ((IGraphModel)related).Scale10015Selected;
                }
            }

            public double MaxAxisY
            {
                get { return _maxAxisY; }
                set
                {
                    // A NaN never equals itself under ==, so assigning NaN raises the change
                    // notification on every assignment.
                    if (_maxAxisY == value) return;
                    _maxAxisY = value;
                    OnPropertyChanged("MaxAxisY");
                }
            }

            public override PanelInfo PanelInfo
            {
                get
                {
                    if (_panelInfo != null) return _panelInfo;

                    // Because this flag is a constant local, only the Level test in the predicate
                    // below decides the match.
                    bool filterSp = true;
                    // Resolved once and cached. Single throws unless exactly one registered non-SP
                    // panel info has this context type.
                    _panelInfo =
                        ServiceLocator.Current.GetAllInstances<IPanelProvider>().SelectMany(pp => pp.PanelInfos).Single(
                            pi =>
                            {
                                if (pi.ContextType == typeof(Model))
                                {
                                    // Always true here, so SP entries for this model are never
                                    // matched.
                                    if (filterSp)
                                        return pi.Level != Exam.ExamLevel.Sp;
                                    return true;
                                }
                                return false;
                            });

                    return _panelInfo;
                }
            }

            public override object Clone()
            {
                // MemberwiseClone shares every other reference field, including a cached
                // PanelInfo.
                var clone = (Model) this.MemberwiseClone();
                // Assigning through the property raises GroupingModel's change notification on the
                // clone.
                clone.GroupingModel = GroupingModel.Clone();
                return clone;
            }

            [DataMember]
            public string Description
            {
                get { return _description; }
                set
                {
                    // string.Equals with two strings is an ordinal, case-sensitive comparison. Two
                    // nulls count as equal, so setting null over null raises nothing.
                    if (string.Equals(_description, value)) return;
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }

            /// <summary>
            /// Under this stored name the grouping control model is serialized as a nested data
            /// contract.
            /// </summary>
            [DataMember(Name = "Accumulator")]
            public StudentGroupingControlModel GroupingModel
            {
                get { return _groupingControlModel; }
                set
                {
                    if (ReferenceEquals(_groupingControlModel, value)) return;
                    _groupingControlModel = value;
                    OnPropertyChanged("GroupingModel");
                }
            }

            /// <summary>
            /// Holds the ID of the selected exit exam. The panel's GetExit10015Model builds its GIM
            /// registry key from SelectedExam.ID, for example "gim." + ID + ".100/15." + year.
            /// </summary>
            [DataMember(Name = "SelectedDataTypeID")]
            public string SelectedExamID
            {
                get { return _selectedExamId; }
                set
                {
                    if (string.Equals(_selectedExamId, value)) return;
                    _selectedExamId = value;
                    OnPropertyChanged("SelectedExamID");
                }
            }

            /// <summary>
            /// The serializer reads this value through the getter. A non-GIM model is therefore
            /// saved with true even if the stored field is false.
            /// </summary>
            [DataMember]
            public bool Scale10015Selected
            {
                get
                {
                    // Levels other than GIM always report the 100/15 scale, whatever was stored.
                    if (Level != Exam.ExamLevel.Gim) return true;
                    return _scale10015Selected;
                }
                set
                {
                    if (_scale10015Selected == value) return;
                    _scale10015Selected = value;
                    OnPropertyChanged("Scale10015Selected");
                }
            }

            [DataMember]
            public bool ResultDispersionSelected
            {
                get { return _resultDispersionSelected; }
                set
                {
                    if (_resultDispersionSelected == value) return;
                    _resultDispersionSelected = value;
                    OnPropertyChanged("ResultDispersionSelected");
                }
            }

            [DataMember]
            public bool PredictedCurveSelected
            {
                get { return _predictedCurveSelected; }
                set
                {
                    if (_predictedCurveSelected == value) return;
                    _predictedCurveSelected = value;
                    OnPropertyChanged("PredictedCurveSelected");
                }
            }

            /// <summary>
            /// Stores only the curve's display name, not its PredictionCurveType. The panel
            /// constructor looks this name up among its curve entries. A null or unknown name
            /// selects the first entry, and the panel writes the chosen name back here on the next
            /// change.
            /// </summary>
            [DataMember]
            public string SelectedPredictionCurve
            {
                get { return _selectedPredictionCurve; }
                set
                {
                    if (string.Equals(_selectedPredictionCurve, value)) return;
                    _selectedPredictionCurve = value;
                    OnPropertyChanged("SelectedPredictionCurve");
                }
            }

            /// <summary>
            /// The panel's UpdateLabels rebuilds the axis label text from resources and exam short
            /// names on every render.
            /// </summary>
            [DataMember]
            public string XAxisLabel
            {
                get { return _xAxisLabel; }
                set
                {
                    if (string.Equals(_xAxisLabel, value)) return;
                    _xAxisLabel = value;
                    OnPropertyChanged("XAxisLabel");
                }
            }

            [DataMember]
            public string YAxisLabel
            {
                get { return _yAxisLabel; }
                set
                {
                    if (string.Equals(_yAxisLabel, value)) return;
                    _yAxisLabel = value;
                    OnPropertyChanged("YAxisLabel");
                }
            }

            /// <summary>
            /// Not required, so data stored without these fields still loads, with the values left
            /// at false.
            /// </summary>
            [DataMember(IsRequired = false)]
            public bool ScaleToMyData
            {
                get { return _scaleToMyData; }
                set
                {
                    if (_scaleToMyData == value) return;
                    _scaleToMyData = value;
                    OnPropertyChanged("ScaleToMyData");
                }
            }

            [DataMember(IsRequired = false)]
            public bool Force100AtCenter
            {
                get { return _force100AtCenter; }
                set
                {
                    if (_force100AtCenter == value) return;
                    _force100AtCenter = value;
                    OnPropertyChanged("Force100AtCenter");
                }
            }

            /// <summary>
            /// Not a data member, so it is false after loading whatever was set before saving.
            /// </summary>
            public bool AutoScaleSelected
            {
                get { return _autoScaleSelected; }
                set
                {
                    if (_autoScaleSelected == value) return;
                    _autoScaleSelected = value;
                    OnPropertyChanged("AutoScaleSelected");
                }
            }

            /// <summary>
            /// MinAxisY, MinAxisX and MaxAxisX, like MaxAxisY, are kept in memory only. The panel's
            /// InferGraphMetadata writes the chart axes directly and does not read these values.
            /// </summary>
            public double MinAxisY
            {
                get { return _minAxisY; }
                set
                {
                    if (_minAxisY == value) return;
                    _minAxisY = value;
                    OnPropertyChanged("MinAxisY");
                }
            }

            public double MinAxisX
            {
                get { return _minAxisX; }
                set
                {
                    if (_minAxisX == value) return;
                    _minAxisX = value;
                    OnPropertyChanged("MinAxisX");
                }
            }

            public double MaxAxisX
            {
                get { return _maxAxisX; }
                set
                {
                    if (_maxAxisX == value) return;
                    _maxAxisX = value;
                    OnPropertyChanged("MaxAxisX");
                }
            }


            /// <summary>
            /// Builds a new Uri from two resource strings on every read. The Uri constructor throws
            /// UriFormatException if their concatenation is not a valid absolute URI.
            /// </summary>
            public Uri HelpUri
            {
                get { return new Uri(LORVAVEX.Common.Properties.Resources.UrlAddress + LORVAVEX.Common.Properties.Resources.UrlWykresRozrzutu); }
            }

            #region Explicit IGraphModel interface member implementation

            /// <summary>
            /// These explicit interface members forward to the inherited PanelModel members. Code
            /// that uses the model through IGraphModel therefore reads and writes the same values
            /// as the base class.
            /// </summary>
            string IGraphModel.ShortDescription
            {
                get { return base.ShortDescription; }
                set { base.ShortDescription = value; }
            }

            string IGraphModel.TreeLevelIconPath
            {
                get { return base.TreeLevelIconPath; }
                set { base.TreeLevelIconPath = value; }
            }

            bool IGraphModel.TreeLevelIconVisibility
            {
                get { return base.TreeLevelIconVisibility; }
                set { base.TreeLevelIconVisibility = value; }
            }

            string IGraphModel.TempBitmapInString
            {
                get { return base.TempBitmapInString; }
                set { base.TempBitmapInString = value; }
            }

            BitmapImage IGraphModel.TempBitmap
            {
                get { return base.TempBitmap; }
                set { base.TempBitmap = value; }
            }

            #endregion
        }
    }
}
