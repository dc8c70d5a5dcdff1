/*
 * Enums for a parser's lifecycle state and for delimited versus fixed-width fields.
 */
namespace LORVAVEX.Modules.Importer.Readers.GenericParsing
{
	public enum ParserState
	{
		    NoDataSource = 0,
		    Ready = 1,
		    Parsing = 2,
		    Finished = 3,	
	}

	public enum FieldType
	{
		Delimited = 0,
		FixedWidth = 1
	}
}
