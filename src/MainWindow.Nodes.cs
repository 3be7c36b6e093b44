/*
 * Sets up the main window, scans a range of Modbus node addresses for controllers, and reads and
 * formats their parameters for display. The constructor fills the shared Global settings, loads
 * the product ini values and, when the communication server exists, configures the Modbus client
 * and runs DoRescan. DoRescan calls CreateControllerNode for each address. That calls
 * GetControllerModel, which identifies the firmware image through GetTCParamVal reads and appends
 * to the parallel Global node lists. GetTCParamVal and GetTCParamValStr resolve a parameter's
 * register through GetTCParam and decode it, either from a live one-register read or from the
 * cached buffer of the node.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using System.Data.SQLite;
using System.Windows.Threading;
using System.Globalization;
using Microsoft.Win32;

namespace BC_Set
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Win32 call that returns the current user's default locale identifier.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern uint GetUserDefaultLCID();

        /// <summary>
        /// The eight parameter grids, in order dg1 to dg8; filled in the constructor after
        /// InitializeComponent has created them.
        /// </summary>
        List<DataGrid> dgList = new List<DataGrid>();
        private Global.ControllerData m_SelectItem = null;
        private Global.ControllerData m_OldData = new Global.ControllerData();
        /// <summary>
        /// Set by the constructor when the rescan fails; Window_Loaded closes the window when it is
        /// true.
        /// </summary>
        private bool CloseProcess;
        /// <summary>
        /// Ini value "1" makes GetControllerModel report the RSC model as "RSC_DRATAZO"; any other
        /// value leaves the name as read from the controller table.
        /// </summary>
        private string Is_DRATAZO = "0";

        public MainWindow()
        {
            // These globals are set before ReadSystemTable and InitializeComponent run, so the
            // code that follows sees the database name, the window reference and the culture's
            // decimal separator.
            Global.m_DataBaseName = "BC_SetDB.db";
            Global.m_MainWindow = this;
            Global.m_DecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            ReadSystemTable();
            // InitializeComponent must run before dgList is filled, because dg1 to dg8 are created
            // here.
            InitializeComponent();//呼叫InitializeComponent方法完成控制項的初始化
            // The icon is optional; without App.ico in the working directory the default window
            // icon stays.
            string IconFile = Environment.CurrentDirectory + @"\App.ico";
            if (File.Exists(IconFile))
            {
                Uri uri = new Uri(IconFile, UriKind.Absolute);
                Icon = BitmapFrame.Create(uri);
            }
            string ProductIniFile = Environment.CurrentDirectory + @"\Product.ini";//Product initialization file
            // Each ini lookup supplies its own default, so a missing Product.ini or key still
            // gives a title and company name.
            Global.m_ProductName = Global.IniFileControl.ContentReader("GALDALIA-Set Pro", "SetupTitle", "GALDALIA-Set Pro", ProductIniFile);
            Global.m_Company = Global.IniFileControl.ContentReader("Product", "Company", "Sample Devices Co., Ltd", ProductIniFile);
            Is_DRATAZO = Global.IniFileControl.ContentReader("Product", "Is_DRATAZO", "0", ProductIniFile);
            Title = Global.m_ProductName;
            // Clearing first keeps the list at exactly eight grids, in tab order.
            dgList.Clear();
            dgList.Add(dg1);
            dgList.Add(dg2);
            dgList.Add(dg3);
            dgList.Add(dg4);
            dgList.Add(dg5);
            dgList.Add(dg6);
            dgList.Add(dg7);
            dgList.Add(dg8);
            // Without the communication server no scan is made; a notice is shown and
            // Window_Loaded closes the window.
            if (Global.m_CreateOLEServer)
            {
                // The client is first opened on node 1; GetControllerModel reopens it for each
                // scanned address.
                Global.m_ModbusClient.InitialModbus(Global.m_BankNum, 1, Global.m_Timeout, "Modbus_RS232", "");
                Global.ReadBankConfigure(Environment.CurrentDirectory);
                // The bank configuration must be read from the working directory before its buffer
                // is sent as the default bank setup.
                Global.m_ModbusClient.TransmitDefaultBankCfg(Global.m_DllSetBuffer);
                // m_LoadData stays true only while the startup rescan runs.
                Global.m_LoadData = true;
                // The constructor only records the failure; Window_Loaded acts on it once the
                // window has loaded.
                if (!DoRescan()) CloseProcess = true;
                Global.m_LoadData = false;
            }
            else
            {
                MessageBox.Show(BC_Set.Properties.Resources.TheInstallationOfCommunication___, BC_Set.Properties.Resources.Information, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Closes right after loading if startup failed or no communication server is
            // available.
            if (CloseProcess || !Global.m_CreateOLEServer) Close();
        }

        /// <summary>
        /// Asks for an address range and rescans it. All global node lists and tabs are rebuilt
        /// from scratch, so earlier scan results are discarded even if this scan finds nothing.
        /// </summary>
        private bool DoRescan()
        {
            int NodeIdx = 0;
            int SelectedTab = -1;
            bool UpdateTab = false;
            Rescan RescanDialog = new Rescan();
            // The dialog opens with the range from the last scan; cancelling leaves every list and
            // tab untouched.
            RescanDialog.StartAddrUpDown.Value = Global.m_NodeAddrStart;
            RescanDialog.EndAddrUpDown.Value = Global.m_NodeAddrEnd;
            if (RescanDialog.ShowDialog() == true)
            {
                MessageWindow MsgWindow = new MessageWindow();
                MsgWindow.Show();
                // The message text is set through the dispatcher at Background priority, so
                // pending rendering runs first and the wait window shows its text before the
                // blocking scan starts.
                MsgWindow.MessageContent.Dispatcher.Invoke(new Action<DependencyProperty, object>(MsgWindow.MessageContent.SetValue), System.Windows.Threading.DispatcherPriority.Background, ContentControl.ContentProperty, BC_Set.Properties.Resources.PleaseWaitAMoment);
                try
                {
                    // The chosen range is saved before scanning, so it is kept as the next default
                    // even if the scan throws.
                    Global.m_NodeAddrStart = RescanDialog.StartAddrUpDown.Value;
                    Global.m_NodeAddrEnd = RescanDialog.EndAddrUpDown.Value;
                    // All parallel node lists are emptied together, so that index i refers to the
                    // same node in each of them.
                    Global.m_ProgCodeList.Clear();
                    Global.m_ModelNameList.Clear();
                    Global.m_NodeAddrList.Clear();
                    Global.m_ControllerStatus.Clear();
                    Global.m_16BRegister.Clear();
                    ControllerTab.Items.Clear();
                    Global.m_ReadDataBufferList.Clear();
                    // The end address is inclusive: a range of 1 to 3 scans addresses 1, 2 and 3,
                    // and the progress reads "1/3", "2/3", "3/3".
                    for (int NodeAddr = (int)RescanDialog.StartAddrUpDown.Value; NodeAddr < (int)RescanDialog.EndAddrUpDown.Value + 1; NodeAddr++)
                    {
                        MsgWindow.MessageContent.Dispatcher.Invoke(new Action<DependencyProperty, object>(MsgWindow.MessageContent.SetValue), System.Windows.Threading.DispatcherPriority.Background, ContentControl.ContentProperty, BC_Set.Properties.Resources.PleaseWaitAMoment + '\n' + BC_Set.Properties.Resources.Rescan + "...  " + (NodeIdx + 1).ToString() + '/' + (RescanDialog.EndAddrUpDown.Value - RescanDialog.StartAddrUpDown.Value + 1).ToString());
                        // NodeIdx goes up for every address tried, whether or not a controller
                        // answers there.
                        CreateControllerNode(NodeAddr, NodeIdx++);
                    }
                    Global.m_TabItemList.Clear();
                    // Only nodes that GetControllerModel accepted are in m_ModelNameList, so one
                    // tab is built and read for each of them.
                    for (int i = 0; i < Global.m_ModelNameList.Count; i++)
                    {
                        MsgWindow.MessageContent.Dispatcher.Invoke(new Action<DependencyProperty, object>(MsgWindow.MessageContent.SetValue), System.Windows.Threading.DispatcherPriority.Background, ContentControl.ContentProperty, BC_Set.Properties.Resources.PleaseWaitAMoment + '\n' + BC_Set.Properties.Resources.ReadData + "...  " + (i + 1).ToString() + '/' + Global.m_ModelNameList.Count.ToString());
                        // Lets the progress text render between the slow per-node reads.
                        DoEvents();
                        CreateControllerTab(i);
                        ReadControllerParameter(i, false, true, false, ref UpdateTab, SelectedTab);
                    }
                    // When nodes were found, the first tab is filled and selected unless another
                    // tab index was chosen.
                    if (Global.m_ModelNameList.Count > 0)
                    {
                        if (SelectedTab != -1)
                        {
                            CreateTableContent(SelectedTab);
                            ControllerTab.SelectedIndex = SelectedTab;
                        }
                        else
                        {
                            CreateTableContent(0);
                            ControllerTab.SelectedIndex = 0;
                        }
                    }
                    MsgWindow.Close();
                    // The file-save, read and write commands, in both the menu and the toolbar,
                    // are enabled only when at least one controller was found.
                    if (Global.m_ModelNameList.Count > 0)
                    {
                        SaveFile.IsEnabled = true;
                        ReadData.IsEnabled = true;
                        WriteData.IsEnabled = true;
                        WriteMultipleAddr.IsEnabled = true;
                        ButtonSaveFileAs.IsEnabled = true;
                        ButtonReadData.IsEnabled = true;
                        ButtonWriteData.IsEnabled = true;
                        ButtonWriteMultipleAddr.IsEnabled = true;
                        MessageBox.Show(BC_Set.Properties.Resources.ReadSuccessful, BC_Set.Properties.Resources.Information, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        SaveFile.IsEnabled = false;
                        ReadData.IsEnabled = false;
                        WriteData.IsEnabled = false;
                        WriteMultipleAddr.IsEnabled = false;
                        ButtonSaveFileAs.IsEnabled = false;
                        ButtonReadData.IsEnabled = false;
                        ButtonWriteData.IsEnabled = false;
                        ButtonWriteMultipleAddr.IsEnabled = false;
                        // With no nodes, every grid is made visible and its ItemsSource cleared,
                        // so no rows from an earlier scan stay on screen.
                        for (int i = 0; i < dgList.Count; i++)
                        {
                            dgList[i].Visibility = Visibility.Visible;
                            if (dgList[i].ItemsSource != null) dgList[i].ItemsSource = null;
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception during the scan falls back to live reads, re-enables the
                    // window, closes the wait window and reports a communication error.
                    Global.m_UseLocalParameter = false;
                    IsEnabled = true;
                    MsgWindow.Close();
                    MessageBox.Show(BC_Set.Properties.Resources.TheCommunicationContent___, BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            return true;
        }

        //類似於DoevnetS()函數
        private void DoEvents()
        {
            // An empty delegate invoked at Render priority makes the dispatcher first process
            // queued work of higher priority, such as layout and rendering.
            Action action = delegate { };
            Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Render, action);
        }

        /// <summary>
        /// Identifies the controller at NodeAddr and stores one m_16BRegister entry for it. Returns
        /// false and shows an error when the model cannot be read, keeping the node lists in step.
        /// </summary>
        public bool CreateControllerNode(int NodeAddr, int NodeIdx)
        {
            int ModelType = 0;
            double RegisterVal = 0;
            // GetControllerModel returns a negative code on failure: -1 no response, -2
            // unsupported image, -3 firmware too old (that case has already shown its own
            // message).
            ModelType = (int)GetControllerModel(NodeAddr, true, NodeIdx, false);
            // A -3 result returns false without a second message box.
            if (ModelType < 0)
            {
                if (ModelType == -1)
                {
                    MessageBox.Show(BC_Set.Properties.Resources.NoResponseFromDevice___, BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else if (ModelType == -2)
                {
                    MessageBox.Show(BC_Set.Properties.Resources.Node + NodeAddr.ToString() + ": " + BC_Set.Properties.Resources.TheConfigurationCorresponding___, BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return false;
            }
            else
            switch (ModelType)
            {
                // These model types need the OFS1 register value stored as their m_16BRegister
                // entry.
                case 22:
                case 23:
                case 42:
                case 44:
                case 62:
                case 72:
                case 73:
                case 82:
                case 83:
                case 84:
                case 85:
                    // When OFS1 cannot be read, the three entries that GetControllerModel just
                    // appended are removed, so all four node lists keep the same length.
                    if (!GetTCParamVal(ModelType, "OFS1", ref RegisterVal, true, true, 0, NodeIdx))
                    {
                        MessageBox.Show(BC_Set.Properties.Resources.NoResponseFromDevice___, BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                        // the node is not created: drop what GetControllerModel stored for it
                        Global.m_NodeAddrList.RemoveAt(Global.m_NodeAddrList.Count - 1);
                        Global.m_ProgCodeList.RemoveAt(Global.m_ProgCodeList.Count - 1);
                        Global.m_ModelNameList.RemoveAt(Global.m_ModelNameList.Count - 1);
                        return false;
                    }
                    // The register value is truncated to an int, so 1.9 is stored as 1.
                    Global.m_16BRegister.Add((int)RegisterVal);
                    break;
                // Types 52 and 53 always store 1; every other type stores 0.
                case 52:
                case 53:
                    Global.m_16BRegister.Add(1);
                    break;
                default:
                    Global.m_16BRegister.Add(0);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Reads the image code from the PROG registers and returns it as a double whose integer
        /// part selects the model and whose fraction is the firmware version. Negative results are
        /// error codes. When CheckVer is false, an accepted node is also appended to the three
        /// global node lists.
        /// </summary>
        public double GetControllerModel(int NodeAddr, bool ResetSocket, int NodeIdx, bool CheckVer)
        {
            int ProgModelType = 999;
            int FirmwareVer = 0;
            double Prog2Val = 0.0;
            double ImageVer = 0;
            string sModel = "";
            string SupportVer = "";

            // The Modbus client is reopened on NodeAddr, so all later reads in this call go to
            // this node.
            Global.m_ModbusClient.InitialModbus(Global.m_BankNum, NodeAddr, Global.m_Timeout, "Modbus_RS232", "");
            // With CheckVer the node must already be listed, because its stored model name picks
            // the branch.
            if (CheckVer)
            {
                // The RSC branch, unlike the others, does not fall back to PROG5 when PROG1 gives
                // 0.
                if (Global.m_ModelNameList[NodeIdx] == "RSC" || Global.m_ModelNameList[NodeIdx] == "RSC_DRATAZO")
                {
                    // When PROG3 cannot be read, PROG1 is tried; when both fail, the result is -1
                    // (no response).
                    if (!GetTCParamVal(ProgModelType, "PROG3", ref ImageVer, ResetSocket, true, 0, NodeIdx))
                    {
                        if (!GetTCParamVal(ProgModelType, "PROG1", ref ImageVer, ResetSocket, true, 0, NodeIdx))
                        {
                            ImageVer = -1.0;
                        }
                    }
                    else
                    {
                        // The PROG3 value is kept only when its whole part is 24 and it is at most
                        // 24.7; for example 24.5 is kept, while 24.8 or 30 causes PROG1 to be read
                        // instead.
                        if ((int)ImageVer != 24 || ImageVer > 24.7)
                        {
                            if (!GetTCParamVal(ProgModelType, "PROG1", ref ImageVer, ResetSocket, true, 0, NodeIdx))
                            {
                                ImageVer = -1.0;
                            }
                        }
                        // Codes listed here are taken as they are; any other code is resolved
                        // through PROG2.
                        switch ((int)ImageVer)
                        {
                            case 6:
                            case 10:
                            case 11:
                            case 12:
                            case 13:
                            case 22:
                            case 23:
                            case 24:
                            case 26:
                            case 33:
                            case 34:
                            case 42:
                            case 44:
                            case 45:
                            case 52:
                            case 53:
                            case 62:
                            case 64:
                            case 67:
                            case 72:
                            case 73:
                            case 82:
                            case 83:
                            case 84:
                            case 85:
                                break;
                            default:
                                // PROG2 decides: the codes listed below are taken as the image, 25
                                // is mapped to 10.02, and anything else gives -2.
                                if (!GetTCParamVal(ProgModelType, "PROG2", ref Prog2Val, ResetSocket, true, 0, NodeIdx))
                                {
                                    ImageVer = -1.0;
                                    break;
                                }
                                // Only the integer part of PROG2 is compared, but the whole value,
                                // fraction included, becomes the image code.
                                if ((int)Prog2Val == 0 || (int)Prog2Val == 1 || (int)Prog2Val == 2 || (int)Prog2Val == 3
                                    || (int)Prog2Val == 4 || (int)Prog2Val == 5 || (int)Prog2Val == 26 || (int)Prog2Val == 35
                                    || (int)Prog2Val == 36 || (int)Prog2Val == 37 || (int)Prog2Val == 38 || (int)Prog2Val == 45
                                    || (int)Prog2Val == 52 || (int)Prog2Val == 53 || (int)Prog2Val == 64)
                                {
                                    ImageVer = Prog2Val;
                                }
                                else
                                {
                                    // PROG2 code 25 is handled as image 10.02, which later parses
                                    // as model key "10" with firmware version 2.
                                    if ((int)Prog2Val == 25)
                                    {
                                        ImageVer = 10.02;
                                    }
                                    else
                                    {
                                        ImageVer = -2.0; // mislabeled TC not accepted
                                    }
                                }
                                break;
                        }
                    }
                }
                else
                {
                    // Same sequence as above, with an extra PROG5 read when PROG1 yields 0.
                    if (!GetTCParamVal(ProgModelType, "PROG3", ref ImageVer, ResetSocket, true, 0, NodeIdx))
                    {
                        if (!GetTCParamVal(ProgModelType, "PROG1", ref ImageVer, ResetSocket, true, 0, NodeIdx))
                        {
                            ImageVer = -1.0;
                        }
                    }
                    else
                    {
                        if ((int)ImageVer != 24 || ImageVer > 24.7)
                        {
                            if (!GetTCParamVal(ProgModelType, "PROG1", ref ImageVer, ResetSocket, true, 0, NodeIdx))
                            {
                                ImageVer = -1.0;
                            }
                            // A PROG1 value whose whole part is 0 (including a real 0 reading) is
                            // replaced by PROG5.
                            if ((int)ImageVer == 0)
                            {
                                if (!GetTCParamVal(ProgModelType, "PROG5", ref ImageVer, ResetSocket, true, 0, NodeIdx))
                                {
                                    ImageVer = -1.0;
                                }
                            }
                        }
                        switch ((int)ImageVer)
                        {
                            case 6:
                            case 10:
                            case 11:
                            case 12:
                            case 13:
                            case 22:
                            case 23:
                            case 24:
                            case 26:
                            case 33:
                            case 34:
                            case 42:
                            case 44:
                            case 45:
                            case 52:
                            case 53:
                            case 62:
                            case 64:
                            case 67:
                            case 72:
                            case 73:
                            case 82:
                            case 83:
                            case 84:
                            case 85:
                                break;
                            default:
                                if (!GetTCParamVal(ProgModelType, "PROG2", ref Prog2Val, ResetSocket, true, 0, NodeIdx))
                                {
                                    ImageVer = -1.0;
                                }
                                else
                                {
                                    if ((int)Prog2Val == 0 || (int)Prog2Val == 1 || (int)Prog2Val == 2 || (int)Prog2Val == 3 || (int)Prog2Val == 4
                                        || (int)Prog2Val == 5 || (int)Prog2Val == 26 || (int)Prog2Val == 35 || (int)Prog2Val == 36 || (int)Prog2Val == 37 
                                        || (int)Prog2Val == 38 || (int)Prog2Val == 45 || (int)Prog2Val == 52 || (int)Prog2Val == 53 || (int)Prog2Val == 64)
                                    {
                                        ImageVer = Prog2Val;
                                    }
                                    else
                                    {
                                        if ((int)Prog2Val == 25)
                                        {
                                            ImageVer = 10.02;
                                        }
                                        else
                                        {
                                            ImageVer = -2.0; // mislabeled TC not accepted
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            else
            {
                // Scan path (CheckVer false): the same PROG3, PROG1, PROG5 and PROG2 sequence as
                // the non-RSC check branch.
                if (!GetTCParamVal(ProgModelType, "PROG3", ref ImageVer, ResetSocket, true, 0, NodeIdx))
                {
                    if (!GetTCParamVal(ProgModelType, "PROG1", ref ImageVer, ResetSocket, true, 0, NodeIdx))
                    {
                        ImageVer = -1.0;
                    }
                }
                else
                {
                    // Example: PROG3 = 24.3 is kept; PROG3 = 12.0 triggers a PROG1 read, and PROG5
                    // is read only when that PROG1 value is 0.
                    if ((int)ImageVer != 24 || ImageVer > 24.7)
                    {
                        if (!GetTCParamVal(ProgModelType, "PROG1", ref ImageVer, ResetSocket, true, 0, NodeIdx))
                        {
                            ImageVer = -1.0;
                        }
                        if ((int)ImageVer == 0)
                        {
                            if (!GetTCParamVal(ProgModelType, "PROG5", ref ImageVer, ResetSocket, true, 0, NodeIdx))
                            {
                                ImageVer = -1.0;
                            }
                        }
                    }

                    switch ((int)ImageVer)
                    {
                        case 6:
                        case 10:
                        case 11:
                        case 12:
                        case 13:
                        case 22:
                        case 23:
                        case 24:
                        case 26:
                        case 33:
                        case 34:
                        case 42:
                        case 44:
                        case 45:
                        case 52:
                        case 53:
                        case 62:
                        case 64:
                        case 67:
                        case 72:
                        case 73:
                        case 82:
                        case 83:
                        case 84:
                        case 85:
                            break;
                        default:
                            if (!GetTCParamVal(ProgModelType, "PROG2", ref Prog2Val, ResetSocket, true, 0, NodeIdx))
                            {
                                ImageVer = -1.0;
                            }
                            else
                            {
                                if ((int)Prog2Val == 0 || (int)Prog2Val == 1 || (int)Prog2Val == 2 || (int)Prog2Val == 3 || (int)Prog2Val == 4
                                    || (int)Prog2Val == 5 || (int)Prog2Val == 26 || (int)Prog2Val == 35 || (int)Prog2Val == 36 || (int)Prog2Val == 37
                                    || (int)Prog2Val == 38 || (int)Prog2Val == 45 || (int)Prog2Val == 52 || (int)Prog2Val == 53 || (int)Prog2Val == 64)
                                {
                                    ImageVer = Prog2Val;
                                }
                                else
                                {
                                    if((int)Prog2Val == 25)
                                    {
                                        ImageVer = 10.02;
                                    }
                                    else
                                    {
                                        ImageVer = -2.0; // mislabeled TC not accepted
                                    }
                                }
                            }
                            break;
                    }
                }
            }

            // Only codes from 0 to 125 are parsed; a negative error code is returned as it is, and
            // any other value becomes -2.
            if ((int)ImageVer >= 0 && (int)ImageVer <= 125)
            {
                // Accepts the first list plus the PROG2 codes 0 to 5 and 35 to 38; other codes in
                // range are again resolved through PROG2.
                switch ((int)ImageVer)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                    case 22:
                    case 23:
                    case 24:
                    case 26:
                    case 33:
                    case 34:
                    case 35:
                    case 36:
                    case 37:
                    case 38:
                    case 42:
                    case 44:
                    case 45:
                    case 52:
                    case 53:
                    case 62:
                    case 64:
                    case 67:
                    case 72:
                    case 73:
                    case 82:
                    case 83:
                    case 84:
                    case 85:
                        break;
                    default:
                        if (!GetTCParamVal(ProgModelType, "PROG2", ref Prog2Val, ResetSocket, true, 0, NodeIdx))
                        {
                            ImageVer = -1.0;
                        }
                        else
                        {
                            if ((int)Prog2Val == 0 || (int)Prog2Val == 1 || (int)Prog2Val == 2 || (int)Prog2Val == 3 || (int)Prog2Val == 4
                                || (int)Prog2Val == 5 || (int)Prog2Val == 26 || (int)Prog2Val == 35 || (int)Prog2Val == 36 || (int)Prog2Val == 37
                                || (int)Prog2Val == 38 || (int)Prog2Val == 45 || (int)Prog2Val == 52 || (int)Prog2Val == 53 || (int)Prog2Val == 64)
                            {
                                ImageVer = Prog2Val;
                            }
                            else
                            {
                                if ((int)Prog2Val == 25)
                                {
                                    ImageVer = 10.02;
                                }
                                else
                                {
                                    ImageVer = -2.0; // mislabeled TC not accepted
                                }
                            }
                        }
                        break;
                }

                // Catches the -1 or -2 that the PROG2 step above may have set.
                if (ImageVer < 0) return ImageVer;
                // The code is split into model key and minor version by its string form: 22.5
                // gives "22" and "5".
                string[] sArr = ImageVer.ToString().Split(Global.m_DecimalSeparator.ToCharArray());
                // Falls back to a comma when the culture separator does not split the text.
                if (sArr.Length == 1) sArr = ImageVer.ToString().Split(',');
                // A whole number such as 36 becomes "36" with minor "0", so its firmware version
                // is 0.
                if (sArr.Length == 1) sArr = [sArr[0], "0"]; // a whole number: minor version 0
                // An empty key means the text began with the separator, so it is rejected as
                // unsupported.
                if (sArr[0] == "") return -2.0;
                // The whole part is looked up in the controller table to get the model name used
                // for all later lookups.
                sModel = GetControllerTable("Model", sArr[0]);
                if (sModel == "RSC" && Is_DRATAZO == "1") sModel += "_DRATAZO";
                // An empty SupportVer means the model has no table entry, and -1 is returned.
                SupportVer = GetControllerTable(sModel, "SupportVer");
                if (SupportVer.Equals("")) return -1.0;
                // A one-digit minor is scaled by 10, so 22.5 gives 50 and 22.05 gives 5. Because
                // the double's string drops trailing zeros, 22.50 also gives 50.
                if (sArr[1].Length == 1)
                {
                    FirmwareVer = Convert.ToInt32(sArr[1]) * 10;
                }
                else FirmwareVer = Convert.ToInt32(sArr[1]);
                // Example: firmware 50 against SupportVer "60" shows the update notice and returns
                // -3. SupportVer must be an integer string, or Convert.ToInt32 throws.
                if (FirmwareVer < Convert.ToInt32(SupportVer)) // determine if the image version of TC less than the supported version
                {
                    string[] StrMsg = BC_Set.Properties.Resources.PleaseUpdate___.Split('^');
                    // Only the model name in the message is changed; the lists still receive
                    // "4100".
                    if (sModel == "4100") sModel = "4100/B41";
                    MessageBox.Show(StrMsg[0] + sModel + StrMsg[1] + SupportVer + StrMsg[2], BC_Set.Properties.Resources.Information, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return -3;
                }
                // Plain RSC firmware of 56 or higher is also rejected with -3; the "_DRATAZO" name
                // does not match here.
                if (sModel == "RSC" && FirmwareVer >= 56)
                {
                    string[] StrMsg = BC_Set.Properties.Resources.PleaseUpdate___.Split('^');
                    MessageBox.Show(StrMsg[0] + sModel + StrMsg[1] + SupportVer + StrMsg[2], BC_Set.Properties.Resources.Information, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return -3;
                }
            }
            else
            {
                if (ImageVer < 0) return ImageVer;
                return -2;
            }

            //若僅檢查型號，則不須存入資料
            if (!CheckVer)
            {
                // The three lists grow together; CreateControllerNode removes from all three by
                // their last index when the follow-up read fails.
                Global.m_NodeAddrList.Add(NodeAddr);
                Global.m_ProgCodeList.Add(ImageVer);
                Global.m_ModelNameList.Add(sModel);
            }

            return ImageVer;
        }

        //此副程式給顯示使用，故不受連線成功與否，必回傳修剪好死小數點後的字串資料
        public string GetTCParamValStr(int GetModelType, string Param, ref bool ConnectSuccess, bool ResetSocket, int ModbusRegister, int NodeIdx)
        {
            string StrVal = "";

            int Addr = 0;
            int Decimal = 0;
            double Factor = 0;
            double Bias = 0;
            double DecimalVal = 0;
            // Returns an empty string when the parameter's register data cannot be resolved.
            if (!GetTCParam(GetModelType, Param, ref Addr, ref Decimal, ref Factor, ref Bias, false, ResetSocket, false, ModbusRegister, NodeIdx)) return StrVal;

            // The value is always taken from the cached buffer of the node at byte offset Addr *
            // 2. Types 35, 37, 38 and 125 pass true as GetRegistValue's seventh argument.
            switch (GetModelType)
            {
                case 35:
                case 37:
                case 38:
                case 125:
                    DecimalVal = GetRegistValue(GetModelType, Global.m_ReadDataBufferList[NodeIdx], Factor, Bias, Addr * 2, false, true, ModbusRegister);
                    break;
                default:
                    DecimalVal = GetRegistValue(GetModelType, Global.m_ReadDataBufferList[NodeIdx], Factor, Bias, Addr * 2, false, false, ModbusRegister);
                    break;
            }
            // fix the Decimal is not change
            switch (GetModelType)
            {
                // For these types the listed parameters take their decimal count from the DP
                // parameter; this may start a device read unless m_UseLocalParameter is set.
                case 0:
                case 1:
                case 3:
                case 4:
                case 6:
                case 11:
                case 12:
                case 13:
                    // Types 0, 1, 3 and 4 match both this block and the next one, so a successful
                    // DP1 read replaces what DP gave.
                    if (Param.Equals("SP1") || Param.Equals("SP2") || Param.Equals("SP3") || Param.Equals("INLO") || Param.Equals("INHI") || Param.Equals("SP1L") || Param.Equals("SP1H")
                        || Param.Equals("SHIF") || Param.Equals("RELO") || Param.Equals("REHI") || Param.Equals("PV") || Param.Equals("SV"))
                    {
                        double dTemp = 0;
                        if (GetTCParamVal(GetModelType, "DP", ref dTemp, true, true, ModbusRegister, NodeIdx))
                            Decimal = Convert.ToInt32(dTemp);
                    }
                    break;
            }

            switch (GetModelType)
            {
                case 0:
                case 1:
                case 3:
                case 4:
                    if (Param.Equals("SP1") || Param.Equals("A1SP") || Param.Equals("A2SP") || Param.Equals("PV") ||
                        Param.Equals("SV") || Param.Equals("PV1") || Param.Equals("PVHI") || Param.Equals("PVLO") ||
                        Param.Equals("DV") || Param.Equals("SP1L") || Param.Equals("SP1H") || Param.Equals("OFST") ||
                        Param.Equals("AOLO") || Param.Equals("AOHI") || Param.Equals("IN1L") || Param.Equals("IN1H") || Param.Equals("SHIF"))
                    {
                        double dTemp = 0;
                        if (GetTCParamVal(GetModelType, "DP1", ref dTemp, true, true, ModbusRegister, NodeIdx))
                            Decimal = Convert.ToInt32(dTemp);
                    }
                    // MV1 and MV2 are scaled down by 100 and shown with two decimals: a stored
                    // 1234 is shown as "12.34".
                    if (Param.Equals("MV1") || Param.Equals("MV2"))
                    {
                        Decimal = 2;
                        DecimalVal = DecimalVal / 100;
                    }
                    break;
            }

            // Types 2, 5 and 36 take the decimal count of the listed parameters from RESO.
            switch (GetModelType)
            {
                case 2:
                case 5:
                case 36:
                    if (Param.Equals("HSP1") || Param.Equals("LSP1") || Param.Equals("SP2") || Param.Equals("PV.HI") || Param.Equals("PV.LO") ||
                        Param.Equals("INLO") || Param.Equals("INHI") || Param.Equals("SHIF") || Param.Equals("HSP.L") || Param.Equals("HSP.H") ||
                        Param.Equals("LSP.L") || Param.Equals("LSP.H") || Param.Equals("AOLO") || Param.Equals("AOHI") || Param.Equals("HSP1") ||
                        Param.Equals("LSP1") || Param.Equals("HSP1 129") || Param.Equals("LSP1 130") || Param.Equals("PV"))
                    {
                        double dTemp = 0;
                        if (GetTCParamVal(GetModelType, "RESO", ref dTemp, true, true, ModbusRegister, NodeIdx))
                            Decimal = Convert.ToInt32(dTemp);
                    }
                    break;
            }

            // For type 24, when byte 5 of the cached buffer is 0, the analog limits are converted
            // with (x - 32) * 5 / 9, so 212 becomes 100.
            if (GetModelType == 24)
                if (Param.Equals("ANL1") || Param.Equals("ANH1") || Param.Equals("ANL2") || Param.Equals("ANH2") || Param.Equals("ANL3") || Param.Equals("ANH3"))
                    if (Global.m_ReadDataBufferList[NodeIdx][5] == 0) DecimalVal = (DecimalVal - 32) * 5 / 9;

            // For type 53 an LCUT value of -1 is shown with no decimals, as "-1".
            if (GetModelType == 53)
                if (Param.Equals("LCUT1") || Param.Equals("LCUT2"))
                    if (DecimalVal == -1)
                        Decimal = 0;

            // When the decimal count is outside 0 to 5, CutDecimal returns an empty string.
            StrVal = CutDecimal(Decimal, DecimalVal);
            return StrVal;
        }

        /// <summary>
        /// Formats Range with a fixed number of decimals (0 to 5), rounding to that count with the
        /// current culture's separator; for example 12.346 with Decimal 2 gives "12.35". Any other
        /// count returns an empty string.
        /// </summary>
        private string CutDecimal(int Decimal, double Range)
        {
            string Result = "";
            switch (Decimal)
            {
                case 0:
                    Result = Range.ToString("#0.");
                    break;
                case 1:
                    Result = Range.ToString("#0.0");
                    break;
                case 2:
                    Result = Range.ToString("#0.00");
                    break;
                case 3:
                    Result = Range.ToString("#0.000");
                    break;
                case 4:
                    Result = Range.ToString("#0.0000");
                    break;
                case 5:
                    Result = Range.ToString("#0.00000");
                    break;
            }
            return Result;
        }

        /// <summary>
        /// Reads one parameter as a scaled number: GetTCParam supplies address, factor and bias,
        /// and the value comes from the cached buffer or from a live read depending on
        /// m_UseLocalParameter. Returns false when either step fails.
        /// </summary>
        public bool GetTCParamVal(int GetModelType, string Param, ref double ActVal, bool ResetSocket, bool CheckVer, int ModbusRegister, int NodeIdx)
        {
            int Addr = 0, Dec = 0;
            double Factor = 0, Bias = 0;
            // ActVal is reset first, so a caller sees 0 on every failure path.
            ActVal = 0;
            bool Success = false;

            // CheckVer and ResetSocket are passed on to GetTCParam; GetControllerModel calls this
            // with model type 999 to read the PROG registers.
            if (!GetTCParam(GetModelType, Param, ref Addr, ref Dec, ref Factor, ref Bias, CheckVer, ResetSocket, false, ModbusRegister, NodeIdx)) return Success;
            // In local mode no device traffic happens, and the value is decoded from the node's
            // cached buffer at byte offset Addr * 2.
            if (Global.m_UseLocalParameter)
            {
                Success = true;
                switch (GetModelType)
                {
                    case 37:
                    case 38:
                    case 125:
                        ActVal = GetRegistValue(GetModelType, Global.m_ReadDataBufferList[NodeIdx], Factor, Bias, Addr * 2, false, true, ModbusRegister);
                        break;
                    default:
                        ActVal = GetRegistValue(GetModelType, Global.m_ReadDataBufferList[NodeIdx], Factor, Bias, Addr * 2, false, false, ModbusRegister);
                        break;
                }
            }
            else
            {
                // The live read fills a small buffer holding only the requested register, so it is
                // decoded at offset 0.
                byte[] Buffer = new byte[10];
                Array.Clear(Buffer, 0, Buffer.Length);
                // Function code 3 reads one holding register at Addr from the node last set by
                // InitialModbus.
                if (Global.m_ModbusClient.ReadModbus(3, Addr, 1, ref Buffer))
                {
                    Success = true;
                    switch (GetModelType)                        
                    {
                        case 37:
                        case 38:
                        case 125: 
                            // Types 37, 38 and 125 pass true as GetRegistValue's seventh argument;
                            // all other types pass false.
                            ActVal = GetRegistValue(GetModelType, Buffer, Factor, Bias, 0, false, true, ModbusRegister);
                            break;
                        default:
                            ActVal = GetRegistValue(GetModelType, Buffer, Factor, Bias, 0, false, false, ModbusRegister);
                            break;
                    }
                }
            }
            // True only when the parameter was resolved and, in live mode, the read answered.
            return Success;
        }
    }
}
