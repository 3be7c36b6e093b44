/*
 * Edits one bank's serial settings in the shared Global.m_DllSetBuffer: the constructor loads that
 * bank's record into the combo boxes, and OK writes it back, saves the buffer and hands it to the
 * Modbus client.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Windows;
using ModbusClient;

namespace BC_Set
{
    /// <summary>
    /// 通訊設定: the serial settings of bank Global.m_BankNum, in the Bank.cfg layout of CModbusClient
    /// </summary>
    public partial class Configuration : Window
    {
        private static readonly int[] BaudRates = [2400, 4800, 9600, 19200, 38400, 57600, 115200];
        /// <summary>
        /// Bank 9 with 40-byte records starts at byte 360.
        /// </summary>
        private readonly int m_Offset = Global.m_BankNum * CModbusClient.BankRecordSize;

        public Configuration()
        {
            InitializeComponent();
            PortName.ItemsSource = SerialPort.GetPortNames();
            BaudRate.ItemsSource = BaudRates;
            BaudRate.SelectedItem = 9600;
            byte[] cfg = Global.m_DllSetBuffer;
            // A zero first byte means no port name is stored, so the 9600 default stays.
            if (cfg != null && cfg[m_Offset] != 0)
            {
                PortName.Text = Encoding.ASCII.GetString(cfg, m_Offset, 32).TrimEnd('\0');
                BaudRate.SelectedItem = BitConverter.ToInt32(cfg, m_Offset + 32);
                // Data bits 7/8 and stop bits 1/2 map to indexes 0/1; parity stores its index
                // unchanged.
                DataBits.SelectedIndex = cfg[m_Offset + 36] - 7;
                Parity.SelectedIndex = cfg[m_Offset + 37];
                StopBits.SelectedIndex = cfg[m_Offset + 38] - 1;
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (Global.m_DllSetBuffer == null)
            {
                Global.m_DllSetBuffer = new byte[1000];
            }
            byte[] cfg = Global.m_DllSetBuffer;
            // Clearing the record first zero-pads the name, so nothing of a longer old one
            // remains.
            Array.Clear(cfg, m_Offset, CModbusClient.BankRecordSize);
            // At most 31 characters keep a zero inside the 32-byte name field.
            Encoding.ASCII.GetBytes(PortName.Text, 0, Math.Min(PortName.Text.Length, 31), cfg, m_Offset);
            BitConverter.GetBytes((int)BaudRate.SelectedItem).CopyTo(cfg, m_Offset + 32);
            cfg[m_Offset + 36] = (byte)(DataBits.SelectedIndex + 7);
            cfg[m_Offset + 37] = (byte)Parity.SelectedIndex;
            cfg[m_Offset + 38] = (byte)(StopBits.SelectedIndex + 1);
            Global.WriteBankConfigure(Environment.CurrentDirectory);
            // This closes any port the client holds, so its next request reopens with these
            // settings.
            Global.m_ModbusClient.TransmitDefaultBankCfg(Global.m_DllSetBuffer);
            DialogResult = true;
        }
    }
}
