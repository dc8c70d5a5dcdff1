/*
 * Supplies, through a MEF export as an IPanelProvider, a fixed catalogue of seven graph panels in
 * the table-and-graph category. Each PanelInfo pairs localized name and description resources with
 * icon and screenshot paths built from one resource folder. It also holds two factories:
 * CreateContext builds an empty panel model, and CreateControl wraps a given model in its panel
 * and returns that panel's View. ContextType names the model type for each entry. The list is
 * built once in a static initializer and shared by every instance of the provider.
 */
using System.Collections.Generic;
using System.ComponentModel;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Workspace;
using System.ComponentModel.Composition;
using LORVAVEX.Common.Graph.DispersionGraph;
using LORVAVEX.Common.Graph.ConfidenceIntervalGraph;
using LORVAVEX.Common.Graph.Stacked10015Graph;
using LORVAVEX.Common.Graph.ResidualDistributionGraph;
using LORVAVEX.Modules.Gimnazjum.Common.Properties;
using LORVAVEX.Common.Graph.ResultDistributionGraph;
using LORVAVEX.Common.Graph.SimpleResultDistributionGraph;

namespace LORVAVEX.Modules.Gimnazjum.Common
{
	/// <summary>
	/// The Export attribute lets MEF discover this class as an IPanelProvider without an explicit
	/// registration.
	/// </summary>
	[Export(typeof(IPanelProvider))]
	public class GraphInfos : IPanelProvider
	{
		/// <summary>
		/// Marked not localizable so it is not treated as translatable text; it is a component
		/// resource path prefix in WPF pack URI form, to which each entry appends its own Icons or
		/// Screens file name.
		/// </summary>
		[Localizable(false)]
		private static readonly string ResourceDir = "/LORVAVEX.Modules.Gimnazjum.Common;Component/Resources/";

		/// <summary>
		/// All seven entries set Level to Exam.ExamLevel.Undefined, both on the info and on the
		/// model they create, and all use Category.TableAndGraph. The third entry reuses
		/// ConfidenceIntervalGraphPanel, passing true as the model's second constructor argument
		/// and setting Tag to "average". Two entries therefore share the same ContextType and
		/// differ only by that flag and tag.
		/// </summary>
		public static readonly List<PanelInfo> PanelInfoList = new List<PanelInfo>
		{
			new PanelInfo
			{
				// In every entry ContextType is the same type its CreateContext lambda builds, so
				// keep the two matching when editing an entry.
				Description = Resources.DispertionGraphInfo,
				Name = Resources.DispersionGraph,
				IconSource = ResourceDir + "Icons/c6.png",
				TreeIconSource = ResourceDir + "Icons/c6i.png",
				ScreenImageSource = ResourceDir + "Screens/wykres rozrzutu.png",
				CreateContext = () => new DispersionGraphPanel.Model(null) { Level = Exam.ExamLevel.Undefined },
				CreateControl = m => new DispersionGraphPanel(m).View,
				ContextType = typeof(DispersionGraphPanel.Model),
				Level = Exam.ExamLevel.Undefined,
				Category = Category.TableAndGraph,
			},
			new PanelInfo
			{
				Description = Resources.ConfidenceIntervalGraphInfo,
				Name = Resources.ConfidenceIntervalGraph,
				IconSource = ResourceDir + "Icons/c3.png",
				TreeIconSource = ResourceDir + "Icons/c3i.png",
				ScreenImageSource = ResourceDir + "Screens/wykres przedzialow ufnosci.png",
				CreateContext = () => new ConfidenceIntervalGraphPanel.Model(null) { Level = Exam.ExamLevel.Undefined },
				CreateControl = m => new ConfidenceIntervalGraphPanel(m).View,
				ContextType = typeof(ConfidenceIntervalGraphPanel.Model),
				Level = Exam.ExamLevel.Undefined,
				Category = Category.TableAndGraph,
			},
			new PanelInfo
			{
				Description = Resources.GimGraphInfos_PanelInfoList_Opis_średnich_wyników,
				Name = Resources.AverageGraph,
				IconSource = ResourceDir + "Icons/c3a.png",
				TreeIconSource = ResourceDir + "Icons/c3ai.png",
				ScreenImageSource = ResourceDir + "Screens/srednie wyniki.png",
				CreateContext = () => new ConfidenceIntervalGraphPanel.Model(null, true) { Level = Exam.ExamLevel.Undefined },
				CreateControl = m => new ConfidenceIntervalGraphPanel(m).View,
				ContextType = typeof(ConfidenceIntervalGraphPanel.Model),
				Level = Exam.ExamLevel.Undefined,
				Tag = "average",
				Category = Category.TableAndGraph,
			},
			new PanelInfo
			{
				Description = Resources.Stacked10015GraphInfo,
				Name = Resources.Stacked10015GraphName,
				IconSource = ResourceDir + "Icons/c1.png",
				TreeIconSource = ResourceDir + "Icons/c1i.png",
				ScreenImageSource = ResourceDir + "Screens/wykres potencjalow.png",
				CreateContext = () => new Stacked10015GraphPanel.Model { Level = Exam.ExamLevel.Undefined },
				CreateControl = m => new Stacked10015GraphPanel(m).View,
				ContextType = typeof(Stacked10015GraphPanel.Model),
				Level = Exam.ExamLevel.Undefined,
				Category = Category.TableAndGraph,
			},
			new PanelInfo
			{
				Description = Resources.ResidualDistributionGraphInfo,
				Name = Resources.ResidualDistributionGraphName,
				IconSource = ResourceDir + "Icons/c4.png",
				TreeIconSource = ResourceDir + "Icons/c4i.png",
				ScreenImageSource = ResourceDir + "Screens/rozklad reszt.png",
				CreateContext = () => new ResidualDistributionGraphPanel.Model { Level = Exam.ExamLevel.Undefined },
				CreateControl = m => new ResidualDistributionGraphPanel(m).View,
				ContextType = typeof(ResidualDistributionGraphPanel.Model),
				Level = Exam.ExamLevel.Undefined,
				Category = Category.TableAndGraph,
			},
			new PanelInfo
			{
				Description = Resources.ResultDistributionGraphInfo,
				Name = Resources.ResultDistributionGraphName,
				IconSource = ResourceDir + "Icons/c4a.png",
				TreeIconSource = ResourceDir + "Icons/c4bi.png",
				ScreenImageSource = ResourceDir + "Screens/rozklad wynikow.png",
				ContextType = typeof(ResultDistributionGraphPanel.Model),
				CreateContext = () => new ResultDistributionGraphPanel.Model { Level = Exam.ExamLevel.Undefined },
				CreateControl = m => new ResultDistributionGraphPanel(m).View,
				Level = Exam.ExamLevel.Undefined,
				Category = Category.TableAndGraph,
			},
			new PanelInfo
			{
				Description = Resources.SimpleResultDistributionGraphInfo,
				Name = Resources.SimpleResultDistributionGraphName,
				IconSource = ResourceDir + "Icons/c4b.png",
				TreeIconSource = ResourceDir + "Icons/c4ci.png",
				ScreenImageSource = ResourceDir + "Screens/rozklad wynikow2.png",
				ContextType = typeof(SimpleResultDistributionGraphPanel.Model),
				CreateContext = () => new SimpleResultDistributionGraphPanel.Model { Level = Exam.ExamLevel.Undefined },
				CreateControl = m => new SimpleResultDistributionGraphPanel(m).View,
				Level = Exam.ExamLevel.Undefined,
				Category = Category.TableAndGraph,
			},
		};

		/// <summary>
		/// Returns the shared static list itself, not a copy, so every instance of this provider
		/// exposes the same PanelInfo objects.
		/// </summary>
		public IEnumerable<PanelInfo> PanelInfos
		{
			get { return PanelInfoList; }
		}
	}
}
