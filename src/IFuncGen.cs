/*
 * Declares the COM function generator contract, where each setting is read and written through
 * get_/set_ method pairs keyed by a generator index instead of properties.
 */
using System;
using System.Runtime.InteropServices;

namespace DordaTix
{
    [Guid("AEA70F74-B786-4b39-BBAA-094DECA7A128")]
    public interface IFuncGen
    {
        [DispId(1)]
        Double get_Frequency(int genIndex);
        [DispId(2)]
        void set_Frequency(int genIndex, Double value);
        [DispId(3)]
        Double get_Phase(int genIndex);
        [DispId(4)]
        void set_Phase(int genIndex, Double value);
        [DispId(5)]
        String get_Waveform(int genIndex);
        [DispId(6)]
        void set_Waveform(int genIndex, String value);
        [DispId(7)]
        Double get_Offset(int genIndex);
        [DispId(8)]
        void set_Offset(int genIndex, Double value);
        [DispId(9)]
        Double get_PkPk(int genIndex);
        [DispId(10)]
        void set_PkPk(int genIndex, Double value);
        /// <summary>
        /// Frequency resolution is read-only, since no matching setter is declared.
        /// </summary>
        [DispId(11)]
        Double get_FrequencyResolution(int genIndex);
        /// <summary>
        /// Takes no generator index, so one option list serves every generator.
        /// </summary>
        [DispId(12)]
        String[] Waveform_options();
    }
}
