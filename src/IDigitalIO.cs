/*
 * Declares the COM digital I/O contract, pairing whole-port int-array reads and writes with
 * per-channel bool accessors for direction and state.
 */
using System;
using System.Runtime.InteropServices;

namespace DordaTix
{
    [Guid("A4B923D5-3311-43a5-AEDB-B629F790683E")]
    public interface IDigitalIO
    {
        [DispId(1)]
        int[] getDigitalDirections();
        [DispId(2)]
        bool getDigitalDirection(int channel);
        /// <summary>
        /// Bulk setters take int arrays, while per-channel setters take bools; every setter returns
        /// a bool.
        /// </summary>
        [DispId(3)]
        bool setDigitalDirections(int[] states_int);
        [DispId(4)]
        bool setDigitalDirection(int channel, bool state);

        [DispId(5)]
        int[] getDigitalStates();
        [DispId(6)]
        bool getDigitalState(int channel);
        [DispId(7)]
        bool setDigitalStates(int[] states_int);
        [DispId(8)]
        bool setDigitalState(int channel, bool state);
    }
}
