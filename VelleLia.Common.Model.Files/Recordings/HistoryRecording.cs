/*
 * Marks a recording as history data and adds nothing to Recording.
 */
namespace VelleLia.Common.Model.Files.Recordings {
    public class HistoryRecording : Recording {
    }
}
