/*
 * Runs startCheck against a registry and whitelist built per test inside a unique temp folder. The
 * static constructor redirects both locations once, and setUp rebuilds them before each test.
 * Because every test rewrites the same Uninstall key and WhiteList.txt, parallel runs are disabled
 * assembly-wide. Each test then checks the CheckResult flags, the version text or the message
 * built by getResultMessage.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EbidSettingChecker
{
    /// <summary>
    /// 自前のレジストリフォルダとホワイトリストでstartCheckを通して試す
    /// </summary>
    public class CheckSettingTests
    {
        const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        const string AppName = "納税者電子申告支援プログラム";
        /// <summary>
        /// A fresh GUID per test run keeps leftovers from earlier runs out of the registry and
        /// whitelist.
        /// </summary>
        static readonly string dir = Path.Combine(Path.GetTempPath(), "EbidSettingCheckerTests" + Guid.NewGuid().ToString("N"));

        static CheckSettingTests()
        {
            Directory.CreateDirectory(dir);
            // Under Mono this variable points the file-based registry emulation at the test
            // folder, so tests never touch the real Uninstall key.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(dir, "registry"));
            // CommonApplicationDataの後ろに付くパスを、このテストのフォルダを指すように変える
            Properties.Settings.Default["WhiteListPath"] = Regex.Replace(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "[^/]+", "..") + dir + "/WhiteList.txt";
        }

        /// <summary>
        /// Uninstallキーを作り直し、表示名とバージョンの組を登録する (バージョンがnullなら値を作らない)
        /// </summary>
        static void setUp(string whiteList, params string[] nameVersionPairs)
        {
            // Passing false means a missing key does not throw. Deleting first keeps a previous
            // test's entries from leaking into this one.
            Registry.LocalMachine.DeleteSubKeyTree(UninstallKey, false);
            using (RegistryKey uninstall = Registry.LocalMachine.CreateSubKey(UninstallKey))
            {
                // Arguments are read two at a time as name and version, so an odd count throws at
                // i + 1. Subkeys are named Entry0, Entry2 and so on.
                for (int i = 0; i < nameVersionPairs.Length; i += 2)
                {
                    using (RegistryKey entry = uninstall.CreateSubKey("Entry" + i))
                    {
                        entry.SetValue("DisplayName", nameVersionPairs[i]);
                        if (nameVersionPairs[i + 1] != null)
                        {
                            entry.SetValue("DisplayVersion", nameVersionPairs[i + 1]);
                        }
                    }
                }
            }
            // Deleting first means a null whiteList leaves no file at all, which the not-installed
            // test relies on.
            File.Delete(Path.Combine(dir, "WhiteList.txt"));
            if (whiteList != null)
            {
                File.WriteAllText(Path.Combine(dir, "WhiteList.txt"), whiteList);
            }
        }

        /// <summary>
        /// The target URL sits on its own line after an unrelated one, so the check must look
        /// beyond the first line.
        /// </summary>
        const string GoodWhiteList = "https://other.example.jp/\nhttps://ebid.example.jp/\n";

        [Fact]
        public void startCheck_allItemsOk_andGetLastCheckResultReturnsThatRun()
        {
            // The app is registered after an unrelated entry, so the search must scan past the
            // first subkey.
            setUp(GoodWhiteList, "Other", "9.9", AppName, "2.1.0");

            CheckResult result = new CheckSetting().startCheck();

            Assert.True(result.OkAssistantApplication);
            Assert.True(result.OkWhiteList);
            Assert.True(result.OkAssistantApplicationVersion);
            Assert.Equal("2.1.0", result.AssistantApplicationVersion);
            Assert.True(result.checkAllOk);
            // The static getLastCheckResult must return this very instance, not an equal copy.
            Assert.Same(result, CheckSetting.getLastCheckResult());
        }

        [Fact]
        public void startCheck_notInstalledAndNoWhiteList_allNg()
        {
            setUp(null, "Other", "9.9");

            CheckResult result = new CheckSetting().startCheck();

            Assert.False(result.OkAssistantApplication);
            Assert.False(result.OkWhiteList);
            Assert.False(result.OkAssistantApplicationVersion);
            // When the app is absent the version is an empty string, whereas a present app without
            // DisplayVersion gives null.
            Assert.Equal("", result.AssistantApplicationVersion);
            Assert.False(result.checkAllOk);
        }

        [Fact]
        public void startCheck_versionOnNotAllowList_versionNg()
        {
            setUp(GoodWhiteList, AppName, "1.0.1");

            CheckResult result = new CheckSetting().startCheck();

            Assert.True(result.OkAssistantApplication);
            Assert.False(result.OkAssistantApplicationVersion);
            Assert.False(result.checkAllOk);
        }

        [Fact]
        public void startCheck_urlOnlyInsideLongerLine_whiteListNg()
        {
            // The URL appears only with trailing text on the same line. The expected NG shows that
            // a line containing the URL is not enough.
            setUp("https://ebid.example.jp/ # 電子入札\n", AppName, "2.1.0");

            CheckResult result = new CheckSetting().startCheck();

            Assert.False(result.OkWhiteList);
            Assert.True(result.OkAssistantApplicationVersion);
            Assert.False(result.checkAllOk);
        }

        [Fact]
        public void startCheck_noDisplayVersion_versionNgWithoutThrowing()
        {
            // Passing null for the version skips DisplayVersion, testing that the missing value
            // gives NG rather than an exception.
            setUp(GoodWhiteList, AppName, null);

            CheckResult result = new CheckSetting().startCheck();

            Assert.True(result.OkAssistantApplication);
            Assert.False(result.OkAssistantApplicationVersion);
            Assert.Null(result.AssistantApplicationVersion);
            Assert.False(result.checkAllOk);
        }

        [Fact]
        public void start_showsEachItemAndVerdict()
        {
            // Version 1.0.0 is expected to fail while the other two items pass, so the message
            // must mix OK and NG lines.
            setUp(GoodWhiteList, "Other", "9.9", AppName, "1.0.0");

            string message = Program.getResultMessage(new CheckSetting().startCheck());

            Assert.Contains("インストール：OK", message);
            Assert.Contains("URL登録：OK", message);
            Assert.Contains("バージョン（1.0.0）：NG", message);
            Assert.Contains("設定に問題があります。", message);
        }
    }
}
