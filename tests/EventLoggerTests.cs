using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Xunit;

namespace Intel.RST.HSBS.Common.Tests
{
    /// <summary>
    /// Tests of the jobs of <c>EventLogger</c>, read back from Mono's file-backed event log.
    /// </summary>
    [Collection("EventLog")]
    public class EventLoggerTests
    {
        /// <summary>
        /// The names of the three event sources that the logger registers.
        /// </summary>
        internal static readonly string[] sourceNames = new string[]
        {
            "Rapid Storage Technology Monitoring Service",
            "Rapid Storage Technology Dashboard Add-in",
            "Undefined Event Source"
        };

        /// <summary>
        /// Starts each test with a new, empty log, no event source set and the Error level.
        /// </summary>
        public EventLoggerTests()
        {
            StartNewLog();
            EventLogger.Instance.SetCurrentEventSource(EventLogger.EventSource.Undefined);
            EventLogger.Instance.CurrentLoggingLevel = EventLogEntryType.Error;
        }

        /// <summary>
        /// Deletes the log and its sources and creates them again, empty.
        /// </summary>
        internal static void StartNewLog()
        {
            EventLogger.Instance.DeleteEventLogAndSources();
            EventLogger.Instance.CreateEventSources();
        }

        /// <summary>
        /// Reads back the entries of the logger's event log.
        /// </summary>
        /// <returns>The entries, oldest first.</returns>
        internal static List<EventLogEntry> Entries()
        {
            using (EventLog Log = new EventLog(EventLogger.Instance.EventLogName))
            {
                return Log.Entries.Cast<EventLogEntry>().ToList();
            }
        }

        /// <summary>
        /// Creating the sources creates the log and moves a source registered under another log to it.
        /// </summary>
        [Fact]
        public void CreateEventSources_CreatesTheLogAndMovesSourcesUnderIt()
        {
            EventLogger.Instance.DeleteEventLogAndSources();
            EventLog.CreateEventSource(sourceNames[0], "Application");

            Assert.True(EventLogger.Instance.CreateEventSources());

            Assert.True(EventLog.Exists(EventLogger.Instance.EventLogName));
            Assert.True(EventLogger.Instance.EventLogExists);
            foreach (string SourceName in sourceNames)
            {
                Assert.Equal(EventLogger.Instance.EventLogName, EventLog.LogNameFromSourceName(SourceName, "."));
            }
        }

        /// <summary>
        /// A later call that fails returns false, even after an earlier call succeeded.
        /// </summary>
        [Fact]
        public void CreateEventSources_ReturnsFalseWhenALaterCallFails()
        {
            EventLog.Delete(EventLogger.Instance.EventLogName);
            EventLog.CreateEventSource(EventLogger.Instance.EventLogName, "Application");

            bool Created = EventLogger.Instance.CreateEventSources();
            EventLog.DeleteEventSource(EventLogger.Instance.EventLogName);

            Assert.False(Created);
        }

        /// <summary>
        /// Deleting removes the log and its sources.
        /// </summary>
        [Fact]
        public void DeleteEventLogAndSources_RemovesTheLogAndItsSources()
        {
            Assert.True(EventLogger.Instance.DeleteEventLogAndSources());

            Assert.False(EventLog.Exists(EventLogger.Instance.EventLogName));
            Assert.False(EventLogger.Instance.EventLogExists);
            foreach (string SourceName in sourceNames)
            {
                Assert.False(EventLog.SourceExists(SourceName));
            }
        }

        /// <summary>
        /// An error is written under the current source with the caller's details and the message.
        /// </summary>
        [Fact]
        public void LogEventMessage_WritesAnErrorWithTheCallerAndTheMessage()
        {
            EventLogger.Instance.SetCurrentEventSource(EventLogger.EventSource.HSBSDashboard);

            EventLogger.Instance.LogEventMessage("The disk failed.", EventLogEntryType.Error, 42);

            EventLogEntry Entry = Assert.Single(Entries());
            Assert.Equal(EventLogEntryType.Error, Entry.EntryType);
            Assert.Equal(42, Entry.InstanceId);
            Assert.Equal(sourceNames[1], Entry.Source);
            Assert.Contains("Assembly:", Entry.Message);
            Assert.Contains("Stack Frame:", Entry.Message);
            Assert.Contains("LogEventMessage_WritesAnErrorWithTheCallerAndTheMessage", Entry.Message);
            Assert.EndsWith("Event Message:\r\nThe disk failed.", Entry.Message);
        }

        /// <summary>
        /// Warnings and information are dropped at the Error level and written at the Information level,
        /// information with the message text alone.
        /// </summary>
        [Fact]
        public void LogEventMessage_WritesWarningAndInformationOnlyAtTheInformationLevel()
        {
            EventLogger.Instance.LogEventMessage("Dropped warning.", EventLogEntryType.Warning, 1);
            EventLogger.Instance.LogEventMessage("Dropped information.", EventLogEntryType.Information, 2);
            Assert.Empty(Entries());

            EventLogger.Instance.CurrentLoggingLevel = EventLogEntryType.Information;
            EventLogger.Instance.LogEventMessage("Written warning.", EventLogEntryType.Warning, 3);
            EventLogger.Instance.LogEventMessage("Written information.", EventLogEntryType.Information, 4);

            List<EventLogEntry> Written = Entries();
            Assert.Equal(new long[] { 3, 4 }, Written.Select(Entry => Entry.InstanceId));
            Assert.Equal(EventLogEntryType.Warning, Written[0].EntryType);
            Assert.Equal("Event Message:\r\nWritten information.", Written[1].Message);
        }

        /// <summary>
        /// An information message is dropped at the Error level and written at the Information level,
        /// with the message text alone.
        /// </summary>
        [Fact]
        public void LogInformationMessage_WritesOnlyAtTheInformationLevel()
        {
            EventLogger.Instance.LogInformationMessage("Dropped.");
            Assert.Empty(Entries());

            EventLogger.Instance.CurrentLoggingLevel = EventLogEntryType.Information;
            EventLogger.Instance.LogInformationMessage("The volume is ready.");

            EventLogEntry Entry = Assert.Single(Entries());
            Assert.Equal(EventLogEntryType.Information, Entry.EntryType);
            Assert.Equal("Event Message:\r\nThe volume is ready.", Entry.Message);
        }

        /// <summary>
        /// An exception with a severity is dropped or written as the level says, with its type and message.
        /// </summary>
        [Fact]
        public void LogException_WithASeverity_FollowsTheLevel()
        {
            EventLogger.Instance.LogException(new InvalidOperationException("Dropped."), EventLogEntryType.Warning, 5);
            Assert.Empty(Entries());

            EventLogger.Instance.CurrentLoggingLevel = EventLogEntryType.Information;
            EventLogger.Instance.LogException(new InvalidOperationException("The scan stopped."), EventLogEntryType.Warning, 6);

            EventLogEntry Entry = Assert.Single(Entries());
            Assert.Equal(EventLogEntryType.Warning, Entry.EntryType);
            Assert.Equal(6, Entry.InstanceId);
            Assert.Contains("Exception Type - System.InvalidOperationException", Entry.Message);
            Assert.Contains("Message - The scan stopped.", Entry.Message);
        }

        /// <summary>
        /// An exception with only a code is written as an Error with the code as event ID.
        /// </summary>
        [Fact]
        public void LogException_WithACode_WritesAnError()
        {
            EventLogger.Instance.LogException(new ArgumentException("The disk is missing."), 7);

            EventLogEntry Entry = Assert.Single(Entries());
            Assert.Equal(EventLogEntryType.Error, Entry.EntryType);
            Assert.Equal(7, Entry.InstanceId);
            Assert.Contains("Exception Type - System.ArgumentException", Entry.Message);
            Assert.Contains("Message - The disk is missing.", Entry.Message);
        }
    }
}
