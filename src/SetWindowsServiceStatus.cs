using System;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace Intel.RST.HSBS.Common
{
    /// <summary>
    /// This class offers setting of the Windows Service status.
    /// </summary>
    public class SetWindowsServiceStatus
    {
        /// <summary>
        /// Win32 exit code: no error.
        /// </summary>
        public const int WIN32_EXIT_CODE_NO_ERROR = 0;

        /// <summary>
        /// Win32 exit code: the service has not been started.
        /// </summary>
        public const int WIN32_EXIT_CODE_SERVICE_NOT_STARTED = 1062;

        /// <summary>
        /// Win32 exit code: an exception occurred in the service.
        /// </summary>
        public const int WIN32_EXIT_CODE_EXCEPTION_IN_SERVICE = 1064;

        /// <summary>
        /// Win32 exit code: the database does not exist.
        /// </summary>
        public const int WIN32_EXIT_CODE_DATABASE_DOES_NOT_EXIST = 1065;

        /// <summary>
        /// Win32 exit code: the service returned a service specific error code.
        /// </summary>
        public const int WIN32_EXIT_CODE_SERVICE_SPECIFIC_ERROR_CODE = 1066;

        /// <summary>
        /// An <c>enum</c> used to specify Windows Service state.
        /// </summary>
        public enum State
        {
            SERVICE_STOPPED = 1,
            SERVICE_START_PENDING = 2,
            SERVICE_STOP_PENDING = 3,
            SERVICE_RUNNING = 4,
            SERVICE_CONTINUE_PENDING = 5,
            SERVICE_PAUSE_PENDING = 6,
            SERVICE_PAUSED = 7
        }

        /// <summary>
        /// An <c>enum</c> used to specify control codes accepted by the service.
        /// </summary>
        public enum ControlsAccepted
        {
            ACCEPT_STOP = 1,
            ACCEPT_PAUSE_CONTINUE = 2,
            ACCEPT_SHUTDOWN = 4,
            ACCEPT_POWER_EVENT = 64,
            ACCEPT_SESSION_CHANGE = 128,
        }

        /// <summary>
        /// Service type of a service that runs in its own process.
        /// </summary>
        private const int SERVICE_WIN32_OWN_PROCESS = 16;

        /// <summary>
        /// <c>struct</c> that describes Windows Service status.
        /// Used by the Windows API call SetServiceStatus.
        /// </summary>
        private struct SERVICE_STATUS
        {
            /// <summary>
            /// The field order and the 32-bit sizes must match the native SERVICE_STATUS layout for
            /// the marshalled call to work.
            /// </summary>
            public int serviceType;
            public int currentState;
            public int controlsAccepted;
            public int win32ExitCode;
            public int serviceSpecificExitCode;
            public int checkPoint;
            public int waitHint;
        }

        /// <summary>
        /// Updates the service control manager's status information for the service.
        /// </summary>
        /// <param name="hServiceHandle">Service status handle retrieved by the RegisterServiceCtrlHandler</param>
        /// <param name="lpServiceStatus">Instance of the SERVICE_STATUS struct</param>
        /// <returns>Returns nonzero value if successful</returns>
        [DllImport("advapi32.dll")]
        private static extern bool SetServiceStatus(System.IntPtr hServiceHandle, ref SERVICE_STATUS lpServiceStatus);

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SetWindowsServiceStatus()
        {
        }

        /// <summary>
        /// Sets the Windows Service status.
        /// </summary>
        /// <param name="Service">Service object. Used to determine the states the service has control over.</param>
        /// <param name="ServiceHandle">Service status handle retrieved by the RegisterServiceCtrlHandler.</param>
        /// <param name="ErrorCode">Describes the error condition that the service is currently experiencing.</param>
        /// <param name="ServiceSpecificErrorCode">Service exit code in the case of a service specific error.</param>
        public void SetStatus(System.ServiceProcess.ServiceBase Service, System.IntPtr ServiceHandle, int ErrorCode, int ServiceSpecificErrorCode)
        {
            SERVICE_STATUS serviceStatus = new SERVICE_STATUS();

            try
            {
                // The state is always reported as stopped, so this method is meant only for
                // reporting a service's final exit status to the service control manager.
                serviceStatus.currentState = (int)State.SERVICE_STOPPED;
                serviceStatus.serviceType = SERVICE_WIN32_OWN_PROCESS;
                serviceStatus.waitHint = 0;
                serviceStatus.win32ExitCode = ErrorCode;
                // Windows reads the service-specific code only when the Win32 exit code is 1066.
                // For any other code, the service-specific code is forced to 0.
                if (ErrorCode == WIN32_EXIT_CODE_SERVICE_SPECIFIC_ERROR_CODE)
                {
                    serviceStatus.serviceSpecificExitCode = ServiceSpecificErrorCode;
                }
                else
                {
                    serviceStatus.serviceSpecificExitCode = 0;
                }
                serviceStatus.checkPoint = 0;

                // The accepted controls are built as a bit mask from the service's capability
                // flags. For example, a service that can stop and shut down reports 1 | 4 = 5.
                if (Service.CanStop == true)
                {
                    serviceStatus.controlsAccepted = (int)ControlsAccepted.ACCEPT_STOP;
                }
                else
                {
                    serviceStatus.controlsAccepted = 0;
                }

                if (Service.CanShutdown == true)
                {
                    serviceStatus.controlsAccepted = serviceStatus.controlsAccepted | (int)ControlsAccepted.ACCEPT_SHUTDOWN;
                }

                if (Service.CanPauseAndContinue == true)
                {
                    serviceStatus.controlsAccepted = serviceStatus.controlsAccepted | (int)ControlsAccepted.ACCEPT_PAUSE_CONTINUE;
                }

                if (Service.CanHandleSessionChangeEvent == true)
                {
                    serviceStatus.controlsAccepted = serviceStatus.controlsAccepted | (int)ControlsAccepted.ACCEPT_SESSION_CHANGE;
                }

                if (Service.CanHandlePowerEvent == true)
                {
                    serviceStatus.controlsAccepted = serviceStatus.controlsAccepted | (int)ControlsAccepted.ACCEPT_POWER_EVENT;
                }

                // The boolean result is ignored, so a rejected status update goes unreported; only
                // exceptions reach the catch.
                SetServiceStatus(ServiceHandle, ref serviceStatus);
            }
            catch (Exception Ex)
            {
                // The code 100 is passed through as the event log entry's ID, and the exception is
                // logged as an Error under the current event source.
                EventLogger.Instance.LogException(Ex, 100);
            }
        }

    }
}
