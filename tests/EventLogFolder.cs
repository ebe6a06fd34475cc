using System;
using System.IO;
using Xunit;

namespace Intel.RST.HSBS.Common.Tests
{
    /// <summary>
    /// Points Mono's file-backed event log at a folder of this run's own, before the logger first
    /// reads it, and removes the folder after the run.
    /// </summary>
    public sealed class EventLogFolder : IDisposable
    {
        /// <summary>
        /// The folder that holds this run's event logs.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "eventlog-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Chooses Mono's file-backed event log in this run's folder.
        /// </summary>
        public EventLogFolder()
        {
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + folder);
        }

        /// <summary>
        /// Removes this run's folder.
        /// </summary>
        public void Dispose()
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
    }

    /// <summary>
    /// The tests that share the one logger and its event log; they run one at a time.
    /// </summary>
    [CollectionDefinition("EventLog", DisableParallelization = true)]
    public class EventLogCollection : ICollectionFixture<EventLogFolder>
    {
    }
}
