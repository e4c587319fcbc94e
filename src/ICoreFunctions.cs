/*
 * Declares the COM-visible core device contract: enumerating devices, opening one by index, reset,
 * identification, calibration query, info strings and named parameter lookups typed as int or
 * double.
 */
using System;
using System.Runtime.InteropServices;

namespace DordaTix
{
    /// <summary>
    /// The fixed Guid is the interface identity COM clients bind to, so changing it breaks them.
    /// </summary>
    [Guid("1645A287-A31E-4f75-B1C5-ED661835DED8")]
    public interface ICoreFunctions
    {
        /// <summary>
        /// DispIds fix the dispatch numbers late-bound callers use, so renumbering breaks existing
        /// clients.
        /// </summary>
        [DispId(1)]
        int getNumDevices();
        [DispId(2)]
        String openDevice(int deviceIndex);
        [DispId(3)]
        void closeDevice();
        [DispId(4)]
        void resetDevice();
        [DispId(5)]
        bool identifyDevice();
        [DispId(6)]
        bool isCalibrated();
        [DispId(7)]
        string[] attachedDeviceInfo();
        [DispId(8)]
        string serialNumber();
        [DispId(9)]
        string[] getAnalogChannelTypes(int channel);

        [DispId(10)]
        int deviceParameter_int(string paramDesc);
        [DispId(11)]
        double deviceParameter_double(string paramDesc);
        string FirmwareVersion { get; }
        string HardwareRevision { get; }
    }
}
