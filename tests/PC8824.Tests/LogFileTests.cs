/*
 * Writes four files into a fresh temp folder, lists them by suffix, deletes by suffix and checks
 * both results. The folder is removed afterwards even if an assertion fails.
 */
using System;
using System.IO;
using System.Linq;
using PC8824.Utils;
using Xunit;

namespace PC8824.Tests
{
    public class LogFileTests
    {
        [Fact]
        public void ListsAndDeletesLogFilesBySuffix()
        {
            string folder = Path.Combine(Path.GetTempPath(), "pc8824-logs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                foreach (string name in new[] { "logfile.log", "logfile.log.1", "logfile.log.2", "notes.txt" })
                {
                    File.WriteAllText(Path.Combine(folder, name), name);
                }

                // ".txt" and ".1" pick notes.txt and logfile.log.1; logfile.log and logfile.log.2
                // end with neither.
                string[] listed = FileOperatorUtils.GetFilesWithSuffix(folder, new[] { ".txt", ".1" });
                // The suffix "2" has no dot and still removes only logfile.log.2.
                FileOperatorUtils.DeleteFilesWithSuffix(folder, "2");

                // Names are sorted so the check doesn't depend on the order in which the file
                // system lists them.
                Assert.Equal(new[] { "logfile.log.1", "notes.txt" }, listed.Select(Path.GetFileName).OrderBy(n => n));
                Assert.Equal(new[] { "logfile.log", "logfile.log.1", "notes.txt" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
