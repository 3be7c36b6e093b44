/*
 * Copies controller parameter buffers between tabs, saves the selected tab's settings to a .cfg
 * file, reads a device, and refreshes its parameter grids. PasteFunction lists the tabs whose
 * bracketed model name matches the copy source. It overwrites each chosen target's bytes in
 * Global.m_ReadDataBufferList with the source's bytes, but keeps the target's own communication
 * and revision registers; in Paste mode it then rebuilds Global.m_ParameterContentList and calls
 * UpdateControllerTable. ReadDataFunction reads the selected node and then either rebinds the tab
 * or refreshes its grids through UpdateControllerTable. Each register takes two bytes in a buffer,
 * with the high byte at index*2 and the low byte at index*2+1, and Parameter key 4 lines up with
 * entry 0 of m_ParameterContentList.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Ports;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Security.Permissions;
using Microsoft.Win32;
using System.IO;
using DataTable = System.Data.DataTable;


namespace BC_Set
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    /// 

    public partial class MainWindow : Window
    {
        #region "Function Call"

        //=================================================
        //  Paste Function
        //=================================================
        private bool PasteFunction(String Mode)
        {
            try
            {
                // Only passed by ref to GetTCParamValStr below; its value is not read afterwards.
                bool ConnectSuccess = false;
                // These hold one target's own register bytes from the save step until the restore
                // step after the buffer copy.
                byte address = 0;
                byte baudrate = 0;
                byte databit = 0;
                byte paritybit = 0;
                byte stopbit = 0;
                // hbyte/lbyte keep the PROG register and hbyte2/lbyte2 keep the PROG 71 register;
                // lbyte2 is reused for OFS1 only after its restore is done.
                byte hbyte = 0;
                byte lbyte = 0;
                byte hbyte2 = 0;
                byte lbyte2 = 0;

                // SelectNode is filled with the candidate tabs; after OK, TargetNode holds the
                // tabs the user picked.
                SelectUpdateNode frmSelectNode = new SelectUpdateNode();

                // Takes the text between the first "[" and the first "]" of the source tab's
                // caption, so a caption ending in "[HLM]" gives "HLM"; ReadDataFunction builds
                // captions in this form.
                string srcModel = Global.m_TabItemList[Global.m_CopySource].Substring(Global.m_TabItemList[Global.m_CopySource].IndexOf("[") + 1, Global.m_TabItemList[Global.m_CopySource].IndexOf("]") - Global.m_TabItemList[Global.m_CopySource].IndexOf("[") - 1);

                //Copy to target controller
                for (int x = 0; x < Global.m_TabItemList.Count; x++)
                {
                    string dstModel = Global.m_TabItemList[x].Substring(Global.m_TabItemList[x].IndexOf("[") + 1, Global.m_TabItemList[x].IndexOf("]") - Global.m_TabItemList[x].IndexOf("[") - 1);

                    if (Mode == "Paste")        //Paste
                    {
                        // Paste offers only the other tabs of the same model, never the source
                        // itself.
                        if ((x != Global.m_CopySource) && (srcModel == dstModel))
                        {
                            frmSelectNode.SelectNode.Items.Add(Global.m_TabItemList[x]);
                        }
                    }
                    else if (Mode == "Multi-Write")     //Multi-Write
                    {
                        // Multi-Write also offers the source, so it can enter
                        // m_MultiWriteNodeList, but the copy below skips it.
                        if (srcModel == dstModel)
                        {
                            frmSelectNode.SelectNode.Items.Add(Global.m_TabItemList[x]);
                        }
                    }
                }
                
                //Show selected node
                if (frmSelectNode.ShowDialog() == true)
                {
                    if (Global.m_CopySource != -1)
                    {
                        // The list is rebuilt on every confirmed dialog and holds tab indexes in
                        // the order they appear in TargetNode.
                        Global.m_MultiWriteNodeList.Clear();

                        //Save settings
                        for (int i = 0; i < frmSelectNode.TargetNode.Items.Count; i++)
                        {
                            string TargetNode = frmSelectNode.TargetNode.Items[i].ToString();
                            // Matches the caption text exactly; if two tabs share a caption, the
                            // first index is used.
                            int SelectedIdx = Global.m_TabItemList.IndexOf(TargetNode);
                            
                            Global.m_MultiWriteNodeList.Add(SelectedIdx);

                            // The source's own buffer is left as it is; only other targets are
                            // overwritten.
                            if (Global.m_CopySource != SelectedIdx)
                            {
                                //Get Support Version Directory
                                string keysPath = GetTableSection(Global.m_ModelNameList[SelectedIdx], "SupportVer");

                                //Node Address
                                string[] nodeAddr = Global.IniFileControl.ContentReader(keysPath, "ADDR", "", System.Environment.CurrentDirectory + "\\" + "ControllerTable.ini").Split(';');
                                // The first ';' field of a table entry is the register index; an
                                // empty field means the model's section has no such key, so this
                                // value is neither saved nor restored.
                                if (nodeAddr[0] != "")
                                {
                                    // Only the low byte is kept. For example, register 12 gives
                                    // byte 25, while byte 24 (high) will come from the source.
                                    address = Global.m_ReadDataBufferList[SelectedIdx][Convert.ToInt32(nodeAddr[0]) * 2 + 1];
                                }

                                //Baud Rate
                                string[] nodeBaud = Global.IniFileControl.ContentReader(keysPath, "BAUD", "", System.Environment.CurrentDirectory + "\\" + "ControllerTable.ini").Split(';');
                                if (nodeBaud[0] != "")
                                {
                                    baudrate = Global.m_ReadDataBufferList[SelectedIdx][Convert.ToInt32(nodeBaud[0]) * 2 + 1];
                                }

                                //Data Bit
                                string[] nodeData = Global.IniFileControl.ContentReader(keysPath, "DATA", "", System.Environment.CurrentDirectory + "\\" + "ControllerTable.ini").Split(';');
                                if (nodeData[0] != "")
                                {
                                    databit = Global.m_ReadDataBufferList[SelectedIdx][Convert.ToInt32(nodeData[0]) * 2 + 1];
                                }

                                //Parity Bit
                                string[] nodePari = Global.IniFileControl.ContentReader(keysPath, "PARI", "", System.Environment.CurrentDirectory + "\\" + "ControllerTable.ini").Split(';');
                                if (nodePari[0] != "")
                                {
                                    paritybit = Global.m_ReadDataBufferList[SelectedIdx][Convert.ToInt32(nodePari[0]) * 2 + 1];
                                }

                                //Stop Bit
                                string[] nodeStop = Global.IniFileControl.ContentReader(keysPath, "STOP", "", System.Environment.CurrentDirectory + "\\" + "ControllerTable.ini").Split(';');
                                if (nodeStop[0] != "")
                                {
                                    stopbit = Global.m_ReadDataBufferList[SelectedIdx][Convert.ToInt32(nodeStop[0]) * 2 + 1];
                                }

                                //Program Revision
                                string[] nodeProg = Global.IniFileControl.ContentReader(keysPath, "PROG 71", "", System.Environment.CurrentDirectory + "\\" + "ControllerTable.ini").Split(';');
                                // Revision registers keep both bytes, high at index*2 and low at
                                // index*2+1.
                                if (nodeProg[0] != "")
                                {
                                    hbyte2 = Global.m_ReadDataBufferList[SelectedIdx][Convert.ToInt32(nodeProg[0]) * 2];
                                    lbyte2 = Global.m_ReadDataBufferList[SelectedIdx][Convert.ToInt32(nodeProg[0]) * 2 + 1];
                                }

                                //Program Revision
                                string[] nodeProg2 = Global.IniFileControl.ContentReader(keysPath, "PROG", "", System.Environment.CurrentDirectory + "\\" + "ControllerTable.ini").Split(';');
                                if (nodeProg2[0] != "")
                                {
                                    hbyte = Global.m_ReadDataBufferList[SelectedIdx][Convert.ToInt32(nodeProg2[0]) * 2];
                                    lbyte = Global.m_ReadDataBufferList[SelectedIdx][Convert.ToInt32(nodeProg2[0]) * 2 + 1];
                                }
                                
                                //Copy data to Temporary Buffer           
                                Array.Copy(Global.m_ReadDataBufferList[Global.m_CopySource], Global.m_ReadDataBufferList[SelectedIdx], Global.m_ReadDataBufferList[Global.m_CopySource].Length);

                                //Restore Node Address
                                nodeAddr = Global.IniFileControl.ContentReader(keysPath, "ADDR", "", System.Environment.CurrentDirectory + "\\" + "ControllerTable.ini").Split(';');
                                // The restore reads the same keys again from the same section, so
                                // each byte goes back to the exact position it was saved from.
                                if (nodeAddr[0] != "")
                                {
                                    Global.m_ReadDataBufferList[SelectedIdx][Convert.ToInt32(nodeAddr[0]) * 2 + 1] = address;
                                }

                                //Restore Baud Rate
                                nodeBaud = Global.IniFileControl.ContentReader(keysPath, "BAUD", "", System.Environment.CurrentDirectory + "\\" + "ControllerTable.ini").Split(';');
                                if (nodeBaud[0] != "")
                                {
                                    Global.m_ReadDataBufferList[SelectedIdx][Convert.ToInt32(nodeBaud[0]) * 2 + 1] = baudrate;
                                }

                                //Restore Data Bit
                                nodeData = Global.IniFileControl.ContentReader(keysPath, "DATA", "", System.Environment.CurrentDirectory + "\\" + "ControllerTable.ini").Split(';');
                                if (nodeData[0] != "")
                                {
                                    Global.m_ReadDataBufferList[SelectedIdx][Convert.ToInt32(nodeData[0]) * 2 + 1] = databit;
                                }

                                //Restore Parity Bt
                                nodePari = Global.IniFileControl.ContentReader(keysPath, "PARI", "", System.Environment.CurrentDirectory + "\\" + "ControllerTable.ini").Split(';');
                                if (nodePari[0] != "")
                                {
                                    Global.m_ReadDataBufferList[SelectedIdx][Convert.ToInt32(nodePari[0]) * 2 + 1] = paritybit;
                                }

                                //Restore Stop Bit
                                nodeStop = Global.IniFileControl.ContentReader(keysPath, "STOP", "", System.Environment.CurrentDirectory + "\\" + "ControllerTable.ini").Split(';');
                                if (nodeStop[0] != "")
                                {
                                    Global.m_ReadDataBufferList[SelectedIdx][Convert.ToInt32(nodeStop[0]) * 2 + 1] = stopbit;
                                }

                                //Restore Program Revision
                                nodeProg = Global.IniFileControl.ContentReader(keysPath, "PROG 71", "", System.Environment.CurrentDirectory + "\\" + "ControllerTable.ini").Split(';');
                                if (nodeProg[0] != "")
                                {
                                    // PROG 71 is written before PROG, so if both keys name the
                                    // same register, the PROG bytes are the ones left.
                                    Global.m_ReadDataBufferList[SelectedIdx][Convert.ToInt32(nodeProg[0]) * 2] = hbyte2;
                                    Global.m_ReadDataBufferList[SelectedIdx][Convert.ToInt32(nodeProg[0]) * 2 + 1] = lbyte2;
                                }

                                //Restore Program Revision
                                nodeProg2 = Global.IniFileControl.ContentReader(keysPath, "PROG", "", System.Environment.CurrentDirectory + "\\" + "ControllerTable.ini").Split(';');
                                if (nodeProg2[0] != "")
                                {
                                    Global.m_ReadDataBufferList[SelectedIdx][Convert.ToInt32(nodeProg2[0]) * 2] = hbyte;
                                    Global.m_ReadDataBufferList[SelectedIdx][Convert.ToInt32(nodeProg2[0]) * 2 + 1] = lbyte;
                                }

                                
                                // OFS1 is read after the copy from the source buffer, and that low
                                // byte becomes the target's Global.m_16BRegister entry, which
                                // GetTCParamValStr receives below.
                                string[] nodeOfs1 = Global.IniFileControl.ContentReader(keysPath, "OFS1", "", System.Environment.CurrentDirectory + "\\" + "ControllerTable.ini").Split(';');
                                if (nodeOfs1[0] != "")
                                {
                                    lbyte2 = Global.m_ReadDataBufferList[Global.m_CopySource][Convert.ToInt32(nodeOfs1[0]) * 2 + 1];

                                    Global.m_16BRegister[SelectedIdx] = lbyte2;
                                }
                            }
                        }
                    }
                    
                    // Multi-Write stops after the buffers are copied and m_MultiWriteNodeList is
                    // filled; only Paste refreshes the displayed values.
                    if (Mode == "Paste")            //Paste
                    {
                        #region "Update Parameter value"
                        // Raised while the list is rebuilt so parameter values are taken from the
                        // local buffers; it is cleared again below and in the catch block.
                        Global.m_UseLocalParameter = true;

                        //Get Support Version Directory
                        string keysPath2 = GetTableSection(Global.m_ModelNameList[ControllerTab.SelectedIndex], "SupportVer");


                        //Read all parameters
                        List<string> keysBuf2 = Global.IniFileControl.GetKeys(System.Environment.CurrentDirectory + "\\" + "ControllerTable.ini", keysPath2, "Parameter");
                        Global.m_ParameterContentList.Clear();
                        // The program code is split on the decimal separator; for example, "36.5"
                        // with "." gives PromCode[0] = "36", which is passed as an integer.
                        string[] PromCode = Global.m_ProgCodeList[ControllerTab.SelectedIndex].ToString().Split(Global.m_DecimalSeparator.ToCharArray());

                        // The first four Parameter keys are skipped, so keysBuf2[i] fills entry
                        // i-4 of m_ParameterContentList, the pairing UpdateControllerTable relies
                        // on.
                        for (int i = 4; i < keysBuf2.Count; i++)
                        {
                            //Display setting value on TextBox
                            string strTmpVal = GetTCParamValStr(Convert.ToInt32(PromCode[0]), keysBuf2[i], ref ConnectSuccess, true, Global.m_16BRegister[ControllerTab.SelectedIndex], ControllerTab.SelectedIndex);
                            Global.m_ParameterContentList.Add(strTmpVal);
                        }
                        
                        Global.m_UseLocalParameter = false;

                        // Pushes the rebuilt strings into the grids; this needs
                        // m_ParameterContentList to be fully rebuilt first.
                        UpdateControllerTable(keysPath2, ControllerTab.SelectedIndex);

                        MessageBox.Show(BC_Set.Properties.Resources.DataPasteSuccessfully, BC_Set.Properties.Resources.Information, MessageBoxButton.OK, MessageBoxImage.Information);
                        
                        #endregion
                    }
                }
                else
                {
                    // Only a cancelled dialog returns false.
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Clears the flag in case the exception came from the rebuild, so later reads do
                // not keep using local values.
                Global.m_UseLocalParameter = false;
                MessageBox.Show(ex.Message, BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Reached after a confirmed dialog and also after a caught exception.
            return true;
        }
        
         
        //=================================================
        //  Save File
        //=================================================
        private void SaveFileFunction()
        {
            try
            {
                // With no tab selected, no dialog is shown and nothing is written.
                if (ControllerTab.SelectedIndex != -1)
                {
                    Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
                    sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    String fileName = "";

                    // An L41 whose program code has integer part 36 is named HLM, matching the
                    // caption rule in ReadDataFunction.
                    if (Global.m_ModelNameList[ControllerTab.SelectedIndex] == "L41")
                    {
                        if (Convert.ToInt32(Global.m_ProgCodeList[ControllerTab.SelectedIndex].ToString().Split(Global.m_DecimalSeparator.ToCharArray())[0]) == 36)
                        {
                            fileName = "BC_Set Pro-HLM.cfg";
                        }
                        else
                        {
                            // Looks up the display name in Product.ini [ControllerList]; the
                            // default is the model key itself, so a missing entry gives for
                            // example "BC_Set Pro-L41.cfg".
                            string ModelName = Global.IniFileControl.ContentReader("ControllerList", Global.m_ModelNameList[ControllerTab.SelectedIndex], Global.m_ModelNameList[ControllerTab.SelectedIndex], System.Environment.CurrentDirectory + "\\" + "Product.ini");

                            fileName = "BC_Set Pro-" + ModelName + ".cfg";
                        }
                    }
                    else
                    {
                        //Get Product Name                        
                        string ModelName = Global.IniFileControl.ContentReader("ControllerList", Global.m_ModelNameList[ControllerTab.SelectedIndex], Global.m_ModelNameList[ControllerTab.SelectedIndex], System.Environment.CurrentDirectory + "\\" + "Product.ini");

                        fileName = "BC_Set Pro-" + ModelName + ".cfg";
                    }
                    
                    sfd.FileName = fileName;
                    sfd.Filter = "Controller Parameter Files (*.cfg)|*.cfg";
                    sfd.Title = BC_Set.Properties.Resources.SaveFileAs;

                    // The file is written only when the user confirms; cancelling returns without
                    // any message.
                    if (sfd.ShowDialog() == true)
                    {
                        // Writes the selected tab's configuration to the chosen path.
                        WriteConfigure(sfd.FileName, ControllerTab.SelectedIndex);

                        MessageBox.Show(BC_Set.Properties.Resources.DataSaveSuccessfully, BC_Set.Properties.Resources.Information, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        
        
        
        
        //=================================================
        //  Read Device Data
        //=================================================
        public bool ReadDataFunction(bool ShowMsg, bool IsWriteData)
        {           
            try
            {
                // With no tab selected, nothing is read and the method still returns true.
                if (ControllerTab.SelectedIndex != -1)
                {
                    bool UpdateTab = false;
                    
                    //Read Node Parameter
                    bool retVal = ReadControllerParameter(ControllerTab.SelectedIndex, true, false, IsWriteData, ref UpdateTab, -1);

                    // A failed device read returns false with no message here, so the caller
                    // decides what to show.
                    if (retVal)
                    {
                        System.Windows.Controls.TabItem ctrlTabItem = ControllerTab.Items[ControllerTab.SelectedIndex] as System.Windows.Controls.TabItem;
                        
                        // UpdateTab comes back from ReadControllerParameter by ref and decides
                        // whether the tab is rebuilt or only its values are refreshed.
                        if (UpdateTab)
                        {
                            if (Global.m_ModelNameList[ControllerTab.SelectedIndex] == "L41")
                            {
                                if (Convert.ToInt32(Global.m_ProgCodeList[ControllerTab.SelectedIndex].ToString().Split(Global.m_DecimalSeparator.ToCharArray())[0]) == 36)
                                {
                                    // The caption and the m_TabItemList entry are set to the same
                                    // text, and PasteFunction later parses the model from its
                                    // bracketed part.
                                    ctrlTabItem.Header = BC_Set.Properties.Resources.Addr_ + Global.m_NodeAddrList[ControllerTab.SelectedIndex].ToString() + "[HLM]";
                                    Global.m_TabItemList[ControllerTab.SelectedIndex] = BC_Set.Properties.Resources.Addr_ + Global.m_NodeAddrList[ControllerTab.SelectedIndex].ToString() + "[HLM]";
                                }
                                else
                                {
                                    // The ContentReader default is the model key, so an unlisted
                                    // model shows its raw key in brackets.
                                    string ModelName = Global.IniFileControl.ContentReader("ControllerList", Global.m_ModelNameList[ControllerTab.SelectedIndex], Global.m_ModelNameList[ControllerTab.SelectedIndex], System.Environment.CurrentDirectory + "\\" + "Product.ini");

                                    ctrlTabItem.Header = BC_Set.Properties.Resources.Addr_ + Global.m_NodeAddrList[ControllerTab.SelectedIndex].ToString() + "[" + ModelName + "]";
                                    Global.m_TabItemList[ControllerTab.SelectedIndex] = BC_Set.Properties.Resources.Addr_ + Global.m_NodeAddrList[ControllerTab.SelectedIndex].ToString() + "[" + ModelName + "]";
                                }
                            }
                            else
                            {
                                string ModelName = Global.IniFileControl.ContentReader("ControllerList", Global.m_ModelNameList[ControllerTab.SelectedIndex], Global.m_ModelNameList[ControllerTab.SelectedIndex], System.Environment.CurrentDirectory + "\\" + "Product.ini");

                                ctrlTabItem.Header = BC_Set.Properties.Resources.Addr_ + Global.m_NodeAddrList[ControllerTab.SelectedIndex].ToString() + "[" + ModelName + "]";
                                Global.m_TabItemList[ControllerTab.SelectedIndex] = BC_Set.Properties.Resources.Addr_ + Global.m_NodeAddrList[ControllerTab.SelectedIndex].ToString() + "[" + ModelName + "]";
                            }
                            
                            // Rebinds the grids for the renamed tab instead of refreshing values
                            // in place.
                            BindControllerData(ControllerTab.SelectedIndex);
                        }
                        else
                        {
                            //Prom Code is not support
                            string keysPath = GetTableSection(Global.m_ModelNameList[ControllerTab.SelectedIndex], "SupportVer");
                            // The existing grids keep their rows; UpdateControllerTable only
                            // rewrites their values and item lists.
                            UpdateControllerTable(keysPath, ControllerTab.SelectedIndex);
                        }
                        
                        // ShowMsg lets callers that read several times suppress the success
                        // dialog.
                        if (ShowMsg)
                        {
                            MessageBox.Show(BC_Set.Properties.Resources.ReadSuccessful, BC_Set.Properties.Resources.Information, MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                    else
                    {
                        return false;
                    }                
                }

                return true;
            }
            catch (Exception ex)
            {
                // Clears the flag in case the failure left it set.
                Global.m_UseLocalParameter = false;
                MessageBox.Show(ex.Message, BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                // Any exception is reported and treated as a failed read.
                return false;
            }
        }

        //=================================================
        //  Update Controller Table
        //=================================================
        public void UpdateControllerTable(string Model, int NodeIdx)
        {
            //Parameter List
            List<string> keysBuf = Global.IniFileControl.GetKeys(System.Environment.CurrentDirectory + "\\" + "ControllerTable.ini", Model, "Parameter");
            // i starts at 4 to skip the first four Parameter keys, rowIdx is the row within the
            // current grid, and dgIdx is the next grid in dgList.
            int i = 4;
            int rowIdx = 0, dgIdx = 0;
            // The line after this takes the PROG entry's text after its last decimal separator, so
            // "3.12" with "." gives the single part "12" used as PromCode[Count-1]. It runs before
            // the try, so a missing PROG key throws to the caller.
            ObservableCollection<Global.ControllerData> TableContentList = null;

            //Get Prom Code
            string[] PromCode = Global.m_ParameterContentList[keysBuf.IndexOf("PROG") - 4].Substring(Global.m_ParameterContentList[keysBuf.IndexOf("PROG") - 4].LastIndexOf(Global.m_DecimalSeparator) + 1, Global.m_ParameterContentList[keysBuf.IndexOf("PROG") - 4].Length - Global.m_ParameterContentList[keysBuf.IndexOf("PROG") - 4].LastIndexOf(Global.m_DecimalSeparator) - 1).Split(Global.m_DecimalSeparator.ToCharArray());

            try
            {
                // Keys are walked in table order and rows are filled across grids; skipped keys
                // consume no row.
                while (i < keysBuf.Count)
                {
                    // Row 0 means a new grid starts, and a grid with no ItemsSource ends the
                    // refresh.
                    if (rowIdx == 0)
                    {
                        if (dgList[dgIdx].ItemsSource == null)
                            break;
                        else
                            TableContentList = dgList[dgIdx++].ItemsSource as ObservableCollection<Global.ControllerData>;
                    }

                    //Keys Content
                    string[] nodeBuf = Global.IniFileControl.ContentReader(Model, keysBuf[i], "", System.Environment.CurrentDirectory + "\\" + "ControllerTable.ini").Split(';');

                    //Exclude duplicate extra parameter
                    if (!CheckParameterExist(Global.m_ModelNameList[NodeIdx], keysBuf[i], PromCode[PromCode.Count() - 1]))
                    {
                        // Parameters that do not apply to this model and revision advance the key
                        // without using a row, so rows stay packed.
                        i++;
                    }
                    else
                    {
                        //Energize Value
                        if (nodeBuf[4].IndexOf("*") != -1)
                        {
                            // A "*" in field 4 marks a plain value, which is shown as its stored
                            // string with no item lookup.
                            TableContentList[rowIdx].DataValue = Global.m_ParameterContentList[i - 4];
                        }
                        else
                        {
                            //Find Item Index
                            var srcItem = Global.IniFileControl.GetKeys(System.Environment.CurrentDirectory + "\\" + "ControllerTable.ini", nodeBuf[3], "Item");

                            // CheckContent may trim or change the item list for this model and
                            // revision before the value is matched.
                            CheckContent(Global.m_ModelNameList[NodeIdx], keysBuf[i], PromCode[PromCode.Count() - 1], ref srcItem, keysBuf);

                            string strVal = "";
                            // The stored value must parse as an integer; it is matched against the
                            // first number of each item, giving -1 when none matches.
                            int select_item = VarToComboBox(keysBuf[i], NodeIdx, Convert.ToInt32(Global.m_ParameterContentList[i - 4]), keysBuf, srcItem);

                            if (select_item < srcItem.Count)
                            {
                                // An unmatched value falls back to the first item, and that item's
                                // value is written back to both the parameter list and the
                                // buffer's low byte.
                                if (select_item != -1)
                                {
                                    strVal = srcItem[select_item];
                                }
                                else
                                {
                                    //Default select item
                                    strVal = srcItem[0];

                                    //HLM
                                    if ((Model == "IA10") && (keysBuf[i] == "DSP1"))
                                    {
                                        // For section IA10 and key DSP1 the fallback value is 1,
                                        // not 0.
                                        Global.m_ParameterContentList[i - 4] = "1";
                                        Global.m_ReadDataBufferList[NodeIdx][Convert.ToInt32(nodeBuf[0]) * 2 + 1] = 1;
                                    }
                                    else
                                    {
                                        Global.m_ParameterContentList[i - 4] = "0";
                                        Global.m_ReadDataBufferList[NodeIdx][Convert.ToInt32(nodeBuf[0]) * 2 + 1] = 0;
                                    }
                                }
                            }
                            else
                            {
                                // An out-of-range index also shows the first item, without
                                // changing the stored value.
                                strVal = srcItem[0];
                            }


                            TableContentList[rowIdx].DataValue = strVal;

                            //Total
                            if (Global.m_ModelNameList[NodeIdx] == "IA10")
                            {
                                // For model IA10 the row's drop-down items are replaced with the
                                // checked list, so they can differ from one node to another.
                                TableContentList[rowIdx].Items = srcItem.ToArray();
                            }
                        }

                        //DA1
                        if ((keysBuf[i] == "MV1") || 
                            (keysBuf[i] == "MV2") || 
                            (keysBuf[i] == "MV3") || 
                            (keysBuf[i] == "MV1 66") || 
                            (keysBuf[i] == "MV2 67"))
                        {
                            // Output keys MV1, MV2, MV3, "MV1 66" and "MV2 67" are editable only
                            // while the controller status is "Manual control";
                            // DataGrid_BeginningEdit cancels edits of disabled rows.
                            if (Global.m_ControllerStatus[NodeIdx] == "Manual control")
                            {
                                TableContentList[rowIdx].IsEnable = true;
                            }
                            else
                            {
                                TableContentList[rowIdx].IsEnable = false;
                            }
                        }

                        rowIdx++;
                        // Wrapping to 0 moves the next row into the next grid in dgList.
                        if (rowIdx >= Global.m_MaxRowCount)
                            rowIdx = 0;

                        // Stops after the model's update count; with a count of 30, the key at i =
                        // 34 is the last one shown.
                        if (i - 4 >= Global.ControllerUpdateCount[Global.ControllerModelList.IndexOf(Global.m_ModelNameList[NodeIdx])]) 
                            break;

                        i++;
                    }
                    
                }
            }
            catch (Exception ex)
            {
                // Errors inside the loop stop the refresh, leaving rows before the failure
                // updated.
                MessageBox.Show(ex.Message, BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion
    }
}
