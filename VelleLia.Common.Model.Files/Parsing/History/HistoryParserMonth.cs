/*
 * Parses month history files like HistoryParserDay, but never reads the hour-powered heading and
 * always reports it as zero.
 */
using System.IO;

using VelleLia.Common.Model.Files.Recordings;

namespace VelleLia.Common.Model.Files.Parsing.History
{
    public class HistoryParserMonth : HistoryParserDay
    {
        protected override uint ReadHourPoweredHeading(BinaryReader b)
        {
            return 0;
        }
    }
}
