// Stand-in for the board maker's driver plug-in SDK (namespace PlugIn), which no registry serves.
// It holds only the types and members that src/ calls, written from those calls; a driver
// plug-in implements the interfaces for its boards.
using System;

namespace PlugIn
{
    /// <summary>
    /// A firmware version; one version is below another when its Major is, or its Major is the
    /// same and its Minor is below.
    /// </summary>
    public struct tri_version
    {
        public int Major;
        public int Minor;

        public static bool operator <(tri_version a, tri_version b)
        {
            return a.Major < b.Major || (a.Major == b.Major && a.Minor < b.Minor);
        }

        public static bool operator >(tri_version a, tri_version b)
        {
            return b < a;
        }
    }

    /// <summary>
    /// A driver plug-in: lists the boards it finds and opens one by its own 0-based index.
    /// </summary>
    public interface IDevicePlugin
    {
        string Name { get; }
        /// <summary>
        /// A negative count tells of a problem with the plug-in's USB library.
        /// </summary>
        int AttachedDevicesCount { get; }
        void AttachedDeviceInfo(int index, ref int vendorID, ref int productID, ref string description, ref string vendor, ref string serial);
        IDevice Open(int index);
        tri_version MinimumFirmwareVersion { get; }
    }

    public interface IDevice
    {
        tri_version FirmwareVersion { get; }
        int HardwareRevision { get; }
        void Close();
        void ResetDevice();
        bool IdentifyDevice();
        bool IsCalibrated();
        void AttachedDeviceInfo(ref int vendorID, ref int productID, ref string description, ref string vendor, ref string serial);
        string SerialNumber();
        int deviceParameter_int(string paramDesc);
        double deviceParameter_double(string paramDesc);
    }

    /// <summary>
    /// Digital lines, 0-based; the setters answer whether the board took the value.
    /// </summary>
    public interface IDigitalIOResource
    {
        bool[] getDigitalDirections();
        bool getDigitalDirection(int channel);
        bool setDigitalDirections(bool[] directions);
        bool setDigitalDirection(int channel, bool direction);
        bool[] getDigitalStates();
        bool getDigitalState(int channel);
        bool setDigitalStates(bool[] states);
        bool setDigitalState(int channel, bool state);
    }

    public interface IOBoardDevice : IDevice, IDigitalIOResource
    {
        /// <summary>
        /// Rows of analog input labels; the labels are the chType of the analog calls.
        /// </summary>
        string[][] channelLabels { get; }
        /// <summary>
        /// Answers the gain that the board put in effect, which may differ from the one asked for.
        /// </summary>
        double setAnalogInputGain(string chType, string chName, double gain);
        double getAnalogValue(string chType, string chName);
        bool setAnalogValue(int channel, double volts);

        IOBoardFunctionGenerator[] FunctionGenerators { get; }
        IOBoardAnalogStream AnalogStream { get; }
        IOBoardAnalogOut AnalogOut { get; }
        IOBoardPWMGenerator PWMGenerator { get; }
        IOBoardAudioOut AudioOut { get; }
        IOBoardDigitalStream DigitalStream { get; }
        IOBoardSerialPort[] SerialPorts { get; }
        IOBoardMultimeter Multimeter { get; }
        IOBoardImpedanceMeter ImpedanceMeter { get; }
    }

    public enum VolumeSetting { Mute, Low, Medium, High }
    public enum FunctionGeneratorWaveform { Sine, Square, Triangle, Sawtooth }
    public enum StreamTriggerMode { Auto, Normal, Single }
    public enum StreamTriggerSlope { Rising, Falling }
    public enum StreamTriggerSource { Channel, External }
    public enum StreamCollectMode { Continuous, Block }
    public enum StreamStatus { Stopped, Running }
    public enum StreamChannelCoupling { DC, AC }

    public struct AnalogStreamTimeRange
    {
        public double Minimum;
        public double Maximum;
    }

    public struct AnalogStreamRange
    {
        public double Minimum;
        public double Maximum;
    }

    public struct InputVoltage
    {
        public double Negative;
        public double Positive;
    }

    public delegate void delegate_SampleRateChanged();
    public delegate void delegate_StreamStatusChanged(StreamStatus status);
    public delegate void delegate_OverrangeChanged(bool over);
    public delegate void delegate_ImpedenceDataAvailable(double magnitude, double phase);
    public delegate void delegate_ImpedanceDone();

    public interface IOBoardFunctionGenerator
    {
        double Frequency { get; set; }
        double Phase { get; set; }
        FunctionGeneratorWaveform Waveform { get; set; }
        double Offset { get; set; }
        double PkPk { get; set; }
        double FrequencyResolution { get; }
    }

    public interface IOBoardAudioOut
    {
        bool Enabled { get; set; }
        VolumeSetting VolumeLeft { get; set; }
        VolumeSetting VolumeRight { get; set; }
        byte VolumeLeftNum { get; set; }
        byte VolumeRightNum { get; set; }
        string SourceLeft { get; set; }
        string SourceRight { get; set; }
        string[] SourceListLeft { get; }
        string[] SourceListRight { get; }
        bool HeadphonesConnected { get; }
    }

    public interface IOBoardAnalogOut
    {
        IOBoardAnalogOutChannel[] Channels { get; }
        void StartAllChannelsSynchronously();
        void StopAllChannelsSynchronously();
    }

    public interface IOBoardAnalogOutChannel
    {
        string[] AvailableSampleRates { get; }
        string SampleRateString { get; set; }
        double SampleRate { get; set; }
        int BufferSize { get; }
        bool Looping { get; set; }
        double MaximumVoltage { get; }
        double MinimumVoltage { get; }
        void WriteData(double[] data);
    }

    /// <summary>
    /// The scope stream; GetData answers one block, a row of samples for each channel.
    /// </summary>
    public interface IOBoardAnalogStream
    {
        StreamTriggerMode TriggerMode { get; set; }
        StreamTriggerSlope TriggerSlope { get; set; }
        StreamTriggerSource TriggerSource { get; set; }
        uint TriggerChannel { get; set; }
        StreamCollectMode CollectionMode { get; set; }
        double TriggerLevel { get; set; }
        uint PointsPerChannel { get; set; }
        uint ChannelCount { get; set; }
        uint Averaging { get; set; }
        double DataRatePeriod { get; }
        double SampleRatePeriod { get; }
        uint SamplingDiv { get; set; }
        double EffectiveBandwidth { get; }
        bool Running { get; }
        StreamStatus Status { get; }
        string[] suggestedTimeDiv { get; }
        bool SupportsPretriggering { get; }
        AnalogStreamTimeRange TimeRange { get; set; }
        IOBoardAnalogStreamChannel[] Channels { get; }
        void Start();
        void Stop();
        double[][] GetData(ref double timestamp);
        event delegate_SampleRateChanged SampleRateChanged;
        event delegate_StreamStatusChanged StreamStatusChanged;
        event delegate_OverrangeChanged OverrangeChanged;
    }

    public interface IOBoardAnalogStreamChannel
    {
        StreamChannelCoupling Coupling { get; set; }
        string InputChannel { get; set; }
        AnalogStreamRange DisplayVerticalRange { get; set; }
        InputVoltage InputVoltageRange { get; }
        double InputResistance { get; }
    }

    public interface IOBoardPWMGenerator
    {
        IOBoardPWMChannel[] Channels { get; }
        void StartAllPWMChannelsSynchronously();
        void StopAllPWMChannelsSynchronously();
    }

    public interface IOBoardPWMChannel
    {
        double LogicHighVoltage { get; }
        double LogicLowVoltage { get; }
        double SampleTime { get; }
        double Period { get; set; }
        double DutyCycle { get; set; }
        double Offset { get; set; }
    }

    public interface IOBoardDigitalStream
    {
    }

    public interface IOBoardSerialPort
    {
    }

    public interface IOBoardMultimeter
    {
        bool AutoOhmMeterRange { get; set; }
        int OhmMeterRange { get; set; }
        double Current { get; }
        double Resistance { get; }
    }

    public interface IOBoardImpedanceMeter
    {
        string[] AvailableImpedanceRanges { get; }
        string[] AvailableSettlingTimes { get; }
        string[] AvailableFrequencyRanges { get; }
        string[] AvailableFrequencyResolutions { get; }
        string Range { get; set; }
        int ImpedanceRangeMinimum { get; }
        int ImpedanceRangeMaximum { get; }
        string FrequencyRange { get; set; }
        string FrequencyResolution { get; set; }
        double StartFrequency { get; set; }
        double EndFrequency { get; set; }
        double PlotIncrement { get; }
        void StartMeasurement();
        void AbortMeasurements();
        void ShowCalibration();
        bool MeasurementsRunning { get; }
        uint Averages { get; set; }
        string SettlingTime { get; set; }
        event delegate_ImpedenceDataAvailable DataAvailable;
        event delegate_ImpedanceDone MeasurementDone;
    }
}
