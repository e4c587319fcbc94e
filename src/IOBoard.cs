/*
 * Wraps one plugin-driven measurement board behind a single COM-visible class whose interfaces
 * cover analog readings, audio out, analog out, streaming acquisition, digital lines, function
 * generators and PWM. Construction loads driver plugins from a folder named in the registry and
 * lists their attached boards. openDevice picks one board by a one-based index, checks its
 * firmware and caches each subsystem object in a field. Most public members then pass straight
 * through to those cached objects, turning one-based channel numbers into zero-based indexes and
 * enum values into strings. Members other than getNumDevices and openDevice need a successful open
 * first, since they dereference those fields.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using PlugIn;
using System.Reflection;
using Microsoft.Win32;
using System.Windows.Forms;

// this is an IOBoard. It lets you do:
//    1) Analog I/O
//     2) Function Generation
//     3) Digital I/O


namespace DordaTix
{
    // Guid is required for COM registration
    [GuidAttribute("CDFA8F8F-05A4-466d-AA41-AA66C5BE2701")]

    [ClassInterface(ClassInterfaceType.None)]
    // C# class must be public for COM registration
    public class IOBoard : IAnalogIO, IAudioOut, ICoreFunctions, IAnalogOut,
            IAnalogStream, IDigitalIO, IFuncGen, IPWM
    {
        #region Analog

        /// <summary>
        /// Takes the labels of the first channel as the analog input types and gives each a gain
        /// through setAnalogInputVoltageRange, so getAnalogValue later finds an entry for every one
        /// of them; the gain table is rebuilt on each open.
        /// </summary>
        private void initAnalogIO()
        {
            analogTypes = OpenedDevice.channelLabels[0];

            // Declare gains
            analogGains = new Hashtable();
            for (int i = 0; i < analogTypes.Length; i++)
            {
                setAnalogInputVoltageRange(analogTypes[i], 999.0);
            }
        }

        // gain set functions
        public double setAnalogInputVoltageRange(string chType, double gain)
        {

            // The table keeps the value setAnalogInputGain returns, not the requested gain, and
            // that stored value is what getAnalogValue multiplies by.
            analogGains[chType] = OpenedDevice.setAnalogInputGain(chType, "", gain);
            return (double)analogGains[chType];
        }

        // get calibrated analog value
        public double getAnalogValue(string chType)
        {
            
                // Scales the device reading by the factor stored for that type; a stored 2.0 and a
                // reading of 1.5 give 3.0. The type must already have an entry, which initAnalogIO
                // creates for every label of channel 1.
                return (double)analogGains[chType] * OpenedDevice.getAnalogValue(chType, "");
            
        }

        /// <summary>
        /// Output channels are numbered from one here and from zero on the device.
        /// </summary>
        public bool setAnalogOutputValue(int chNum, double volts)
        {
            return OpenedDevice.setAnalogValue(chNum - 1, volts);
        }

        #endregion Analog

        #region AudioOut
        private void initAudioOut()
        {

        }

        /// <summary>
        /// Audio members go to OpenedDevice.AudioOut on each access rather than through a cached
        /// field.
        /// </summary>
        public bool Enabled
        {
            get { return OpenedDevice.AudioOut.Enabled; }
            set { OpenedDevice.AudioOut.Enabled = value; }
        }

        public string VolumeLeft
        {
            get { return OpenedDevice.AudioOut.VolumeLeft.ToString(); }
            // The name must match a VolumeSetting member as Enum.Parse expects, or the parse
            // throws ArgumentException; Volume_options lists the accepted names.
            set { OpenedDevice.AudioOut.VolumeLeft = (VolumeSetting)Enum.Parse(typeof(VolumeSetting), value); }
        }

        public string VolumeRight
        {
            get { return OpenedDevice.AudioOut.VolumeRight.ToString(); }
            set { OpenedDevice.AudioOut.VolumeRight = (VolumeSetting)Enum.Parse(typeof(VolumeSetting), value); }
        }

        public int VolumeLeftNum
        {
            get { return OpenedDevice.AudioOut.VolumeLeftNum; }
            // The byte cast keeps only the low eight bits, so 300 becomes 44.
            set { OpenedDevice.AudioOut.VolumeLeftNum = (byte)value; }
        }

        public int VolumeRightNum
        {
            get { return OpenedDevice.AudioOut.VolumeRightNum; }
            set { OpenedDevice.AudioOut.VolumeRightNum = (byte)value; }
        }

        public string[] Volume_options()
        {
            return Enum.GetNames(typeof(VolumeSetting));
        }

        public string SourceLeft
        {
            get { return OpenedDevice.AudioOut.SourceLeft; }
            set { OpenedDevice.AudioOut.SourceLeft = value; }
        }

        
        public string SourceRight
        {
            get { return OpenedDevice.AudioOut.SourceRight; }
            set { OpenedDevice.AudioOut.SourceRight = value; }
        }

        public string[] SourceListLeft
        {
            get { return OpenedDevice.AudioOut.SourceListLeft; }
        }

        public string[] SourceListRight
        {
            get { return OpenedDevice.AudioOut.SourceListRight; }
        }

        public bool HeadphonesConnected
        {
            get { return OpenedDevice.AudioOut.HeadphonesConnected; }
        }

        #endregion audio out

        #region CoreFunctions

        /// <summary>
        /// Rescans every loaded plugin before counting, so the count matches the list that
        /// openDevice indexes.
        /// </summary>
        public int getNumDevices()
        {
            refreshDevices();
            return currentDevices.Count;
        }

        /// <summary>
        /// Returns a status message instead of throwing. The one-based deviceIndex selects from the
        /// flat list refreshDevices builds: with one plugin reporting two boards and another
        /// reporting one, index 3 opens the second plugin's board 0.
        /// </summary>
        public string openDevice(int deviceIndex)
        {
            string outMsg = "";           
     
            // Rescanning first makes the index refer to the boards attached now, not those seen at
            // construction.
            refreshDevices();
            // A board already open is closed first, so its handle and stream hooks are released.
            closeDevice();

            try
            {
                // An index below 1 or above the count makes the list access throw, and the catch
                // below turns that into a failure message.
                deviceInfo = (DeviceInformation)currentDevices[deviceIndex - 1];
                OpenedDevice = (IOBoardDevice)deviceInfo.USBDriver.Open(deviceInfo.DeviceIndex);

                // Check the firmware version:
                tri_version min_firmware = deviceInfo.USBDriver.MinimumFirmwareVersion;
                tri_version dev_firmware = OpenedDevice.FirmwareVersion;

                // A board older than its plugin's minimum firmware is closed again at once, and
                // clearing the field makes the init calls below skip it.
                if (dev_firmware < min_firmware)
                {
                    OpenedDevice.Close();
                    OpenedDevice = null;
                    outMsg = "Firmware upgrade required.";
                }
                else
                    outMsg = "Device opened successfully.";
            }

            catch (Exception e)
            {
                // Clearing the field here means any exception, including one after Open returned,
                // leaves no board marked open.
                OpenedDevice = null;
                outMsg = "Device failed to open: " + e.Message;

            }
            // Each init caches one subsystem of the new board; initAnalogStream also recreates the
            // event flag table that the flag properties read.
            if (OpenedDevice != null)
            {
                initFuncGen();
                initAnalogStream();
                initAnalogOut();
                initDigitalIO();
                initAnalogIO();
                initPWM();
                initAudioOut();
            }

            return outMsg;
        }

        /// <summary>
        /// Safe to call twice; only the device and its stream's event hooks are released, and the
        /// subsystem fields keep their old references.
        /// </summary>
        public void closeDevice()
        {
            if (OpenedDevice != null)
            {
                // Each new delegate wraps the same method on the same instance as the one added in
                // initAnalogStream, so they compare equal and the removal takes effect.
                if (AnStr != null)
                {
                    AnStr.SampleRateChanged -= new delegate_SampleRateChanged(AnStr_SampleRateChanged);
                    AnStr.StreamStatusChanged -= new delegate_StreamStatusChanged(AnStr_StreamStatusChanged);
                    AnStr.OverrangeChanged -= new delegate_OverrangeChanged(AnStr_OverrangeChanged);
                }
                OpenedDevice.Close();
                OpenedDevice = null;
            }
        }

        /// <summary>
        /// This call and those after it need an open board, because OpenedDevice is null otherwise.
        /// </summary>
        public void resetDevice()
        {
            OpenedDevice.ResetDevice();
        }

        public bool identifyDevice()
        {
            return OpenedDevice.IdentifyDevice();
        }

        public bool isCalibrated()
        {
            return OpenedDevice.IsCalibrated();
        }

        /// <summary>
        /// Packs five strings: vendor and product IDs as lowercase hex (4660 becomes "1234"), then
        /// three strings the device writes directly into the array slots passed by ref.
        /// </summary>
        public string[] attachedDeviceInfo()
        {
            string[] outStr = new string[5];
            int vendorID = 0, productID = 0;
            OpenedDevice.AttachedDeviceInfo(ref vendorID, ref productID, ref outStr[2], ref outStr[3], ref outStr[4]);
            outStr[0] = string.Format("{0:x}", vendorID);
            outStr[1] = string.Format("{0:x}", productID);

            return outStr;
        }

        public string serialNumber()
        {
            return OpenedDevice.SerialNumber();
        }

        /// <summary>
        /// The channel number is one-based; getAnalogChannelTypes(1) returns the list initAnalogIO
        /// uses as analog types.
        /// </summary>
        public string[] getAnalogChannelTypes(int channel)
        {
            return OpenedDevice.channelLabels[channel - 1];
        }

        /// <summary>
        /// Parameter names are passed through unchanged; what they select is decided by the device
        /// plugin.
        /// </summary>
        public int deviceParameter_int(string paramDesc)
        {
            return OpenedDevice.deviceParameter_int(paramDesc);
        }

        public double deviceParameter_double(string paramDesc)
        {
            return OpenedDevice.deviceParameter_double(paramDesc);
        }
        #endregion CoreFunctions

        #region IDevicePlugins

        /// <summary>
        /// Loads every IOBoard_Device_*.dll in the install path read from the registry. A missing
        /// key or value leaves the plugin list empty, so no boards are found.
        /// </summary>
        private void findIDevicePlugins()
        {
            // The list exists before the registry read, so refreshDevices sees an empty list
            // rather than null when the lookup fails.
            IOBoardPlugins = new ArrayList();

            string pluginPath;
            try
            {
                // OpenSubKey returns null for a missing key, so the GetValue call then throws and
                // the catch below ends the search.
                RegistryKey Software_Key = Registry.LocalMachine.OpenSubKey("Software\\Selladex\\Mobile Studio Desktop");
                pluginPath = (string)Software_Key.GetValue("Path");
                Software_Key.Close();
            }
            catch (Exception e)
            {
                return;
            }
            // A key without the Path value finds no boards, as a missing key does.
            if (pluginPath == null) return;

            // Only files directly in that folder are matched; subfolders are not searched.
            string[] possibles = System.IO.Directory.GetFiles(pluginPath, "IOBoard_Device_*.dll");

            for (int i = 0; i < possibles.Length; i++)
            {
                string fileNameBase = System.IO.Path.GetFileNameWithoutExtension(possibles[i]);
                Type possibleClassType = null;
                try
                {
                    Assembly possibleAssembly = Assembly.LoadFrom(possibles[i]);
                    if (possibleAssembly != null)
                    {
                        // The plugin class must be named PlugIn inside a namespace equal to the
                        // file name, e.g. IOBoard_Device_Foo.PlugIn in IOBoard_Device_Foo.dll;
                        // with throwOnError set, a missing type throws and the catch skips the
                        // file.
                        possibleClassType = possibleAssembly.GetType(fileNameBase + ".PlugIn", true);
                    }
                }
                catch (Exception e)
                {
                    // something went wrong, doesn't matter what it was, just keep going.
                }
                try
                {
                    // A type that cannot be created, or that is not an IDevicePlugin, throws here
                    // and that file contributes nothing.
                    if (possibleClassType != null) IOBoardPlugins.Add((IDevicePlugin)Activator.CreateInstance(possibleClassType));
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// Rebuilds currentDevices as one flat list in plugin order, each entry recording its
        /// plugin, the device's zero-based index within that plugin, and its serial number.
        /// </summary>
        private void refreshDevices()
        {
            currentDevices = new ArrayList();
            for (int pluginCount = 0; pluginCount < IOBoardPlugins.Count; pluginCount++)
            {
                IDevicePlugin actualPlugin = (IDevicePlugin)IOBoardPlugins[pluginCount];
                int numDevices = actualPlugin.AttachedDevicesCount;
                // A negative count is treated as a driver problem: the user sees a message box and
                // that plugin contributes no boards.
                if (numDevices < 0)
                {
                    MessageBox.Show("There seems to be a problem with the USB library for " + actualPlugin.Name + ".");
                }
                else
                {
                    for (int devCount = 0; devCount < numDevices; devCount++)
                    {
                        int vendorID = 0, productID = 0;
                        string deviceDescription = "", deviceVendor = "", deviceSerial = "";
                        actualPlugin.AttachedDeviceInfo(devCount, ref vendorID, ref productID, ref deviceDescription, ref deviceVendor, ref deviceSerial);
                        DeviceInformation thisInfo = new DeviceInformation();
                        thisInfo.USBDriver = actualPlugin;
                        thisInfo.DeviceIndex = devCount;
                        thisInfo.SerialNumber = deviceSerial;
                        currentDevices.Add(thisInfo);

                    }
                }
            }

        }

        #endregion IDevicePlugins

        /// <summary>
        /// Major is shown in hex and minor as two hex digits, so major 1 with minor 10 reads
        /// "1.0A".
        /// </summary>
        public string FirmwareVersion
        {
            get
            {
                tri_version version = OpenedDevice.FirmwareVersion;
                return version.Major.ToString("X") + "." + version.Minor.ToString("X2");
            }

        }

        public string HardwareRevision
        {
            get
            {
                // Concatenating with an empty string yields the revision value's string form.
                return "" + OpenedDevice.HardwareRevision;
            }

        }

        #region Analog Out
        /// <summary>
        /// Caches the analog output object; each get_ and set_ member below reads Channels at the
        /// one-based channel number minus one.
        /// </summary>
        private void initAnalogOut()
        {          

                AnOut = OpenedDevice.AnalogOut;

        }
        #endregion

        public string[] get_AvailableSampleRates(int analogOutChannel)
        {
            return AnOut.Channels[analogOutChannel - 1].AvailableSampleRates;
        }

        public string get_SampleRateString(int analogOutChannel)
        {
            return AnOut.Channels[analogOutChannel - 1].SampleRateString;
        }

        public void set_SampleRateString(int analogOutChannel, string value)
        {
            AnOut.Channels[analogOutChannel - 1].SampleRateString = value;
        }

        public double get_SampleRate(int analogOutChannel)
        {
            return AnOut.Channels[analogOutChannel - 1].SampleRate;
        }

        public void set_SampleRate(int analogOutChannel, double value)
        {
            AnOut.Channels[analogOutChannel - 1].SampleRate = value;
        }

        public int get_BufferSize(int analogOutChannel)
        {
            return AnOut.Channels[analogOutChannel - 1].BufferSize;
        }

        public bool get_Looping(int analogOutChannel)
        {
            return AnOut.Channels[analogOutChannel - 1].Looping;
        }

        public void set_Looping(int analogOutChannel, bool value)
        {
            AnOut.Channels[analogOutChannel - 1].Looping = value;
        }

        public double get_MaximumVoltage(int analogOutChannel)
        {
            return AnOut.Channels[analogOutChannel - 1].MaximumVoltage;
        }

        public double get_MinimumVoltage(int analogOutChannel)
        {
            return AnOut.Channels[analogOutChannel - 1].MinimumVoltage;
        }

        public void WriteData(int analogOutChannel, double[] data)
        {
            AnOut.Channels[analogOutChannel - 1].WriteData(data);
        }

        public void StartAllChannelsSynchronously()
        {
            AnOut.StartAllChannelsSynchronously();
        }

        public void StopAllChannelsSynchronously()
        {
            AnOut.StopAllChannelsSynchronously();
        }

        #region analog stream
        #region analog stream event handling

        /// <summary>
        /// Recreates all three flags as false on every open, so changes from an earlier board are
        /// not reported. The table is built before the null check, so the flag properties still
        /// work on a board without a stream, where they stay false.
        /// </summary>
        private void initAnalogStream()
        {
                     
            event_flags = new Hashtable(3);
            event_flags.Add("SampleRateChanged", false);
            event_flags.Add("StreamStatusChanged", false);
            event_flags.Add("OverrangeChanged", false);

            AnStr = OpenedDevice.AnalogStream;

            if (AnStr == null) return;

            // The handlers only set flags; callers learn of changes by polling the flag
            // properties.
            AnStr.SampleRateChanged += new delegate_SampleRateChanged(AnStr_SampleRateChanged);
            AnStr.StreamStatusChanged += new delegate_StreamStatusChanged(AnStr_StreamStatusChanged);
            AnStr.OverrangeChanged += new delegate_OverrangeChanged(AnStr_OverrangeChanged);
        }

        #endregion analog stream event handling

        #region Passthrough to analog stream object

        public string TriggerMode
        {
            // Enumerated stream settings are exposed by member name and parsed back with
            // Enum.Parse, which throws ArgumentException for any name the matching _options method
            // does not list.
            get { return AnStr.TriggerMode.ToString(); }
            set { AnStr.TriggerMode = (StreamTriggerMode)Enum.Parse(typeof(StreamTriggerMode), value); }
        }

        public string TriggerSlope
        {
            get { return AnStr.TriggerSlope.ToString(); }
            set { AnStr.TriggerSlope = (StreamTriggerSlope)Enum.Parse(typeof(StreamTriggerSlope), value); }
        }

        public string TriggerSource
        {
            get { return AnStr.TriggerSource.ToString(); }
            set { AnStr.TriggerSource = (StreamTriggerSource)Enum.Parse(typeof(StreamTriggerSource), value); }
        }

        // the highest channel number is one less than the usual number because
        // the indexing starts at 0.
        public uint TriggerChannel
        {
            // A stream channel 0 reads as 1, and setting 2 stores 1.
            get { return AnStr.TriggerChannel + 1; }
            set { AnStr.TriggerChannel = value - 1; }
        }

        public string CollectionMode
        {
            get { return AnStr.CollectionMode.ToString(); }
            set { AnStr.CollectionMode = (StreamCollectMode)Enum.Parse(typeof(StreamCollectMode), value); }
        }

        public double TriggerLevel
        {
            get { return AnStr.TriggerLevel; }
            set { AnStr.TriggerLevel = value; }
        }

        public uint PointsPerChannel
        {
            get { return AnStr.PointsPerChannel; }
            set { AnStr.PointsPerChannel = value; }
        }

        public uint ChannelCount
        {
            get { return AnStr.ChannelCount; }
            set { AnStr.ChannelCount = value; }
        }

        public uint Averaging
        {
            get { return AnStr.Averaging; }
            set { AnStr.Averaging = value; }
        }

        public double DataRatePeriod { get { return AnStr.DataRatePeriod; } }

        public double SampleRatePeriod { get { return AnStr.SampleRatePeriod; } }

        public uint SamplingDiv
        {
            get { return AnStr.SamplingDiv; }
            set { AnStr.SamplingDiv = value; }
        }

        public double EffectiveBandwidth { get { return AnStr.EffectiveBandwidth; } }

        /// <summary>
        /// These values come straight from the stream object; on a board without a stream AnStr is
        /// null and reading them throws.
        /// </summary>
        public bool Running { get { return AnStr.Running; } }

        public string Status { get { return AnStr.Status.ToString(); } }

        public string[] suggestedTimeDiv { get { return AnStr.suggestedTimeDiv; } }

        public bool SupportsPretriggering { get { return AnStr.SupportsPretriggering; } }

        public string[] TriggerMode_options()
        {
            return Enum.GetNames(typeof(StreamTriggerMode));
        }

        public string[] TriggerSlope_options()
        {
            return Enum.GetNames(typeof(StreamTriggerSlope));
        }

        public string[] TriggerSource_options()
        {
            return Enum.GetNames(typeof(StreamTriggerSource));
        }

        public string[] CollectionMode_options()
        {
            return Enum.GetNames(typeof(StreamCollectMode));
        }

        public string[] Status_options()
        {
            return Enum.GetNames(typeof(StreamStatus));
        }

        public double[] TimeRange
        {
            get
            {
                return new double[] { AnStr.TimeRange.Minimum, AnStr.TimeRange.Maximum };
            }
            set
            {
                AnalogStreamTimeRange range;
                // Ordering the pair means {5, -2} and {-2, 5} both store minimum -2 and maximum 5;
                // the array needs at least two elements, and any further ones are ignored.
                range.Minimum = Math.Min(value[0], value[1]);
                range.Maximum = Math.Max(value[0], value[1]);
                AnStr.TimeRange = range;
            }
        }

        /// <summary>
        /// Both method forms go through the TimeRange property, so the same ordering rule applies
        /// to them.
        /// </summary>
        public double[] get_TimeRangeFunc()
        {
            return TimeRange;
        }

        public void set_TimeRangeFunc(double[] value)
        {
            TimeRange = value;
        }

        public string get_Coupling(int streamChannel)
        {
            // Stream channel numbers are one-based, so channel 1 reads Channels[0].
            return AnStr.Channels[streamChannel - 1].Coupling.ToString();
        }

        public void set_Coupling(int streamChannel, string value)
        {
            AnStr.Channels[streamChannel - 1].Coupling = (StreamChannelCoupling)Enum.Parse(typeof(StreamChannelCoupling), value);
        }
        public string get_InputChannel(int streamChannel)
        {// this is the name of the physical input
            return AnStr.Channels[streamChannel - 1].InputChannel;
        }

        public void set_InputChannel(int streamChannel, string value)
        {
            AnStr.Channels[streamChannel - 1].InputChannel = value;
        }

        public string[] Coupling_options()
        {
            return Enum.GetNames(typeof(StreamChannelCoupling));
        }

        public double[] get_DisplayVerticalRange(int streamChannel)
        {
            AnalogStreamRange range = AnStr.Channels[streamChannel - 1].DisplayVerticalRange;
            return new double[] { range.Minimum, range.Maximum };
        }

        public void set_DisplayVerticalRange(int streamChannel, double[] value)
        {
            AnalogStreamRange range;
            // As with TimeRange, the two values are ordered before storing, so either order is
            // accepted.
            range.Minimum = Math.Min(value[0], value[1]);
            range.Maximum = Math.Max(value[0], value[1]);
            AnStr.Channels[streamChannel - 1].DisplayVerticalRange = range;
        }

        public double[] get_InputVoltageRange(int streamChannel)
        {
            InputVoltage range = AnStr.Channels[streamChannel - 1].InputVoltageRange;
            // Returns the negative limit first, then the positive one.
            return new double[] { range.Negative, range.Positive };
        }

        public double get_InputResistance(int streamChannel)
        {
            return AnStr.Channels[streamChannel - 1].InputResistance;
        }



        // collection commands
        public void Start()
        {
            AnStr.Start();
        }

        public void Stop()
        {
            AnStr.Stop();
        }

        // data commands
        public double[] GetData(int channelIndex)
        {
            // Fetches all channels from the stream on every call and returns only the requested
            // one, discarding the timestamp. Reading three channels this way makes three separate
            // fetches.
            double timestamp = 0;
            try
            {
                double[][] out_data = AnStr.GetData(ref timestamp);
                return out_data[channelIndex - 1];
            }
            catch (Exception e)
            {
                // Any failure, including a channel number outside the returned data, yields an
                // empty array instead of an exception.
                return new double[0];
            }
        }
        #endregion Passthrough

        // event handling
        public bool SampleRateChanged
        {
            get { return return_and_reset("SampleRateChanged"); }
        }

        public bool StreamStatusChanged
        {
            get { return return_and_reset("StreamStatusChanged"); }
        }

        public bool OverrangeChanged
        {
            get { return return_and_reset("OverrangeChanged"); }
        }

        private bool return_and_reset(string key)
        {
            // Reading and clearing happen in one step, so a flag is true only on the first read
            // after a change, and several changes between reads appear as a single true.
            bool tmp = (bool)event_flags[key];
            // any time they check, they reset
            event_flags[key] = false;
            return tmp;
        }

        private void AnStr_SampleRateChanged()
        {
            event_flags["SampleRateChanged"] = true;
        }

        private void AnStr_StreamStatusChanged(StreamStatus e)
        {
            event_flags["StreamStatusChanged"] = true;
        }

        private void AnStr_OverrangeChanged(bool over)
        {
            // Besides raising the flag, stores the latest level in overrange, which Overrange
            // returns without clearing.
            event_flags["OverrangeChanged"] = true;
            overrange = over;
        }
        public bool Overrange
        {
            get
            {
                return overrange;
            }
        }


        #endregion analog stream

        #region digital IO

        private void initDigitalIO()
        {
           
        }

        public int[] getDigitalDirections()
        {
            // Device booleans become 1 or 0 for callers, so {true, false} becomes {1, 0}.
            bool[] dirs = OpenedDevice.getDigitalDirections();
            int[] dirs_int = new int[dirs.Length];

            // LabVIEW can't handle "boolean" as an output type, so I cast
            // pretty much everything to ints. Ugh..
            for (int i = 0; i < dirs.Length; i++) dirs_int[i] = dirs[i] ? 1 : 0;
            return dirs_int;
        }

        public bool getDigitalDirection(int channel)
        {
            // Digital channel numbers are one-based here and zero-based on the device.
            return OpenedDevice.getDigitalDirection(channel - 1);
        }

        public bool setDigitalDirections(int[] states_int)
        {
            //ugh data types. just ugh.
            bool[] states = new bool[states_int.Length];
            // Only exactly 1 counts as true, so {1, 0, 2} becomes {true, false, false}; the same
            // rule applies in setDigitalStates.
            for (int i = 0; i < states_int.Length; i++) states[i] = states_int[i] == 1;

            return OpenedDevice.setDigitalDirections(states);
        }

        public bool setDigitalDirection(int channel, bool state)
        {
            return OpenedDevice.setDigitalDirection(channel - 1, state);
        }

        public int[] getDigitalStates()
        {
            bool[] states = OpenedDevice.getDigitalStates();
            int[] states_int = new int[states.Length];
            for (int i = 0; i < states.Length; i++) states_int[i] = states[i] ? 1 : 0;
            return states_int;
        }

        public bool getDigitalState(int channel)
        {
            return OpenedDevice.getDigitalState(channel - 1);
        }

        public bool setDigitalStates(int[] states_int)
        {
            bool[] states = new bool[states_int.Length];
            for (int i = 0; i < states_int.Length; i++) states[i] = states_int[i] == 1;
            return OpenedDevice.setDigitalStates(states) ; 
        }

        public bool setDigitalState(int channel, bool state)
        {
            return OpenedDevice.setDigitalState(channel - 1, state);
        }

        #endregion

        #region Function Generator

        private void initFuncGen()
        {
            // Caches the generator array; generator numbers passed to the members below are
            // one-based and reduced by one to index it.
            FuncGens = OpenedDevice.FunctionGenerators;
        }

        public double get_Frequency(int genIndex)
        {
            return FuncGens[genIndex - 1].Frequency;
        }

        public void set_Frequency(int genIndex, double value)
        {
            FuncGens[genIndex - 1].Frequency = value;
        }

        public double get_Phase(int genIndex)
        {
            return FuncGens[genIndex - 1].Phase;
        }

        public void set_Phase(int genIndex, double value)
        {
            FuncGens[genIndex - 1].Phase = value;
        }

        public string get_Waveform(int genIndex)
        {
            return FuncGens[genIndex - 1].Waveform.ToString();
        }

        public void set_Waveform(int genIndex, string value)
        {
            // The name must match a FunctionGeneratorWaveform member as Waveform_options lists it,
            // or Enum.Parse throws ArgumentException.
            FuncGens[genIndex - 1].Waveform = (FunctionGeneratorWaveform)System.Enum.Parse(typeof(FunctionGeneratorWaveform), value);
        }

        public double get_Offset(int genIndex)
        {
            return FuncGens[genIndex - 1].Offset;
        }

        public void set_Offset(int genIndex, double value)
        {
            FuncGens[genIndex - 1].Offset = value;
        }

        public double get_PkPk(int genIndex)
        {
            return FuncGens[genIndex - 1].PkPk;
        }

        public void set_PkPk(int genIndex, double value)
        {
            FuncGens[genIndex - 1].PkPk = value;
        }

        public double get_FrequencyResolution(int genIndex)
        {
            return FuncGens[genIndex - 1].FrequencyResolution;
        }

        public string[] Waveform_options()
        {
            return Enum.GetNames(typeof(FunctionGeneratorWaveform));
        }

        #endregion
        #region PWM
        internal void initPWM()
        {
           
                // Caches the PWM generator; per-channel members below index its Channels with the
                // one-based number minus one.
                PWMGen = OpenedDevice.PWMGenerator;
            
        }
        /// <summary>
        /// The logic levels and sample time can only be read here, while period, duty cycle and
        /// offset can also be set.
        /// </summary>
        public double get_LogicHighVoltage(int PWMChannel)
        {
            return PWMGen.Channels[PWMChannel - 1].LogicHighVoltage;
        }

        public double get_LogicLowVoltage(int PWMChannel)
        {
            return PWMGen.Channels[PWMChannel - 1].LogicLowVoltage;
        }

        public double get_SampleTime(int PWMChannel)
        {
            return PWMGen.Channels[PWMChannel - 1].SampleTime;
        }

        public double get_Period(int PWMChannel)
        {
            return PWMGen.Channels[PWMChannel - 1].Period;
        }

        public double get_DutyCycle(int PWMChannel)
        {
            return PWMGen.Channels[PWMChannel - 1].DutyCycle;
        }

        public void set_Period(int PWMChannel, double value)
        {
            PWMGen.Channels[PWMChannel - 1].Period = value;
        }

        public void set_DutyCycle(int PWMChannel, double value)
        {
            PWMGen.Channels[PWMChannel - 1].DutyCycle = value;
        }

        public double get_PWMOffset(int PWMChannel)
        {
            // Maps to the PWM channel's Offset, separate from the function generator offset
            // handled by get_Offset.
            return PWMGen.Channels[PWMChannel - 1].Offset;
        }

        public void set_PWMOffset(int PWMChannel, double value)
        {
            PWMGen.Channels[PWMChannel - 1].Offset = value;
        }

        public void StartAllPWMChannelsSynchronously()
        {
            // Starting and stopping act on every PWM channel together; there is no per-channel
            // start here.
            PWMGen.StartAllPWMChannelsSynchronously();
        }

        public void StopAllPWMChannelsSynchronously()
        {
            PWMGen.StopAllPWMChannelsSynchronously();
        }
        #endregion PWM

        #region private variables

      
        /// <summary>
        /// Last overrange level reported by the stream; it starts false, and initAnalogStream does
        /// not reset it on reopen.
        /// </summary>
        private bool overrange = false;

        #endregion private variables

        #region Analog-related private variables

        /// <summary>
        /// Input type names from channel 1's labels, and the gain factor stored for each; both are
        /// rebuilt by initAnalogIO.
        /// </summary>
        string[] analogTypes;
        Hashtable analogGains;

        #endregion Analog-related private variables

        #region IDevicePlugin-related private variables

        /// <summary>
        /// Loaded plugin instances, and the flat list of DeviceInformation entries that openDevice
        /// indexes with deviceIndex - 1.
        /// </summary>
        ArrayList IOBoardPlugins;
        ArrayList currentDevices;

        #endregion IDevicePlugin-related private variables

        #region OpenedDevice-related private variables

        DeviceInformation deviceInfo;
        /// <summary>
        /// Null while no board is open; every subsystem field is taken from this object.
        /// </summary>
        PlugIn.IOBoardDevice OpenedDevice = null;
        

        #endregion OpenedDevice-related private variables

        #region analog out-related private variables
        IOBoardAnalogOut AnOut;

        #endregion

        #region analog stream-related private variables

       
        IOBoardAnalogStream AnStr;
        /// <summary>
        /// Maps each event name to its pending flag; initAnalogStream creates it, so the flag
        /// properties need a successful open first.
        /// </summary>
        Hashtable event_flags;

        #endregion analog stream-related private variables

        #region Function Generator-related private variables

        IOBoardFunctionGenerator[] FuncGens;

        #endregion Function Generator-related private variables

        #region PWM-related private variables

        IOBoardPWMGenerator PWMGen;

        #endregion

        #region C# event registration for public events

        #endregion C# event registration for public events

        public IOBoard()
        {
            // populate the list of plugins
            findIDevicePlugins();
            // Plugins are loaded only here, so later rescans only update the boards reported by
            // these plugins.
            refreshDevices();

            // The handler is static and added once, so the domain holds no IOBoard instance.
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }

        /// <summary>
        /// Supplies one specific assembly from the install folder when normal loading fails, and
        /// returns null for every other name. For a display name such as "A.B, Version=..." the
        /// first space-separated token is "A.B," and dropping its last character gives "A.B".
        /// </summary>
        static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            string[] sections = args.Name.Split();
            string asmName = sections[0].Substring(0, sections[0].Length - 1);
            if (asmName.Equals("NationalInstruments.Common"))
            {
                RegistryKey Software_Key = Registry.LocalMachine.OpenSubKey("Software\\Selladex\\Mobile Studio Desktop");
                string pluginPath = (string)Software_Key.GetValue("Path");
                Software_Key.Close();

                // The file is expected directly in the install folder, named as the assembly plus
                // ".dll".
                return Assembly.LoadFrom(pluginPath + "\\" + asmName + ".dll");
            }
            else
                return null;
        }
    }
}
