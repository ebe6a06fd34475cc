using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using Xunit;

namespace Intel.RST.HSBS.Common.Tests
{
    /// <summary>
    /// Tests of <c>SetWindowsServiceStatus</c>, read back through the stand-in for the service control manager.
    /// </summary>
    [Collection("EventLog")]
    public class SetWindowsServiceStatusTests
    {
        /// <summary>
        /// A service that can stop and shut down, and reports its final status as a service does.
        /// </summary>
        private class StoppingService : ServiceBase
        {
            /// <summary>
            /// Sets the service's capability flags.
            /// </summary>
            public StoppingService()
            {
                CanStop = true;
                CanShutdown = true;
            }

            /// <summary>
            /// Reports the service's final status.
            /// </summary>
            /// <param name="ErrorCode">Win32 exit code.</param>
            /// <param name="ServiceSpecificErrorCode">Service-specific exit code.</param>
            public void ReportStatus(int ErrorCode, int ServiceSpecificErrorCode)
            {
                new SetWindowsServiceStatus().SetStatus(this, ServiceHandle, ErrorCode, ServiceSpecificErrorCode);
            }
        }

        /// <summary>
        /// Copies back the last status that the stand-in was handed, as seven 32-bit fields.
        /// </summary>
        /// <param name="ServiceHandle">Service status handle.</param>
        /// <param name="Status">Array that receives the fields.</param>
        /// <returns>Nonzero on success.</returns>
        [DllImport("advapi32.dll")]
        private static extern bool QueryServiceStatus(IntPtr ServiceHandle, [Out] int[] Status);

        /// <summary>
        /// Reads back the last status that arrived.
        /// </summary>
        /// <returns>Type, state, controls accepted, exit code, service-specific code, check point and wait hint.</returns>
        private static int[] ArrivedStatus()
        {
            int[] Status = new int[7];
            Assert.True(QueryServiceStatus(IntPtr.Zero, Status));
            return Status;
        }

        /// <summary>
        /// A stopped status arrives with the flags' controls mask and the service-specific code for 1066.
        /// </summary>
        [Fact]
        public void SetStatus_ReportsTheStoppedStatus()
        {
            new StoppingService().ReportStatus(SetWindowsServiceStatus.WIN32_EXIT_CODE_SERVICE_SPECIFIC_ERROR_CODE, 9);

            Assert.Equal(new int[] { 16, 1, 5, 1066, 9, 0, 0 }, ArrivedStatus());
        }

        /// <summary>
        /// With another exit code the service-specific code is 0.
        /// </summary>
        [Fact]
        public void SetStatus_DropsTheServiceSpecificCodeForOtherExitCodes()
        {
            new StoppingService().ReportStatus(SetWindowsServiceStatus.WIN32_EXIT_CODE_EXCEPTION_IN_SERVICE, 9);

            Assert.Equal(new int[] { 16, 1, 5, 1064, 0, 0, 0 }, ArrivedStatus());
        }

        /// <summary>
        /// An exception inside the call is logged as an Error with event ID 100 under the current source.
        /// </summary>
        [Fact]
        public void SetStatus_LogsAnException()
        {
            EventLoggerTests.StartNewLog();
            EventLogger.Instance.SetCurrentEventSource(EventLogger.EventSource.HSBSService);

            new SetWindowsServiceStatus().SetStatus(null, IntPtr.Zero, 0, 0);

            EventLogEntry Entry = Assert.Single(EventLoggerTests.Entries());
            Assert.Equal(EventLogEntryType.Error, Entry.EntryType);
            Assert.Equal(100, Entry.InstanceId);
            Assert.Equal(EventLoggerTests.sourceNames[0], Entry.Source);
            Assert.Contains("System.NullReferenceException", Entry.Message);
        }
    }
}
