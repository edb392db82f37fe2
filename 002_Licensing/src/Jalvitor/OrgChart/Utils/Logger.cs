namespace Jalvitor.OrgChart.Utils
{
    using System;
    using System.Reflection;
    using Microsoft.SharePoint.Administration;

    public static class Logger
    {
        private const int DefaultEventId = 0;
        private const int DefaultEventCategory = 0;
        private const int DefaultTraceTag = 0;

        private const string DefaultAreaName = "SharePoint Foundation";
        private const string DefaultCategoryName = "Unknown";

        private static string ProductName { get { return Assembly.GetExecutingAssembly().GetName().Name; } }

        public static string TitleInfo { get { return ProductName + " " + Assembly.GetExecutingAssembly().GetName().Version; } }

        public static void LogError(string message)
        {
            Logger.LogError(message, null);
        }

        public static void LogError(string message, Exception ex)
        {
            if (ex != null)
            {
                message = string.Format("{0}\n\n{1}", message.TrimEnd('.'), ex.ToString());
            }

            Logger.LogMessage(
                DefaultTraceTag,
                message,
                TraceSeverity.Unexpected,
                EventSeverity.ErrorCritical);
        }

        public static void LogWarning(string message)
        {
            Logger.LogMessage(
                DefaultTraceTag,
                message,
                TraceSeverity.High,
                EventSeverity.Warning);
        }

        public static void LogInfo(string message)
        {
            Logger.LogMessage(
                DefaultTraceTag,
                message,
                TraceSeverity.Verbose,
                EventSeverity.Information);
        }

        private static void LogMessage(int traceTag, string message, TraceSeverity severity, EventSeverity eventSeverity)
        {
            try
            {
                message = string.Format("\n{0}:\n{1}", ProductName, message);
                SPDiagnosticsService diagnosticsService = SPDiagnosticsService.Local;
                SPDiagnosticsCategory category = diagnosticsService.Areas[DefaultAreaName].Categories[DefaultCategoryName];

                diagnosticsService.WriteTrace(
                    (uint)traceTag,
                    category,
                    severity,
                    message);
            }
            catch { }
        }
    }
}
