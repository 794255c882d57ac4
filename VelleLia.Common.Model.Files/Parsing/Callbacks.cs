/*
 * Declares a generic delegate taking one result value of type T.
 */
namespace VelleLia.Common.Model.Files.Parsing
{
	public delegate void FileParserCallback<T>(T result);
}
