/*
 * Adapts Common.Logging calls to log4net. The constructor sets up log4net's root with a console
 * appender and a date-rolled file appender. WriteInternal maps each Common.Logging level to a
 * log4net level and writes through one log4net logger. Every level is enabled, both here and on
 * the root.
 */
using System;
using System.IO;
using Common.Logging;
using Common.Logging.Factory;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace GarvoVex.Service
{
    /// <summary>
    /// The service's Common.Logging logger, written by log4net to the console and to the daily file logs/yyyy-MM-dd.log
    /// in the given folder (the one DeleteOldLogFiles prunes).
    /// </summary>
    internal class Log4NetLogger : AbstractLogger
    {
        /// <summary>
        /// Every entry carries the logger name of ReportScheduler's type, whatever code calls this
        /// logger.
        /// </summary>
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ReportScheduler));

        public Log4NetLogger(string folder)
        {
            PatternLayout layout = new PatternLayout("%date %-5level %message%newline");
            // With StaticLogFileName false, each file's name is File followed by the date pattern,
            // so File ends in a separator to put the dated files inside the logs folder.
            RollingFileAppender file = new RollingFileAppender
            {
                File = Path.Combine(folder, "logs") + Path.DirectorySeparatorChar, DatePattern = "yyyy-MM-dd'.log'",
                StaticLogFileName = false, RollingStyle = RollingFileAppender.RollingMode.Date, AppendToFile = true, Layout = layout
            };
            // Applies the properties set above, which has to happen before the appender is handed
            // to the configurator.
            file.ActivateOptions();
            BasicConfigurator.Configure(new ConsoleAppender { Layout = layout }, file);
            ((Hierarchy)log4net.LogManager.GetRepository()).Root.Level = Level.All;
        }

        protected override void WriteInternal(LogLevel level, object message, Exception exception)
        {
            // Any level that is not matched, Fatal included, maps to Fatal.
            Level log4netLevel = level == LogLevel.Trace ? Level.Trace : level == LogLevel.Debug ? Level.Debug : level == LogLevel.Info ? Level.Info
                : level == LogLevel.Warn ? Level.Warn : level == LogLevel.Error ? Level.Error : Level.Fatal;
            // Passing this wrapper's type lets log4net skip it when it works out the caller's
            // location.
            log.Logger.Log(typeof(Log4NetLogger), log4netLevel, message, exception);
        }

        public override bool IsTraceEnabled { get { return true; } }
        public override bool IsDebugEnabled { get { return true; } }
        public override bool IsInfoEnabled { get { return true; } }
        public override bool IsWarnEnabled { get { return true; } }
        public override bool IsErrorEnabled { get { return true; } }
        public override bool IsFatalEnabled { get { return true; } }
    }
}
