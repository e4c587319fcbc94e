/*
 * Declares the streaming acquisition surface for COM clients. Trigger, collection and sampling
 * settings are properties. Coupling, input selection and ranges are read and set per stream
 * channel number. Start and Stop control collection, and GetData returns samples for one channel.
 * Enumerated settings are passed as strings, and each has an _options method listing the names it
 * accepts. Changes reported by the stream appear as boolean flags that callers poll, not as
 * events.
 */
using System;
using System.Runtime.InteropServices;


namespace DordaTix
{
    // Guid and Interface ID are required for COM registration
    [GuidAttribute("290A728B-0F45-4293-A980-118C81E7575B")]
    public interface IAnalogStream
    {
        #region IMethodAnalogStream
        #region properties

        // using strings, because we can't use buildable types with LabVIEW exposure??

        string TriggerMode
        {
            get;
            set;
        }
        /// <summary>
        /// Lists the names TriggerMode accepts; each other _options method pairs with its property
        /// the same way.
        /// </summary>
        [DispId(1)]
        string[] TriggerMode_options();

        string TriggerSlope
        {
            get;
            set;
        }
        [DispId(2)]
        string[] TriggerSlope_options();

        string TriggerSource
        {
            get;
            set;
        }
        [DispId(3)]
        string[] TriggerSource_options();

        /// <summary>
        /// Channel numbers seen through this member start at one.
        /// </summary>
        uint TriggerChannel
        {
            get;
            set;
        }

        string CollectionMode
        {
            get;
            set;
        }
        [DispId(4)]
        string[] CollectionMode_options();

        double TriggerLevel
        {
            get;
            set;
        }

        uint PointsPerChannel
        {
            get;
            set;
        }

        uint ChannelCount
        {
            get;
            set;
        }

        uint Averaging
        {
            get;
            set;
        }

        double DataRatePeriod
        {
            get;
        }

        double SampleRatePeriod
        {
            get;
        }

        uint SamplingDiv
        {
            get;
            set;
        }

        double EffectiveBandwidth
        {
            get;
        }

        bool Running
        {
            get;
        }

        string Status
        {
            get;
        }
        [DispId(5)]
        string[] Status_options();

        /// <summary>
        /// Two-element array, minimum first and maximum second, in both directions.
        /// </summary>
        double[] TimeRange
        {
            get;
            set;
        }

        [DispId(6)]
        string get_Coupling(int streamChannel);
        [DispId(7)]
        void set_Coupling(int streamChannel, string value);
        [DispId(15)]
        string[] Coupling_options();

        [DispId(8)]
        string get_InputChannel(int streamChannel);
        [DispId(9)]
        void set_InputChannel(int streamChannel, string value);

        /// <summary>
        /// Returned and accepted as two values, the lower bound then the upper.
        /// </summary>
        [DispId(11)]
        double[] get_DisplayVerticalRange(int streamChannel);
        [DispId(12)]
        void set_DisplayVerticalRange(int streamChannel, double[] value);

        [DispId(13)]
        double[] get_InputVoltageRange(int streamChannel);

        [DispId(14)]
        double get_InputResistance(int streamChannel);

        string[] suggestedTimeDiv { get;}

        bool SupportsPretriggering { get;}

        #endregion

        #region methods
        [DispId(18)]
        void Start();

        [DispId(19)]
        void Stop();

        [DispId(20)]
        double[] GetData(int channelIndex);

        /// <summary>
        /// Method form of TimeRange, reading and writing the same value.
        /// </summary>
        [DispId(21)] 
        double[] get_TimeRangeFunc();
        [DispId(22)]
        void set_TimeRangeFunc(double[] value);



        #endregion


        #region event flagging
        /// <summary>
        /// Each flag is true only if its change happened since that flag was last read, while
        /// Overrange holds the latest level instead.
        /// </summary>
        bool SampleRateChanged { get; }
        bool StreamStatusChanged { get; }
        bool OverrangeChanged { get; }
        bool Overrange { get; }


        #endregion

        #endregion
    }
}
