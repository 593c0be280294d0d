/*
 * Appends timestamped lines to a log file in the current user's temp folder; each Write call turns
 * the date, bracketed level name and message into exactly one line.
 */
using System;
using System.IO;

namespace EbidSettingChecker
{
    /// <summary>
    /// ユーザーの一時フォルダのEbidSettingChecker.logにログを追記する
    /// </summary>
    class Log
    {
        /// <summary>
        /// ログレベル
        /// </summary>
        public enum LEVEL
        {
            ERROR,
            WARNING
        }

        /// <summary>
        /// 日時、レベル、メッセージを1行としてログファイルに追記する
        /// </summary>
        public static void Write(string message, LEVEL level)
        {
            // The file is created on the first call and reopened for every write. A WARNING call
            // with message "x" appends "<24-hour timestamp> [WARNING] x" plus a newline.
            File.AppendAllText(Path.Combine(Path.GetTempPath(), "EbidSettingChecker.log"),
                DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " [" + level + "] " + message + Environment.NewLine);
        }
    }
}
