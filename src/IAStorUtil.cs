using System;

namespace Intel.RST.HSBS.Common
{
    /// <summary>
    /// Holds the storage driver types that are shared with the LED engine.
    /// </summary>
    public class IAStorUtil
    {
        /// <summary>
        /// An <c>enum</c> used to specify the state of a disk in the disk table.
        /// </summary>
        public enum DiskTable
        {
        }

        /// <summary>
        /// An <c>enum</c> used to specify the raw state of a volume.
        /// </summary>
        public enum RawVolumeState
        {
        }
    }
}
