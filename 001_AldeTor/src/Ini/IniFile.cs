/*
 * Reads and writes string values in an INI file through the Windows kernel32 profile functions,
 * addressed by section and key. The path given to the constructor is passed to every native call,
 * so each read or write goes straight to the file.
 */
using System.Text;
using System.Runtime.InteropServices;  // DllImport

namespace Ini
{
    public class IniFile
    {
        /// <summary>
        /// Public and writable, so changing it redirects every later read and write to another
        /// file.
        /// </summary>
        public string path;

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);

        /**
         * INIPath为文件路径，如：D:/Settings.ini
         **/
        public IniFile(string INIPath)
        {
            path = INIPath;
        }
        /**
         * 写入INI文件
         * @param Section  项目名称(如 [TypeName] )
         * @param Key  键
         * @param Value  值
         **/
        public void IniWriteValue(string Section, string Key, string Value)
        {
            // The Win32 call creates the file, section or key if it is missing; a null Value
            // deletes the key.
            WritePrivateProfileString(Section, Key, Value, path);
        }
        /**
         * 读出INI文件
         * @param Section  项目名称(如 [TypeName] )
         * @param Key 键
         **/
        public string IniReadValue(string Section, string Key)
        {
            // The buffer capacity matches the size passed on the next line, so longer values are
            // truncated to fit. A missing key yields the empty default.
            System.Text.StringBuilder temp = new System.Text.StringBuilder(16383);
            // 可以从INI文件指定的部分取得一个字符串
            int i = GetPrivateProfileString(Section, Key, "", temp, 16383, path);
            return temp.ToString();
        }
    }
}
