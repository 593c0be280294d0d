/*
 * Runs environment checks for the assistant application and collects the outcomes in a
 * CheckResult. startCheck calls the installation, whitelist and version checks in turn, and each
 * reads the registry or files on disk using keys and paths fetched through Config.get. It then
 * derives the overall verdict from those three flags. The finished result is kept in a static
 * field shared by every instance, so getLastCheckResult returns whatever the most recent
 * startCheck produced. Helpers that wrap their work in try blocks log failures and report them as
 * a negative result or an empty value.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace EbidSettingChecker
{
    class CheckSetting
    {

        /// <summary>
        /// Holds the result of the last completed startCheck; it stays null until startCheck has
        /// run once, since the field is assigned only at its end.
        /// </summary>
        private static CheckResult lastCheckResult;

        /// <summary>
        /// 各項目をチェックしCheckResultに詰めて返す
        /// </summary>
        public CheckResult startCheck()
        {
            // Every bool field of a new CheckResult starts false, so the checks below only need to
            // set the flags that pass.
            CheckResult checkResult = new CheckResult();

            if (checkAssistantApplication())
            {
                checkResult.OkAssistantApplication = true;
            }

            if (checkWhiteList())
            {
                checkResult.OkWhiteList = true;
            }

            // checkAssistantApplicationVersion reads the installed version itself, so the
            // uninstall keys are scanned again on the next statement.
            if (checkAssistantApplicationVersion())
            {
                checkResult.OkAssistantApplicationVersion = true;
            }

            //チェック結果にアプリケーションのバージョンを取得し格納
            checkResult.AssistantApplicationVersion = getAssistantApplicationVersion();


            // The verdict must be computed after all three flags are set, because checkAllOK reads
            // them from this same object.
            checkResult.checkAllOk = checkAllOK(checkResult);

            // The result is stored only after it is complete; if a check throws, the previous
            // result stays in place.
            lastCheckResult = checkResult;
            return checkResult;
        }


        /// <summary>
        /// レジストリキーの存在を調べる
        /// </summary>
        /// <param name="keyPath">キーのパス</param>
        /// <param name="keyName">キーの項目</param>
        private bool isExistRegKey(string keyPath, string keyName)
        {

            // A value that exists and a read that fails both come back from getRegKeyValue as
            // null, so an unreadable value counts as absent.
            return getRegKeyValue(keyPath, keyName) != null;
        }

        /// <summary>
        /// レジストリキーの値を取得する
        /// </summary>
        /// <param name="keyPath">キーのパス</param>
        /// <param name="keyName">キーの項目</param>
        private object getRegKeyValue(string keyPath, string keyName)
        {
            RegistryKey key = null;
            try
            {
                // Reads from HKEY_CURRENT_USER, opened without write access.
                key = Registry.CurrentUser.OpenSubKey(keyPath, false);
                if (key == null)
                {
                    // Returns null for a missing key; GetValue likewise yields null for a missing
                    // value name, so callers cannot tell the two apart.
                    return null;
                }

                return key.GetValue(keyName);

            }
            catch (Exception ex)
            {
                Log.Write(ex.ToString(), Log.LEVEL.ERROR);
                return null;
            }
            finally
            {
                // The finally block closes the key on every path, including the early null return
                // and the exception path.
                if (key != null)
                {
                    key.Close();
                }
            }
        }

        private bool checkIEPopupSite()
        {

            try
            {


                // Convert.ToString turns a null object into an empty string, so a missing setting
                // lets the Equals calls run and fall through to the allow-list check.
                var ieEnable = Convert.ToString(getRegKeyValue(
                                                        Config.get("IEPopupSiteEnableRegPath"),
                                                        Config.get("IEPopupSiteEnableRegKey")));

                // The popup check passes when the blocker setting reads "0" or "no", or otherwise
                // when the allow-list value exists; a missing configuration key makes Config.get
                // throw, which is caught and reported as false.
                if (ieEnable.Equals("0") || ieEnable.Equals("no"))
                {
                    return true;
                }

                if (isExistRegKey(Config.get("IEPopupSiteAllowUrlPath"), Config.get("IEPopupSiteAllowUrlKey")))
                {
                    return true;
                }

                return false;


            }
            catch (Exception ex)
            {
                Log.Write(ex.ToString(), Log.LEVEL.ERROR);
                return false;
            }


        }

        private bool checkLocalPath()
        {

            try
            {
                // Compares the text form of the HKEY_CURRENT_USER value against the configured
                // expected text with an ordinal, case-sensitive match.
                if (Convert.ToString(
                        getRegKeyValue(
                                Config.get("IEIncLocalDirPathRegPath"),
                                Config.get("IEIncLocalDirPathRegKey"))

                        ).Equals(Config.get("IEIncLocalDirPathRegValue")))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex.ToString(), Log.LEVEL.ERROR);
                return false;
            }
            return false;
        }

        private string getIEVersionStr()
        {

            RegistryKey key = null;
            try
            {
                // Unlike getRegKeyValue, this reads from HKEY_LOCAL_MACHINE.
                key = Registry.LocalMachine.OpenSubKey(Config.get("IEVersionRegPath"), false);
                if (key == null)
                {
                    return "";
                }

                // The cast throws for a value stored as a non-string type; that is caught below
                // and yields "", as do a missing key and a missing value.
                string buf = (string)key.GetValue(Config.get("IEVersionRegKey"));

                return buf == null ? "" : buf;
            }
            catch (Exception ex)
            {
                Log.Write(ex.ToString(), Log.LEVEL.ERROR);
                return "";
            }
            finally
            {
                if (key != null)
                {
                    key.Close();
                }
            }

        }

        private bool checkJavaPolicy(string javaHomePath)
        {
            try
            {

                // Expects the Java home path without a trailing backslash, because the relative
                // policy path is appended with its own leading one.
                string[] contents = File.ReadAllLines(javaHomePath + @"\lib\security\java.policy");

                var keyString = Config.get("JavaPolicyString");
                // Passes on the first line that contains the configured text anywhere within it,
                // not only as a whole line.
                foreach (var line in contents)
                {
                    if (line.Contains(keyString))
                    {
                        return true;
                    }
                }

            }
            catch (DirectoryNotFoundException ex)
            {
                Log.Write(ex.ToString(), Log.LEVEL.WARNING);

            }
            catch (Exception ex)
            {
                Log.Write(ex.ToString(), Log.LEVEL.ERROR);
            }
            return false;


        }
        private bool checkJavaExceptionSiteSystem(string configFilePath)
        {
            try
            {
                string systemConfigFilePath = null;
                // Reads a properties-style file in two hops: the given file names a system config
                // file, and that file names the exception-site list that is finally searched.
                if (File.Exists(configFilePath))
                {
                    string[] contents = File.ReadAllLines(configFilePath);

                    foreach (var line in contents)
                    {
                        // The limit of 2 keeps any '=' inside the value; for "a=b=c" the key is
                        // "a" and the value is "b=c".
                        string[] keyValue = line.Split(new[] { '=' }, 2);

                        if (keyValue[0].Trim().Equals("deployment.system.config"))
                        {
                            systemConfigFilePath = keyValue[1].Trim();
                            // The value is a URL written with escaped colons, for example
                            // "file\:/C\:/dir/deployment.config" becomes
                            // "file:/C:/dir/deployment.config" and Uri.LocalPath then yields
                            // "C:\dir\deployment.config".
                            systemConfigFilePath = systemConfigFilePath.Replace(@"\:", ":");
                            Uri uri = new Uri(systemConfigFilePath);
                            // A '#' in the path is split off by Uri as the fragment and left out
                            // of LocalPath, so appending the unescaped fragment, which keeps its
                            // leading '#', restores the full file name.
                            systemConfigFilePath = uri.LocalPath + Uri.UnescapeDataString(uri.Fragment);
                            break;

                        }
                    }
                }

                // Reached when the file is missing or has no such key; the second hop needs this
                // path, so the check fails here.
                if (systemConfigFilePath == null)
                {
                    return false;
                }

                string exceptionSiteFilePath = null;
                if (File.Exists(systemConfigFilePath))
                {
                    string[] contents = File.ReadAllLines(systemConfigFilePath);

                    foreach (var line in contents)
                    {
                        string[] keyValue = line.Split(new[] { '=' }, 2);

                        if (keyValue[0].Trim().Equals("deployment.user.security.exception.sites"))
                        {
                            exceptionSiteFilePath = keyValue[1].Trim();
                            exceptionSiteFilePath = exceptionSiteFilePath.Replace(@"\:", ":");
                            Uri uri = new Uri(exceptionSiteFilePath);
                            exceptionSiteFilePath = uri.LocalPath + Uri.UnescapeDataString(uri.Fragment);
                            break;

                        }
                    }

                }

                if (exceptionSiteFilePath == null)
                {
                    return false;
                }

                // Like checkJavaPolicy, this is a substring match on each line of the
                // exception-site list.
                var keyString = Config.get("JavaExceptionSite");
                string[] exceptionSites = File.ReadAllLines(exceptionSiteFilePath);

                foreach (var line in exceptionSites)
                {
                    if (line.Contains(keyString))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure here, including a malformed URI or a missing list file, is logged
                // only as a warning and gives false.
                Log.Write(ex.ToString(), Log.LEVEL.WARNING);

            }


            return false;
        }

        /// <summary>
        /// すべてのチェック項目が問題ないかチェックする
        /// </summary>
        private bool checkAllOK(CheckResult checkResult)
        {

            // Only the three flags set in startCheck take part; the OS and IE fields of
            // CheckResult are not consulted.
            if (checkResult.OkAssistantApplication &&
                checkResult.OkWhiteList &&
                checkResult.OkAssistantApplicationVersion )
            {
                return true;
            }
            else
            {
                return false;
            }



        }

        /// <summary>
        /// 納税者電子申告支援プログラムがインストールされているか確認
        /// </summary>
        private bool checkAssistantApplication()
        {
            string reg;

            // On a 64-bit system the 32-bit programs' uninstall entries sit under WOW6432Node, so
            // that branch is searched instead.
            if (Util.is64bitOS())
            {
                reg = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
            }
            else
            {
                reg = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            }


            using (var uninstallKey = Registry.LocalMachine.OpenSubKey(reg))
            {
                foreach (var subKeyName in uninstallKey.GetSubKeyNames())
                {
                    var subKeyPath = reg + "\\" + subKeyName;

                    using (var subKey = Registry.LocalMachine.OpenSubKey(subKeyPath))
                    {
                        //表示名
                        var displayName = (string)subKey.GetValue("DisplayName");

                        //表示名が納税者電子申告支援プログラムの名前と一致したら見つかったことにする
                        if (Config.get("AssistantApplicationName").Equals(displayName))
                        {
                            // Returns on the first match; the uninstall keys are not wrapped in a
                            // try block, so registry errors propagate to the caller.
                            return true;
                        }
                    }

                }
            }

            return false;
        }

        /// <summary>
        /// ファイルのホワイトリストに設定されているか確認
        /// </summary>
        private bool checkWhiteList()
        {

            try
            {
                // The configured path is appended to the common application data folder without a
                // separator, so it must begin with one.
                string[] contents = File.ReadAllLines(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Config.get("WhiteListPath"));
                var keyString = Config.get("WhiteListURL");
                foreach (var line in contents)
                {
                    // Needs a whole-line, case-sensitive match with no trimming, so a line with
                    // trailing spaces does not count.
                    if (line.Equals(keyString))
                    {
                        return true;
                    }
                }

            }
            catch (DirectoryNotFoundException ex)
            {
                Log.Write(ex.ToString(), Log.LEVEL.WARNING);

            }
            catch (Exception ex)
            {
                Log.Write(ex.ToString(), Log.LEVEL.ERROR);
            }
            return false;
        }

        /// <summary>
        /// インストールされている納税者電子申告支援プログラムのバージョンを取得する関数
        /// </summary>
        private string getAssistantApplicationVersion()
        {
            string reg;

            if (Util.is64bitOS())
            {
                reg = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
            }
            else
            {
                reg = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            }


            using (var uninstallKey = Registry.LocalMachine.OpenSubKey(reg))
            {
                foreach (var subKeyName in uninstallKey.GetSubKeyNames())
                {
                    var subKeyPath = reg + "\\" + subKeyName;

                    using (var subKey = Registry.LocalMachine.OpenSubKey(subKeyPath))
                    {
                        //表示名
                        var displayName = (string)subKey.GetValue("DisplayName");

                        //表示名が納税者電子申告支援プログラムの名前と一致したら見つかったことにする
                        if (Config.get("AssistantApplicationName").Equals(displayName))
                        {
                            // Returns the DisplayVersion of the first matching entry; this is null
                            // if that entry has no such value, which the caller treats like "".
                            return (string)subKey.GetValue("DisplayVersion");
                        }
                    }
                }
            }

            // An empty string means the application was not found;
            // checkAssistantApplicationVersion treats this as a failure.
            return "";
        }

        /// <summary>
        ///バージョンが許可されているかをチェックする関数
        /// </summary>
        private bool checkAssistantApplicationVersion()
        {
            //バージョンを取得する
            string version = getAssistantApplicationVersion();

            var result = true;
            if (!string.IsNullOrEmpty(version)) //バージョンが問題なく取れたら通常通りチェックを続行
            {
                var notAllowListStr = Config.get("AssistantApplicationVersionNotAllowList");
                //カンマ区切りに分割
                var notAssistantApplicationVersionList = notAllowListStr.Split(',');
                // The loop keeps going after a match, but any single match is enough to leave
                // result false.
                foreach (var notAssistantApplicationVersion in notAssistantApplicationVersionList)
                {
                    if (notAssistantApplicationVersion.Equals(version))
                    {
                        result = false;
                    }
                }
            }
            else //バージョンが取れなかった場合想定外のエラーが起きているので、NGにして根本原因を探るため、ちゃんとしたバージョンを引っ張ってこれるか確認してもらう
            {
                // A null or empty version always fails, so an uninstalled application fails both
                // this check and checkAssistantApplication.
                result = false;

            }

            return result;
        }

        /// <summary>
        /// Returns null until startCheck has completed at least once.
        /// </summary>
        public static CheckResult getLastCheckResult()
        {
            return lastCheckResult;
        }
    }

}
