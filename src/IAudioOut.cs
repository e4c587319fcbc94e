/*
 * Declares audio output control for COM clients: an enable switch, per-side volume given either as
 * an enumerated name or as a number, per-side source chosen from a listed set of names, and
 * headphone detection. Volume_options supplies the names that the string volume properties accept.
 */
using System;
using System.Runtime.InteropServices;

namespace DordaTix
{
    // Guid and Interface ID are required for COM registration
    [GuidAttribute("D3206692-0576-4eb1-83B3-F3758A58C0F9")]

    public interface IAudioOut
    {
        bool Enabled
        {
            get;
            set;
        }

        string VolumeLeft
        {
            get;
            set;
        }

        string VolumeRight
        {
            get;
            set;
        }

        int VolumeLeftNum
        {
            get;
            set;
        }

        int VolumeRightNum
        {
            get;
            set;
        }

        [DispId(1)]
        string[] Volume_options();

        string SourceLeft
        {
            get;
            set;
        }
        string SourceRight
        {
            get;
            set;
        }
        string[] SourceListLeft { get; }
        string[] SourceListRight { get; }
        bool HeadphonesConnected { get; }

    }

}
