// Stand-in for the board and its driver plug-in, not a rebuild of either: a plug-in that lists two
// simulated boards. Each board keeps every setting it is given and computes each reading from
// that state.
using System;
using System.Linq;
using PlugIn;

namespace IOBoard_Device_Sim
{
    /// <summary>
    /// The driver plug-in. Board 1's firmware meets MinimumFirmwareVersion, board 2's is below it;
    /// Open gives a fresh board each time.
    /// </summary>
    public class PlugIn : IDevicePlugin
    {
        static readonly string[] serials = { "SIM-0001", "SIM-0002" };
        static readonly tri_version[] firmwares = { new tri_version { Major = 2, Minor = 0x1A }, new tri_version { Major = 1, Minor = 0x05 } };

        public string Name { get { return "Simulated board"; } }

        public int AttachedDevicesCount { get { return serials.Length; } }

        public tri_version MinimumFirmwareVersion { get { return new tri_version { Major = 1, Minor = 0x10 }; } }

        public void AttachedDeviceInfo(int index, ref int vendorID, ref int productID, ref string description, ref string vendor, ref string serial)
        {
            Open(index).AttachedDeviceInfo(ref vendorID, ref productID, ref description, ref vendor, ref serial);
        }

        public IDevice Open(int index)
        {
            return new Board(serials[index], firmwares[index], index == 0);
        }
    }

    /// <summary>
    /// One board: two analog inputs that read back its two analog outputs, 8 digital lines, two
    /// function generators, an audio out, a two-channel analog out whose buffers feed the
    /// two-channel analog stream, and a two-channel PWM generator.
    /// </summary>
    public class Board : IOBoardDevice
    {
        static readonly string[] inputs = { "AIN1", "AIN2" };
        static readonly double[] gainSteps = { 1, 2, 5, 10 };
        readonly string serial;
        readonly tri_version firmware;
        readonly bool calibrated;
        bool open = true;
        bool[] directions, states;
        double[] outputs, gains;
        readonly AnalogOut analogOut = new AnalogOut();

        public Board(string serial, tri_version firmware, bool calibrated)
        {
            this.serial = serial;
            this.firmware = firmware;
            this.calibrated = calibrated;
            FunctionGenerators = new IOBoardFunctionGenerator[] { new FunctionGenerator(), new FunctionGenerator() };
            AnalogStream = new AnalogStream(analogOut);
            PWMGenerator = new PWMGenerator();
            AudioOut = new AudioOut();
            ResetDevice();
        }

        #region device

        public tri_version FirmwareVersion { get { return firmware; } }

        public int HardwareRevision { get { return 3; } }

        public void Close() { open = false; }

        public void ResetDevice()
        {
            directions = new bool[8];
            states = new bool[8];
            outputs = new double[inputs.Length];
            gains = new double[] { 1, 1 };
            foreach (FunctionGenerator generator in FunctionGenerators) generator.Reset();
            analogOut.Reset();
            ((AnalogStream)AnalogStream).Reset();
            ((PWMGenerator)PWMGenerator).Reset();
            ((AudioOut)AudioOut).Reset();
        }

        /// <summary>
        /// An open board blinks its light and answers true; a closed one answers false.
        /// </summary>
        public bool IdentifyDevice() { return open; }

        public bool IsCalibrated() { return calibrated; }

        public void AttachedDeviceInfo(ref int vendorID, ref int productID, ref string description, ref string vendor, ref string serial)
        {
            vendorID = 0xABCD;
            productID = 0x1F2E;
            description = "Simulated measurement board";
            vendor = "Simulation";
            serial = this.serial;
        }

        public string SerialNumber() { return serial; }

        public int deviceParameter_int(string paramDesc)
        {
            switch (paramDesc)
            {
                case "AnalogInputs": return inputs.Length;
                case "AnalogOutputs": return outputs.Length;
                case "DigitalLines": return states.Length;
                case "FunctionGenerators": return FunctionGenerators.Length;
                default: throw new ArgumentException("Unknown parameter: " + paramDesc);
            }
        }

        public double deviceParameter_double(string paramDesc)
        {
            switch (paramDesc)
            {
                case "MaximumOutputVoltage": return analogOut.Channels[0].MaximumVoltage;
                case "InputResistance": return AnalogStream.Channels[0].InputResistance;
                default: throw new ArgumentException("Unknown parameter: " + paramDesc);
            }
        }

        #endregion

        #region analog

        public string[][] channelLabels { get { return new string[][] { (string[])inputs.Clone() }; } }

        public double setAnalogInputGain(string chType, string chName, double gain)
        {
            // The board has a few gain steps and takes the one nearest the gain asked for.
            return gains[input(chType)] = gainSteps.OrderBy(step => Math.Abs(step - gain)).First();
        }

        /// <summary>
        /// Input i reads output i back, divided by the input's gain.
        /// </summary>
        public double getAnalogValue(string chType, string chName)
        {
            int i = input(chType);
            return outputs[i] / gains[i];
        }

        public bool setAnalogValue(int channel, double volts)
        {
            if (channel < 0 || channel >= outputs.Length) return false;
            outputs[channel] = volts;
            return true;
        }

        int input(string chType)
        {
            int i = Array.IndexOf(inputs, chType);
            if (i < 0) throw new ArgumentException("No analog input " + chType);
            return i;
        }

        #endregion

        #region digital

        public bool[] getDigitalDirections() { return (bool[])directions.Clone(); }
        public bool getDigitalDirection(int channel) { return directions[channel]; }
        public bool setDigitalDirections(bool[] values) { return setLines(directions, values); }
        public bool setDigitalDirection(int channel, bool value) { return setLine(directions, channel, value); }
        public bool[] getDigitalStates() { return (bool[])states.Clone(); }
        public bool getDigitalState(int channel) { return states[channel]; }
        public bool setDigitalStates(bool[] values) { return setLines(states, values); }
        public bool setDigitalState(int channel, bool value) { return setLine(states, channel, value); }

        static bool setLines(bool[] lines, bool[] values)
        {
            if (values.Length != lines.Length) return false;
            values.CopyTo(lines, 0);
            return true;
        }

        static bool setLine(bool[] lines, int channel, bool value)
        {
            if (channel < 0 || channel >= lines.Length) return false;
            lines[channel] = value;
            return true;
        }

        #endregion

        #region subsystems

        public IOBoardFunctionGenerator[] FunctionGenerators { get; private set; }
        public IOBoardAnalogStream AnalogStream { get; private set; }
        public IOBoardAnalogOut AnalogOut { get { return analogOut; } }
        public IOBoardPWMGenerator PWMGenerator { get; private set; }
        public IOBoardAudioOut AudioOut { get; private set; }
        // The simulated board has none of these.
        public IOBoardDigitalStream DigitalStream { get { return null; } }
        public IOBoardSerialPort[] SerialPorts { get { return new IOBoardSerialPort[0]; } }
        public IOBoardMultimeter Multimeter { get { return null; } }
        public IOBoardImpedanceMeter ImpedanceMeter { get { return null; } }

        #endregion
    }

    class FunctionGenerator : IOBoardFunctionGenerator
    {
        public double Frequency { get; set; }
        public double Phase { get; set; }
        public FunctionGeneratorWaveform Waveform { get; set; }
        public double Offset { get; set; }
        public double PkPk { get; set; }
        public double FrequencyResolution { get { return 0.01; } }

        public void Reset()
        {
            Frequency = 1000;
            Phase = 0;
            Waveform = FunctionGeneratorWaveform.Sine;
            Offset = 0;
            PkPk = 1;
        }
    }

    class AudioOut : IOBoardAudioOut
    {
        public bool Enabled { get; set; }
        public VolumeSetting VolumeLeft { get; set; }
        public VolumeSetting VolumeRight { get; set; }
        public byte VolumeLeftNum { get; set; }
        public byte VolumeRightNum { get; set; }
        public string SourceLeft { get; set; }
        public string SourceRight { get; set; }
        public string[] SourceListLeft { get { return new[] { "Function generator 1", "Analog out 1" }; } }
        public string[] SourceListRight { get { return new[] { "Function generator 2", "Analog out 2" }; } }
        public bool HeadphonesConnected { get { return false; } }

        public void Reset()
        {
            Enabled = false;
            VolumeLeft = VolumeRight = VolumeSetting.Medium;
            VolumeLeftNum = VolumeRightNum = 128;
            SourceLeft = SourceListLeft[0];
            SourceRight = SourceListRight[0];
        }
    }

    class AnalogOut : IOBoardAnalogOut
    {
        internal readonly AnalogOutChannel[] channels = { new AnalogOutChannel(), new AnalogOutChannel() };
        internal bool running;

        public IOBoardAnalogOutChannel[] Channels { get { return channels; } }

        public void StartAllChannelsSynchronously() { running = true; }

        public void StopAllChannelsSynchronously() { running = false; }

        public void Reset()
        {
            running = false;
            foreach (AnalogOutChannel channel in channels) channel.Reset();
        }
    }

    /// <summary>
    /// The sample rate is one number; its string form is that number with " Hz".
    /// </summary>
    class AnalogOutChannel : IOBoardAnalogOutChannel
    {
        static readonly double[] rates = { 1000, 10000, 100000 };
        internal double[] buffer;

        public string[] AvailableSampleRates { get { return rates.Select(rate => rate + " Hz").ToArray(); } }
        public double SampleRate { get; set; }
        public string SampleRateString
        {
            get { return SampleRate + " Hz"; }
            set { SampleRate = rates[Array.IndexOf(AvailableSampleRates, value)]; }
        }
        public int BufferSize { get { return buffer.Length; } }
        public bool Looping { get; set; }
        public double MaximumVoltage { get { return 5; } }
        public double MinimumVoltage { get { return -5; } }

        public void WriteData(double[] data) { buffer = (double[])data.Clone(); }

        public void Reset()
        {
            buffer = new double[0];
            SampleRate = rates[0];
            Looping = false;
        }
    }

    /// <summary>
    /// The scope stream: channel c samples what analog out channel c plays, the buffer repeated.
    /// The sample clock is 1 MHz divided by SamplingDiv.
    /// </summary>
    class AnalogStream : IOBoardAnalogStream
    {
        readonly AnalogOut source;
        readonly StreamChannel[] channels = { new StreamChannel("AIN1"), new StreamChannel("AIN2") };
        AnalogStreamTimeRange timeRange;
        uint samplingDiv, triggerChannel;
        bool overrange;
        double time;

        public AnalogStream(AnalogOut source) { this.source = source; }

        public StreamTriggerMode TriggerMode { get; set; }
        public StreamTriggerSlope TriggerSlope { get; set; }
        public StreamTriggerSource TriggerSource { get; set; }
        public StreamCollectMode CollectionMode { get; set; }
        public double TriggerLevel { get; set; }
        public uint PointsPerChannel { get; set; }
        public uint ChannelCount { get; set; }
        public uint Averaging { get; set; }
        public double SampleRatePeriod { get { return samplingDiv / 1e6; } }
        public double DataRatePeriod { get { return SampleRatePeriod * Averaging; } }
        public double EffectiveBandwidth { get { return 1 / (2 * DataRatePeriod); } }
        public StreamStatus Status { get; private set; }
        public bool Running { get { return Status == StreamStatus.Running; } }
        public string[] suggestedTimeDiv { get { return new[] { "1 ms", "10 ms", "100 ms" }; } }
        public bool SupportsPretriggering { get { return true; } }
        public IOBoardAnalogStreamChannel[] Channels { get { return channels; } }

        public uint TriggerChannel
        {
            get { return triggerChannel; }
            // The board has no trigger channel past its last channel.
            set { if (value >= channels.Length) throw new ArgumentOutOfRangeException("TriggerChannel"); triggerChannel = value; }
        }

        public uint SamplingDiv
        {
            get { return samplingDiv; }
            set { samplingDiv = value; if (SampleRateChanged != null) SampleRateChanged(); }
        }

        public AnalogStreamTimeRange TimeRange
        {
            get { return timeRange; }
            set { timeRange = value; if (SampleRateChanged != null) SampleRateChanged(); }
        }

        public event delegate_SampleRateChanged SampleRateChanged;
        public event delegate_StreamStatusChanged StreamStatusChanged;
        public event delegate_OverrangeChanged OverrangeChanged;

        public void Start() { setStatus(StreamStatus.Running); }

        public void Stop() { setStatus(StreamStatus.Stopped); }

        void setStatus(StreamStatus status)
        {
            Status = status;
            if (StreamStatusChanged != null) StreamStatusChanged(status);
        }

        /// <summary>
        /// One block: PointsPerChannel samples for each of ChannelCount channels. A sample outside
        /// its channel's input range turns overrange on, a block inside them all turns it off.
        /// </summary>
        public double[][] GetData(ref double timestamp)
        {
            double[][] data = new double[ChannelCount][];
            bool over = false;
            for (int c = 0; c < ChannelCount; c++)
            {
                double[] buffer = source.channels[c].buffer;
                InputVoltage range = channels[c].InputVoltageRange;
                data[c] = new double[PointsPerChannel];
                for (int k = 0; k < PointsPerChannel && buffer.Length > 0; k++)
                {
                    data[c][k] = buffer[k % buffer.Length];
                    over |= data[c][k] < range.Negative || data[c][k] > range.Positive;
                }
            }
            timestamp = time;
            time += PointsPerChannel * DataRatePeriod;
            if (over != overrange)
            {
                overrange = over;
                if (OverrangeChanged != null) OverrangeChanged(over);
            }
            return data;
        }

        public void Reset()
        {
            TriggerMode = StreamTriggerMode.Auto;
            TriggerSlope = StreamTriggerSlope.Rising;
            TriggerSource = StreamTriggerSource.Channel;
            TriggerChannel = 0;
            CollectionMode = StreamCollectMode.Continuous;
            TriggerLevel = 0;
            PointsPerChannel = 16;
            ChannelCount = (uint)channels.Length;
            Averaging = 1;
            samplingDiv = 10;
            timeRange = new AnalogStreamTimeRange { Minimum = 0, Maximum = PointsPerChannel * SampleRatePeriod };
            Status = StreamStatus.Stopped;
            foreach (StreamChannel channel in channels) channel.Reset();
        }
    }

    class StreamChannel : IOBoardAnalogStreamChannel
    {
        readonly string input;

        public StreamChannel(string input) { this.input = input; }

        public StreamChannelCoupling Coupling { get; set; }
        public string InputChannel { get; set; }
        public AnalogStreamRange DisplayVerticalRange { get; set; }
        public InputVoltage InputVoltageRange { get { return new InputVoltage { Negative = -2.5, Positive = 2.5 }; } }
        public double InputResistance { get { return 1e6; } }

        public void Reset()
        {
            Coupling = StreamChannelCoupling.DC;
            InputChannel = input;
            DisplayVerticalRange = new AnalogStreamRange { Minimum = -2.5, Maximum = 2.5 };
        }
    }

    class PWMGenerator : IOBoardPWMGenerator
    {
        readonly PWMChannel[] channels = { new PWMChannel(), new PWMChannel() };
        internal bool running;

        public IOBoardPWMChannel[] Channels { get { return channels; } }

        public void StartAllPWMChannelsSynchronously() { running = true; }

        public void StopAllPWMChannelsSynchronously() { running = false; }

        public void Reset()
        {
            running = false;
            foreach (PWMChannel channel in channels) channel.Reset();
        }
    }

    class PWMChannel : IOBoardPWMChannel
    {
        public double LogicHighVoltage { get { return 3.3; } }
        public double LogicLowVoltage { get { return 0; } }
        public double SampleTime { get { return 1e-6; } }
        public double Period { get; set; }
        public double DutyCycle { get; set; }
        public double Offset { get; set; }

        public void Reset()
        {
            Period = 1e-3;
            DutyCycle = 0.5;
            Offset = 0;
        }
    }
}
