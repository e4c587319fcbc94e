using System;
using System.Runtime.InteropServices;

namespace DordaTix
{
    // Guid and Interface ID are required for COM registration

    [GuidAttribute("8D0FEC2C-4DB3-4ed3-8182-76F043BAA800")]
    public interface IAnalogIO
    {
        /// <summary>
        /// The chType strings are the channel labels from the device; gains are remembered per
        /// label.
        /// </summary>
        [DispId(1)]
        double setAnalogInputVoltageRange(string chType, double gain);
        [DispId(2)]
        double getAnalogValue(string chType);
        [DispId(3)]
        bool setAnalogOutputValue(int chNum, double volts);
    }
}
