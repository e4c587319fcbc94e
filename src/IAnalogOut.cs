/*
 * Declares the analog output operations that COM clients can call. Every call is addressed by an
 * output channel number. The operations set the sample rate, either as a number or as one of the
 * listed rate strings. They also report the buffer size and voltage limits, toggle looping, and
 * write a sample array. StartAllChannelsSynchronously and StopAllChannelsSynchronously act on
 * every channel together. The DispId values fix the dispatch numbers that late-bound callers use.
 */
using System;
using System.Runtime.InteropServices;


namespace DordaTix
{
    // Guid and Interface ID are required for COM registration
    [GuidAttribute("993470B0-B87C-4d40-B712-E91B00A7BD56")]
    public interface IAnalogOut
    {
        #region IMethodAnalogOut

        [DispId(1)]
        string[] get_AvailableSampleRates(int analogOutChannel);

        [DispId(2)]
        string get_SampleRateString(int analogOutChannel);

        [DispId(3)]
        void set_SampleRateString(int analogOutChannel, string value);

        [DispId(4)]
        double get_SampleRate(int analogOutChannel);
        [DispId(5)]
        void set_SampleRate(int analogOutChannel, double value);

        [DispId(6)]
        int get_BufferSize(int analogOutChannel);

        [DispId(7)]
        bool get_Looping(int analogOutChannel);
        [DispId(8)]
        void set_Looping(int analogOutChannel, bool value);

        [DispId(9)]
        double get_MaximumVoltage(int analogOutChannel);

        [DispId(10)]
        double get_MinimumVoltage(int analogOutChannel);

        [DispId(11)]
        void WriteData(int analogOutChannel, double[] data);

        [DispId(12)]
        void StartAllChannelsSynchronously();

        [DispId(13)]
        void StopAllChannelsSynchronously();

        #endregion
    }
}
