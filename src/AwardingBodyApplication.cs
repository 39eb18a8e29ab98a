/*
 * Moves documents between the AO, reached over HTTP at the configured AoUrl, and folders under the
 * application base directory, on three schedules. Two timers fire at once and then every
 * configured interval: one downloads Edi documents until the AO returns an empty string, and the
 * other uploads and deletes each Rpc file. A background thread keeps downloading Pull documents.
 * Every call goes through Exchange, which logs and swallows exceptions so the timers and the
 * thread keep running.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading;
using log4net;

namespace ELRALIN.ClientFramework.Application
{
    // Exchanges documents with the awarding organisation (AO).
    public static class AwardingBodyApplication
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(AwardingBodyApplication));
        private static readonly string AoUrl = ConfigurationManager.AppSettings["AoUrl"];
        private static Timer ediTimer, rpcTimer; // kept from garbage collection

        public static void PollEdiSpecificInterval()
        {
            // A System.Threading.Timer callback does not wait for the previous one, so a run that
            // lasts longer than the interval can overlap the next.
            ediTimer = new Timer(_ => Exchange(() => { while (Receive("Edi")) { } }), null, 0, Milliseconds("EdiInterval"));
        }

        public static void SendRpcSpecificInterval()
        {
            rpcTimer = new Timer(_ => Exchange(() =>
            {
                foreach (var path in Directory.GetFiles(Folder("Rpc")))
                {
                    // A file is deleted only after its upload returns; if the upload throws, the
                    // file and any later ones stay for the next tick.
                    var answer = new WebClient().UploadString(AoUrl + "Rpc", File.ReadAllText(path));
                    File.Delete(path);
                    Log.Info("Sent " + path + ": " + answer);
                }
            }), null, 0, Milliseconds("RpcInterval"));
        }

        public static void StartPullRequest()
        {
            new Thread(() =>
            {
                while (true)
                {
                    // Exchange returns false only when the call throws, so the thread waits the
                    // Rpc interval after a failure and loops straight on otherwise.
                    Thread.Sleep(Exchange(() => Receive("Pull")) ? 0 : Milliseconds("RpcInterval"));
                }
            }) { IsBackground = true }.Start();
        }

        // False when the AO has none.
        private static bool Receive(string kind)
        {
            var document = new WebClient().DownloadString(AoUrl + kind);
            if (document != "")
            {
                // A new Guid as the name keeps two received documents from overwriting each other.
                var path = Path.Combine(Folder(kind), Guid.NewGuid().ToString());
                File.WriteAllText(path, document);
                Log.Info("Received " + path);
            }
            return document != "";
        }

        private static bool Exchange(Action exchange)
        {
            try
            {
                exchange();
                return true;
            }
            catch (Exception e)
            {
                Log.Error("Exchange with the AO failed", e);
                return false;
            }
        }

        /// <summary>
        /// CreateDirectory does not fail on an existing folder, so each call creates the folder on
        /// demand and returns its full path.
        /// </summary>
        private static string Folder(string kind) => Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, kind)).FullName;

        /// <summary>
        /// Settings are in seconds, so "30" gives 30000.
        /// </summary>
        private static int Milliseconds(string setting) => int.Parse(ConfigurationManager.AppSettings[setting]) * 1000;
    }
}
