using PlugIn;

namespace DordaTix
{
    /// <summary>
    /// One entry of the device list: the plug-in that found the board, the board's own 0-based
    /// index in that plug-in, and its serial number.
    /// </summary>
    internal class DeviceInformation
    {
        public IDevicePlugin USBDriver;
        public int DeviceIndex;
        public string SerialNumber;
    }
}
