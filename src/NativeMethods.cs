using System.Runtime.InteropServices;

namespace EbidSettingChecker
{
    /// <summary>
    /// Win32 APIの宣言
    /// </summary>
    static class NativeMethods
    {
        /// <summary>
        /// 数字を数値として比べる文字列比較 (shlwapi.dll)
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern int StrCmpLogicalW(string psz1, string psz2);
    }
}
