/*
 * Builds an error report from an error code, details and a client header, and hands it to
 * ReportsHelper under the "errors" category in the given folder. The code, a timestamp and the
 * details are serialized to JSON by ConverterHelper. A shared instance is created lazily, but the
 * constructor stays public, and each call overwrites that object's fields before writing.
 */
using System;
using System.Collections.Generic;
using TerminalManager.Helpers;

namespace TerminalManager.API
{
    public class ErrorReporter
    {
        private string ErrorCode;
        private DateTime DateTime;
        private string Details;
        private static ErrorReporter _instance;

        public static ErrorReporter Instance => _instance ?? (_instance = new ErrorReporter());

        public ErrorReporter()
        {
            ErrorCode = "";
            DateTime = DateTime.Now;
            Details = "";
        }

        public void WriteErrorReport(string errorCode, string details, string clientDetails, string folderName)
        {
            ErrorCode = errorCode;
            DateTime = DateTime.Now;
            Details = details;
            var errorReport = new Dictionary<String, Object>
            {
                {"errorcode", ErrorCode},
                {"datetime", DateTime.ToString("yyyy-MM-dd HH:mm:ss")},
                {"details", Details}
            };

            // The header timestamp is read from the clock again, so it can differ slightly from
            // the one inside the JSON.
            var log = "Report DateTime: [" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "]"
                      + "\r\nClient Header: [" + clientDetails + "]"
                      + "\r\n" + ConverterHelper.JsonConverter(errorReport);

            ReportsHelper.WriteReport("errors", log, folderName);
        }
    }
}
