/*
 * Adds logging outputs to log4net's root: one inserts each event as a row in a Log table reached
 * through the "Logging" connection string, and another writes to the event log under the source
 * Scheduler.
 */
using System.Configuration;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;

namespace ELRALIN.Logging
{
    // Adds appenders to log4net's root, which every logger writes to.
    public static class Logger
    {
        public static void AddAdoNetAppender()
        {
            var setting = ConfigurationManager.ConnectionStrings["Logging"];
            // BufferSize 1 writes each event straight away instead of batching.
            var appender = new AdoNetAppender
            {
                ConnectionType = setting.ProviderName,
                ConnectionString = setting.ConnectionString,
                CommandText = "INSERT INTO Log (Message) VALUES (@message)",
                BufferSize = 1
            };
            appender.AddParameter(new AdoNetAppenderParameter
            {
                ParameterName = "@message",
                Layout = new Layout2RawLayoutAdapter(new PatternLayout("%level %message"))
            });
            Add(appender);
        }

        public static void AddEventLogAppender()
        {
            Add(new EventLogAppender { ApplicationName = "Scheduler", Layout = new PatternLayout("%message") });
        }

        private static void Add(AppenderSkeleton appender)
        {
            // ActivateOptions has to run after the properties are set, or they are not applied.
            appender.ActivateOptions();
            BasicConfigurator.Configure(appender);
        }
    }
}
