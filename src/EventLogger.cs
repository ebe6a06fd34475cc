using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Reflection;
using System.IO;


namespace Intel.RST.HSBS.Common
{
    /// <summary>
    /// This class controls creation, deletion and writing of the Intel Host Base Services event log.
    /// </summary>
    public sealed class EventLogger
    {
        /// <summary>
        /// An <c>enum</c> used to specify the current source control that will be using this class.
        /// </summary>
        public enum EventSource
        {
            HSBSService,
            HSBSDashboard,
            Undefined
        }

        /// <summary>
        /// A static instance of the <c>EventLogger</c> class to perform operations on.
        /// </summary>
        private static readonly EventLogger instance = new EventLogger();

        /// <summary>
        /// A <c>bool</c> to signal if the event sources have been created.  This prevents
        /// multiple creations of the event sources.
        /// </summary>
        private bool eventSourcesCreated = false;

        /// <summary>
        /// The name of the event log file.
        /// </summary>
        static private string eventLogName = "Intel Rapid Storage Technology";

        /// <summary>
        /// <c>True</c> if the event log currently exists.
        /// </summary>
        static private bool eventLogExists = false;

        /// <summary>
        /// Collection of event sources controlled by this class.  Indexed on EventSource enum element.
        /// </summary>
        static private Dictionary<EventSource, string> eventSourceNames = new Dictionary<EventSource, string>();

        /// <summary>
        /// A static instance of the <c>EventLogger</c> class to perform operations on.
        /// </summary>
        static public EventLogger Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Gets the name of the event log.
        /// </summary>
        public string EventLogName
        {
            get
            {
                return eventLogName;
            }
        }

        /// <summary>
        /// Gets <c>True</c> if the Intel Host Base Services event log exists.
        /// </summary>
        public bool EventLogExists
        {
            get
            {
                return eventLogExists;
            }
        }

        /// <summary>
        /// The current event source that the logger will use for all event log entries.
        /// All other event sources will be ignored until a new event source is specified.
        /// </summary>
        private EventSource currentEventSource = EventSource.Undefined;

        /// <summary>
        /// Gets the current event source.
        /// </summary>
        public EventSource CurrentEventSource
        {
            get
            {
                return currentEventSource;
            }
        }

        /// <summary>
        /// Level of current event loggging. Events lower than the current event logging will not
        /// be logged to the event log.  Supports only Error and Information levels.
        /// Actually, any value besides Information will default to logging only Errors.
        /// </summary>
        private EventLogEntryType currentLoggingLevel = EventLogEntryType.Error;

        /// <summary>
        /// Gets or sets the current event logging level.
        /// </summary>
        public EventLogEntryType CurrentLoggingLevel
        {
            get
            {
                return currentLoggingLevel;
            }
            set
            {
                currentLoggingLevel = value;
            }
        }


        /// <summary>
        /// This static constructor will instantiate a class instance 
        /// and add all other event sources to the empty dictionary.
        /// </summary>
        static EventLogger()
        {
            // Check if HSBS event log exists
            eventLogExists = EventLog.Exists(eventLogName);

            // Create a collection of the event sources
            eventSourceNames.Add(EventSource.HSBSService, "Rapid Storage Technology Monitoring Service");
            eventSourceNames.Add(EventSource.HSBSDashboard, "Rapid Storage Technology Dashboard Add-in");
            eventSourceNames.Add(EventSource.Undefined, "Undefined Event Source");
        }

        /// <summary>
        /// This method creates the event log and all HSBS event sources.
        /// </summary>
        public bool CreateEventSources()
        {
            bool status = false;

            try
            {
                // Create the HSBS event sources
                foreach (KeyValuePair<EventSource, string> Source in eventSourceNames)
                {
                    if (EventLog.SourceExists(Source.Value))
                    {
                        // An existing source is deleted before being recreated so that it ends up
                        // registered under this log, even if it was registered under another log
                        // before.
                        EventLog.DeleteEventSource(Source.Value);
                    }
                    EventLog.CreateEventSource(Source.Value, eventLogName);
                }

                // The cached existence flag is refreshed because creating a source under a new log
                // name also creates that log.
                eventLogExists = EventLog.Exists(eventLogName);

                eventSourcesCreated = true;
                status = eventSourcesCreated;
            }
            catch
            {
                // A failure can leave some sources missing, even after an earlier successful call.
                eventSourcesCreated = false;
                status = eventSourcesCreated;
            }

            return status;
        }

        /// <summary>
        /// This method deletes the event log and all HSBS event sources.
        /// </summary>
        public bool DeleteEventLogAndSources()
        {
            bool status = false;

            try
            {
                if (EventLog.Exists(eventLogName))
                {
                    // The log is deleted before its sources. Each source is then checked
                    // separately, so sources left behind under other logs are removed too.
                    EventLog.Delete(eventLogName);
                }

                foreach (KeyValuePair<EventSource, string> Source in eventSourceNames)
                {
                    if (EventLog.SourceExists(Source.Value))
                    {
                        EventLog.DeleteEventSource(Source.Value);
                    }
                    // This is true only if the loop ran at least once without throwing; the
                    // dictionary always holds three entries.
                    status = true;
                }

            }
            catch
            {
                status = false;
            }
            finally
            {
                // The flag is refreshed even after a failure, so it reflects the log's real state
                // rather than the intended result.
                eventLogExists = EventLog.Exists(eventLogName);
            }

            return status;
        }

        /// <summary>
        /// This method sets the current event source that the logger will use.
        /// </summary>
        /// <param name="Source"><c>enum</c> specifying event source.
        /// </param>
        public void SetCurrentEventSource(EventSource Source)
        {
            currentEventSource = Source;
        }

        /// <summary>
        /// This method logs the input event message to the event log.
        /// </summary>
        /// <param name="EventMessage"><c>String</c> specifying the event message to be printed to the event log.
        /// </param>
        /// <param name="Severity"><c>EventLogEntryType</c> specifying the sevrity of the event to be logged to the event log.
        /// </param>
        /// <param name="ErrorCode"><c>Int32</c> specifying the error code to be logged to the event log.
        /// </param>
        public void LogEventMessage(string EventMessage, EventLogEntryType Severity, Int32 ErrorCode)
        {
            StackTrace StackTrace = new StackTrace(true);
            // Frame 1 is the caller of this method, so the entry reports where the log call was
            // made rather than this logger. Adding a wrapper between the caller and this method
            // would shift the reported frame.
            StackFrame CurrentStackFrame = StackTrace.GetFrame(1);

            StringBuilder EventText = new StringBuilder();
            Assembly CurrentAssembly = Assembly.GetExecutingAssembly();
            string LogSource = string.Empty;

            try
            {
                // Only writes events of level equal to or higher than current loggin level
                if (LogCurrentEvent(Severity) == false)
                {
                    return;
                }

                if (Severity == EventLogEntryType.Error || Severity == EventLogEntryType.Warning)
                {
                    // Only errors and warnings carry assembly and stack details; information
                    // entries hold just the message text.
                    BuildAssemblyDebugInfo(CurrentAssembly, CurrentStackFrame, ref EventText);
                }

                // Print event message (Error, Warning, or Information)
                EventText.Append("Event Message:\r\n");
                EventText.Append(EventMessage);

                // Write the event to the log
                eventSourceNames.TryGetValue(currentEventSource, out LogSource);
                // If no source was set, the current source stays Undefined and entries are written
                // under the "Undefined Event Source" name, which CreateEventSources also
                // registers.
                EventLog.WriteEntry(LogSource, EventText.ToString(), Severity, ErrorCode);
            }
            catch
            {
                // Empty catch
            }
        }

        /// <summary>
        /// This method logs the input informational event message to the event log when the logger is in Information mode.
        /// </summary>
        /// <param name="EventMessage"><c>String</c> specifying the event message to be printed to the event log.
        /// </param>
        public void LogInformationMessage(string EventMessage)
        {
            StringBuilder EventText = new StringBuilder();
            string LogSource = string.Empty;

            try
            {
                // Only writes information events when the logger is in Information mode
                if (LogCurrentEvent(EventLogEntryType.Information) == false)
                {
                    return;
                }

                // Print event message Information
                EventText.Append("Event Message:\r\n");
                EventText.Append(EventMessage);

                // Write the event to the log
                eventSourceNames.TryGetValue(currentEventSource, out LogSource);
                EventLog.WriteEntry(LogSource, EventText.ToString(), EventLogEntryType.Information, 0);
            }
            catch
            {
                // Empty catch
            }
        }

        /// <summary>
        /// This method logs the input <c>Exception</c> description to the event log.
        /// </summary>
        /// <param name="CodeException"><c>Exception</c> containing relevant information.
        /// </param>
        /// <param name="Severity"><c>EventLogEntryType</c> specifying the sevrity of the event to be logged to the event log.
        /// </param>
        /// <param name="ErrorCode"><c>Int32</c> specifying the error code to be logged to the event log.
        /// </param>
        public void LogException(Exception CodeException, EventLogEntryType Severity, Int32 ErrorCode)
        {
            StackTrace StackTrace = new StackTrace(true);
            StackFrame CurrentStackFrame = StackTrace.GetFrame(1);

            StringBuilder EventText = new StringBuilder();
            Assembly CurrentAssembly = Assembly.GetExecutingAssembly();
            string LogSource = string.Empty;

            try
            {
                // Only writes events of level equal to or higher than current loggin level
                if (LogCurrentEvent(Severity) == false)
                {
                    return;
                }

                BuildAssemblyDebugInfo(CurrentAssembly, CurrentStackFrame, ref EventText);

                // Print exception
                EventText.Append("Exception:\r\n");
                EventText.Append(string.Format("    Exception Type - {0}\r\n", CodeException.GetType().ToString()));
                EventText.Append(string.Format("    Message - {0}", CodeException.Message));

                // Write the event to the log
                eventSourceNames.TryGetValue(currentEventSource, out LogSource);
                EventLog.WriteEntry(LogSource, EventText.ToString(), Severity, ErrorCode);
            }
            catch
            {
                // Empty catch
            }
        }

        /// <summary>
        /// This method writes the input exception description to the event log.
        /// </summary>
        /// <param name="CodeException"><c>Exception</c> to be described and logged.</param>
        /// <param name="ErrorCode"><c>int</c>  that the exception template does not directly provide to a logger.</param>
        public void LogException(Exception CodeException, Int32 ErrorCode)
        {
            StackTrace StackTrace = new StackTrace(true);
            // Frame 1 is the caller of this overload; calling it through the other LogException
            // overload would report that overload instead of the original caller.
            StackFrame CurrentStackFrame = StackTrace.GetFrame(1);
            StringBuilder EventText = new StringBuilder();
            Assembly CurrentAssembly = Assembly.GetExecutingAssembly();
            string LogSource = string.Empty;

            try
            {
                // This overload always logs as Error and skips the level filter, so it writes even
                // when the level would suppress other entries.
                BuildAssemblyDebugInfo(CurrentAssembly, CurrentStackFrame, ref EventText);

                // Print exception
                EventText.Append("Exception:\r\n");
                EventText.Append(string.Format("    Exception Type - {0}\r\n", CodeException.GetType().ToString()));
                EventText.Append(string.Format("    Message - {0}", CodeException.Message));

                // Write the event to the log
                eventSourceNames.TryGetValue(currentEventSource, out LogSource);
                EventLog.WriteEntry(LogSource, EventText.ToString(), EventLogEntryType.Error, ErrorCode);
            }
            catch
            {
                // Empty catch
            }
        }


        /// <summary>
        /// A helper method to build various assembly information for debugging purposes.  Information
        /// built into the input <see cref="StringBuilder"/>.
        /// </summary>
        /// <param name="CurrentAssembly"><c>Assembly</c> to gather information from.</param>
        /// <param name="CurrentStackFrame"><c>StackFrame</c> to gather information from.</param>
        /// <param name="EventText"><see cref="StringBuilder"/> that will be appended with error information.</param>
        private void BuildAssemblyDebugInfo(Assembly CurrentAssembly, StackFrame CurrentStackFrame, ref StringBuilder EventText)
        {
            // Print assembly name and version
            EventText.Append("Assembly:\r\n");
            EventText.Append(string.Format("    Name - {0}\r\n", CurrentAssembly.GetName().Name));
            // The version is read from the assembly containing this logger, not from the caller's
            // assembly.
            EventText.Append(string.Format("    Version - {0}\r\n\r\n", CurrentAssembly.GetName().Version.ToString()));

            // Print stack frame information
            EventText.Append("Stack Frame:\r\n");
            // GetFileName returns null when no debug symbols are available; the file name then
            // comes out empty and the line number as 0.
            EventText.Append(string.Format("    Filename - {0}\r\n", Path.GetFileName(CurrentStackFrame.GetFileName())));
            EventText.Append(string.Format("    Method - {0}\r\n", CurrentStackFrame.GetMethod()));
            EventText.Append(string.Format("    Line Number - {0}\r\n\r\n", CurrentStackFrame.GetFileLineNumber().ToString()));
        }

        /// <summary>
        /// Determines if an event of a given severity should be written to the event log given the current
        /// level of event logging.
        /// </summary>
        /// <param name="Severity">Severity of event being logged.</param>
        /// <returns><c>True</c> if the event should be logged.</returns>
        private bool LogCurrentEvent(EventLogEntryType Severity)
        {
            switch (Severity)
            {
                case EventLogEntryType.Error:
                    return true;

                case EventLogEntryType.Warning:
                    // Warnings are dropped only when the level is Error. Any other level,
                    // including Information or an unsupported value, lets them through.
                    if (currentLoggingLevel == EventLogEntryType.Error)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }

                case EventLogEntryType.Information:
                    // Information entries pass only at the Information level. Unsupported levels
                    // behave like Error for information entries.
                    if (currentLoggingLevel == EventLogEntryType.Information)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                // Other entry types, such as audit success or failure, are never written.
                default:
                    return false;
            }
        }
    }
}
