/*
 * Runs as a Windows service. On start it adds database and event-log logging appenders, then runs
 * three AwardingBodyApplication calls in order on a background task. If that task faults, the
 * error is logged and the service stops itself.
 */
using System.ComponentModel;
using System.ServiceProcess;
using System.Threading.Tasks;
using ELRALIN.ClientFramework.Application;
using ELRALIN.Logging;
using log4net;

namespace ELRALIN.Core.Component
{
    internal class Scheduler : ServiceBase
    {
        private IContainer components;

        public Scheduler()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            Logger.AddAdoNetAppender(); // use this for ADO.Net (MS SQL) logging
            Logger.AddEventLogAppender();
            
            // OnStart returns without waiting for these calls, so they run after the service has
            // reported itself started.
            Task.Run(() =>
            {
                AwardingBodyApplication.PollEdiSpecificInterval();
                AwardingBodyApplication.SendRpcSpecificInterval();
                AwardingBodyApplication.StartPullRequest();
            }).ContinueWith(task => { if (task.IsFaulted) { LogManager.GetLogger(GetType()).Error("Start failed", task.Exception); Stop(); } });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            this.ServiceName = "Scheduler";
        }
    }
}
