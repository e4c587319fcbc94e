/*
 * xUnit tests that pin down edge behaviour of IOBoard: failed opens, one-based channel numbers,
 * how direction and state arrays are read back, byte truncation, range sorting, empty reads,
 * read-once event flags, name checks and an input type with no gain. Every test opens its own
 * board through Boards.Open, so no state carries from one test to another.
 */
using System;
using Xunit;

namespace DordaTix.Tests
{
    /// <summary>
    /// The rules and error paths that those features rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void FailedOpensLeaveNoDeviceOpen()
        {
            IOBoard board = Boards.Open();
            // Opening device 3 fails with a prefixed message, and serialNumber then throws, which
            // shows no device was kept open.
            Assert.StartsWith("Device failed to open: ", board.openDevice(3));
            Assert.Throws<NullReferenceException>(() => board.serialNumber());

            // Device 2 reports a firmware message instead of opening, and again leaves nothing
            // open.
            Assert.Equal("Firmware upgrade required.", board.openDevice(2));
            Assert.Throws<NullReferenceException>(() => board.serialNumber());

            // Closing twice with no device open must not throw.
            board.closeDevice();
            board.closeDevice();
        }

        [Fact]
        public void ChannelsAreCountedFromOne()
        {
            IOBoard board = Boards.Open();
            // The board has trigger channels 0 and 1.
            board.TriggerChannel = 2;
            // Channel 2 is accepted and read back unchanged, while 3 lies past the two channels
            // and throws.
            Assert.Equal(2u, board.TriggerChannel);
            Assert.Throws<ArgumentOutOfRangeException>(() => board.TriggerChannel = 3);

            board.set_Coupling(2, "AC");
            Assert.Equal("AC", board.get_Coupling(2));
            // Setting channel 2 leaves channel 1 at its DC default.
            Assert.Equal("DC", board.get_Coupling(1));
            // Channel 0 is not a valid number and throws IndexOutOfRangeException rather than
            // ArgumentOutOfRangeException.
            Assert.Throws<IndexOutOfRangeException>(() => board.get_Coupling(0));
        }

        [Fact]
        public void OnlyExactlyOneCountsAsTrue()
        {
            IOBoard board = Boards.Open();
            Assert.True(board.setDigitalDirections(new[] { 1, 2, -1, 0, 1, 0, 0, 0 }));
            // Only entries equal to exactly 1 read back as 1, so 2 and -1 read back as 0.
            Assert.Equal(new[] { 1, 0, 0, 0, 1, 0, 0, 0 }, board.getDigitalDirections());
            Assert.True(board.setDigitalStates(new[] { 2, 1, 0, -1, 0, 0, 0, 1 }));
            Assert.Equal(new[] { 0, 1, 0, 0, 0, 0, 0, 1 }, board.getDigitalStates());
        }

        [Fact]
        public void VolumeNumberIsTruncatedToAByte()
        {
            IOBoard board = Boards.Open();
            board.VolumeLeftNum = 300;
            // Stored as a byte, 300 becomes 300 - 256 = 44.
            Assert.Equal(44, board.VolumeLeftNum);
        }

        [Fact]
        public void RangesGivenInReverseAreStoredSorted()
        {
            IOBoard board = Boards.Open();
            board.TimeRange = new[] { 5.0, 1.0 };
            // A pair given high-first reads back low-first.
            Assert.Equal(new[] { 1.0, 5.0 }, board.TimeRange);
            board.set_DisplayVerticalRange(2, new[] { 2.0, -2.0 });
            Assert.Equal(new[] { -2.0, 2.0 }, board.get_DisplayVerticalRange(2));
        }

        [Fact]
        public void GetDataOfAMissingChannelIsEmpty()
        {
            IOBoard board = Boards.Open();
            board.Start();
            // A channel that does not exist yields an empty result instead of throwing.
            Assert.Empty(board.GetData(3));
        }

        [Fact]
        public void EventFlagsReadTrueOnceAndOverrangeKeepsTheLastState()
        {
            IOBoard board = Boards.Open();
            Assert.False(board.SampleRateChanged);
            board.SamplingDiv = 20;
            Assert.True(board.SampleRateChanged);
            // The flag clears once it has been read.
            Assert.False(board.SampleRateChanged);

            board.Start();
            Assert.True(board.StreamStatusChanged);
            Assert.False(board.StreamStatusChanged);

            // The input range is -2.5 V to 2.5 V.
            board.WriteData(1, new[] { 0.0, 3.0 });
            board.GetData(1);
            // 3.0 exceeds the 2.5 V limit, so the change flag is set. Overrange itself stays true
            // over repeated reads.
            Assert.True(board.OverrangeChanged);
            Assert.False(board.OverrangeChanged);
            Assert.True(board.Overrange);
            Assert.True(board.Overrange);

            board.WriteData(1, new[] { 0.0 });
            board.GetData(1);
            // Data back in range flips the state, which raises the change flag again.
            Assert.True(board.OverrangeChanged);
            Assert.False(board.Overrange);
        }

        [Fact]
        public void NamesOutsideTheOptionsThrow()
        {
            IOBoard board = Boards.Open();
            Assert.Throws<ArgumentException>(() => board.set_Waveform(1, "Noise"));
            // Names are matched case-sensitively, and each rejected set leaves the Sine default in
            // place.
            Assert.Throws<ArgumentException>(() => board.set_Waveform(1, "square"));
            Assert.Throws<ArgumentException>(() => board.VolumeLeft = "Loud");
            Assert.Equal("Sine", board.get_Waveform(1));
        }

        [Fact]
        public void AnInputTypeNeverGivenAGainCannotBeRead()
        {
            IOBoard board = Boards.Open();
            // AIN3 has never been given a gain, so reading it throws NullReferenceException.
            Assert.Throws<NullReferenceException>(() => board.getAnalogValue("AIN3"));
        }
    }
}
