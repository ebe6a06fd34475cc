/*
 * Stand-in for the Windows service control manager's SetServiceStatus in advapi32.dll,
 * for machines that have none. It keeps the last status it was handed and prints it.
 * Built with gcc into libadvapi32.so by stubs/advapi32.targets.
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

/* The seven 32-bit fields, in the order that SetWindowsServiceStatus declares them. */
typedef struct
{
    int32_t ServiceType;
    int32_t CurrentState;
    int32_t ControlsAccepted;
    int32_t Win32ExitCode;
    int32_t ServiceSpecificExitCode;
    int32_t CheckPoint;
    int32_t WaitHint;
} ServiceStatus;

/* The last status handed to SetServiceStatus. */
static ServiceStatus LastStatus;

/* Keeps the status, prints it on one line and returns nonzero. */
int SetServiceStatus(void *ServiceHandle, const ServiceStatus *Status)
{
    memcpy(&LastStatus, Status, sizeof(LastStatus));
    printf("SetServiceStatus: type %d, state %d, controls accepted %d, exit code %d, service-specific exit code %d, check point %d, wait hint %d\n",
        Status->ServiceType, Status->CurrentState, Status->ControlsAccepted, Status->Win32ExitCode,
        Status->ServiceSpecificExitCode, Status->CheckPoint, Status->WaitHint);
    fflush(stdout);
    return 1;
}

/* Copies the kept status back and returns nonzero. */
int QueryServiceStatus(void *ServiceHandle, ServiceStatus *Status)
{
    memcpy(Status, &LastStatus, sizeof(LastStatus));
    return 1;
}
