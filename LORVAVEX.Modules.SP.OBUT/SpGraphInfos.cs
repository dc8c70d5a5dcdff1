/*
 * Exports through MEF a fixed catalogue of seven panel descriptors for the SP exam level. Each
 * PanelInfo pairs a model type with two factories. CreateContext builds a fresh model with Level
 * set to Sp, and CreateControl takes such a model and returns its panel's View, so a model has to
 * exist before its control. Five entries fall under Graphs and two under Analyzes, and every image
 * path is built on ResourceDir.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using LORVAVEX.Common.Graph;
using LORVAVEX.Common.Graph.ConfidenceIntervalGraph;
using LORVAVEX.Common.Graph.DispersionGraph;
using LORVAVEX.Common.Graph.ResidualDistributionGraph;
using LORVAVEX.Common.Graph.ResultDistributionGraph;
using LORVAVEX.Common.Graph.SimpleResultDistributionGraph;
using LORVAVEX.Common.Graph.Stacked10015Graph;
using LORVAVEX.Common.StudentGroupingControl;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Workspace;
using ExamLevel = LORVAVEX.Core.Models.Exam.ExamLevel;

namespace LORVAVEX.Modules.SP.OBUT
{
    /// <summary>
    /// MEF finds this class by its IPanelProvider export and creates it through the implicit
    /// parameterless constructor.
    /// </summary>
    [Export(typeof(IPanelProvider))]
    public class SpGraphInfos : IPanelProvider
    {
        /// <summary>
        /// This is a WPF pack-style relative path into this assembly's Resources folder, so
        /// "Icons/c4asp.png" becomes
        /// "/LORVAVEX.Modules.SP.OBUT;Component/Resources/Icons/c4asp.png". Static initializers run
        /// in declaration order, so this field must stay above PanelInfoList. If it were moved
        /// below, it would still be null while the list is built, and every path would lose its
        /// prefix. Localizable(false) keeps the string out of translation.
        /// </summary>
        [Localizable(false)]
        private static readonly string ResourceDir = "/LORVAVEX.Modules.SP.OBUT;Component/Resources/";

        /// <summary>
        /// The list is built once and shared, and the same instance is handed to every caller, so
        /// adding or removing entries changes the catalogue for all of them. The
        /// confidence-interval entry and the average entry both use ConfidenceIntervalGraphPanel.
        /// They differ only in the model's second constructor argument (false or true) and in the
        /// "average" Tag. The dispersion entry casts null to StudentGroupingControlModel to choose
        /// that constructor overload.
        /// </summary>
        public static readonly List<PanelInfo> PanelInfoList = new List<PanelInfo>
        { 
            new PanelInfo
                {
                    // Description and Name are read from the resource file once, when the list is
                    // first built, so they follow the UI culture in effect at that moment.
                    // ContextType names the same model type that CreateContext builds, and
                    // CreateControl receives that model.
                    Description = Properties.Resources.ResultDistributionGraphInfo,
                    Name = Properties.Resources.ResultDistributionGraphName,
                    IconSource = ResourceDir + "Icons/c4asp.png",
                    TreeIconSource = ResourceDir + "Icons/c4bisp.png",
                    ScreenImageSource = ResourceDir + "Screens/rozklad wynikow.png",
                    ContextType = typeof(ResultDistributionGraphPanel.Model),
                    CreateContext = () => new ResultDistributionGraphPanel.Model { Level = ExamLevel.Sp },
                    CreateControl = m => new ResultDistributionGraphPanel(m).View,
                    Level = ExamLevel.Sp,
                    Category = Category.Graphs
                },
            new PanelInfo
                {
                    Description = Properties.Resources.ConfidenceIntervalGraphInfo,
                    Name = Properties.Resources.ConfidenceIntervalGraph,
                    IconSource = ResourceDir + "Icons/c3sp.png",
                    TreeIconSource = ResourceDir + "Icons/c3isp.png",
                    ScreenImageSource = ResourceDir + 
                                        "Screens/wykres przedzialow ufnosci.png",
                    CreateContext = () => new ConfidenceIntervalGraphPanel.Model(null, false) 
                        { Level = ExamLevel.Sp },
                    CreateControl = m => new ConfidenceIntervalGraphPanel(m).View,
                    ContextType = typeof(ConfidenceIntervalGraphPanel.Model),
                    Level = ExamLevel.Sp,
                    Category = Category.Graphs
                },
            new PanelInfo
                {
                    Description = Properties.Resources.MatGraphInfos_PanelInfoList_Opis_średnich_wyników,
                    Name = Properties.Resources.AverageGraph,
                    IconSource = ResourceDir + "Icons/c3asp.png",
                    TreeIconSource = ResourceDir + "Icons/c3aisp.png",
                    ScreenImageSource = ResourceDir + "Screens/srednie wyniki.png",
                    CreateContext = () => new ConfidenceIntervalGraphPanel.Model(null, true) 
                        { Level = ExamLevel.Sp },
                    CreateControl = m => new ConfidenceIntervalGraphPanel(m).View,
                    ContextType = typeof(ConfidenceIntervalGraphPanel.Model),
                    Level = ExamLevel.Sp,
                    Category = Category.Graphs,
                    Tag = "average"
                },
            new PanelInfo
                {
                    Description = Properties.Resources.SimpleResultDistributionGraphInfo,
                    Name = Properties.Resources.SimpleResultDistributionGraphName,
                    IconSource = ResourceDir + "Icons/c4bsp.png",
                    TreeIconSource = ResourceDir + "Icons/c4cisp.png",
                    ScreenImageSource = ResourceDir + "Screens/rozklad wynikow2.png",
                    ContextType = typeof(SimpleResultDistributionGraphPanel.Model),
                    CreateContext = () => new SimpleResultDistributionGraphPanel.Model
                        { Level = ExamLevel.Sp },
                    CreateControl = m => new SimpleResultDistributionGraphPanel(m).View,
                    Level = ExamLevel.Sp,
                    Category = Category.Graphs
                },
            new PanelInfo
                {
                    Description = Properties.Resources.Stacked10015GraphInfo,
                    Name = Properties.Resources.Stacked10015GraphName,
                    IconSource = ResourceDir + "Icons/c1sp.png",
                    TreeIconSource = ResourceDir + "Icons/c1isp.png",
                    ScreenImageSource = ResourceDir + "Screens/wykres potencjalow.png",
                    CreateContext = () => new Stacked10015GraphPanel.Model 
                        { Level = ExamLevel.Sp },
                    CreateControl = m => new Stacked10015GraphPanel(m).View,
                    ContextType = typeof(Stacked10015GraphPanel.Model),
                    Level = ExamLevel.Sp,
                    Category = Category.Graphs
                    
                },
            new PanelInfo
                {
                    Description = Properties.Resources.DispersionGraphInfo,
                    Name = Properties.Resources.DispersionGraph,
                    IconSource = ResourceDir + "Icons/c6sp.png",
                    TreeIconSource = ResourceDir + "Icons/c6isp.png",
                    ScreenImageSource = ResourceDir + "Screens/wykres rozrzutu.png",
                    CreateContext = () => new DispersionGraphPanel.Model((StudentGroupingControlModel)null) 
                        { Level = ExamLevel.Sp },
                    CreateControl = m => new DispersionGraphPanel(m).View,
                    ContextType = typeof(DispersionGraphPanel.Model),
                    Level = ExamLevel.Sp,
                    Category = Category.Analyzes
                },
            new PanelInfo
                {
                    Description = Properties.Resources.ResidualDistributionGraphInfo,
                    Name = Properties.Resources.ResidualDistributionGraphName,
                    IconSource = ResourceDir + "Icons/c4sp.png",
                    TreeIconSource = ResourceDir + "Icons/c4isp.png",
                    ScreenImageSource = ResourceDir + "Screens/rozklad reszt.png",
                    CreateContext = () => new ResidualDistributionGraphPanel.Model 
                        { Level = ExamLevel.Sp },
                    CreateControl = m => new ResidualDistributionGraphPanel(m).View,
                    ContextType = typeof(ResidualDistributionGraphPanel.Model),
                    Level = ExamLevel.Sp,
                    Category = Category.Analyzes
                }
        };

        /// <summary>
        /// Returns the static list itself rather than a copy, so every provider instance exposes
        /// the same seven entries in the same order.
        /// </summary>
        public IEnumerable<PanelInfo> PanelInfos
        {
            get { return PanelInfoList; }
        }
    }
}
