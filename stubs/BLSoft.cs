// Stands in for the BLSoft logging library: the debug log is standard error here.
using System;

namespace BLSoft
{
    public enum ErrorLogType
    {
        Debug
    }

    public static class ErrorLog
    {
        public static void Log(ErrorLogType type, string message)
        {
            Console.Error.WriteLine(type + ": " + message);
        }
    }
}
