/*
 * Orders strings by passing each comparison to NativeMethods.StrCmpLogicalW, for use wherever an
 * IComparer<string> is needed.
 */
using System.Collections.Generic;

namespace EbidSettingChecker
{
    class NaturalStringComparer : IComparer<string>
    {
        public int Compare(string a, string b)
        {
            return NativeMethods.StrCmpLogicalW(a, b);
        }
    }
}
