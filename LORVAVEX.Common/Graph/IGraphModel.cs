/*
 * Contract for a graph model. It covers value ranges on both axes, scale-mode flags, long and
 * short descriptions, a student-grouping model, a selected exam ID, tree-level icon data and a
 * temporary bitmap kept both as an image and as a string.
 */
using System;
using System.Windows.Media.Imaging;
using LORVAVEX.Common.StudentGroupingControl;
using LORVAVEX.Core.Models;

namespace LORVAVEX.Common.Graph
{
    public interface IGraphModel
    {
        bool AutoScaleSelected { get; set; }
        string Description { get; set; }
        StudentGroupingControlModel GroupingModel { get; set; }
        double MinAxisY { get; set; }
        double MaxAxisY { get; set; }
        /// <summary>
        /// PanelInfo and HelpUri have no setters, so callers can't replace them through this
        /// interface.
        /// </summary>
        PanelInfo PanelInfo { get; }
        string SelectedExamID { get; set; }
        bool Scale10015Selected { get; set; }
        string ShortDescription { get; set; }
        string TreeLevelIconPath { get; set; }
        bool TreeLevelIconVisibility { get; set; }
        double MinAxisX { get; set; }
        double MaxAxisX { get; set; }
        Uri HelpUri { get; }
        string TempBitmapInString { get; set; }
        BitmapImage TempBitmap { get; set; }
    }
}
