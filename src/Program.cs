/*
 * Runs the settings check once and reports it in a message box. startCheck produces a CheckResult,
 * getResultMessage turns it into text, and checkAllOk picks the Information or Warning icon. Any
 * exception thrown on the way is logged and shown with an Error icon instead.
 */
using System;
using System.Windows.Forms;

namespace EbidSettingChecker
{
    static class Program
    {
        /// <summary>
        /// チェックを実行し、結果をメッセージボックスで表示する
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                CheckResult checkResult = new CheckSetting().startCheck();
                MessageBox.Show(getResultMessage(checkResult), "電子入札設定チェック", MessageBoxButtons.OK,
                    checkResult.checkAllOk ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                // The log gets the full exception text, including the stack trace, while the
                // dialog shows only Message.
                Log.Write(ex.ToString(), Log.LEVEL.ERROR);
                MessageBox.Show(ex.Message, "電子入札設定チェック", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// チェック結果を表示用の文字列にする
        /// </summary>
        public static string getResultMessage(CheckResult checkResult)
        {
            // Three OK/NG lines come first, then a blank line, then the verdict. The version text
            // is inserted raw, so a null version shows as empty parentheses.
            return "支援プログラムのインストール：" + (checkResult.OkAssistantApplication ? "OK" : "NG") + Environment.NewLine
                + "ホワイトリストへのURL登録：" + (checkResult.OkWhiteList ? "OK" : "NG") + Environment.NewLine
                + "支援プログラムのバージョン（" + checkResult.AssistantApplicationVersion + "）："
                + (checkResult.OkAssistantApplicationVersion ? "OK" : "NG") + Environment.NewLine + Environment.NewLine
                + (checkResult.checkAllOk ? "すべての項目に問題はありません。" : "設定に問題があります。");
        }
    }
}
