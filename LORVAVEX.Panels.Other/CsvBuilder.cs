/*
 * Builds semicolon-separated text, writing the header and each row as one line of values joined by
 * semicolons.
 */
namespace LORVAVEX.Panels.Other
{
	using System.Text;

	public class CsvBuilder : ITableBuilder
	{
		public StringBuilder Content;

		public void Clear()
		{
		}

		public void AddHeader(string[] captions)
		{
			// A new buffer starts here, so AddHeader must run before AddRow or ToString.
			this.Content = new StringBuilder();
			this.Content.AppendLine(string.Join(";", captions));
		}

		public void AddRow(string[] values, string[] descriptions)
		{
			this.Content.AppendLine(string.Join(";", values));
		}

		public override string ToString()
		{
			return this.Content.ToString();
		}
	}
}
