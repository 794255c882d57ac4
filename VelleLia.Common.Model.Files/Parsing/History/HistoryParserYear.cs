/*
 * Reads the year layout, reusing the day readers but moving the hour-powered value from the header
 * into each record, as a 32-bit field after the timestamp.
 */
using VelleLia.Common.Model.Files.Recordings.Data;
using System.IO;

namespace VelleLia.Common.Model.Files.Parsing.History {
    public class HistoryParserYear : HistoryParserDay {
        protected override uint ReadHourPoweredHeading(BinaryReader b) {
            return 0;
        }

        protected override uint ReadHourPoweredSample(BinaryReader b) {
            return b.ReadUInt32();
        }

        /// <summary>
        /// The stored count is read and ignored; the loop is capped at 10000, and a shorter file
        /// stops at the end-of-stream exception that Parse catches.
        /// </summary>
        protected override uint ReadNoOfSamples(BinaryReader b) { b.ReadUInt16(); return 10000; }

        protected override void ReadEmptySample(BinaryReader b) {
            b.ReadUInt32();
            b.ReadInt16();
            b.ReadInt16();
            b.ReadInt16();
            b.ReadInt16();
            b.ReadInt16();
            b.ReadUInt16();
            b.ReadUInt16();
            b.ReadUInt16();
            b.ReadUInt32();
            b.ReadUInt32();
            b.ReadUInt32();
            b.ReadUInt16();
            b.ReadUInt16();
            b.ReadUInt16();
            b.ReadUInt16();
        }
    }
}
