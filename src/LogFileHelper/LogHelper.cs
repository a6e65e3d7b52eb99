/*
 * Configures log4net once from log4net.config in the application base directory and exposes one
 * shared logger. The static constructor runs Initialize before creating Log, so the first use of
 * LogHelper triggers configuration, and Initialize leaves an already configured repository alone.
 * Shutdown waits up to 5000 milliseconds for pending events before closing appenders.
 */
using System;
using System.IO;
using log4net;
using log4net.Config;

namespace LogFileHelper
{
    public static class LogHelper
    {
        public static readonly ILog Log;

        static LogHelper()
        {
            LogSetup.Initialize();
            Log = LogManager.GetLogger(typeof(LogHelper));
        }

        public static void WriteLog(string message)
        {
            Log.Info(message);
        }

        public static void WriteLog(string message, Exception exception)
        {
            // Messages with an exception go out at Error level, others at Info.
            Log.Error(message, exception);
        }
    }

    public static class LogSetup
    {
        /// <summary>
        /// 按程序目录下的 log4net.config 配置日志
        /// </summary>
        public static void Initialize()
        {
            var repository = LogManager.GetRepository(typeof(LogSetup).Assembly);
            if (!repository.Configured)
            {
                XmlConfigurator.Configure(repository, new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));
            }
        }
    }

    public static class StartupHost
    {
        /// <summary>
        /// 写出并关闭日志
        /// </summary>
        public static void Shutdown()
        {
            LogManager.Flush(5000);
            LogManager.Shutdown();
        }
    }
}
