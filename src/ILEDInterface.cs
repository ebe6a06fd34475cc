using System;

namespace Intel.RST.HSBS.Common
{
    /// <summary>
    /// Interface to the engine that drives the drive status LEDs.
    /// </summary>
    public interface ILEDInterface
    {
        /// <summary>
        /// Checks to see if the connection to the LED is up.
        /// </summary>
        /// <returns>Connection state.</returns>
        bool IsConnected();

        /// <summary>
        /// Connects to the LED engine.
        /// </summary>
        /// <returns>Success of the action.</returns>
        bool Connect();

        /// <summary>
        /// Tells the LED engine to close its connection to the host system.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Function to set the LED indications.
        /// </summary>
        /// <param name="DriveIndex">Index of the drive.</param>
        /// <param name="DiskState">Disk table state.</param>
        /// <param name="VolumeState">Raw volume state.</param>
        /// <returns>Success of the action.</returns>
        bool SetLEDDisplay(uint DriveIndex, IAStorUtil.DiskTable DiskState, IAStorUtil.RawVolumeState VolumeState);
    }
}
