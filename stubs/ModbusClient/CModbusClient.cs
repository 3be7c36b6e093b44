// Stand-in for the maker's communication component (CModbusClient), which is not to be had:
// a Modbus RTU master over System.IO.Ports.SerialPort with CRC-16, holding only the members
// that BC_Set calls.
//
// Bank.cfg layout (Global.m_DllSetBuffer, 1000 bytes), shared with the Configuration dialog:
// one record of 40 bytes a bank, at bank * 40 (bank 9 at 360):
//   [0..31]  serial port name, ASCII, zero-padded ("COM3", "/dev/pts/4")
//   [32..35] baud rate, Int32 little-endian
//   [36]     data bits (7 or 8)
//   [37]     parity, as System.IO.Ports.Parity (0 None, 1 Odd, 2 Even)
//   [38]     stop bits, as System.IO.Ports.StopBits (1 One, 2 Two)
//   [39]     unused
using System;
using System.IO.Ports;
using System.Text;

namespace ModbusClient
{
    public class CModbusClient
    {
        public const int BankRecordSize = 40;
        private const int MaxReadCount = 125;

        private SerialPort m_Port;
        private byte[] m_BankCfg;
        private int m_Bank;
        private byte m_Node = 1;
        private int m_Timeout = 1000;

        public CModbusClient(ref bool Created)
        {
            Created = true;
        }

        // Picks the bank, the slave node and the reply timeout of the following requests
        public void InitialModbus(int Bank, int Node, int Timeout, string ImportType, string Param)
        {
            if (Bank != m_Bank)
            {
                ClosePort();
            }
            m_Bank = Bank;
            m_Node = (byte)Node;
            m_Timeout = Timeout;
        }

        // Takes the bank settings (null when none are set); the port opens with them on the next request
        public void TransmitDefaultBankCfg(byte[] Cfg)
        {
            ClosePort();
            m_BankCfg = Cfg;
        }

        // Reads Count holding registers from Addr into Buffer from index 0, high byte first
        public bool ReadModbus(int FunctionCode, int Addr, int Count, ref byte[] Buffer)
        {
            if (Buffer.Length < Count * 2)
            {
                Array.Resize(ref Buffer, Count * 2);
            }
            for (int done = 0; done < Count; done += MaxReadCount)
            {
                int n = Math.Min(MaxReadCount, Count - done);
                byte[] reply = Transact(new byte[] { m_Node, (byte)FunctionCode, (byte)((Addr + done) >> 8), (byte)(Addr + done), (byte)(n >> 8), (byte)n }, 5 + n * 2);
                if (reply == null || reply[2] != n * 2)
                {
                    return false;
                }
                Array.Copy(reply, 3, Buffer, done * 2, n * 2);
            }
            return true;
        }

        // Writes Count registers from Data (high byte first): function 16, or 6 for one register
        public bool WriteModbus(int FunctionCode, int Addr, int Count, ref byte[] Data)
        {
            byte[] request;
            if (FunctionCode == 6)
            {
                request = new byte[] { m_Node, 6, (byte)(Addr >> 8), (byte)Addr, Data[0], Data[1] };
            }
            else
            {
                request = new byte[7 + Count * 2];
                request[0] = m_Node;
                request[1] = (byte)FunctionCode;
                request[2] = (byte)(Addr >> 8);
                request[3] = (byte)Addr;
                request[4] = (byte)(Count >> 8);
                request[5] = (byte)Count;
                request[6] = (byte)(Count * 2);
                Array.Copy(Data, 0, request, 7, Count * 2);
            }
            return Transact(request, 8) != null;
        }

        // CRC-16 of Modbus RTU (polynomial 0xA001, start 0xFFFF); sent low byte first
        public static ushort Crc16(byte[] Frame, int Length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < Length; i++)
            {
                crc ^= Frame[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return crc;
        }

        // Sends one request and returns the reply (CRC included); null on no reply, exception reply or bad CRC
        private byte[] Transact(byte[] Request, int ReplyLength)
        {
            if (!OpenPort())
            {
                return null;
            }
            byte[] frame = new byte[Request.Length + 2];
            Array.Copy(Request, frame, Request.Length);
            ushort crc = Crc16(Request, Request.Length);
            frame[Request.Length] = (byte)crc;
            frame[Request.Length + 1] = (byte)(crc >> 8);
            byte[] reply = new byte[ReplyLength];
            int received = 0;
            try
            {
                m_Port.ReadTimeout = m_Timeout;
                m_Port.WriteTimeout = m_Timeout;
                m_Port.DiscardInBuffer();
                m_Port.Write(frame, 0, frame.Length);
                while (received < ReplyLength)
                {
                    received += m_Port.Read(reply, received, ReplyLength - received);
                    if (received >= 5 && (reply[1] & 0x80) != 0)
                    {
                        ReplyLength = 5;
                    }
                }
            }
            catch (TimeoutException)
            {
                return null;
            }
            catch (Exception)
            {
                ClosePort();
                return null;
            }
            crc = Crc16(reply, ReplyLength - 2);
            if (reply[0] != Request[0] || reply[1] != Request[1]
                || reply[ReplyLength - 2] != (byte)crc || reply[ReplyLength - 1] != (byte)(crc >> 8))
            {
                return null;
            }
            return reply;
        }

        private bool OpenPort()
        {
            if (m_Port != null)
            {
                return true;
            }
            int offset = m_Bank * BankRecordSize;
            if (m_BankCfg == null || m_BankCfg.Length < offset + BankRecordSize || m_BankCfg[offset] == 0)
            {
                return false;
            }
            try
            {
                SerialPort port = new SerialPort(Encoding.ASCII.GetString(m_BankCfg, offset, 32).TrimEnd('\0'),
                    BitConverter.ToInt32(m_BankCfg, offset + 32), (Parity)m_BankCfg[offset + 37],
                    m_BankCfg[offset + 36], (StopBits)m_BankCfg[offset + 38]);
                port.Open();
                m_Port = port;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        private void ClosePort()
        {
            if (m_Port != null)
            {
                m_Port.Close();
                m_Port = null;
            }
        }
    }
}
