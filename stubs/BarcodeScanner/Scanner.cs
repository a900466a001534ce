// Stand-in for the handheld's scan engine (a device that can't be had here). A scan is the next
// line of the program's standard input.
using System;

namespace BarcodeScanner
{
    public class Scanner
    {
        private static readonly Scanner _scanner = new Scanner();

        public static Scanner getScanner()
        {
            return _scanner;
        }

        /// <summary>
        /// True with the next code; false with an empty code at the end of the input or on an empty line.
        /// </summary>
        public bool StartScan(out string code)
        {
            code = Console.In.ReadLine() ?? string.Empty;
            return code.Length > 0;
        }
    }
}
