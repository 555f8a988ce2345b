/*
 * Reads and writes single values in a Windows INI file through the kernel32 private-profile
 * functions. The file path is given once to the constructor and is used by both the read and the
 * write method.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// INI文件操作类
    /// </summary>
    public class INIFile
    {
        // 声明INI文件的写操作函数 WritePrivateProfileString()
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        // 声明INI文件的读操作函数 GetPrivateProfileString()
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Public and writable, so assigning a new path sends every later read and write to that
        /// file.
        /// </summary>
        public string path;

        public INIFile(string INIPath)
        {
            this.path = INIPath;
        }

        /// <summary>
        /// 写INI文件
        /// </summary>
        /// <param name="Section">section:子项</param>
        /// <param name="Key">key:键</param>
        /// <param name="Value">Value:写的值</param>
        public void IniWriteValue(string Section, string Key, string Value)
        {
            // Passes the values straight to the Win32 writer and drops its return value, so the
            // caller learns nothing about success.
            WritePrivateProfileString(Section, Key, Value, this.path);
        }

        /// <summary>
        /// 读取
        /// </summary>
        /// <param name="Section"></param>
        /// <param name="Key"></param>
        /// <returns></returns>
        public string IniReadValue(string Section, string Key)
        {
            // The buffer and the size argument must agree; GetPrivateProfileString cuts longer
            // values to fit 255 characters including the terminator.
            StringBuilder temp = new StringBuilder(255);
            // When the section or key is absent the empty default is copied, so a missing key and
            // an empty value both come back as "", and the returned length in i plays no part in
            // the result.
            int i = GetPrivateProfileString(Section, Key, "", temp, 255, this.path);
            return temp.ToString();
        }
    }
}
