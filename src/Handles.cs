/*
 * Wraps further parts of an opened I/O board (function generators, analog and digital streams,
 * serial ports, multimeter, analog outputs and impedance meter) for callers that number channels
 * and generators from 1. Each class's SetOpenedDevice stores the device and caches the matching
 * sub-object, and every other member goes through that cached reference, so it must be called
 * first. Enum-valued settings cross this boundary as their names and are parsed back with
 * Enum.Parse; the *_options methods list the accepted names. AnalogStream and ImpedanceMeter turn
 * device events into flags that a caller polls, each read clearing the flag.
 */
using System;
using System.Collections;
using Microsoft.Win32;
using System.Runtime.InteropServices;

using PlugIn;

namespace DordaTix
{
	internal class FuncGen : IFuncGen, ICodeGen
	{
        IOBoardDevice OpenedDevice;
        IOBoardFunctionGenerator[] FuncGens;
        /// <summary>
        /// Caches the generator array; genIndex 1 addresses FuncGens[0] in every accessor below.
        /// </summary>
        internal void SetOpenedDevice(ref IOBoardDevice device)
        {
            OpenedDevice = device;
            FuncGens = OpenedDevice.FunctionGenerators;
        }
        public double get_Frequency(int genIndex){ return FuncGens[genIndex - 1].Frequency; }
        public void set_Frequency(int genIndex, double value) { FuncGens[genIndex - 1].Frequency = value; }
        public double get_Phase(int genIndex) { return FuncGens[genIndex - 1].Phase; }
        public void set_Phase(int genIndex, double value) { FuncGens[genIndex - 1].Phase = value; }
        public string get_Waveform(int genIndex) { return FuncGens[genIndex - 1].Waveform.ToString(); }
        /// <summary>
        /// The waveform travels as its enum name. The setter accepts only names from
        /// Waveform_options, matched case-sensitively, and Enum.Parse throws on any other.
        /// </summary>
        public void set_Waveform(int genIndex, string value) { FuncGens[genIndex - 1].Waveform = (FunctionGeneratorWaveform)Enum.Parse(typeof(FunctionGeneratorWaveform), value); }
        public double get_Offset(int genIndex) { return FuncGens[genIndex - 1].Offset; }
        public void set_Offset(int genIndex, double value) { FuncGens[genIndex - 1].Offset = value; }
        public double get_PkPk(int genIndex) { return FuncGens[genIndex - 1].PkPk; }
        public void set_PkPk(int genIndex, double value) { FuncGens[genIndex - 1].PkPk = value; }
        public double get_FrequencyResolution(int genIndex) { return FuncGens[genIndex - 1].FrequencyResolution; }
        public string[] Waveform_options() { return Enum.GetNames(typeof(FunctionGeneratorWaveform)); }
    }

	internal class DigitalStream : IDigitalStream
	{
        IOBoardDevice OpenedDevice;
        IOBoardDigitalStream DigStr;
        /// <summary>
        /// Stores the device and its digital stream object in the fields.
        /// </summary>
        internal void SetOpenedDevice(ref IOBoardDevice device)
        {
            OpenedDevice = device;
            DigStr = OpenedDevice.DigitalStream;
        }
    }

	internal class AnalogStream : IAnalogStream, ICodeGen
	{
        IOBoardDevice OpenedDevice;
        IOBoardAnalogStream AnStr;
        /// <summary>
        /// One latched flag per device event, set by the handlers below and cleared when read
        /// through the matching property.
        /// </summary>
        Hashtable event_flags;
        /// <summary>
        /// Last value reported by the overrange event; unlike the flags, it is not cleared when
        /// read.
        /// </summary>
        bool overrange;
        internal void SetOpenedDevice(ref IOBoardDevice device)
        {
            OpenedDevice = device;
            // The flags are created before the null check, so the three flag properties still
            // return false on a device with no analog stream. The handlers are attached only when
            // the stream exists.
            event_flags = new Hashtable(3);
            event_flags.Add("SampleRateChanged", false);
            event_flags.Add("StreamStatusChanged", false);
            event_flags.Add("OverrangeChanged", false);

            AnStr = OpenedDevice.AnalogStream;
            if (AnStr == null) return;
            AnStr.SampleRateChanged += new delegate_SampleRateChanged(AnStr_SampleRateChanged);
            AnStr.StreamStatusChanged += new delegate_StreamStatusChanged(AnStr_StreamStatusChanged);
            AnStr.OverrangeChanged += new delegate_OverrangeChanged(AnStr_OverrangeChanged);
        }

        //General acquisition control:
        public string TriggerMode { get { return AnStr.TriggerMode.ToString(); } set { AnStr.TriggerMode = (StreamTriggerMode)Enum.Parse(typeof(StreamTriggerMode), value); } }
        /// <summary>
        /// Slope, source and collection mode follow the same pattern as TriggerMode: enum names go
        /// out and names are parsed back in, throwing on unknown names.
        /// </summary>
        public string TriggerSlope { get { return AnStr.TriggerSlope.ToString(); } set { AnStr.TriggerSlope = (StreamTriggerSlope)Enum.Parse(typeof(StreamTriggerSlope), value); } }
        public string TriggerSource { get { return AnStr.TriggerSource.ToString(); } set { AnStr.TriggerSource = (StreamTriggerSource)Enum.Parse(typeof(StreamTriggerSource), value); } }
        /// <summary>
        /// Converts between 1-based numbering here and 0-based on the stream: setting 1 stores 0,
        /// and a stored 2 reads back as 3.
        /// </summary>
        public uint TriggerChannel { get { return AnStr.TriggerChannel + 1; } set { AnStr.TriggerChannel = value - 1; } }
        public string CollectionMode { get { return AnStr.CollectionMode.ToString(); } set { AnStr.CollectionMode = (StreamCollectMode)Enum.Parse(typeof(StreamCollectMode), value); } }
        public double TriggerLevel { get { return AnStr.TriggerLevel; } set { AnStr.TriggerLevel = value; } }
        public uint PointsPerChannel { get { return AnStr.PointsPerChannel; } set { AnStr.PointsPerChannel = value; } }
        public uint ChannelCount { get { return AnStr.ChannelCount; } set { AnStr.ChannelCount = value; } }
        public uint Averaging { get { return AnStr.Averaging; } set { AnStr.Averaging = value; } }
        
        //Run-time results:
        public double DataRatePeriod {get {return AnStr.DataRatePeriod;}}
        public double SampleRatePeriod {get {return AnStr.SampleRatePeriod;}}
        
        //Experts-only stuff:
        public uint SamplingDiv { get { return AnStr.SamplingDiv; } set { AnStr.SamplingDiv = value; } }
        public double EffectiveBandwidth {get {return AnStr.EffectiveBandwidth;}}
        
        //Status:
        public bool Running {get {return AnStr.Running;} }
        public string Status {get { return AnStr.Status.ToString();} }
        
        //Predefined automatic configurations:
        public string[] suggestedTimeDiv {get {return AnStr.suggestedTimeDiv;} }
        
        public bool SupportsPretriggering {get {return AnStr.SupportsPretriggering;} }

        /// <summary>
        /// Each returns the names that the matching string setter accepts, ordered by the enum's
        /// underlying values.
        /// </summary>
        public string[] TriggerMode_options()    {   return Enum.GetNames(typeof(StreamTriggerMode));    }
        public string[] TriggerSlope_options()   {   return Enum.GetNames(typeof(StreamTriggerSlope));   }
        public string[] TriggerSource_options()  {   return Enum.GetNames(typeof(StreamTriggerSource));  }
        public string[] CollectionMode_options() {   return Enum.GetNames(typeof(StreamCollectMode));    }
        public string[] Status_options()         {   return Enum.GetNames(typeof(StreamStatus));         }

        /// <summary>
        /// Exposes the range as a two-element array, minimum first.
        /// </summary>
        public double [] TimeRange
        {
            get
            {
                return new double[2] { AnStr.TimeRange.Minimum, AnStr.TimeRange.Maximum };
            }
            set
            {
                // The two entries are sorted before storing, so {5, -2} sets Minimum -2 and
                // Maximum 5. The array needs at least two entries, and any beyond the second are
                // ignored.
                AnalogStreamTimeRange newrange;
                newrange.Minimum = Math.Min(value[0], value[1]);
                newrange.Maximum = Math.Max(value[0], value[1]);
                AnStr.TimeRange = newrange;
            }
        }

        /// <summary>
        /// Method forms of TimeRange for callers that use methods rather than properties; setting
        /// goes through the same sorting setter.
        /// </summary>
        public double[] get_TimeRangeFunc()
        {
            return TimeRange;
        }

        public void set_TimeRangeFunc(double[] value)
        {
            TimeRange = value;
        }

        //Start of channel-specific methods...
        public string get_Coupling(int streamChannel)      {   return AnStr.Channels[streamChannel - 1].Coupling.ToString();    }
        /// <summary>
        /// Coupling and input channel take the 1-based stream channel; valid coupling names come
        /// from Coupling_options.
        /// </summary>
        public void   set_Coupling(int streamChannel, string value){  AnStr.Channels[streamChannel - 1].Coupling = (StreamChannelCoupling)Enum.Parse(typeof(StreamChannelCoupling), value);   }
        public string get_InputChannel(int streamChannel)  {   return AnStr.Channels[streamChannel - 1].InputChannel;           }
        public void   set_InputChannel(int streamChannel, string value){   AnStr.Channels[streamChannel - 1].InputChannel = value; }
        public string[] Coupling_options()                 {   return Enum.GetNames(typeof(StreamChannelCoupling));             }
        
        public double[] get_DisplayVerticalRange(int streamChannel)
        {
            AnalogStreamRange range = AnStr.Channels[streamChannel - 1].DisplayVerticalRange;
            return new double[2] { range.Minimum, range.Maximum };
        }
        public void set_DisplayVerticalRange(int streamChannel, double[] value)
        {
            // Same ordering as TimeRange: the smaller value becomes Minimum whatever order the
            // caller gives.
            AnalogStreamRange newrange;
            newrange.Minimum = Math.Min(value[0], value[1]);
            newrange.Maximum = Math.Max(value[0], value[1]);
            AnStr.Channels[streamChannel - 1].DisplayVerticalRange = newrange;
        }

        public double[] get_InputVoltageRange(int streamChannel)
        {
            InputVoltage range = AnStr.Channels[streamChannel - 1].InputVoltageRange;
            // Returned as {Negative, Positive}, with the negative limit first.
            return new double[2] { range.Negative, range.Positive };
        }

        public double get_InputResistance(int streamChannel) { return AnStr.Channels[streamChannel - 1].InputResistance;  }
        //End of channel specific methods...

        //Start and stop the stream:
        public void Start() {   AnStr.Start();   }
        public void Stop()  {   AnStr.Stop();    }

        public double[] GetData(int channelIndex)
        {
            double dt = 0;
            double[][] data;
            try
            {
                // Each call fetches the data for all channels and keeps only the 1-based channel
                // asked for; the value written to dt is dropped.
                data = AnStr.GetData(ref dt);
                return data[channelIndex - 1];
            }
            catch (Exception ex)
            {
                // Any failure, including a channel number outside the returned set, yields an
                // empty array instead of an exception, so callers see no data rather than an
                // error.
                return new double[0];
            }
        }

        //Event flags:
        public bool SampleRateChanged        {  get { return return_and_reset("SampleRateChanged"   );} }
        public bool StreamStatusChanged      {  get { return return_and_reset("StreamStatusChanged" );} }
        public bool OverrangeChanged         {  get { return return_and_reset("OverrangeChanged"    );} }

        /// <summary>
        /// Reads a flag and clears it at once, so each event is reported once. Two sample-rate
        /// changes between polls still give a single true, and the next read gives false until
        /// another event arrives.
        /// </summary>
        bool return_and_reset(string key)
        {
            bool b = (bool)event_flags[key];
            event_flags[key] = false;
            return b;
        }

        /// <summary>
        /// The handlers only set flags; the caller learns of the event on its next poll of the
        /// matching property.
        /// </summary>
        void AnStr_SampleRateChanged()
        {
            event_flags["SampleRateChanged"   ] = true;
        }
        void AnStr_StreamStatusChanged(StreamStatus e)           {   event_flags["StreamStatusChanged" ] = true;   }
        /// <summary>
        /// Sets the flag and keeps the latest overrange value, which Overrange returns without
        /// clearing.
        /// </summary>
        void AnStr_OverrangeChanged(bool over)    
            {   
                event_flags["OverrangeChanged"    ] = true;
                overrange = over;
            }
        public bool Overrange { get { return overrange; } }
    }

	internal class SerialPort : ISerialPort
	{
        IOBoardDevice OpenedDevice;
        IOBoardSerialPort[] SerPorts;
        /// <summary>
        /// Stores the device and its array of serial ports in the fields.
        /// </summary>
        internal void SetOpenedDevice(ref IOBoardDevice device)
        {
            OpenedDevice = device;
            SerPorts = OpenedDevice.SerialPorts;
        }
    }

	internal class Multimeter : IMultimeter
	{
        IOBoardDevice OpenedDevice;
        IOBoardMultimeter mmeter;
        /// <summary>
        /// Caches the multimeter; the range, current and resistance members all read or write this
        /// cached object directly.
        /// </summary>
        internal void SetOpenedDevice(ref IOBoardDevice device)
        {
            OpenedDevice = device;
            mmeter = OpenedDevice.Multimeter;
        }
        
        public bool AutoOhmMeterRange { set { mmeter.AutoOhmMeterRange = value; } get { return mmeter.AutoOhmMeterRange; } }
        public int OhmMeterRange      { set { mmeter.OhmMeterRange = value;      } get { return mmeter.OhmMeterRange;      } }

        public double Current{get {return mmeter.Current;}}
        public double Resistance{get {return mmeter.Resistance;}}
    }

	internal class AnalogOut : IAnalogOut, ICodeGen
	{
        IOBoardDevice OpenedDevice;
        IOBoardAnalogOut AnOut;
        /// <summary>
        /// Caches the analog-output object; channel 1 is Channels[0] in every accessor below.
        /// </summary>
        internal void SetOpenedDevice(ref IOBoardDevice device)
        {
            OpenedDevice = device;
            AnOut = OpenedDevice.AnalogOut;
        }

        public string[] get_AvailableSampleRates(int analogOutChannel) { return AnOut.Channels[analogOutChannel - 1].AvailableSampleRates; }
        public string get_SampleRateString(int analogOutChannel) { return AnOut.Channels[analogOutChannel - 1].SampleRateString; }
        /// <summary>
        /// The channel's rate can be set two ways: by string here, or by number through
        /// set_SampleRate.
        /// </summary>
        public void   set_SampleRateString(int analogOutChannel, string value) { AnOut.Channels[analogOutChannel - 1].SampleRateString = value; } 
        public double get_SampleRate(int analogOutChannel) { return AnOut.Channels[analogOutChannel - 1].SampleRate; }
        public void   set_SampleRate(int analogOutChannel, double value) { AnOut.Channels[analogOutChannel - 1].SampleRate = value; }
        public int get_BufferSize(int analogOutChannel) { return AnOut.Channels[analogOutChannel - 1].BufferSize; }
        public bool get_Looping(int analogOutChannel) { return AnOut.Channels[analogOutChannel - 1].Looping; }
        public void   set_Looping(int analogOutChannel, bool value) { AnOut.Channels[analogOutChannel - 1].Looping = value; }
        public double get_MaximumVoltage(int analogOutChannel) { return AnOut.Channels[analogOutChannel - 1].MaximumVoltage; }
        public double get_MinimumVoltage(int analogOutChannel) { return AnOut.Channels[analogOutChannel - 1].MinimumVoltage; }
        /// <summary>
        /// Passes the array to the 1-based channel as it is, with no scaling or range check in this
        /// method.
        /// </summary>
        public void WriteData(int analogOutChannel, double[] data) { AnOut.Channels[analogOutChannel - 1].WriteData(data); }
        
        /// <summary>
        /// Starting and stopping act on every output channel at once.
        /// </summary>
        public void StartAllChannelsSynchronously() { AnOut.StartAllChannelsSynchronously(); }
        public void StopAllChannelsSynchronously()  { AnOut.StopAllChannelsSynchronously(); }
    }

    /// <summary>
    /// The fixed Guid identifies this interface to COM, and the three action methods carry fixed
    /// dispatch IDs 1 to 3. Late-bound callers rely on both, so changing them changes what those
    /// callers bind to.
    /// </summary>
    [Guid("D0A9BAB7-09EB-4ee2-92D8-40176D54C91A")]
    public interface IImpedanceMeter
    {
        //Available settings:
        string[] AvailableImpedanceRanges { get; }
        string[] AvailableSettlingTimes { get; }
        string[] AvailableFrequencyRanges { get; }
        string[] AvailableFrequencyResolutions { get; }

        //Configuration
        string Range { set; get; }
        int ImpedanceRangeMinimum { get; }
        int ImpedanceRangeMaximum { get; }

        string FrequencyRange { set; get; }
        string FrequencyResolution { set; get; }
        double StartFrequency { set; get; }
        double EndFrequency { set; get; }
        double PlotIncrement { get; }

        //Actions:
        [DispId(1)]
        void StartMeasurement();
        [DispId(2)]
        void AbortMeasurements();
        [DispId(3)]
        void ShowCalibration();

        //Additional Settings
        bool MeasurementsRunning { get; }
        uint Averages { set; get; }
        string SettlingTime { set; get; }

        //Event FLags:
        bool ImpedenceDataAvailable { get; }
        bool ImpedanceDone { get; }

        //Result:
        double[] ImpedenceDataMagPhase { get; }
    }
    internal class ImpedanceMeter : IImpedanceMeter
    {
        IOBoardDevice OpenedDevice;
        IOBoardImpedanceMeter imeter;
        Hashtable event_flags;
        internal void SetOpenedDevice(ref IOBoardDevice device)
        {
            OpenedDevice = device;
            // As in AnalogStream, the flags exist before the null check, so they read false on a
            // device without an impedance meter. The handlers are attached only when one exists.
            event_flags = new Hashtable(2);
            event_flags.Add("ImpedenceDataAvailable", false);
            event_flags.Add("ImpedanceDone", false);
            imeter = OpenedDevice.ImpedanceMeter;
            if (imeter==null)return;
            imeter.DataAvailable += new delegate_ImpedenceDataAvailable(imeter_ImpedenceDataAvailable);
            imeter.MeasurementDone += new delegate_ImpedanceDone(imeter_ImpedanceDone);
        }
        //Available settings:
        public string[] AvailableImpedanceRanges { get { return imeter.AvailableImpedanceRanges; } }
        public string[] AvailableSettlingTimes { get { return imeter.AvailableSettlingTimes; } }
        public string[] AvailableFrequencyRanges { get { return imeter.AvailableFrequencyRanges; } }
        public string[] AvailableFrequencyResolutions { get { return imeter.AvailableFrequencyResolutions; } }

        //Configuration
        public string Range { set { imeter.Range = value; } get { return imeter.Range; } }
        public int ImpedanceRangeMinimum { get { return imeter.ImpedanceRangeMinimum; } }
        public int ImpedanceRangeMaximum { get { return imeter.ImpedanceRangeMaximum; } }

        public string FrequencyRange { set { imeter.FrequencyRange = value; } get { return imeter.FrequencyRange; } }
        public string FrequencyResolution { set { imeter.FrequencyResolution = value; } get { return imeter.FrequencyResolution; } }
        public double StartFrequency { set { imeter.StartFrequency = value; } get { return imeter.StartFrequency; } }
        public double EndFrequency { set { imeter.EndFrequency = value; } get { return imeter.EndFrequency; } }
        public double PlotIncrement { get { return imeter.PlotIncrement; } }

        //Actions:
        public void StartMeasurement() { imeter.StartMeasurement(); }
        public void AbortMeasurements() { imeter.AbortMeasurements(); }
        public void ShowCalibration() { imeter.ShowCalibration(); }

        //Additional Settings
        public bool MeasurementsRunning { get { return imeter.MeasurementsRunning; } }
        public uint Averages { set { imeter.Averages = value; } get { return imeter.Averages; } }
        public string SettlingTime { set { imeter.SettlingTime = value; } get { return imeter.SettlingTime; } }

        //Event FLags:
        public bool ImpedenceDataAvailable { get {  return return_and_reset("ImpedenceDataAvailable" );} }
        public bool ImpedanceDone { get {  return return_and_reset("ImpedanceDone" );} }

        //Result:
        double [] impedanceDataMagPhase = new double[2];
        /// <summary>
        /// Returns the same array object every time, holding the latest magnitude at index 0 and
        /// phase at index 1. A held reference changes as new data arrives, and before any data both
        /// entries are 0.
        /// </summary>
        public double[] ImpedenceDataMagPhase { get { return impedanceDataMagPhase; } }

        /// <summary>
        /// Same read-and-clear latch as in AnalogStream: each event is reported by one true read.
        /// </summary>
        bool return_and_reset(string key)
        {
            bool b = (bool)event_flags[key];
            event_flags[key] = false;
            return b;
        }
        
        /// <summary>
        /// Each result overwrites the previous pair, so a caller that polls less often than data
        /// arrives sees only the most recent point.
        /// </summary>
        void imeter_ImpedenceDataAvailable(double magnitude, double phase)
        {
            event_flags["ImpedenceDataAvailable" ] = true;
            impedanceDataMagPhase[0] = magnitude;
            impedanceDataMagPhase[1] = phase;
        }

        /// <summary>
        /// Sets only the done flag; the last data pair stays in place for reading.
        /// </summary>
        void imeter_ImpedanceDone()
        {
            event_flags["ImpedanceDone"] = true;
        }
    }
}
