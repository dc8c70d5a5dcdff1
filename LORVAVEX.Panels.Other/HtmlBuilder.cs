namespace LORVAVEX.Panels.Other
{
	using System.Linq;
	using System.Net;
	using System.Text;

	public class HtmlBuilder : ITableBuilder
	{
		public StringBuilder Content;

		public void Clear()
		{
		}

		public void AddHeader(string[] captions)
		{
			// As in CsvBuilder, each header starts new content.
			this.Content = new StringBuilder();
			this.Content.AppendLine("<tr>" + string.Concat(captions.Select(c => "<th>" + WebUtility.HtmlEncode(c) + "</th>")) + "</tr>");
		}

		public void AddRow(string[] values, string[] descriptions)
		{
			// The first cell gets descriptions[0] as its title, as the screen table gives it a tooltip.
			this.Content.AppendLine("<tr><td title=\"" + WebUtility.HtmlEncode(descriptions[0]) + "\">" +
				string.Join("</td><td>", values.Select(WebUtility.HtmlEncode)) + "</td></tr>");
		}

		public override string ToString()
		{
			return "<html><head><meta charset=\"utf-8\"></head><body><table border=\"1\">" + this.Content + "</table></body></html>";
		}
	}
}
