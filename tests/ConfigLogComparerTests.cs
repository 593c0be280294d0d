/*
 * Tests three helpers: Config.get on a missing key, Log.Write appending, and NaturalStringComparer
 * ordering. The log tests read the shared log file in the temp folder. They look only at text
 * written during the test, so older log content does not affect them.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace EbidSettingChecker
{
    public class ConfigLogComparerTests
    {
        static readonly string logPath = Path.Combine(Path.GetTempPath(), "EbidSettingChecker.log");

        [Fact]
        public void configGet_unknownKey_throwsWithKeyAndLogsError()
        {
            // The length before the call marks where this test's log output starts.
            long before = File.Exists(logPath) ? new FileInfo(logPath).Length : 0;

            Exception ex = Assert.ThrowsAny<Exception>(() => Config.get("NoSuchKey"));

            Assert.Equal("設定の読み込みに失敗しました。key=[NoSuchKey]", ex.Message);
            Assert.Contains("[ERROR]", File.ReadAllText(logPath).Substring((int)before));
        }

        [Fact]
        public void logWrite_appendsOneLinePerCall()
        {
            string marker = Guid.NewGuid().ToString("N");

            Log.Write(marker + "1", Log.LEVEL.WARNING);
            Log.Write(marker + "2", Log.LEVEL.ERROR);

            // Filtering by a fresh GUID marker ignores lines from earlier runs and other tests.
            // The order of the two matches checks that calls append in sequence.
            string[] lines = File.ReadAllLines(logPath).Where(l => l.Contains(marker)).ToArray();
            Assert.Equal(2, lines.Length);
            Assert.Contains("[WARNING] " + marker + "1", lines[0]);
            Assert.Contains("[ERROR] " + marker + "2", lines[1]);
        }

        [Fact]
        public void naturalStringComparer_sortsNumbersByValueIgnoringCase()
        {
            var names = new[] { "file10.txt", "v10", "File2.txt", "v2", "file1.txt" }.ToList();

            names.Sort(new NaturalStringComparer());

            // File2.txt sorting between file1.txt and file10.txt shows two things: the digits
            // compare by value (2 < 10) and the case of "File" is ignored.
            Assert.Equal(new[] { "file1.txt", "File2.txt", "file10.txt", "v2", "v10" }, names);
        }
    }
}
