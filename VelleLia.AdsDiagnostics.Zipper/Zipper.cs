/*
 * Bundles a device's session log folder, plus the shared Logs folder when it exists, into a zip
 * and asks the user where to save it. The file is written only if the save dialog returns OK;
 * cancelling discards the archive.
 */
using System;
using System.Windows.Forms;
using Ionic.Zip;
using VelleLia.AdsDiagnostics.Language.Properties;
using VelleLia.Common.Configuration.Paths;

namespace VelleLia.AdsDiagnostics.Zipper
{
    public static class Zipper
    {
        public static void CreateErrorReportZip(uint serialNumber)
        {
            // DateTime.Now is formatted by the current culture, so the name can contain separators
            // that are invalid in file names.
            string fileName = string.Format("AdsOnlineErrorReport_{0}_SN{1}", DateTime.Now, serialNumber);
            // Strips colons, spaces and slashes, for example turning "12:30:45" into "123045".
            fileName = fileName.Replace(":", "");
            fileName = fileName.Replace(" ", "");
            fileName = fileName.Replace("/", "");

            using (var zip = new ZipFile())
            {
                zip.AddDirectory(PathSettings.GetSessionFolder(serialNumber, AdsSessionFolder.Log));
                // The Logs folder exists only once something has been logged.
                string logs = PathSettings.GetFolder(AdsFolder.Logs);
                if (System.IO.Directory.Exists(logs))
                    zip.AddItem(logs);

                var saveFileDialog = new SaveFileDialog
                {
                    Filter = "Zip files (*.zip)|*.zip",
                    Title = Resources.SaveErrorReport,
                    DefaultExt = "zip",
                    FileName = fileName + ".zip"
                };

                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    zip.Save(saveFileDialog.FileName);
                }
            }
        }
    }
}
