/*
 * Fills the view's render table with one header row and data rows. Clear empties its columns and
 * row groups, so AddHeader's groups land at indexes 0 and 1 and AddRow then appends to group 1.
 */
namespace LORVAVEX.Panels.Other
{
	using System;
	using System.Linq;
	using System.Windows;
	using System.Windows.Documents;

	public class FlowDocumentTableBuilder : ITableBuilder
	{
		private Table _table;
		private TablePanelView _view;

		public FlowDocumentTableBuilder(TablePanelView view)
		{
			this._table = view.renderTable;
			this._view = view;
		}

		public void Clear()
		{
			this._table.Columns.Clear();
			this._table.RowGroups.Clear();
		}

		public void AddHeader(string[] captions)
		{
			for (var i = 0; i < captions.Count(); i++)
			{
				this._table.Columns.Add(new TableColumn());
			}

			this._table.RowGroups.Add(new TableRowGroup());
			// Group 0 holds the header and group 1 receives every AddRow row; the third group
			// added below stays empty.
			this._table.RowGroups.Add(new TableRowGroup());

			this._table.RowGroups[0].Rows.Add(new TableRow());

			TableRow rowHeader = this._table.RowGroups[0].Rows[0];
			for (int j = 0; j < captions.Count(); j++)
			{
				rowHeader.Cells.Add(new TableCell(new Paragraph(new Run(captions[j]))) { Style = this._view.Resources["HeaderCell"] as Style });
			}

			this._table.RowGroups.Add(new TableRowGroup());
		}

		public void AddRow(String[] values, string[] descriptions)
		{
			TableRowGroup rg = this._table.RowGroups[1];
			TableRow row = new TableRow();

			// Only the first cell gets a tooltip, so descriptions needs at least one element.
			row.Cells.Add(new TableCell(new Paragraph(new Run(values[0]))) { ToolTip = descriptions[0] });

			for (Int32 j = 1; j < values.Count(); j++)
			{
				row.Cells.Add(new TableCell(new Paragraph(new Run(values[j]))));
			}

			rg.Rows.Add(row);
		}
	}
}
