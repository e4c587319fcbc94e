/*
 * Declares a multimeter interface with a fixed COM GUID, exposing settable ohm-range options and
 * read-only current and resistance readings.
 */
using System.Runtime.InteropServices;

namespace DordaTix
{
  #region Interface

  [Guid("F8DF8BD4-4A86-4132-80BC-223487209E4F")]
  public interface IMultimeter
  {
    bool AutoOhmMeterRange { get; set; }
    int OhmMeterRange { get; set; }
    double Current { get; }
    double Resistance { get; }
  }

  #endregion
}
