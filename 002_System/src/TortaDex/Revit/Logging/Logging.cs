/*
 * Sets up one process-wide Serilog logger that writes to a daily file, and hands out per-class
 * loggers derived from it. InitializeLogger stores the new logger both in the private field and in
 * Serilog's static Log.Logger, and CloseAndFlush disposes it and resets the field to Logger.None.
 * CreateContextLogger reads the field when it is called, so a logger taken before InitializeLogger
 * or after CloseAndFlush writes nothing, even once logging is set up again. UserEnricher adds its
 * static, publicly settable UserName to every event, and that name is "-" until something assigns
 * it.
 */
using System;
using System.IO;
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace TortaDex.Revit.Logging
{
    public enum EnvironmentType
    {
        Production,
        Development,
        Testing,
        Local
    }

    public static class Logging
    {
        private static ILogger logger = Serilog.Core.Logger.None;

        // One rolling log file a day under %LOCALAPPDATA%\<group>\<plugin>\Logs, each line carrying the environment,
        // the Revit version and the signed-in user. A logger set up before is closed first, releasing its file.
        public static void InitializeLogger(EnvironmentType environment, string revitVersionName, string groupName, string pluginName)
        {
            CloseAndFlush();
            var logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), groupName, pluginName, "Logs");
            Log.Logger = logger = new LoggerConfiguration()
                .MinimumLevel.Is(environment == EnvironmentType.Production ? LogEventLevel.Information : LogEventLevel.Debug)
                .Enrich.WithProperty("Environment", environment)
                .Enrich.WithProperty("RevitVersion", revitVersionName)
                .Enrich.With(new UserEnricher())
                .WriteTo.File(Path.Combine(logFolder, "ApplicationLog.txt"), rollingInterval: RollingInterval.Day,
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff} [{Level:u3}] [{Environment}] [Revit {RevitVersion}] [{UserName}] {SourceContext}: {Message:lj}{NewLine}{Exception}")
                .CreateLogger();
        }

        public static ILogger CreateContextLogger<T>()
        {
            return logger.ForContext<T>();
        }

        public static void CloseAndFlush()
        {
            Log.CloseAndFlush();
            logger = Serilog.Core.Logger.None;
        }
    }

    public class UserEnricher : ILogEventEnricher
    {
        public static string UserName { get; set; } = "-";

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            logEvent.AddOrUpdateProperty(propertyFactory.CreateProperty("UserName", UserName));
        }
    }
}
