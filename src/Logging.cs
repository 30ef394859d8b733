using System.Runtime.CompilerServices;

namespace NewSES_Editor_WPF.Printing
{
    /// <summary>
    /// Tells where an error box was raised from.
    /// </summary>
    public static class Logging
    {
        /// <summary>
        /// Line number of the caller.
        /// </summary>
        public static int __LINE__([CallerLineNumber] int lineNumber = 0)
        {
            return lineNumber;
        }

        /// <summary>
        /// Source file of the caller.
        /// </summary>
        public static string __FILE__([CallerFilePath] string fileName = "")
        {
            return fileName;
        }
    }
}
