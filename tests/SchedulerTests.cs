/*
 * Runs the scheduler end to end. The test resets its folders and the log store, queues documents
 * at the AO, and starts Scheduler through OnStart. It then polls for up to 20 seconds until the
 * files, the database rows and the event log entries all appear.
 */
using System;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using ELRALIN.Core.Component;
using Xunit;

public class SchedulerTests
{
    [Fact]
    public void StartedServiceExchangesDocumentsWithTheAoAndLogsThem()
    {
        foreach (var folder in new[] { "eventlog", "Edi", "Pull", "Rpc" })
        {
            // Creating the folder first lets Delete(true) run without throwing when the folder is
            // missing.
            Directory.CreateDirectory(folder).Delete(true);
            Directory.CreateDirectory(folder);
        }
        File.Delete("log.db");
        Query(File.ReadAllText("Log.sql"));
        // Sends Mono's event log entries to files in the eventlog folder, so the test can read
        // them back.
        Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:eventlog");
        // Written before the start, so the first Rpc tick uploads it.
        File.WriteAllText("Rpc/rpc", "<rpc/>");
        var ao = new WebClient { BaseAddress = ConfigurationManager.AppSettings["AoUrl"] };
        ao.UploadString("Edi", "<edi>1</edi>");
        ao.UploadString("Edi", "<edi>2</edi>");
        ao.UploadString("Pull", "<pull/>");

        // OnStart is non-public, so it is called through reflection with an empty argument array.
        typeof(Scheduler).GetMethod("OnStart", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(new Scheduler(), new object[] { new string[0] });

        // Asked last, as the AO gives the sent RPC back once.
        Assert.True(SpinWait.SpinUntil(() => Texts("Edi") == "<edi>1</edi> <edi>2</edi>" && Texts("Pull") == "<pull/>" && Texts("Rpc") == ""
            && (long)Query("SELECT COUNT(*) FROM Log WHERE Message LIKE 'INFO Received %'") == 3
            && new EventLog("Application").Entries.Cast<EventLogEntry>().Count(entry => entry.Source == "Scheduler" && entry.Message.StartsWith("Received ")) == 3
            && ao.DownloadString("Rpc") == "<rpc/>", 20000));
    }

    /// <summary>
    /// Sorting the contents removes any effect of the random file names on the order, so two Edi
    /// files give "&lt;edi&gt;1&lt;/edi&gt; &lt;edi&gt;2&lt;/edi&gt;".
    /// </summary>
    private static string Texts(string folder) => string.Join(" ", Directory.GetFiles(folder).Select(File.ReadAllText).OrderBy(text => text));

    private static object Query(string sql)
    {
        var setting = ConfigurationManager.ConnectionStrings["Logging"];
        // The provider name is loaded as a type name and created as the connection.
        using (var connection = (IDbConnection)Activator.CreateInstance(Type.GetType(setting.ProviderName)))
        {
            connection.ConnectionString = setting.ConnectionString;
            connection.Open();
            var command = connection.CreateCommand();
            command.CommandText = sql;
            return command.ExecuteScalar();
        }
    }
}
