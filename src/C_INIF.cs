using System.Runtime.InteropServices;
using System.Text;

namespace SES
{
    /// <summary>
    /// Windows' INI file functions, used for the project path in PATH.ini.
    /// </summary>
    public class C_INIF
    {
        /// <summary>
        /// Copies the value of key in [section] into retVal, or def when it is missing.
        /// </summary>
        /// <returns>The number of characters copied.</returns>
        [DllImport("kernel32")]
        public static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Writes the value of key in [section], creating the file, section or key as needed.
        /// </summary>
        /// <returns>0 on failure.</returns>
        [DllImport("kernel32")]
        public static extern int WritePrivateProfileString(string section, string key, string val, string filePath);
    }
}
