// Stand-in for a controller on the Modbus RTU bus (a device, not rebuilt here): a slave on a serial
// port (9600 baud, 8 data bits, no parity, 1 stop bit) that answers function 3 (read holding
// registers), 6 and 16 (write) from its own register memory, and ignores frames for other nodes
// and frames with a bad CRC.
// Usage: ControllerSim PORT NODE [ADDR=VALUE ...]   e.g. ControllerSim COM4 1 0=2230 5=1
using System;
using System.Collections.Generic;
using System.IO.Ports;
using ModbusClient;

const int MemorySize = 4096;
ushort[] memory = new ushort[MemorySize];
byte node = byte.Parse(args[1]);
for (int i = 2; i < args.Length; i++)
{
    string[] pair = args[i].Split('=');
    memory[int.Parse(pair[0])] = ushort.Parse(pair[1]);
}

using SerialPort port = new SerialPort(args[0], 9600, Parity.None, 8, StopBits.One);
port.ReadTimeout = 20;  // a silence this long ends a frame
port.Open();
Console.WriteLine($"Node {node} on {args[0]}, {MemorySize} registers");

List<byte> frame = new List<byte>();
while (true)
{
    try
    {
        frame.Add((byte)port.ReadByte());
        continue;
    }
    catch (TimeoutException)
    {
        if (frame.Count == 0)
        {
            continue;
        }
    }
    byte[] reply = Answer(frame.ToArray());
    frame.Clear();
    if (reply != null)
    {
        ushort crc = CModbusClient.Crc16(reply, reply.Length);
        port.Write([.. reply, (byte)crc, (byte)(crc >> 8)], 0, reply.Length + 2);
    }
}

// The reply without its CRC; null when the frame is not for this node or is broken
byte[] Answer(byte[] request)
{
    int length = request.Length;
    if (length < 8 || request[0] != node
        || CModbusClient.Crc16(request, length - 2) != (request[length - 2] | request[length - 1] << 8))
    {
        return null;
    }
    int function = request[1];
    int addr = request[2] << 8 | request[3];
    int count = request[4] << 8 | request[5];
    Console.WriteLine($"function {function}, register {addr}, {(function == 6 ? "value" : "count")} {count}");
    switch (function)
    {
        case 3:
            if (count < 1 || count > 125)
            {
                return [request[0], 0x83, 3];
            }
            if (addr + count > MemorySize)
            {
                return [request[0], 0x83, 2];
            }
            byte[] data = new byte[3 + count * 2];
            data[0] = request[0];
            data[1] = 3;
            data[2] = (byte)(count * 2);
            for (int i = 0; i < count; i++)
            {
                data[3 + i * 2] = (byte)(memory[addr + i] >> 8);
                data[4 + i * 2] = (byte)memory[addr + i];
            }
            return data;
        case 6:
            if (addr >= MemorySize)
            {
                return [request[0], 0x86, 2];
            }
            memory[addr] = (ushort)count;
            return request[..6];
        case 16:
            if (count < 1 || count > 123 || length != 9 + count * 2 || request[6] != count * 2)
            {
                return [request[0], 0x90, 3];
            }
            if (addr + count > MemorySize)
            {
                return [request[0], 0x90, 2];
            }
            for (int i = 0; i < count; i++)
            {
                memory[addr + i] = (ushort)(request[7 + i * 2] << 8 | request[8 + i * 2]);
            }
            return request[..6];
        default:
            return [request[0], (byte)(function | 0x80), 1];
    }
}
