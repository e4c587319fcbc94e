/*
 * Declares the COM PWM contract: per-channel getters, setters only for period, duty cycle and
 * offset, plus two start and stop calls.
 */
using System;
using System.Runtime.InteropServices;

namespace DordaTix
{
    [Guid("1BF8C11D-24E3-4bf9-AACA-DAED4A6C0D2F")]
    public interface IPWM
    {
        /// <summary>
        /// Logic voltages and sample time are read-only, with no setters declared.
        /// </summary>
        [DispId(1)]
        Double get_LogicHighVoltage(int PWMChannel);
        [DispId(2)]
        Double get_LogicLowVoltage(int PWMChannel);
        [DispId(3)]
        Double get_SampleTime(int PWMChannel);
        [DispId(4)]
        Double get_Period(int PWMChannel);
        [DispId(5)]
        void set_Period(int PWMChannel, Double value);
        [DispId(6)]
        Double get_DutyCycle(int PWMChannel);
        [DispId(7)]
        void set_DutyCycle(int PWMChannel, Double value);
        [DispId(8)]
        Double get_PWMOffset(int PWMChannel);
        [DispId(9)]
        void set_PWMOffset(int PWMChannel, Double value);
        /// <summary>
        /// Takes no channel argument, unlike the per-channel members above.
        /// </summary>
        [DispId(10)]
        void StartAllPWMChannelsSynchronously();
        [DispId(11)]
        void StopAllPWMChannelsSynchronously();
    }
}
