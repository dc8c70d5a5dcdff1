using System.Data;
using System.IO;
using System.Windows;
using LORVAVEX.Core.Utils;

namespace LORVAVEX.Common.DynamicGrid
{
	public static class ClipboardHelper
	{
		/// <summary>
		/// Parses the current data on the clipboard, returning a data table.
		/// Returns null if no data is on the clipboard.
		/// </summary>
		public static DataTable ParseClipboardData()
		{
			object data = null;

			var clipboard = Clipboard.GetDataObject();

			if (clipboard == null)
			{
				return null;
			}

			data = clipboard.GetData(DataFormats.CommaSeparatedValue);

			string dataString = data as string;  // When copying from Excel, CommaSeparatedValue uses string

			// When copying data from the DynamicGrid, CommaSeparatedValue uses MemoryStream
			if ((dataString == null) && (data is MemoryStream))
			{
				var dataStream = data as MemoryStream;
				var streamReader = new StreamReader(dataStream);
				dataString = streamReader.ReadToEnd();
			}

			// Neither a string nor a stream was found, which is treated the same as an empty
			// clipboard.
			if (null == dataString)
			{
				return null;
			}

			CsvReader reader = new CsvReader(dataString);
			// The false argument is passed to CsvReader.CreateDataTable; its meaning is defined
			// there.
			return reader.CreateDataTable(false);
		}

		/// <summary>
		/// Indicates how values should be parsed from the clipboard.
		/// </summary>
		public delegate string[] ParseFormat(string value);
	}
}
