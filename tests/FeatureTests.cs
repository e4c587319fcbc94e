/*
 * Drives each feature of IOBoard as a client would, using the simulated plug-in's boards, and
 * checks the values that come back against the simulator's fixed answers and reset defaults.
 * Boards.New gives a board that the test still opens itself, while Boards.Open gives one already
 * opened on the first simulated board, serial SIM-0001. Board, channel and line numbers passed to
 * IOBoard count from 1: number 1 reaches the simulator's index 0. Each test starts from a fresh
 * board, so values not set in a test are the simulator's reset values.
 */
using System;
using Xunit;

namespace DordaTix.Tests
{
    /// <summary>
    /// One test for each feature of IOBoard, as a client drives it.
    /// </summary>
    public class FeatureTests
    {
        [Fact]
        public void DiscoveryCountsTheBoardsThePlugInsList()
        {
            // The simulated plug-in lists two serials, so its count is 2.
            Assert.Equal(2, Boards.New().getNumDevices());
        }

        [Fact]
        public void OpensAndClosesABoard()
        {
            IOBoard board = Boards.New();
            // openDevice(1) opens SIM-0001, which sits at the simulator's index 0.
            Assert.Equal("Device opened successfully.", board.openDevice(1));
            Assert.Equal("SIM-0001", board.serialNumber());
            board.closeDevice();
            Assert.Throws<NullReferenceException>(() => board.serialNumber());
        }

        [Fact]
        public void DeviceInformation()
        {
            IOBoard board = Boards.Open();
            Assert.Equal("SIM-0001", board.serialNumber());
            // The first two entries are the simulator's vendor ID 0xABCD and product ID 0x1F2E,
            // written as lowercase hex.
            Assert.Equal(new[] { "abcd", "1f2e", "Simulated measurement board", "Simulation", "SIM-0001" }, board.attachedDeviceInfo());
            // Firmware Major 2 and Minor 0x1A give "2.1A", with the minor shown in hex.
            Assert.Equal("2.1A", board.FirmwareVersion);
            Assert.Equal("3", board.HardwareRevision);
            Assert.True(board.identifyDevice());
            // The first board is the calibrated one, because the plug-in passes index == 0 as its
            // calibrated flag.
            Assert.True(board.isCalibrated());
            Assert.Equal(new[] { "AIN1", "AIN2" }, board.getAnalogChannelTypes(1));
            Assert.Equal(8, board.deviceParameter_int("DigitalLines"));
            Assert.Equal(5.0, board.deviceParameter_double("MaximumOutputVoltage"));
            // An unknown parameter name falls to the simulator's default branch, which throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => board.deviceParameter_int("Colour"));

            board.setDigitalState(1, true);
            board.set_Frequency(1, 50);
            // The reset replaces the digital arrays with fresh all-false ones and puts every
            // function generator back to 1000 Hz, so both changes above are undone.
            board.resetDevice();
            Assert.False(board.getDigitalState(1));
            Assert.Equal(1000, board.get_Frequency(1));
        }

        [Fact]
        public void AnalogOutputReadsBackThroughTheGainInEffect()
        {
            IOBoard board = Boards.Open();
            // openDevice asked each input for gain 999; the board's nearest is 10, and that is kept.
            Assert.True(board.setAnalogOutputValue(1, 2.0));
            // The simulator itself answers 2.0 / 10 = 0.2, so reading 2.0 back means the reading
            // is scaled by the gain kept at open. The 9 is the number of decimal places compared.
            Assert.Equal(2.0, board.getAnalogValue("AIN1"), 9);

            // The board answers 2 for 3, and IOBoard keeps the 2 it answered.
            Assert.Equal(2.0, board.setAnalogInputVoltageRange("AIN2", 3));
            Assert.True(board.setAnalogOutputValue(2, -1.5));
            // Here the simulator answers -1.5 / 2 = -0.75, and the kept gain of 2 brings the
            // reading back to -1.5.
            Assert.Equal(-1.5, board.getAnalogValue("AIN2"), 9);
        }

        [Fact]
        public void AudioOut()
        {
            IOBoard board = Boards.Open();
            // High and Mute are names of the SDK's VolumeSetting values.
            Assert.Contains("High", board.Volume_options());
            board.VolumeLeft = "High";
            board.VolumeRight = "Mute";
            board.VolumeLeftNum = 17;
            board.VolumeRightNum = 200;
            // Index 1 of the simulator's right source list is "Analog out 2".
            board.SourceRight = board.SourceListRight[1];
            board.Enabled = true;
            Assert.Equal("High", board.VolumeLeft);
            Assert.Equal("Mute", board.VolumeRight);
            Assert.Equal(17, board.VolumeLeftNum);
            Assert.Equal(200, board.VolumeRightNum);
            Assert.Equal("Analog out 2", board.SourceRight);
            // The left source is never set, so it keeps its reset default, the first entry of its
            // list.
            Assert.Equal("Function generator 1", board.SourceLeft);
            Assert.True(board.Enabled);
            // The simulator always answers false here.
            Assert.False(board.HeadphonesConnected);
        }

        [Fact]
        public void AnalogOut()
        {
            IOBoard board = Boards.Open();
            // Index 2 of the offered rates is "100000 Hz". Setting that string finds its position
            // in the list and sets the rate to 100000.
            board.set_SampleRateString(1, board.get_AvailableSampleRates(1)[2]);
            Assert.Equal(100000, board.get_SampleRate(1));
            board.set_SampleRate(2, 10000);
            // The string is the numeric rate followed by " Hz".
            Assert.Equal("10000 Hz", board.get_SampleRateString(2));
            board.set_Looping(2, true);
            Assert.True(board.get_Looping(2));
            Assert.False(board.get_Looping(1));
            board.WriteData(2, new[] { 0.5, 1.0, -0.5 });
            Assert.Equal(3, board.get_BufferSize(2));
            // Channel 1 is never written, and the reset leaves it an empty buffer.
            Assert.Equal(0, board.get_BufferSize(1));
            Assert.Equal(new[] { 5.0, -5.0 }, new[] { board.get_MaximumVoltage(1), board.get_MinimumVoltage(1) });
            board.StartAllChannelsSynchronously();
            board.StopAllChannelsSynchronously();
        }

        [Fact]
        public void AnalogStream()
        {
            IOBoard board = Boards.Open();
            board.TriggerMode = "Single";
            board.TriggerSlope = "Falling";
            board.CollectionMode = "Block";
            board.TriggerLevel = 0.25;
            board.PointsPerChannel = 5;
            board.set_Coupling(1, "AC");
            // InputChannel is only stored; GetData still takes stream channel 1 from analog out
            // channel 1.
            board.set_InputChannel(1, "AIN2");
            Assert.Equal("Single", board.TriggerMode);
            Assert.Equal("Falling", board.TriggerSlope);
            Assert.Equal("Block", board.CollectionMode);
            Assert.Equal(0.25, board.TriggerLevel);
            Assert.Equal("AC", board.get_Coupling(1));
            Assert.Equal("AIN2", board.get_InputChannel(1));
            Assert.Equal(new[] { -2.5, 2.5 }, board.get_InputVoltageRange(1));

            board.WriteData(1, new[] { 1.0, 2.0 });
            board.WriteData(2, new[] { -1.0 });
            board.Start();
            Assert.True(board.Running);
            Assert.Equal("Running", board.Status);
            // Five points from the two-sample buffer repeat it by index k % 2, giving 1, 2, 1, 2,
            // 1. Every value stays inside ±2.5, so no overrange is raised.
            Assert.Equal(new[] { 1.0, 2.0, 1.0, 2.0, 1.0 }, board.GetData(1));
            // A one-sample buffer repeats its single value for all five points.
            Assert.Equal(new[] { -1.0, -1.0, -1.0, -1.0, -1.0 }, board.GetData(2));
            board.Stop();
            Assert.False(board.Running);
            Assert.Equal("Stopped", board.Status);
        }

        [Fact]
        public void DigitalIO()
        {
            IOBoard board = Boards.Open();
            Assert.True(board.setDigitalDirections(new[] { 1, 1, 0, 0, 1, 0, 0, 0 }));
            Assert.Equal(new[] { 1, 1, 0, 0, 1, 0, 0, 0 }, board.getDigitalDirections());
            Assert.True(board.setDigitalDirection(8, true));
            Assert.True(board.getDigitalDirection(8));
            Assert.True(board.setDigitalStates(new[] { 0, 1, 0, 1, 0, 0, 0, 0 }));
            Assert.True(board.setDigitalState(1, true));
            Assert.Equal(new[] { 1, 1, 0, 1, 0, 0, 0, 0 }, board.getDigitalStates());
            Assert.True(board.getDigitalState(4));
            Assert.False(board.getDigitalState(3));
        }

        [Fact]
        public void FunctionGenerators()
        {
            IOBoard board = Boards.Open();
            board.set_Frequency(2, 440);
            board.set_Phase(2, 90);
            board.set_Waveform(2, "Triangle");
            board.set_Offset(2, 0.5);
            board.set_PkPk(2, 2);
            Assert.Equal(440, board.get_Frequency(2));
            Assert.Equal(90, board.get_Phase(2));
            Assert.Equal("Triangle", board.get_Waveform(2));
            Assert.Equal(0.5, board.get_Offset(2));
            Assert.Equal(2, board.get_PkPk(2));
            // The simulator's frequency resolution is fixed at 0.01.
            Assert.Equal(0.01, board.get_FrequencyResolution(2));
            // Generator 1 is never touched and keeps its reset values, Sine at 1000 Hz.
            Assert.Equal("Sine", board.get_Waveform(1));
            Assert.Equal(1000, board.get_Frequency(1));
        }

        [Fact]
        public void PWM()
        {
            IOBoard board = Boards.Open();
            board.set_Period(2, 0.02);
            board.set_DutyCycle(2, 0.25);
            board.set_PWMOffset(2, 0.005);
            Assert.Equal(0.02, board.get_Period(2));
            Assert.Equal(0.25, board.get_DutyCycle(2));
            Assert.Equal(0.005, board.get_PWMOffset(2));
            // Channel 1 keeps its reset period of 1e-3 s.
            Assert.Equal(0.001, board.get_Period(1));
            // The simulator fixes the logic high level at 3.3 V.
            Assert.Equal(3.3, board.get_LogicHighVoltage(2));
            // In the simulator, start and stop only set a running flag, so nothing is checked
            // after them.
            board.StartAllPWMChannelsSynchronously();
            board.StopAllPWMChannelsSynchronously();
        }
    }
}
