/*
 * Contract for parsers that turn one file into a Recording.
 */
using System.IO;

using VelleLia.Common.Model.Files.Recordings;

namespace VelleLia.Common.Model.Files.Parsing
{
	internal interface IParser
	{
		Recording Parse(FileInfo file);
	}
}
