using System;
using Microsoft.Win32;
using DordaTix;
using Xunit;

// Mono can fail to load the plug-in when two threads load it for the first time together.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DordaTix.Tests
{
    /// <summary>
    /// Points the registry value that IOBoard reads at the test output folder, where the build
    /// copies the simulated plug-in, as the installer would.
    /// </summary>
    static class Boards
    {
        static Boards()
        {
            Registry.LocalMachine.CreateSubKey("Software\\Selladex\\Mobile Studio Desktop").SetValue("Path", AppDomain.CurrentDomain.BaseDirectory);
        }

        public static IOBoard New()
        {
            return new IOBoard();
        }

        /// <summary>
        /// A new IOBoard with board 1 open.
        /// </summary>
        public static IOBoard Open()
        {
            IOBoard board = New();
            Assert.Equal("Device opened successfully.", board.openDevice(1));
            return board;
        }
    }
}
