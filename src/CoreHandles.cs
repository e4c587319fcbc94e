/*
 * Wraps an opened I/O board behind interface classes that take channel numbers from 1 and pass
 * them to the device from 0. CoreFunctions handles discovery: findIDevicePlugins loads plugin
 * assemblies from a folder named in a registry setting, refreshDevices asks each plugin for its
 * attached boards and lists them in order, and openDevice opens one of them and checks its
 * firmware. The digital, analog, PWM and audio classes each keep a device reference handed in
 * through SetOpenedDevice. That method must be called before any of their other members, since
 * nothing else sets the field.
 */
using System;
using System.Collections;
using System.Reflection;
using Microsoft.Win32;
using System.IO;

using PlugIn;

namespace DordaTix
{
    /// <summary>
    /// Converts between the caller's int flags and the device's bool arrays, and shifts single
    /// channel numbers down by one.
    /// </summary>
    internal class DigitalIO : IDigitalIO, ICodeGen
    {
        IOBoardDevice OpenedDevice;
        internal void SetOpenedDevice(ref IOBoardDevice device) { OpenedDevice = device; }

        public int[] getDigitalDirections()
        {
            // Each true becomes 1 and each false 0, so a device reporting {true, false} yields {1,
            // 0}.
            bool[] dirs = OpenedDevice.getDigitalDirections();
            int[] dirs_int = new int[dirs.Length];
            for (int ii = 0; ii < dirs.Length; ii++)
                dirs_int[ii] = dirs[ii] ? 1 : 0;
            return dirs_int;
        }
        /// <summary>
        /// Channel 1 reaches the device as index 0; the same shift applies to every single-channel
        /// member here.
        /// </summary>
        public bool getDigitalDirection(int channel) { return OpenedDevice.getDigitalDirection(channel - 1); }
        public bool setDigitalDirections(int[] states_int)
        {
            // Only exactly 1 counts as true; 0, 2 or -1 all become false, so {1, 2} is sent as
            // {true, false}.
            bool[] states = new bool[states_int.Length];
            for (int ii = 0; ii < states_int.Length; ii++)
                states[ii] = states_int[ii] == 1;
            return OpenedDevice.setDigitalDirections(states);
        }
        public bool setDigitalDirection(int channel, bool state) { return OpenedDevice.setDigitalDirection(channel - 1, state); }
        public int[] getDigitalStates()
        {
            bool[] states = OpenedDevice.getDigitalStates();
            int[] states_int = new int[states.Length];
            for (int ii = 0; ii < states.Length; ii++)
                states_int[ii] = states[ii] ? 1 : 0;
            return states_int;
        }
        public bool getDigitalState(int channel) { return OpenedDevice.getDigitalState(channel - 1); }
        public bool setDigitalStates(int[] states_int)
        {
            // Same mapping as setDigitalDirections: only the value 1 becomes true.
            bool[] states = new bool[states_int.Length];
            for (int ii = 0; ii < states_int.Length; ii++)
                states[ii] = states_int[ii] == 1;
            return OpenedDevice.setDigitalStates(states);
        }
        public bool setDigitalState(int channel, bool state) { return OpenedDevice.setDigitalState(channel - 1, state); }
    }

    internal class AnalogIO : IAnalogIO, ICodeGen
    {
        IOBoardDevice OpenedDevice;
        string[] analogTypes;
        /// <summary>
        /// Uses the first channel-label set as the list of analog types, the same array
        /// getAnalogChannelTypes(1) returns. Each label is then given a gain by calling
        /// setAnalogInputVoltageRange with 999, so every label has an entry before getAnalogValue
        /// reads it. Gains kept for a previous device are dropped, because the table is replaced.
        /// </summary>
        internal void SetOpenedDevice(ref IOBoardDevice device)
        {
            OpenedDevice = device;
            analogTypes = OpenedDevice.channelLabels[0];
            analogGains = new Hashtable();
            //Setup default settings for all the analog channels:
			for(int ii=0;ii<analogTypes.Length;ii++)
                setAnalogInputVoltageRange(analogTypes[ii], 999);
        }

        //Analog vals:
        Hashtable analogGains;
        /// <summary>
        /// Stores the gain the device returns, not the one requested, and returns that stored
        /// value; a later call for the same label overwrites the entry.
        /// </summary>
        public double setAnalogInputVoltageRange(string chType, double gain)
        {
            analogGains[chType] = OpenedDevice.setAnalogInputGain(chType, "", gain);
            return (double)analogGains[chType];
        }

        /// <summary>
        /// Scales the raw reading by the stored gain: a stored 2.0 and a reading of 1.5 give 3.0. A
        /// label never passed to setAnalogInputVoltageRange has no entry, and the unboxing cast
        /// then throws.
        /// </summary>
        public double getAnalogValue(string chType) { return (double)analogGains[chType] * OpenedDevice.getAnalogValue(chType, ""); }
        /// <summary>
        /// Output channels are numbered from 1 here and from 0 on the device.
        /// </summary>
        public bool setAnalogOutputValue(int chNum, double volts) { return OpenedDevice.setAnalogValue(chNum - 1, volts); }
    }

    internal class PWM : IPWM, ICodeGen
    {
        IOBoardDevice OpenedDevice;
        IOBoardPWMGenerator PWMGen;

        /// <summary>
        /// Caches the device's PWM generator once; all channel accessors below go through this
        /// cached reference.
        /// </summary>
        internal void SetOpenedDevice(ref IOBoardDevice device)
        {
            OpenedDevice = device;
            PWMGen = OpenedDevice.PWMGenerator;
        }
        /// <summary>
        /// PWM channel 1 maps to Channels[0]; the same shift applies to every accessor below.
        /// </summary>
        public double get_LogicHighVoltage(int PWMChannel) { return PWMGen.Channels[PWMChannel - 1].LogicHighVoltage; }
        public double get_LogicLowVoltage(int PWMChannel) { return PWMGen.Channels[PWMChannel - 1].LogicLowVoltage; }
        public double get_SampleTime(int PWMChannel) { return PWMGen.Channels[PWMChannel - 1].SampleTime; }
        public double get_Period(int PWMChannel) { return PWMGen.Channels[PWMChannel - 1].Period; }
        public double get_DutyCycle(int PWMChannel) { return PWMGen.Channels[PWMChannel - 1].DutyCycle; }
        public void set_Period(int PWMChannel, double value) { PWMGen.Channels[PWMChannel - 1].Period = value; }
        public void set_DutyCycle(int PWMChannel, double value) { PWMGen.Channels[PWMChannel - 1].DutyCycle = value; }
        public double get_PWMOffset(int PWMChannel) { return PWMGen.Channels[PWMChannel - 1].Offset; }
        public void set_PWMOffset(int PWMChannel, double value) { PWMGen.Channels[PWMChannel - 1].Offset = value; }
        /// <summary>
        /// Start and stop act on the whole generator, not on one channel.
        /// </summary>
        public void StartAllPWMChannelsSynchronously() { PWMGen.StartAllPWMChannelsSynchronously(); }
        public void StopAllPWMChannelsSynchronously() { PWMGen.StopAllPWMChannelsSynchronously(); }
        
    }

    internal class CoreFunctions : ICoreFunctions, ICodeGen
    {
        /// <summary>
        /// Plugin instances found by findIDevicePlugins; refreshDevices needs this list to exist,
        /// even if empty, before it runs.
        /// </summary>
        ArrayList IOBoardPlugins;
        internal IDevice OpenedDevice;
        /// <summary>
        /// Boards found by the last refreshDevices, in plugin order; openDevice indexes it from 1.
        /// </summary>
        ArrayList currentDevices;
        /// <summary>
        /// Entry of the board last chosen in openDevice.
        /// </summary>
        DeviceInformation deviceInfo;

        /// <summary>
        /// Re-enumerates on every call, so the count reflects the boards attached right now.
        /// </summary>
        public int getNumDevices(){   refreshDevices();   return currentDevices.Count;   }

        public string openDevice(int currentDevicesIndex)
        {
            // Refreshing first means the index refers to the list as it stands now. It matches a
            // preceding getNumDevices call only if no board was attached or removed in between.
            refreshDevices();
            // A board already open is closed first, so its handle is released.
            closeDevice();
            try
            {
                // The index is from 1: with three boards listed, openDevice(3) takes entry 2.
                // Passing 0 or 4 throws inside the try and comes back as a failure message.
                deviceInfo = (DeviceInformation)currentDevices[currentDevicesIndex - 1];
                OpenedDevice = deviceInfo.USBDriver.Open(deviceInfo.DeviceIndex);
                tri_version minimumFirmwareVersion = deviceInfo.USBDriver.MinimumFirmwareVersion;
                tri_version presentFirmwareVersion = OpenedDevice.FirmwareVersion;
                // A board below the driver's minimum firmware is closed again and not kept, so
                // OpenedDevice is null afterwards.
                if (presentFirmwareVersion < minimumFirmwareVersion)
                {
                    OpenedDevice.Close();
                    OpenedDevice = null;
                    return "Firmware upgrade required.";
                }
                else
                    return "Device opened successfully.";
            }
            catch (Exception ex)
            {
                // Any failure, including a bad index or a throwing Open, leaves no device open and
                // reports the exception text instead of throwing.
                OpenedDevice = null;
                return "Device failed to open: " + ex.Message;
            }
        }
        
        /// <summary>
        /// Does nothing when no board is open, which lets openDevice call it unconditionally.
        /// </summary>
        public void closeDevice(){   if (OpenedDevice != null)   {OpenedDevice.Close(); OpenedDevice = null;}   }
        public void resetDevice() {   OpenedDevice.ResetDevice();    }
        public bool identifyDevice(){   return OpenedDevice.IdentifyDevice();    }
        public bool isCalibrated() {   return OpenedDevice.IsCalibrated();}
        public string[] attachedDeviceInfo()
        {
            string[] info = new string[5];
            int product = 0;
            int vendor = 0;
            // Slots 2 to 4 are filled by the device through ref. Product and vendor come back as
            // ints and become lowercase hex without prefix, so 255 becomes "ff".
            OpenedDevice.AttachedDeviceInfo(ref product, ref vendor, ref info[2], ref info[3], ref info[4]);
            info[0] = String.Format("{0:x}", product);
            info[1] = String.Format("{0:x}", vendor);
            return info;
        }
        public string serialNumber(){   return OpenedDevice.SerialNumber();    }

        /// <summary>
        /// These three members need the opened device to be an IOBoardDevice, or the cast throws.
        /// Channel numbers start at 1 here.
        /// </summary>
        public string[] getAnalogChannelTypes(int channel) { return ((IOBoardDevice)OpenedDevice).channelLabels[channel-1]; }

        public int deviceParameter_int(string paramDesc) { return ((IOBoardDevice)OpenedDevice).deviceParameter_int(paramDesc); }
        public double deviceParameter_double(string paramDesc) { return ((IOBoardDevice)OpenedDevice).deviceParameter_double(paramDesc); }

        //Look up the application folder in the registry,
        //and load the device plugins found there:
        internal void findIDevicePlugins()
        {
            IOBoardPlugins = new ArrayList();
            string appPath;
            RegistryKey ApplicationSettings;
            try
            {
                // If the key is missing, OpenSubKey returns null and GetValue throws. The catch
                // then returns with an empty plugin list, so refreshDevices finds no boards rather
                // than failing.
                ApplicationSettings = Registry.CurrentUser.OpenSubKey("Software\\Selladex\\Mobile Studio Desktop\\Settings");
                appPath = (string)ApplicationSettings.GetValue("AppPath");
                ApplicationSettings.Close();
            }
            catch (Exception ex)
            {
                return;
            }
            // A key without the AppPath value finds no boards, as a missing key does.
            if (appPath == null) return;

            // Only files matching this pattern, directly in that folder, are tried.
            string[] files = Directory.GetFiles(appPath, "IOBoard_Device_*.dll");
            for (int ii = 0; ii < files.Length; ii++)
            {
                // Takes the file name between the last backslash and ".dll", so
                // dir\IOBoard_Device_A.dll gives IOBoard_Device_A.
                string name = files[ii].Substring(
                    files[ii].LastIndexOf("\\") + 1,
                    files[ii].IndexOf(".dll") - files[ii].LastIndexOf("\\") - 1);

                Type pluginType = null;
                try
                {
                    Assembly pluginAssembly = Assembly.LoadFrom(files[ii]);
                    if (pluginAssembly != null)
                        pluginType = pluginAssembly.GetType(name + ".PlugIn", true);
                }
                catch (Exception ex)
                {
                }

                //Confirmed this plugin filename is correct by the presence
                //of PlugIn class file, so add it to the list:
                try
                {
                    // A type that cannot be created, or is not an IDevicePlugin, throws here and
                    // is skipped the same way, so one bad plugin does not stop the others.
                    if (pluginType != null)
                        IOBoardPlugins.Add((IDevicePlugin)Activator.CreateInstance(pluginType));
                }
                catch (Exception ex)
                {
                    
                }
            }
        }

        //Check all of the available IOBoards, and determine if we
        //are connected to any:
        internal void refreshDevices()
        {
            //Start by getting the current number of attached iondevices:
            int numCurrentUSBDevice = 0;
            // The list is rebuilt from scratch each time, so boards removed since the last call
            // drop out and later indices can shift.
            currentDevices = new ArrayList();
            for (int ii = 0; ii < IOBoardPlugins.Count; ii++)
            {
                // Total over all plugins, used below as a cap on each plugin's own count.
                numCurrentUSBDevice += ((IDevicePlugin)IOBoardPlugins[ii]).AttachedDevicesCount;
            }

            for (int ii = 0; ii < IOBoardPlugins.Count; ii++)
            {
                // Devices are listed plugin by plugin. With two boards on the first plugin and one
                // on the second, the list is first0, first1, second0, so openDevice(3) opens the
                // second plugin's device 0.
                for (int jj = 0; jj < Math.Min(numCurrentUSBDevice, ((IDevicePlugin)IOBoardPlugins[ii]).AttachedDevicesCount); jj++)
                {
                    int prod = 0;
                    int vend = 0;
                    string serial = "";
                    string firmRevStr = "";
                    string hdwRevStr = "";

                    ((IDevicePlugin)IOBoardPlugins[ii]).AttachedDeviceInfo(jj, ref prod, ref vend, ref firmRevStr, ref hdwRevStr, ref serial);
                    // Only the plugin, its local index and the serial are kept; product, vendor
                    // and revision strings are read but discarded.
                    DeviceInformation detectedDevice = new DeviceInformation();
                    detectedDevice.USBDriver = (IDevicePlugin)IOBoardPlugins[ii];
                    detectedDevice.DeviceIndex = jj;
                    detectedDevice.SerialNumber = serial;
                    currentDevices.Add(detectedDevice);
                    
                }
            }
        }

        /// <summary>
        /// Major is formatted in hex and Minor in two-digit upper-case hex, so Major 1 and Minor 10
        /// give "1.0A".
        /// </summary>
        public string FirmwareVersion{get{tri_version v = OpenedDevice.FirmwareVersion;return v.Major.ToString("X") + "." + v.Minor.ToString("X2");}}
        /// <summary>
        /// Concatenating with an empty string turns the revision value into text.
        /// </summary>
        public string HardwareRevision { get { return "" + OpenedDevice.HardwareRevision; } }
    }
    internal class AudioOut : IAudioOut, ICodeGen
    {
        IOBoardDevice OpenedDevice;
        internal void SetOpenedDevice(ref IOBoardDevice device) { OpenedDevice = device; }
        public bool Enabled { get { return OpenedDevice.AudioOut.Enabled; } set { OpenedDevice.AudioOut.Enabled = value; } }
        /// <summary>
        /// The string must be a VolumeSetting name, matched case-sensitively. Volume_options lists
        /// the accepted names, and any other makes Enum.Parse throw.
        /// </summary>
        public string VolumeLeft { get { return OpenedDevice.AudioOut.VolumeLeft.ToString(); } set { OpenedDevice.AudioOut.VolumeLeft = (VolumeSetting)Enum.Parse(typeof(VolumeSetting), value); } }
        public string VolumeRight { get { return OpenedDevice.AudioOut.VolumeRight.ToString(); } set { OpenedDevice.AudioOut.VolumeRight = (VolumeSetting)Enum.Parse(typeof(VolumeSetting), value); } }
        /// <summary>
        /// The int is narrowed to byte; in an unchecked context 300 becomes 44.
        /// </summary>
        public int VolumeLeftNum { get { return OpenedDevice.AudioOut.VolumeLeftNum; } set { OpenedDevice.AudioOut.VolumeLeftNum = (byte)value; } }
        public int VolumeRightNum { get { return OpenedDevice.AudioOut.VolumeRightNum; } set { OpenedDevice.AudioOut.VolumeRightNum = (byte)value; } }
        public string[] Volume_options() { return Enum.GetNames(typeof(VolumeSetting)); }
        public string SourceLeft { get { return OpenedDevice.AudioOut.SourceLeft; } set { OpenedDevice.AudioOut.SourceLeft = value; } }
        public string SourceRight { get { return OpenedDevice.AudioOut.SourceRight; } set { OpenedDevice.AudioOut.SourceRight = value; } }
        public string[] SourceListLeft { get { return OpenedDevice.AudioOut.SourceListLeft; } }
        public string[] SourceListRight { get { return OpenedDevice.AudioOut.SourceListRight; } }
        public bool HeadphonesConnected { get { return OpenedDevice.AudioOut.HeadphonesConnected; } }
    }
}
