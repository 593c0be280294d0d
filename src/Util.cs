/*
 * Provides fixed-path helpers: the 64-bit test only checks whether the x86 Program Files folder
 * exists on drive C, and getProgramFileX86Path picks between the two Program Files paths from that
 * test.
 */
using System;
using System.IO;

namespace EbidSettingChecker
{
    class Util
    {

        /// <summary>
        /// OSが32ビットか64ビットかを判定
        /// </summary>
        public static bool is64bitOS()
        {
            return Directory.Exists(@"C:\Program Files (x86)");
        }

        /// <summary>
        /// ProgramFilesのパスを返す
        /// </summary>
        public static string getProgramFileX86Path()
        {
            if (!is64bitOS())
            {
                return @"C:\Program Files\";

            }
            else
            {
                return @"C:\Program Files (x86)\";
            }
        }

        /// <summary>
        /// Windowsディレクトリのパスを返す
        /// </summary>
        public static string getWinDir()
        {
            // Expands %windir% from the process environment; if the variable were unset, the text
            // would come back unchanged.
            return Environment.ExpandEnvironmentVariables(@"%windir%");
        }
    }
}
