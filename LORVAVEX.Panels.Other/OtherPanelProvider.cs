/*
 * Publishes a fixed, static list of two panel descriptions, a table panel and a prediction-curve
 * panel, through the IPanelProvider contract. Each PanelInfo carries display text from resource
 * classes, component image URIs and two factory delegates. CreateContext builds a new model, and
 * CreateControl takes a model and returns the View of a panel constructed around it. The instance
 * property only hands back the shared static list, so every provider instance yields the same
 * PanelInfo objects.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Workspace;
using LORVAVEX.Panels.Other.Properties;


#endregion

namespace LORVAVEX.Panels.Other
{
    /// <summary>
    /// The MEF Export attribute registers this class under the IPanelProvider contract, so a
    /// composition container that imports that contract can find and create it without a direct
    /// reference to this assembly.
    /// </summary>
    [Export(typeof (IPanelProvider))]
    public class OtherPanelProvider : IPanelProvider
    {
        #region IPanelProvider Members

        /// <summary>
        /// Returns the static PanelInfoList itself rather than building a new list per call or per
        /// instance. Any change made to one of these PanelInfo objects is therefore seen through
        /// every provider instance.
        /// </summary>
        public IEnumerable<PanelInfo> PanelInfos
        {
            get
            {
                return PanelInfoList;
            }
        }

        #endregion

        /// <summary>
        /// An empty public parameterless constructor, which lets MEF create the exported instance;
        /// all state lives in the static field, so there is nothing to set up here.
        /// </summary>
        public OtherPanelProvider()
        {
        }

        /// <summary>
        /// Static readonly, so the list is built once when the type is first used, and the field
        /// itself cannot be reassigned. In each entry, ContextType must name the same type that
        /// CreateContext returns, TablePanel.Model or PredictionCurvePanel.Model, because
        /// CreateControl is given a model of that kind. Both entries use Category.Comparison. The
        /// second entry takes both its Name and its Description from this assembly's Resources, and
        /// it sets no TreeIconSource, unlike the first entry.
        /// </summary>
        public static readonly IEnumerable<PanelInfo> PanelInfoList = new List<PanelInfo>
                                                                          {
                                                                              new PanelInfo
                                                                                  {
                                                                                      // Description comes from this assembly's resources
                                                                                      // but Name comes from the common resources, so
                                                                                      // renaming a key means editing the matching
                                                                                      // assembly. Image paths are component resource URIs
                                                                                      // and must match files built into the
                                                                                      // LORVAVEX.Panels.Other assembly.
                                                                                      Description =
                                                                                          Resources.
                                                                                          OtherPanelProvider_PanelInfoList_tabela_opis,
                                                                                      Name = 
                                                                                          LORVAVEX.Common.Properties.
                                                                                              Resources.
                                                                                              OtherPanelProvider_PanelInfoList_Tabela_wskaźników,
                                                                                      IconSource =
                                                                                          "/LORVAVEX.Panels.Other;Component/icon.png",
                                                                                      TreeIconSource =
                                                                                          "/LORVAVEX.Panels.Other;Component/icon.png",
                                                                                      ScreenImageSource =
                                                                                          "/LORVAVEX.Panels.Other;Component/screen.png",
                                                                                      CreateContext =
                                                                                          () => new TablePanel.Model(),
                                                                                      CreateControl =
                                                                                          m => new TablePanel(m).View,
                                                                                      ContextType =
                                                                                          typeof (TablePanel.Model),
                                                                                      Category = Category.Comparison
                                                                                  },
                                                                              new PanelInfo
                                                                                  {
                                                                                      Description =
                                                                                          Resources.
                                                                                          OtherPanelProvider_PanelInfoList_Opis_krzywych_przewidywanego_wyniku,
                                                                                      Name = Resources.
                                                                                      OtherPanelProvider_PanelInfoList_,
                                                                                      IconSource =
                                                                                          "/LORVAVEX.Panels.Other;Component/icon_curves.png",
                                                                                      ScreenImageSource =
                                                                                          "/LORVAVEX.Panels.Other;Component/screen_curves.png",
                                                                                      CreateContext =
                                                                                          () =>
                                                                                          new PredictionCurvePanel.
                                                                                              Model(),
                                                                                      CreateControl =
                                                                                          m => new
                                                                                              PredictionCurvePanel(m).
                                                                                              View,
                                                                                      ContextType =
                                                                                          typeof (
                                                                                          PredictionCurvePanel.Model),
                                                                                      Category = Category.Comparison
                                                                                  }
                                                                          };
    }
}
