using System;
using System.Diagnostics;
using System.ServiceProcess;
using Intel.RST.HSBS.Common;

namespace Example
{
    /// <summary>
    /// A caller's part: writes to the product's event log and reports a service's final status.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// A service that can stop and shut down, and reports its final status when it ends.
        /// </summary>
        private class ExampleService : ServiceBase
        {
            /// <summary>
            /// Sets the service's capability flags.
            /// </summary>
            public ExampleService()
            {
                CanStop = true;
                CanShutdown = true;
            }

            /// <summary>
            /// Reports a service-specific exit code as the service's final status.
            /// </summary>
            public void ReportExit()
            {
                new SetWindowsServiceStatus().SetStatus(this, ServiceHandle, SetWindowsServiceStatus.WIN32_EXIT_CODE_SERVICE_SPECIFIC_ERROR_CODE, 3);
            }
        }

        /// <summary>
        /// Creates the log, writes to it, prints what landed, deletes it and reports the service's exit.
        /// </summary>
        public static void Main()
        {
            EventLogger Logger = EventLogger.Instance;
            Console.WriteLine("Created the event log and its sources: {0}", Logger.CreateEventSources());

            Logger.SetCurrentEventSource(EventLogger.EventSource.HSBSService);
            Logger.LogEventMessage("The disk on port 2 failed.", EventLogEntryType.Error, 10);
            Logger.LogEventMessage("This is dropped at the Error level.", EventLogEntryType.Information, 11);
            Logger.CurrentLoggingLevel = EventLogEntryType.Information;
            Logger.LogInformationMessage("The volume is ready.");
            try
            {
                throw new InvalidOperationException("The scan stopped.");
            }
            catch (Exception Ex)
            {
                Logger.LogException(Ex, 12);
            }

            using (EventLog Log = new EventLog(Logger.EventLogName))
            {
                foreach (EventLogEntry Entry in Log.Entries)
                {
                    Console.WriteLine();
                    Console.WriteLine("{0} {1} from {2}:", Entry.EntryType, Entry.InstanceId, Entry.Source);
                    Console.WriteLine(Entry.Message.Replace("\r\n", "\n"));
                }
            }

            Console.WriteLine();
            Console.WriteLine("Deleted the event log and its sources: {0}", Logger.DeleteEventLogAndSources());

            new ExampleService().ReportExit();
        }
    }
}
