namespace EbidSettingChecker
{
    /// <summary>
    /// Holds one run's outcome. startCheck sets only the three assistant-application flags, its
    /// version and checkAllOk; the OS, IE and local-path fields keep their defaults of null or
    /// false.
    /// </summary>
    public class CheckResult
    {
        /// <summary>
        /// OS名
        /// </summary>
        public string OS_Caption;

        /// <summary>
        /// OSバージョン(ビルド番号)．
        /// </summary>
        public string OS_Version;

        /// <summary>
        /// OSバージョンに問題があるかどうか
        /// </summary>
        public bool okOSVersion;

        /// <summary>
        /// IEのバージョン
        /// </summary>
        public string IE_Version;

        /// <summary>
        /// IEのバージョン確認結果
        /// </summary>
        public bool okIEVersion;

        /// <summary>
        /// IE信頼済みサイト設定結果(対象：財務電子申告サイト)
        /// </summary>
        public bool okIETrustSitePortal;

        /// <summary>
        /// IE信頼済みサイト設定結果(対象：納税者e-Taxシステムサイト)
        /// </summary>
        public bool okIETrustSiteSystem;

        /// <summary>
        /// IEポップアップブロック設定結果
        /// </summary>
        public bool okIEPopupSite;

        /// <summary>
        /// IEローカルパス設定結果
        /// </summary>
        public bool okLocalPath;

        /// <summary>
        /// True when an uninstall entry's DisplayName equals the configured assistant application
        /// name.
        /// </summary>
        public bool OkAssistantApplication;

        public bool OkWhiteList;

        /// <summary>
        /// False both when the version is on the blocked list and when no version could be read.
        /// </summary>
        public bool OkAssistantApplicationVersion;

        /// <summary>
        /// Empty string when the application is not found; null when found without a DisplayVersion
        /// value.
        /// </summary>
        public string AssistantApplicationVersion;

        /// <summary>
        /// すべての項目に問題がないか
        /// </summary>
        public bool checkAllOk;
    }
}
