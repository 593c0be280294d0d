/*
 * Reads the named entry from the application settings as text; any failure, including an unknown
 * key, is logged and rethrown with the key included.
 */
using System;

namespace EbidSettingChecker
{
    class Config
    {
        public static string get(string key)
        {
            try
            {
                return Properties.Settings.Default[key].ToString();
            }
            catch (Exception e)
            {
                Log.Write(e.ToString(), Log.LEVEL.ERROR);
                throw new Exception("設定の読み込みに失敗しました。key=[" + key + "]");
            }
        }
    }
}
