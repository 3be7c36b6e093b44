/*
 * Pushes each controller's in-memory register image to the device over Modbus, and loads a saved
 * .cfg image into the images of chosen nodes. WriteControllerParam drives the write: it sends a
 * fixed, model-specific set of base parameters first, then walks the parameter keys of the model's
 * ControllerTable.ini section, checks each one and writes it through WriteValue, with progress
 * shown in the message window. WriteValue finds the register address in field 0 of a parameter's
 * ini entry and sends that register's two bytes, or four for some CM5X/IA10 parameters, from
 * Global.m_ReadDataBufferList. OpenFileFunction copies a file image into those same buffers but
 * keeps each node's own communication and program registers, then rebuilds the parameter list and
 * table for the selected tab. The Global lists (model names, node addresses, program codes,
 * buffers, 16B flags, tab names) are all indexed by the same node index.
 */
using BC_Set.Properties;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Markup;

namespace BC_Set
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Returns true once every needed write for node NodeIdx has gone through, and false after
        /// the first failed write or any exception. A message box has already been shown when it
        /// returns false. Base parameters are written first, in a fixed order, then the remaining
        /// keys of the section. Every value comes from Global.m_ReadDataBufferList[NodeIdx], so
        /// that buffer must hold the intended image before this is called.
        /// </summary>
        private bool WriteControllerParam(int NodeIdx)
        {
            try
            {
                byte[] SetArray = new byte[10];
                string[] StringarrayADDR = null;
                string SPMDStr = "";
                bool status = true;
                bool ResultFlag = false;
                byte SerialProtocol = 0;
                double temp_OFS2 = 0;
                double temp_OFS3 = 0;

                // The program code is split on the culture's decimal separator, and ProgCode[0] is
                // the integer part passed to every GetTCParamValStr call. For example, "36.12"
                // with "." gives "36" and "12".
                string[] ProgCode = Global.m_ProgCodeList[NodeIdx].ToString().Split(Global.m_DecimalSeparator.ToCharArray());

                // Every WriteModbus call below goes to the node address set up here, so this must
                // run before any WriteValue call.
                Global.m_ModbusClient.InitialModbus(Global.m_BankNum, Global.m_NodeAddrList[NodeIdx], Global.m_Timeout, "Modbus_RS232", "");
                // SectionModel names both the ini section that holds the register entries and the
                // section name that WriteValue tests for CM5X/IA10. ParamKeys keeps the section's
                // key order, and the loop below depends on that order.
                string SectionModel = GetTableSection(Global.m_ModelNameList[NodeIdx], "SupportVer");
                List<string> ParamKeys = Global.IniFileControl.GetKeys(Environment.CurrentDirectory + "\\ControllerTable.ini", SectionModel, "Parameter");

                string ProductPath = Environment.CurrentDirectory + "\\Product.ini";
                // The model name is also the default, so ControllerStr falls back to the model
                // name when Product.ini has no entry.
                string ControllerStr = Global.IniFileControl.ContentReader("ControllerList", Global.m_ModelNameList[NodeIdx], Global.m_ModelNameList[NodeIdx], ProductPath);

                // The text is set through the label's Dispatcher at Background priority, and
                // DoEvents follows so the window can show it before the blocking Modbus writes
                // start.
                Global.m_MessageWindow.MessageContent.Dispatcher.Invoke(new Action<DependencyProperty, object>(Global.m_MessageWindow.MessageContent.SetValue), System.Windows.Threading.DispatcherPriority.Background, ContentControl.ContentProperty, Properties.Resources.PleaseWaitAMoment + "\n" + Properties.Resources.WriteData + ":" + Properties.Resources.Addr_ + Global.m_NodeAddrList[NodeIdx] + "[" + ControllerStr + "]");
                DoEvents();

                // Within each branch the writes run in a fixed order, and the first one that fails
                // ends the method. For this group the SPMD value is read before any write, so the
                // SP1 decision uses the value already in the buffer.
                if (Global.m_ModelNameList[NodeIdx] == "2500" || Global.m_ModelNameList[NodeIdx] == "4300" || Global.m_ModelNameList[NodeIdx] == "8300" || Global.m_ModelNameList[NodeIdx] == "9300")
                {
                    if (!WriteValue(SectionModel, "PVMD", NodeIdx))
                        return false;
                    //先把 SPMD讀出來
                    SPMDStr = GetTCParamValStr(Convert.ToInt32(ProgCode[0]), "SPMD", ref ResultFlag, true, Global.m_16BRegister[NodeIdx], NodeIdx);

                    if (!WriteValue(SectionModel, "IN1", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "IN1U", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "DP1", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "SP1L", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "SP1H", NodeIdx))
                        return false;
                    // SP1 is sent only when SPMD is not "4". The loop below applies the same test
                    // when it reaches the SP1 key.
                    if (SPMDStr != "4")
                    {
                        if (!WriteValue(SectionModel, "SP1", NodeIdx))
                            return false;
                    }
                    if (!WriteValue(SectionModel, "A1FN", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "A2FN", NodeIdx))
                        return false;
                }
                else if (Global.m_ModelNameList[NodeIdx] == "L41" || Global.m_ModelNameList[NodeIdx] == "L91")
                {
                    // The fixed value 26668 is placed into the CMND register's two bytes, high
                    // byte first, at buffer offset address*2. This has to happen before
                    // WriteValue, because WriteValue sends whatever the buffer holds.
                    StringarrayADDR = Global.IniFileControl.ContentReader(SectionModel, "CMND", "", Environment.CurrentDirectory + "\\ControllerTable.ini").Split(';');
                    Array.Clear(SetArray, 0, SetArray.Length);
                    SetArray[0] = HIBYTE(26668);
                    SetArray[1] = LOBYTE(26668);
                    Global.m_ReadDataBufferList[NodeIdx][(Convert.ToInt32(StringarrayADDR[0])) * 2] = SetArray[0];
                    Global.m_ReadDataBufferList[NodeIdx][(Convert.ToInt32(StringarrayADDR[0])) * 2 + 1] = SetArray[1];
                    if (!WriteValue(SectionModel, "CMND", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "INPT", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "UNIT", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "RESO", NodeIdx))
                        return false;
                }
                else if (Global.m_ModelNameList[NodeIdx] == "9100" || Global.m_ModelNameList[NodeIdx] == "8100" || Global.m_ModelNameList[NodeIdx] == "4100" || Global.m_ModelNameList[NodeIdx] == "7100" || Global.m_ModelNameList[NodeIdx] == "9100(V6.52)" || Global.m_ModelNameList[NodeIdx] == "C21" || Global.m_ModelNameList[NodeIdx] == "C91")
                {
                    // The LOCK register's low byte is kept in SerialProtocol and the buffer copy
                    // is zeroed, so the device gets 0 now. The saved byte is written back after
                    // the loop if it is non-zero. The buffer itself stays zeroed at those two
                    // bytes.
                    StringarrayADDR = Global.IniFileControl.ContentReader(SectionModel, "LOCK", "", Environment.CurrentDirectory + "\\ControllerTable.ini").Split(';');
                    SerialProtocol = Global.m_ReadDataBufferList[NodeIdx][Convert.ToInt32(StringarrayADDR[0]) * 2 + 1];
                    Global.m_ReadDataBufferList[NodeIdx][(Convert.ToInt32(StringarrayADDR[0])) * 2] = 0x00;
                    Global.m_ReadDataBufferList[NodeIdx][(Convert.ToInt32(StringarrayADDR[0])) * 2 + 1] = 0x00;
                    if (!WriteValue(SectionModel, "LOCK", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "INPT", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "UNIT", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "DP", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "SP1L", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "SP1H", NodeIdx))
                        return false;
                }
                else if (Global.m_ModelNameList[NodeIdx] == "C22" || Global.m_ModelNameList[NodeIdx] == "R22" || Global.m_ModelNameList[NodeIdx] == "C42" || Global.m_ModelNameList[NodeIdx] == "C62" || 
                        Global.m_ModelNameList[NodeIdx] == "C72" || Global.m_ModelNameList[NodeIdx] == "C82" || Global.m_ModelNameList[NodeIdx] == "C83" || 
                        Global.m_ModelNameList[NodeIdx] == "C83-P" || Global.m_ModelNameList[NodeIdx] == "C42-P" || Global.m_ModelNameList[NodeIdx] == "C72-P" ||
                        Global.m_ModelNameList[NodeIdx] == "C82-P")
                {
                    // For this group OFS1 is written before INPT, UNIT, DP and the SP1 limits. The
                    // -P variants are handled here as well.
                    if (!WriteValue(SectionModel, "OFS1", NodeIdx))
                        return false;

                    if (!WriteValue(SectionModel, "INPT", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "UNIT", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "DP", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "SP1L", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "SP1H", NodeIdx))
                        return false;
                }
                else if (Global.m_ModelNameList[NodeIdx] == "L22" || Global.m_ModelNameList[NodeIdx] == "L42" || Global.m_ModelNameList[NodeIdx] == "L62")
                {
                    // These three models write the HSPL/HSPH and LSPL/LSPH pairs in place of
                    // SP1L/SP1H.
                    if (!WriteValue(SectionModel, "OFS1", NodeIdx))
                        return false;

                    if (!WriteValue(SectionModel, "INPT", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "UNIT", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "DP", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "HSPL", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "HSPH", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "LSPL", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "LSPH", NodeIdx))
                        return false;
                }
                else if (Global.m_ModelNameList[NodeIdx] == "WP10")
                {
                    if (!WriteValue(SectionModel, "IN1", NodeIdx))
                        return false;

                    if (!WriteValue(SectionModel, "UNIT", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "DP", NodeIdx))
                        return false;
                }
                else if (Global.m_ModelNameList[NodeIdx] == "CM5X" || Global.m_ModelNameList[NodeIdx] == "IA10")
                {
                    // Channel 1 and channel 2 input settings are written in turn. Inside
                    // WriteValue, the IN1LO/IN1HI/IN2LO/IN2HI keys go out as two registers when
                    // SectionModel is exactly CM5X or IA10.
                    if (!WriteValue(SectionModel, "INPT1", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "UNIT", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "DP1", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "IN1LO", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "IN1HI", NodeIdx))
                        return false;

                    if (!WriteValue(SectionModel, "INPT2", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "DP2", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "IN2LO", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "IN2HI", NodeIdx))
                        return false;
                    // IA10 also sends its offsets and the five alarm-function settings before the
                    // general loop.
                    if(Global.m_ModelNameList[NodeIdx] == "IA10")
                    {
                        if (!WriteValue(SectionModel, "OFS1", NodeIdx))
                            return false;
                        if (!WriteValue(SectionModel, "OFS2", NodeIdx))
                            return false;

                        if (!WriteValue(SectionModel, "A1FN", NodeIdx))
                            return false;
                        if (!WriteValue(SectionModel, "A2FN", NodeIdx))
                            return false;
                        if (!WriteValue(SectionModel, "A3FN", NodeIdx))
                            return false;
                        if (!WriteValue(SectionModel, "A4FN", NodeIdx))
                            return false;
                        if (!WriteValue(SectionModel, "A5FN", NodeIdx))
                            return false;
                    }

                }
                else
                {
                    // Any model not named above gets only INPT, UNIT and DP as base writes.
                    if (!WriteValue(SectionModel, "INPT", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "UNIT", NodeIdx))
                        return false;
                    if (!WriteValue(SectionModel, "DP", NodeIdx))
                        return false;
                }

                // The loop starts at index 4, so the first four keys of the section are never
                // written here. OpenFileFunction also starts its read loop at 4. With fewer than
                // five keys the loop body never runs.
                for (int i = 4; i < ParamKeys.Count; i++)
                {
                    bool Writeflag = true;
                    string rangelogstr = "";
                    string ProgCodeStr = Global.m_ProgCodeList[NodeIdx].ToString();
                    // VersionIdx and VerLength mark the text after the last decimal separator. For
                    // "36.5" that gives index 3 and length 1, so strVer is "5", which then becomes
                    // "50". With no separator, LastIndexOf gives -1, so the whole string becomes
                    // strVer.
                    int VersionIdx = Global.m_ProgCodeList[NodeIdx].ToString().LastIndexOf(Global.m_DecimalSeparator) + 1;
                    int VerLength = Global.m_ProgCodeList[NodeIdx].ToString().Length - Global.m_ProgCodeList[NodeIdx].ToString().LastIndexOf(Global.m_DecimalSeparator) - 1;
                    string strVer = ProgCodeStr.Substring(VersionIdx, VerLength);
                    if (strVer.Length == 1) strVer += "0"; // firmware version in hundredths, as GetControllerModel reads it

                    if (Global.m_ModelNameList[NodeIdx] == "C82" || Global.m_ModelNameList[NodeIdx] == "C83" || Global.m_ModelNameList[NodeIdx] == "C72" || Global.m_ModelNameList[NodeIdx] == "C42")
                    {
                        if (ParamKeys[i] == "RMSP" || ParamKeys[i] == "RINL" || ParamKeys[i] == "RINH")
                        {
                            //先取出，判斷後再寫
                            double temp_OFS1 = Convert.ToDouble(GetTCParamValStr(Convert.ToInt32(ProgCode[0]), "OFS1", ref ResultFlag, true, Global.m_16BRegister[NodeIdx], NodeIdx));
                            temp_OFS2 = Convert.ToDouble(GetTCParamValStr(Convert.ToInt32(ProgCode[0]), "OFS2", ref ResultFlag, true, Global.m_16BRegister[NodeIdx], NodeIdx));
                            temp_OFS3 = Convert.ToDouble(GetTCParamValStr(Convert.ToInt32(ProgCode[0]), "OFS3", ref ResultFlag, true, Global.m_16BRegister[NodeIdx], NodeIdx));
                            
                            if (temp_OFS1 == 0 || temp_OFS2 == 0 || temp_OFS3 == 0)
                                continue;//不用寫
                        }
                    }
                    // This repeats the base-section SPMD test for the SP1 key. SPMD is read again
                    // here from the buffer.
                    if (Global.m_ModelNameList[NodeIdx] == "2500" || Global.m_ModelNameList[NodeIdx] == "4300" || Global.m_ModelNameList[NodeIdx] == "8300" || Global.m_ModelNameList[NodeIdx] == "9300")
                    {
                        if (ParamKeys[i] == "SP1")
                        {
                            string temp_Val = GetTCParamValStr(Convert.ToInt32(ProgCode[0]), "SPMD", ref ResultFlag, true, Global.m_16BRegister[NodeIdx], NodeIdx);
                            if (temp_Val == "4")//開迴路狀態不能寫入
                                continue;
                        }
                    }

                    // CheckParameterCanWrite takes the padded two-digit version string and drops
                    // keys by model and version.
                    if (CheckParameterCanWrite(Global.m_ModelNameList[NodeIdx], ParamKeys[i], strVer))
                    {
                        // Field 5 of the entry is the access flag tested below, and field 4
                        // selects the validation style. Fewer than six ';' fields throws an
                        // IndexOutOfRangeException, which ends in the catch.
                        StringarrayADDR = Global.IniFileControl.ContentReader(SectionModel, ParamKeys[i], "", Environment.CurrentDirectory + "\\ControllerTable.ini").Split(';');

                        //當MV1，MV2，MV3不允許設定時，改成顯示
                        if (ParamKeys[i] == "MV1" || ParamKeys[i] == "MV2" || ParamKeys[i] == "MV3" || ParamKeys[i] == "MV1 66" || ParamKeys[i] == "MV2 67")
                        {
                            // Clearing field 5 removes any R or X flag, so in manual control these
                            // MV keys pass the next test and are written.
                            if (Global.m_ControllerStatus[NodeIdx] == "Manual control")
                                StringarrayADDR[5] = "";
                        }

                        // Keys whose field 5 contains "R" or "X" are skipped without a message.
                        if (StringarrayADDR[5].IndexOf("R") == -1 && StringarrayADDR[5].IndexOf("X") == -1)
                        {
                            // The key is validated and written only when Unlock returns true for
                            // it.
                            if (Global.m_MainWindow.Unlock(Convert.ToInt32(ProgCode[0]), true, ParamKeys[i], Global.m_ControllerStatus[NodeIdx], Global.m_16BRegister[NodeIdx], NodeIdx))
                            {
                                // ValueStr is the value as it currently sits in the buffer, so
                                // validation checks exactly what WriteValue will send.
                                string ValueStr = GetTCParamValStr(Convert.ToInt32(ProgCode[0]), ParamKeys[i], ref ResultFlag, true, Global.m_16BRegister[NodeIdx], NodeIdx);

                                //檢查將被寫入的數值是否合法
                                if (StringarrayADDR[4].IndexOf("E") != -1)
                                {
                                    string MaxValueStr="", MinValueStr="";
                                    // When ExtractParamRanges returns false, rangelogstr stays
                                    // empty and the value is written unchecked. When it returns
                                    // true, any non-empty result from CheckValueRule blocks the
                                    // write.
                                    if (ExtractParamRanges(Convert.ToInt32(ProgCode[0]), ParamKeys[i], ref MaxValueStr, ref MinValueStr, true, Global.m_16BRegister[NodeIdx], NodeIdx))
                                        rangelogstr = CheckValueRule(Convert.ToInt32(ProgCode[0]), ParamKeys[i], ValueStr, MaxValueStr, MinValueStr);
                                    if (rangelogstr != "")
                                        Writeflag = false;
                                }
                                else
                                {
                                    // Otherwise the value is an index into the Item keys of the
                                    // section named in field 3. With 3 items, a value of 3 or more
                                    // is not written. A non-integer ValueStr throws in
                                    // Convert.ToInt32 and ends in the catch.
                                    List<string> ItemList = Global.IniFileControl.GetKeys(Environment.CurrentDirectory + "\\ControllerTable.ini", StringarrayADDR[3], "Item");

                                    if (Convert.ToInt32(ValueStr) >= ItemList.Count)
                                        Writeflag = false;
                                }
                       
                                
                                // A rejected value is skipped silently, and the loop goes on to
                                // the next key.
                                if (Writeflag)
                                {
                                    if (!WriteValue(SectionModel, ParamKeys[i], NodeIdx))
                                        return false;

                                    // Progress counts from the first looped key. With 104 keys and
                                    // i = 54, the result is 50 / 100 * 100 = 50 %. The last key
                                    // shows 99 %, because the update comes after the write of key
                                    // i.
                                    double Percentage = (double)(i - 4) / (ParamKeys.Count - 4) * 100;

                                    if (Global.m_ModelNameList[NodeIdx] == "L41")
                                    {
                                        // For L41 with program code 36, the message shows the
                                        // fixed tag HLM in place of the Product.ini name.
                                        if (Convert.ToInt32(ProgCode[0]) == 36)
                                            Global.m_MessageWindow.MessageContent.Dispatcher.Invoke(new Action<DependencyProperty, object>(Global.m_MessageWindow.MessageContent.SetValue), System.Windows.Threading.DispatcherPriority.Background, ContentControl.ContentProperty, Properties.Resources.PleaseWaitAMoment + "\n" + Properties.Resources.WriteData + ":" + Properties.Resources.Addr_ + Global.m_NodeAddrList[NodeIdx] + "[HLM]]... " + Percentage.ToString("f0") + " % ");
                                        else
                                            Global.m_MessageWindow.MessageContent.Dispatcher.Invoke(new Action<DependencyProperty, object>(Global.m_MessageWindow.MessageContent.SetValue), System.Windows.Threading.DispatcherPriority.Background, ContentControl.ContentProperty, Properties.Resources.PleaseWaitAMoment + "\n" + Properties.Resources.WriteData + ":" + Properties.Resources.Addr_ + Global.m_NodeAddrList[NodeIdx] + "[" + ControllerStr + "]... " + Percentage.ToString("f0") + " % ");
                                    }
                                    else
                                        Global.m_MessageWindow.MessageContent.Dispatcher.Invoke(new Action<DependencyProperty, object>(Global.m_MessageWindow.MessageContent.SetValue), System.Windows.Threading.DispatcherPriority.Background, ContentControl.ContentProperty, Properties.Resources.PleaseWaitAMoment + "\n" + Properties.Resources.WriteData + ":" + Properties.Resources.Addr_ + Global.m_NodeAddrList[NodeIdx] + "[" + ControllerStr + "]... " + Percentage.ToString("f0") + " % ");
                                    DoEvents();
                                }

                            }
                        }                        
                    }
                }

                // RSC is listed here but never enters the LOCK branch above, so SerialProtocol is
                // still 0 for it and nothing is written back.
                if (Global.m_ModelNameList[NodeIdx] == "9100" || Global.m_ModelNameList[NodeIdx] == "8100" || Global.m_ModelNameList[NodeIdx] == "4100" || Global.m_ModelNameList[NodeIdx] == "7100" || Global.m_ModelNameList[NodeIdx] == "9100(V6.52)" || Global.m_ModelNameList[NodeIdx] == "C21" || Global.m_ModelNameList[NodeIdx] == "C91" || Global.m_ModelNameList[NodeIdx] == "RSC")
                {
                    if (SerialProtocol > 0)
                    {
                        StringarrayADDR = Global.IniFileControl.ContentReader(SectionModel, "LOCK", "", Environment.CurrentDirectory + "\\ControllerTable.ini").Split(';');
                        Array.Clear(SetArray, 0, SetArray.Length);
                        SetArray[0] = 0x00;
                        SetArray[1] = SerialProtocol;
                        // This writes one register with function code 16, high byte 0 and low byte
                        // the saved SerialProtocol. It goes straight from SetArray, not from the
                        // node buffer.
                        if (!Global.m_ModbusClient.WriteModbus(16, Convert.ToInt32(StringarrayADDR[0]), 1, ref SetArray))
                        {
                            // WriteParameterFail must contain a '^'. The failing parameter name is
                            // placed between its two parts.
                            string[] DataArray = Properties.Resources.WriteParameterFail.Split('^');
                            MessageBox.Show(DataArray[0] + "'LOCK'" + DataArray[1], Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                            return false;
                        }
                    }
                }

                if (!status)
                    return false;
            }
            catch (Exception ex)
            {
                // Parse, index and communication exceptions from any step above all end here as
                // one error box and a false result.
                MessageBox.Show(ex.Message, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends one parameter with function code 16 (Write Multiple Registers). The address is
        /// field 0 of its ini entry, and the bytes are read from the node buffer at address*2, high
        /// byte first. Returns false after showing an error box when the write fails. An entry with
        /// an empty or non-numeric address throws to the caller.
        /// </summary>
        private bool WriteValue(string SectionModel, string ParaName, int NodeIdx)
        {
            int DataLength = 1;
            byte[] SetArray = new byte[10];
            string[] StringarrayADDR = Global.IniFileControl.ContentReader(SectionModel, ParaName, "", Environment.CurrentDirectory + "\\ControllerTable.ini").Split(';');

            Array.Clear(SetArray, 0, SetArray.Length);
            // The test is on the section name, not the model name. Only when the section is
            // exactly CM5X or IA10 do the listed keys go out as two consecutive registers.
            if (SectionModel == "CM5X" || SectionModel == "IA10")
            {
                if ((ParaName == "IN1LO") || (ParaName == "IN1HI") || (ParaName == "A1SP") || (ParaName == "A2SP") || (ParaName == "A3SP") || (ParaName == "A4SP") ||
                    (ParaName == "ANL1") || (ParaName == "ANH1") || (ParaName == "PV1") || (ParaName == "PV2") ||
                   (ParaName == "A5SP") ||  (ParaName == "IN2LO") || (ParaName == "IN2HI") || (ParaName == "CALO1") || (ParaName == "CAHI1") || (ParaName == "CALO2") || 
                   (ParaName == "CAHI2") || (ParaName == "ANL2") || (ParaName == "ANH2") || (ParaName == "MATHD") || (ParaName == "ANL3") || (ParaName == "ANH3"))
                {
                    // With address 100 this copies bytes 200 to 203, so DataLength 2 sends
                    // registers 100 and 101 together.
                    SetArray[0] = Global.m_ReadDataBufferList[NodeIdx][(Convert.ToInt32(StringarrayADDR[0])) * 2];
                    SetArray[1] = Global.m_ReadDataBufferList[NodeIdx][(Convert.ToInt32(StringarrayADDR[0])) * 2 + 1];
                    SetArray[2] = Global.m_ReadDataBufferList[NodeIdx][(Convert.ToInt32(StringarrayADDR[0])) * 2 + 2];
                    SetArray[3] = Global.m_ReadDataBufferList[NodeIdx][(Convert.ToInt32(StringarrayADDR[0])) * 2 + 3];
                    DataLength = 2;
                }
                else
                {
                    SetArray[0] = Global.m_ReadDataBufferList[NodeIdx][(Convert.ToInt32(StringarrayADDR[0])) * 2];
                    SetArray[1] = Global.m_ReadDataBufferList[NodeIdx][(Convert.ToInt32(StringarrayADDR[0])) * 2 + 1];
                }
            }
            else
            {
                // Every other parameter is one register, that is, two bytes at address*2 and
                // address*2+1.
                SetArray[0] = Global.m_ReadDataBufferList[NodeIdx][(Convert.ToInt32(StringarrayADDR[0])) * 2];
                SetArray[1] = Global.m_ReadDataBufferList[NodeIdx][(Convert.ToInt32(StringarrayADDR[0])) * 2 + 1];
            }
            if (!Global.m_ModbusClient.WriteModbus(16, Convert.ToInt32(StringarrayADDR[0]), DataLength, ref SetArray))
            {
                string[] DataArray = Properties.Resources.WriteParameterFail.Split('^');
                MessageBox.Show(DataArray[0] + "'" + ParaName + "'" + DataArray[1], Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false only for the listed model, key and version combinations. Everything else,
        /// including unknown models, is allowed.
        /// </summary>
        private bool CheckParameterCanWrite(string ModelName, string ShowParam, string Ver)
        {
            // Ver is compared as text, so only the exact string "16" matches.
            if (ModelName == "PCM" && Ver == "16")
            {
                if (ShowParam == "MEO2" || ShowParam == "A1DL" || ShowParam == "A2DL" || ShowParam == "A3DL")
                    return false;
            }

            // Ver is parsed only when the model is E62 and the key is CICF, because &&
            // short-circuits. After the caller pads it to two digits, "01" gives 1 and is blocked,
            // while "10" gives 10 and is allowed.
            if (ModelName == "E62" && ShowParam == "CICF" && Convert.ToInt32(Ver) < 2)
                return false;

            return true;
        }

        /// <summary>
        /// Lets the user pick a .cfg file and the matching nodes, then loads the file's register
        /// image into those nodes' buffers. Nothing is sent to the devices here. Cancelling either
        /// dialog leaves every buffer unchanged, and any exception clears m_UseLocalParameter and
        /// shows an error box.
        /// </summary>
        private void OpenFileFunction()
        {
            try
            {
                OpenFileDialog tempDialog = new OpenFileDialog();

                tempDialog.InitialDirectory = Environment.CurrentDirectory;
                tempDialog.Filter = "Controller Parameter Files (*.cfg)|*.cfg";
                tempDialog.Title = Properties.Resources.OpenFile;

                // ShowDialog returns a nullable bool, so only an explicit true continues.
                if (tempDialog.ShowDialog(this) == true)
                {
                    // The file image is held in 1000 bytes, that is 500 registers. The Array.Copy
                    // below copies all 1000 bytes, so each node buffer must be at least that long.
                    byte[] ModbusBuffer = new byte[1000];
                    byte Reg_Addr = 0;
                    byte Reg_Baud = 0;
                    byte Reg_Data = 0;
                    byte Reg_Parity = 0;
                    byte Reg_Stopbit = 0;
                    byte Reg_16B = 0;
                    byte Reg_Prog71Lo = 0;
                    byte Reg_ProgHi = 0;
                    byte Reg_ProgLo = 0;
                    byte Reg_Prog71Hi = 0;
                    double LocalModel = 0;//儲存的控制器機種
                    string LocalModelName = "";//儲存的控制器機種名稱

           
                    Array.Clear(ModbusBuffer, 0, ModbusBuffer.Length);

                    // ReadConfigure receives the buffer, model code and model name by ref.
                    // LocalModel is used below to match nodes.
                    ReadConfigure(tempDialog.FileName, ref ModbusBuffer, ref LocalModel, ref LocalModelName);

                    MessageBox.Show(Properties.Resources.PleaseSelectUpdateTheNode_, Properties.Resources.Information, MessageBoxButton.OK, MessageBoxImage.Information);

                    SelectUpdateNode SelectNodeWindow = new SelectUpdateNode();

                    // A node is offered only when its program code's integer part equals the
                    // file's. For example, 36.12 and 36.5 both match 36, whatever their versions.
                    for (int i = 0; i < Global.m_ProgCodeList.Count; i++)
                    {
                        string[] LocalStrArray = Global.m_ProgCodeList[i].ToString().Split(Global.m_DecimalSeparator.ToCharArray());
                        string[] OpenFileStrArray = LocalModel.ToString().Split(Global.m_DecimalSeparator.ToCharArray());

                        if (Convert.ToInt32(LocalStrArray[0]) == Convert.ToInt32(OpenFileStrArray[0]))
                            SelectNodeWindow.SelectNode.Items.Add(Global.m_TabItemList[i]);
                    }

                    if (SelectNodeWindow.ShowDialog() == true)
                    {
                        for (int i = 0; i < SelectNodeWindow.TargetNode.Items.Count; i++)
                        {
                            // Selected entries are mapped back to node indexes by tab name.
                            // Duplicate names resolve to the first match, and an unknown name
                            // gives -1, which throws in the list lookups and ends in the catch.
                            string TabItemName = SelectNodeWindow.TargetNode.Items[i].ToString();

                            int Index = Global.m_TabItemList.IndexOf(TabItemName);

                            string SectionModel = GetTableSection(Global.m_ModelNameList[Index], "SupportVer");

                            // Before the overwrite, the node's own address, baud, data bits,
                            // parity and stop-bit low bytes and both PROG registers are saved.
                            // Keys with an empty address field in the ini are skipped, here and in
                            // the restore.
                            string[] StringarrayADDR = Global.IniFileControl.ContentReader(SectionModel, "ADDR", "", Environment.CurrentDirectory + "\\ControllerTable.ini").Split(';');

                            if (StringarrayADDR[0] != "")
                                Reg_Addr = Global.m_ReadDataBufferList[Index][(Convert.ToInt32(StringarrayADDR[0])) * 2 + 1];

                            StringarrayADDR = Global.IniFileControl.ContentReader(SectionModel, "BAUD", "", Environment.CurrentDirectory + "\\ControllerTable.ini").Split(';');
                            if (StringarrayADDR[0] != "")
                                Reg_Baud = Global.m_ReadDataBufferList[Index][(Convert.ToInt32(StringarrayADDR[0])) * 2 + 1];

                            StringarrayADDR = Global.IniFileControl.ContentReader(SectionModel, "DATA", "", Environment.CurrentDirectory + "\\ControllerTable.ini").Split(';');
                            if (StringarrayADDR[0] != "")
                                Reg_Data = Global.m_ReadDataBufferList[Index][(Convert.ToInt32(StringarrayADDR[0])) * 2 + 1];

                            StringarrayADDR = Global.IniFileControl.ContentReader(SectionModel, "PARI", "", Environment.CurrentDirectory + "\\ControllerTable.ini").Split(';');
                            if (StringarrayADDR[0] != "")
                                Reg_Parity = Global.m_ReadDataBufferList[Index][(Convert.ToInt32(StringarrayADDR[0])) * 2 + 1];

                            StringarrayADDR = Global.IniFileControl.ContentReader(SectionModel, "STOP", "", Environment.CurrentDirectory + "\\ControllerTable.ini").Split(';');
                            if (StringarrayADDR[0] != "")
                                Reg_Stopbit = Global.m_ReadDataBufferList[Index][(Convert.ToInt32(StringarrayADDR[0])) * 2 + 1];

                            StringarrayADDR = Global.IniFileControl.ContentReader(SectionModel, "PROG 71", "", Environment.CurrentDirectory + "\\ControllerTable.ini").Split(';');
                            if (StringarrayADDR[0] != "")
                            {
                                Reg_Prog71Hi = Global.m_ReadDataBufferList[Index][(Convert.ToInt32(StringarrayADDR[0])) * 2];
                                Reg_Prog71Lo = Global.m_ReadDataBufferList[Index][(Convert.ToInt32(StringarrayADDR[0])) * 2 + 1];
                            }

                            StringarrayADDR = Global.IniFileControl.ContentReader(SectionModel, "PROG", "", Environment.CurrentDirectory + "\\ControllerTable.ini").Split(';');
                            if (StringarrayADDR[0] != "")
                            {
                                Reg_ProgHi = Global.m_ReadDataBufferList[Index][(Convert.ToInt32(StringarrayADDR[0])) * 2];
                                Reg_ProgLo = Global.m_ReadDataBufferList[Index][(Convert.ToInt32(StringarrayADDR[0])) * 2 + 1];
                            }

                            // The file image replaces the first 1000 bytes of the node buffer. The
                            // saved registers are then put back, so each node keeps its own
                            // communication settings and program code.
                            Array.Copy(ModbusBuffer, Global.m_ReadDataBufferList[Index], ModbusBuffer.Length);

                            StringarrayADDR = Global.IniFileControl.ContentReader(SectionModel, "ADDR", "", Environment.CurrentDirectory + "\\ControllerTable.ini").Split(';');
                            if (StringarrayADDR[0] != "")
                                Global.m_ReadDataBufferList[Index][(Convert.ToInt32(StringarrayADDR[0])) * 2 + 1] = Reg_Addr;

                            StringarrayADDR = Global.IniFileControl.ContentReader(SectionModel, "BAUD", "", Environment.CurrentDirectory + "\\ControllerTable.ini").Split(';');

                            if (StringarrayADDR[0] != "")
                                Global.m_ReadDataBufferList[Index][(Convert.ToInt32(StringarrayADDR[0])) * 2 + 1] = Reg_Baud;

                            StringarrayADDR = Global.IniFileControl.ContentReader(SectionModel, "DATA", "", Environment.CurrentDirectory + "\\ControllerTable.ini").Split(';');
                            if (StringarrayADDR[0] != "")
                                Global.m_ReadDataBufferList[Index][(Convert.ToInt32(StringarrayADDR[0])) * 2 + 1] = Reg_Data;

                            StringarrayADDR = Global.IniFileControl.ContentReader(SectionModel, "PARI", "", Environment.CurrentDirectory + "\\ControllerTable.ini").Split(';');
                            if (StringarrayADDR[0] != "")
                                Global.m_ReadDataBufferList[Index][(Convert.ToInt32(StringarrayADDR[0])) * 2 + 1] = Reg_Parity;

                            StringarrayADDR = Global.IniFileControl.ContentReader(SectionModel, "STOP", "", Environment.CurrentDirectory + "\\ControllerTable.ini").Split(';');
                            if (StringarrayADDR[0] != "")
                                Global.m_ReadDataBufferList[Index][(Convert.ToInt32(StringarrayADDR[0])) * 2 + 1] = Reg_Stopbit;

                            StringarrayADDR = Global.IniFileControl.ContentReader(SectionModel, "PROG 71", "", Environment.CurrentDirectory + "\\ControllerTable.ini").Split(';');
                            if (StringarrayADDR[0] != "")
                            {
                                Global.m_ReadDataBufferList[Index][(Convert.ToInt32(StringarrayADDR[0])) * 2] = Reg_Prog71Hi;
                                Global.m_ReadDataBufferList[Index][(Convert.ToInt32(StringarrayADDR[0])) * 2 + 1] = Reg_Prog71Lo;
                            }

                            StringarrayADDR = Global.IniFileControl.ContentReader(SectionModel, "PROG", "", Environment.CurrentDirectory + "\\ControllerTable.ini").Split(';');
                            if (StringarrayADDR[0] != "")
                            {
                                Global.m_ReadDataBufferList[Index][(Convert.ToInt32(StringarrayADDR[0])) * 2] = Reg_ProgHi;
                                Global.m_ReadDataBufferList[Index][(Convert.ToInt32(StringarrayADDR[0])) * 2 + 1] = Reg_ProgLo;
                            }

                            // The 16B flag is taken from the file's OFS1 low byte, not from the
                            // node's old buffer, and is stored per node for later value decoding.
                            StringarrayADDR = Global.IniFileControl.ContentReader(SectionModel, "OFS1", "", Environment.CurrentDirectory + "\\ControllerTable.ini").Split(';');
                            if(StringarrayADDR[0]!="")
                            {
                                Reg_16B = ModbusBuffer[Convert.ToInt32(StringarrayADDR[0]) * 2 + 1];//偵測判斷是否為16B機種
                                Global.m_16BRegister[Index] = Reg_16B;
                            }
                        }     
                        //由於未經禁止顯示判斷，因此採用此變數處理掉禁止判斷
                        Global.m_UseLocalParameter = true;
                        // The parameter list and table are rebuilt for the currently selected tab,
                        // which may not be one of the nodes just updated.
                        string CurrentSection = GetTableSection(Global.m_ModelNameList[ControllerTab.SelectedIndex], "SupportVer");
                        List<string> ParamKeys = Global.IniFileControl.GetKeys(Environment.CurrentDirectory + "\\ControllerTable.ini", CurrentSection, "Parameter");

                        // m_ParameterContentList is refilled in ParamKeys order from index 4, one
                        // entry per key.
                        Global.m_ParameterContentList.Clear();

                        bool ResultFlag = false;
                        string[] ProgCode = Global.m_ProgCodeList[ControllerTab.SelectedIndex].ToString().Split(Global.m_DecimalSeparator.ToCharArray());

                        for (int i = 4; i < ParamKeys.Count; i++)
                        {
                            string TempDataStr = GetTCParamValStr(Convert.ToInt32(ProgCode[0]), ParamKeys[i], ref ResultFlag, true, Global.m_16BRegister[ControllerTab.SelectedIndex], ControllerTab.SelectedIndex);//讀取參數
                            Global.m_ParameterContentList.Add(TempDataStr);
                        }
                        // The flag is cleared right after the reads. The catch clears it too, so
                        // an exception during the reads does not leave it set.
                        Global.m_UseLocalParameter = false;
                        //更新表格
                        UpdateControllerTable(CurrentSection, ControllerTab.SelectedIndex);

                        MessageBox.Show(Properties.Resources.ReadSuccessful, Properties.Resources.Information, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            catch (Exception ec)
            {
                // A failure partway through can leave some selected buffers overwritten and others
                // untouched.
                Global.m_UseLocalParameter = false;
                MessageBox.Show(ec.Message, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
