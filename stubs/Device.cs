// Stand-in for the device, so that checking and flashing can be tried on a machine with none.
// It listens on ADDRESS, port 80, and takes one connection after another until it is stopped.
// A connection that closes with no data was a check. Otherwise it reads 140-byte packets, checks
// each one's command byte, marker, block index and checksum, and at the end packet (index 0xFFFF)
// writes the blocks' data bytes to OUTFILE. It sends nothing back.
// Build: mcs stubs/Device.cs    Start: mono stubs/Device.exe ADDRESS OUTFILE
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

class Device
{
    static void Main(string[] args)
    {
        var listener = new TcpListener(IPAddress.Parse(args[0]), 80);
        listener.Start();
        Console.WriteLine("listening on " + args[0] + ", port 80");
        while (true)
        {
            using (var client = listener.AcceptTcpClient())
                Receive(client.GetStream(), args[1]);
        }
    }

    static void Receive(Stream stream, string outfile)
    {
        var packet = new byte[140];
        var data = new MemoryStream();
        int blocks = 0, failed = 0;
        while (ReadPacket(stream, packet))
        {
            int index = packet[8] << 8 | packet[9];
            int sum = 0;
            for (int i = 8; i < 138; i++)
                sum += packet[i];
            string fault = null;
            if (packet[0] != 102)
                fault = "byte 0 is " + packet[0];
            else if ((packet[1] != 119 && packet[1] != 115) || Array.FindIndex(packet, 1, 7, b => b != packet[1]) >= 0)
                fault = "bytes 1-7 are not one marker";
            else if (index != blocks && index != 0xFFFF)
                fault = "index " + index;
            else if (index != 0xFFFF && sum != (packet[138] << 8 | packet[139]))
                fault = "checksum " + (packet[138] << 8 | packet[139]) + ", sum " + sum;
            if (fault != null)
            {
                failed++;
                Console.WriteLine("packet " + blocks + " failed: " + fault);
            }
            if (index == 0xFFFF)
            {
                File.WriteAllBytes(outfile, data.ToArray());
                Console.WriteLine("end: " + blocks + " blocks, marker " + packet[1] + ", " + failed + " failed packets");
                return;
            }
            data.Write(packet, 10, 128);
            blocks++;
        }
        if (blocks == 0)
            Console.WriteLine("checked: a connection closed with no data");
    }

    static bool ReadPacket(Stream stream, byte[] packet)
    {
        int got = 0, n;
        while (got < packet.Length && (n = stream.Read(packet, got, packet.Length - got)) > 0)
            got += n;
        return got == packet.Length;
    }
}
