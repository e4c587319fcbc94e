// An example client that opens the first board and drives it through IOBoard.
using System;
using Microsoft.Win32;
using DordaTix;

class Example
{
    static void Main()
    {
        // The installer's part: the registry value that IOBoard reads to find its driver
        // plug-ins, pointing at this program's folder, where the build puts IOBoard_Device_Sim.dll.
        Registry.LocalMachine.CreateSubKey("Software\\Selladex\\Mobile Studio Desktop").SetValue("Path", AppDomain.CurrentDomain.BaseDirectory);

        IOBoard board = new IOBoard();
        Console.WriteLine("Devices: " + board.getNumDevices());
        Console.WriteLine(board.openDevice(1));
        Console.WriteLine("Serial number: " + board.serialNumber());
        Console.WriteLine("Firmware: " + board.FirmwareVersion);

        board.set_Waveform(1, "Square");
        board.set_Frequency(1, 250);
        Console.WriteLine("Function generator 1: " + board.get_Waveform(1) + ", " + board.get_Frequency(1) + " Hz");

        double[] buffer = new double[board.PointsPerChannel];
        for (int i = 0; i < buffer.Length; i++) buffer[i] = Math.Round(Math.Sin(2 * Math.PI * i / buffer.Length), 3);
        board.WriteData(1, buffer);
        Console.WriteLine("Written to analog out 1: " + string.Join(" ", buffer));

        board.Start();
        Console.WriteLine("GetData(1):              " + string.Join(" ", board.GetData(1)));
        board.closeDevice();
    }
}
