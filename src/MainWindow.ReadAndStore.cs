/*
 * Reads one controller's Modbus registers into a per-node byte buffer, derives its control mode
 * and parameter strings, and keeps settings and buffers in SQLite files. ReadControllerParameter
 * first checks the device's model code when updating, then reads a base register range and
 * model-specific blocks through ReadRegisterBlock. The result goes into the shared Global lists at
 * NodeIdx, and CheckControlMode and the parameter loop then decode values from that buffer. The
 * database methods drop and recreate their table on each write and read back row by row, using
 * IsTableExist to guard both directions.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Windows;

namespace BC_Set
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Returns false on a failed model query or base read, otherwise true. UpdateTab is set to
        /// true only when the device reports a different model than the one stored for NodeIdx. The
        /// Global lists must already hold entries at NodeIdx for the address, program code and
        /// model name.
        /// </summary>
        private bool ReadControllerParameter(int NodeIdx, bool Is_Update, bool Is_DoScan, bool IsWriteData, ref bool UpdateTab, int TabSelectIdx)
        {
            string paramValue = "";
            bool isValid = false;
            byte[] readBuffer = new byte[1000];
            char[] separator = Global.m_DecimalSeparator.ToCharArray();
            string iniPath = Environment.CurrentDirectory + "\\ControllerTable.ini";
            // Model type is the integer part of the stored program code, e.g. 42.5 split on the
            // decimal separator gives 42.
            int modelType = Convert.ToInt32(Global.m_ProgCodeList[NodeIdx].ToString().Split(separator)[0]);
            int readCount;

            // The client is pointed at this node's address before any read, so every later
            // ReadModbus call in this method and in ReadRegisterBlock goes to the same node.
            Global.m_ModbusClient.InitialModbus(Global.m_BankNum, Global.m_NodeAddrList[NodeIdx], Global.m_Timeout, "Modbus_RS232", "");

            // The model is re-queried only for a plain update; a write pass trusts the stored
            // model.
            if (Is_Update && !IsWriteData)
            {
                // A negative result is an error code. -1 and -2 each show their own message, and
                // any other negative value returns false with no message.
                double modelCode = GetControllerModel(Global.m_NodeAddrList[NodeIdx], true, NodeIdx, true);
                if (modelCode < 0)
                {
                    if (modelCode == -1)
                    {
                        MessageBox.Show(Properties.Resources.NoResponseFromDevice___, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else if (modelCode == -2)
                    {
                        MessageBox.Show(Properties.Resources.Node + Global.m_NodeAddrList[NodeIdx].ToString() + ": " + Properties.Resources.TheConfigurationCorresponding___, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    return false;
                }

                // ToString follows the current culture, so the split is tried on the configured
                // separator first and then on a comma.
                string[] codeParts = modelCode.ToString().Split(separator);
                // A model mismatch means the stored layout no longer fits the device, so the new
                // code and name are stored and Is_Update is cleared. That turns the rest of the
                // call into a full read that rebuilds the parameter list from scratch.
                if (Convert.ToInt32(codeParts[0]) != modelType)
                {
                    UpdateTab = true;
                    if (codeParts.Length == 1)
                    {
                        codeParts = modelCode.ToString().Split(',');
                    }
                    if (codeParts.Length == 1) codeParts = [codeParts[0], "0"]; // a whole number: minor version 0

                    string newModelName = GetControllerTable("Model", codeParts[0]);
                    if (newModelName == "RSC" && Is_DRATAZO == "1")
                    {
                        newModelName += "_DRATAZO";
                    }

                    string supportVer = GetControllerTable(newModelName, "SupportVer");
                    // A one-digit minor part is scaled by ten so it compares on the same scale as
                    // two-digit ones. For example, code 3.5 gives "5" → 50, while 3.12 gives "12"
                    // → 12.
                    int firmwareVer = codeParts[1].Length == 1 ? Convert.ToInt32(codeParts[1]) * 10 : Convert.ToInt32(codeParts[1]);
                    // Only an information message is shown when the firmware is older than the
                    // table's SupportVer. Reading continues either way.
                    if (firmwareVer < Convert.ToInt32(supportVer))
                    {
                        // The resource text holds three pieces split on '^'; the model name and
                        // required version are placed between them.
                        string[] msgParts = Properties.Resources.PleaseUpdate___.Split('^');
                        if (newModelName == "4100")
                        {
                            newModelName = "4100/B41";
                        }
                        MessageBox.Show(msgParts[0] + newModelName + msgParts[1] + supportVer + msgParts[2], Properties.Resources.Information, MessageBoxButton.OK, MessageBoxImage.Information);
                    }

                    Global.m_ProgCodeList[NodeIdx] = modelCode;
                    modelType = Convert.ToInt32(Global.m_ProgCodeList[NodeIdx].ToString().Split(separator)[0]);
                    Global.m_ModelNameList[NodeIdx] = newModelName;
                    Is_Update = false;
                }
            }

            string modelName = Global.m_ModelNameList[NodeIdx];
            string tableSection = GetTableSection(modelName, "SupportVer");
            List<string> paramKeys = Global.IniFileControl.GetKeys(iniPath, tableSection, "Parameter");

            string progCodeText = Global.m_ProgCodeList[NodeIdx].ToString();
            // subVersion is the text after the last separator, e.g. "5.16" → "16". With no
            // separator, LastIndexOf returns -1 and the whole text is taken.
            string subVersion = progCodeText.Substring(progCodeText.LastIndexOf(Global.m_DecimalSeparator) + 1);

            // L41 reads only 20 registers here because its remaining registers come in blocks
            // further below.
            if (modelName == "L41")
            {
                readCount = 20;
            }
            else
            {
                readCount = Global.ControllerReadCount[Global.ControllerModelList.IndexOf(modelName)];
            }

            // Function 3 reads holding registers 0 to readCount-1 into the start of the buffer. On
            // failure nothing is stored and the node's previous buffer stays in place.
            if (!Global.m_ModbusClient.ReadModbus(3, 0, readCount, ref readBuffer))
            {
                return false;
            }

            // Each model has extra register ranges beyond the base read, and these are copied in
            // at their own address offsets. Models with no case here use only the base read.
            switch (modelName)
            {
                case "P41":
                    ReadRegisterBlock(123, 21, readBuffer);
                    break;
                case "PCM":
                    if (subVersion == "16")
                    {
                        ReadRegisterBlock(127, 17, readBuffer);
                    }
                    else
                    {
                        ReadRegisterBlock(123, 21, readBuffer);
                    }
                    break;
                case "L41":
                    // Blocks start at registers 20, 40 … 140. Each reads readCount (20) registers,
                    // except the last, which reads 3. Register 140 therefore lands at bytes 280 to
                    // 285.
                    for (int block = 1; block < 8; block++)
                    {
                        ReadRegisterBlock(20 * block, block == 7 ? 3 : readCount, readBuffer);
                    }
                    break;
                case "P91":
                    ReadRegisterBlock(124, 20, readBuffer);
                    break;
                case "C22":
                case "C62":
                case "C82":
                case "C83":
                case "C72":
                case "C42":
                case "R22":
                case "C42-P":
                case "C82-P":
                case "C83-P":
                case "C72-P":
                case "4300":
                case "8300":
                case "9300":
                case "2500":
                    ReadRegisterBlock(122, 5, readBuffer);
                    break;
                case "WP10":
                    // WP10 copies the register at bytes 192/193 into the slot for register 140 and
                    // builds its program code from it. For example, bytes 2 and 5 give 2 + 5/100 =
                    // 2.05.
                    readBuffer[280] = readBuffer[192];
                    readBuffer[281] = readBuffer[193];
                    Global.m_ProgCodeList[NodeIdx] = readBuffer[192] + readBuffer[193] / 100d;
                    break;
            }

            // A buffer is appended while the list is shorter than the model list; otherwise it
            // replaces the entry at NodeIdx. Appending puts it at NodeIdx only when nodes are
            // first read in index order.
            if (Global.m_ReadDataBufferList.Count < Global.m_ModelNameList.Count)
            {
                Global.m_ReadDataBufferList.Add(readBuffer);
            }
            else
            {
                Global.m_ReadDataBufferList[NodeIdx] = readBuffer;
            }

            // The flag stays true while values are decoded from the stored buffer. It is reset
            // before each true return below, while the earlier false returns happen before it is
            // set.
            Global.m_UseLocalParameter = true;

            switch (modelType)
            {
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
                    // For these model types, field 0 of the OFS1 entry gives a register number.
                    // The byte at register*2+1, the second byte of that register's pair, is stored
                    // as the node's 16-bit register value used by the decoders below.
                    string[] offsetInfo = Global.IniFileControl.ContentReader(tableSection, "OFS1", "", iniPath).Split(';');
                    Global.m_16BRegister[NodeIdx] = Global.m_ReadDataBufferList[NodeIdx][Convert.ToInt32(offsetInfo[0]) * 2 + 1];
                    break;
            }

            // The status list follows the same append-or-replace rule as the buffer list, so both
            // stay aligned by node index.
            string controlMode = CheckControlMode(modelType, Global.m_16BRegister[NodeIdx], NodeIdx);
            if (Global.m_ControllerStatus.Count < Global.m_ModelNameList.Count)
            {
                Global.m_ControllerStatus.Add(controlMode);
            }
            else
            {
                Global.m_ControllerStatus[NodeIdx] = controlMode;
            }

            if (Is_DoScan)
            {
                // During a scan, only the node that owns the parameter view gets its parameters
                // decoded. With no tab selected (-1), that is only while a single buffer is
                // stored; with a tab selected, it is only the node at that index. Other nodes
                // return after their buffer and status are stored.
                bool skipParameters = (TabSelectIdx == -1 && Global.m_ReadDataBufferList.Count > 1)
                    || (TabSelectIdx != -1 && NodeIdx != TabSelectIdx);
                if (skipParameters)
                {
                    Global.m_UseLocalParameter = false;
                    return true;
                }
            }

            // A full read rebuilds the list by appending, while an update overwrites entries in
            // place. An update therefore needs the list from a previous full read of the same
            // model.
            if (!Is_Update)
            {
                Global.m_ParameterContentList.Clear();
            }

            int updateCount = Global.ControllerUpdateCount[Global.ControllerModelList.IndexOf(modelName)];
            string[] progCodeParts = Global.m_ProgCodeList[NodeIdx].ToString().Split(separator);

            // The first four keys of the Parameter section are skipped, so list entry i matches
            // key i+4. In update mode only entries 0 to updateCount are refreshed; for example,
            // updateCount 10 means keys 4 to 14.
            for (int keyIdx = 4; keyIdx < paramKeys.Count; keyIdx++)
            {
                if (Is_Update && keyIdx - 4 > updateCount)
                {
                    continue;
                }

                paramValue = GetTCParamValStr(Convert.ToInt32(progCodeParts[0]), paramKeys[keyIdx], ref isValid, true, Global.m_16BRegister[NodeIdx], NodeIdx);
                // Field 4 of the ini entry holds the parameter's attribute letters.
                string paramAttribute = Global.IniFileControl.ContentReader(tableSection, paramKeys[keyIdx], "", iniPath).Split(';')[4];

                string content;
                // A value is kept if the attribute contains "E"; otherwise zero or negative values
                // become "0". Because of short-circuiting, the integer parse runs only when there
                // is no "E", so only those values must be whole numbers.
                if (paramAttribute.IndexOf("E") != -1 || Convert.ToInt32(paramValue) > 0)
                {
                    content = paramValue;
                }
                else
                {
                    content = "0";
                }

                if (Is_Update)
                {
                    Global.m_ParameterContentList[keyIdx - 4] = content;
                }
                else
                {
                    Global.m_ParameterContentList.Add(content);
                }
            }

            Global.m_UseLocalParameter = false;
            return true;
        }

        /// <summary>
        /// Reads registerCount registers from startAddress into a scratch buffer and copies them to
        /// byte offset startAddress*2, two bytes per register. For example, 123 and 21 fill bytes
        /// 246 to 287. A failed read copies nothing, leaving those bytes as they were.
        /// </summary>
        private static void ReadRegisterBlock(int startAddress, int registerCount, byte[] targetBuffer)
        {
            byte[] blockBuffer = new byte[1000];
            if (Global.m_ModbusClient.ReadModbus(3, startAddress, registerCount, ref blockBuffer))
            {
                Array.Copy(blockBuffer, 0, targetBuffer, startAddress * 2, registerCount * 2);
            }
        }

        /// <summary>
        /// Returns "Normal" unless a decoded value selects another mode. The MV check for type 24
        /// runs first, and the MODE lookup still runs for 24, but no case there matches it.
        /// </summary>
        private string CheckControlMode(int GetModelType, int ModbusRegister, int NodeIdx)
        {
            double paramValue = 0;
            int modeCode;
            string controlMode = "Normal";

            if (GetModelType == 24 && GetTCParamVal(GetModelType, "MV", ref paramValue, true, true, ModbusRegister, NodeIdx))
            {
                controlMode = paramValue == 0 ? "Normal" : "Manual control";
            }

            // For types 52 and 53, AO set to 2 plus DI6 at 0 means manual control. Any other AO
            // value means normal, and the MODE register is not consulted.
            if (GetModelType == 52 || GetModelType == 53)
            {
                if (GetTCParamVal(GetModelType, "AO", ref paramValue, true, true, ModbusRegister, NodeIdx))
                {
                    if (paramValue == 2)
                    {
                        if (GetTCParamVal(GetModelType, "DI6", ref paramValue, true, true, ModbusRegister, NodeIdx) && paramValue == 0)
                        {
                            controlMode = "Manual control";
                        }
                    }
                    else
                    {
                        controlMode = "Normal";
                    }
                }
            }
            else if (GetTCParamVal(GetModelType, "MODE", ref paramValue, true, true, ModbusRegister, NodeIdx))
            {
                switch (GetModelType)
                {
                    case 6:
                    case 11:
                    case 12:
                    case 13:
                    case 22:
                    case 23:
                    case 26:
                    case 30:
                    case 33:
                    case 34:
                    case 42:
                    case 44:
                    case 45:
                    case 62:
                    case 64:
                    case 67:
                    case 72:
                    case 73:
                    case 82:
                    case 83:
                    case 84:
                    case 85:
                        // The mode sits in bits 8 to 11 of the value. For example, 0x0300 (768)
                        // gives 3, which is manual control. Codes outside 0, 2, 3 and 4 keep
                        // "Normal".
                        modeCode = ((int)paramValue & 0x0F00) >> 8;
                        switch (modeCode)
                        {
                            case 0: controlMode = "Normal"; break;
                            case 2: controlMode = "Auto-tunning"; break;
                            case 3: controlMode = "Manual control"; break;
                            case 4: controlMode = "Failure"; break;
                        }
                        break;
                    case 0:
                    case 1:
                    case 3:
                    case 4:
                        // These types carry the mode as the first fractional digit. For example,
                        // 12.4 - 12 = 0.4, times 10 is 4, which is manual control. Note that codes
                        // 3 and 4 map the other way round from the bit-field types above.
                        modeCode = (int)((paramValue - (int)paramValue) * 10);
                        switch (modeCode)
                        {
                            case 0: controlMode = "Normal"; break;
                            case 2: controlMode = "Auto-tunning"; break;
                            case 3: controlMode = "Failure"; break;
                            case 4: controlMode = "Manual control"; break;
                        }
                        break;
                    case 37:
                    case 38:
                        modeCode = (int)paramValue;
                        if (modeCode == 3 || modeCode == 4)
                        {
                            controlMode = "Auto-tunning";
                        }
                        else if (modeCode == 5)
                        {
                            controlMode = "Manual control";
                        }
                        break;
                    case 10:
                        modeCode = (int)paramValue;
                        if (modeCode == 9)
                        {
                            controlMode = "Manual control";
                        }
                        break;
                }
            }

            return controlMode;
        }

        /// <summary>
        /// Loads system settings from the database file, then applies the language culture. A
        /// missing file returns before SetLanguageCulture, so no culture is applied in that case.
        /// </summary>
        private void ReadSystemTable()
        {
            if (!File.Exists(Global.m_DataBaseName))
            {
                return;
            }

            try
            {
                using (SQLiteConnection connection = new SQLiteConnection("Data Source = " + Global.m_DataBaseName + ";Version = 3 ; Password = " + Global.DEFAULTPASSWORD))
                {
                    connection.Open();
                    if (IsTableExist(connection, "BC_Set_System"))
                    {
                        using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM BC_Set_System", connection))
                        {
                            command.CommandType = System.Data.CommandType.Text;
                            using (SQLiteDataReader reader = command.ExecuteReader())
                            {
                                // With several rows, the last row's values win. The int round trip
                                // drops leading zeros from the stored version text, e.g. "01002" →
                                // "1002".
                                while (reader.Read())
                                {
                                    Global.m_DBVersion = int.Parse(reader[1].ToString()).ToString();
                                    Global.m_SystemInfo.m_Language = Convert.ToByte(reader[2]);
                                    Global.m_SystemInfo.m_ConnectStartNode = Convert.ToByte(reader[3]);
                                    Global.m_SystemInfo.m_ConnectEndNode = Convert.ToByte(reader[4]);
                                }
                            }
                        }
                    }
                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                // Any database or conversion error is shown with the file name, and the language
                // step still runs afterwards.
                MessageBox.Show(ex.Message + ":" + Global.m_DataBaseName);
            }

            SetLanguageCulture(Global.LanguageList.IndexOf(DetermineDefaultLanguage()));
        }

        /// <summary>
        /// Replaces the system table with a single row. Language 0 and nodes 1 to 1 are always
        /// written, not the values held in m_SystemInfo.
        /// </summary>
        private void WriteSystemTable()
        {
            if (!File.Exists(Global.m_DataBaseName))
            {
                SQLiteConnection.CreateFile(Global.m_DataBaseName);
            }

            try
            {
                using (SQLiteConnection connection = new SQLiteConnection("Data Source = " + Global.m_DataBaseName + ";Version = 3 ; Password = " + Global.DEFAULTPASSWORD))
                {
                    connection.Open();
                    // Drop, create and insert share one transaction. If an exception occurs before
                    // Commit, disposing the transaction rolls back, so the old table stays.
                    using (SQLiteTransaction transaction = connection.BeginTransaction())
                    {
                        if (IsTableExist(connection, "BC_Set_System"))
                        {
                            using (SQLiteCommand dropCommand = new SQLiteCommand("DROP TABLE IF EXISTS BC_Set_System", connection))
                            {
                                dropCommand.ExecuteNonQuery();
                            }
                        }

                        using (SQLiteCommand createCommand = new SQLiteCommand("CREATE TABLE IF NOT EXISTS BC_Set_System(System_Id INTEGER PRIMARY KEY AUTOINCREMENT,Version VARCHAR NOT NULL,Language INTEGER NOT NULL,ConnectStartNode INTEGER NOT NULL,ConnectEndNode INTEGER NOT NULL)", connection))
                        {
                            createCommand.ExecuteNonQuery();
                        }

                        using (SQLiteCommand insertCommand = new SQLiteCommand())
                        {
                            insertCommand.Connection = connection;
                            insertCommand.CommandText = "INSERT INTO BC_Set_System(Version,Language,ConnectStartNode,ConnectEndNode)VALUES (@Version,@Language,@ConnectStartNode,@ConnectEndNode)";
                            // Version digits are concatenated, with the beta part padded to two
                            // digits. For example, 1, 0, 0 and 2 give "10002".
                            string version = Global.m_Ver_Major.ToString() + Global.m_Ver_Minor.ToString() + Global.m_Ver_BugFixed.ToString() + Global.m_Ver_Beta.ToString("D2");
                            insertCommand.Parameters.AddWithValue("Version", version);
                            insertCommand.Parameters.AddWithValue("Language", 0);
                            insertCommand.Parameters.AddWithValue("ConnectStartNode", 1);
                            insertCommand.Parameters.AddWithValue("ConnectEndNode", 1);
                            insertCommand.ExecuteNonQuery();
                        }

                        transaction.Commit();
                    }
                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ":" + Global.m_DataBaseName);
            }
        }

        /// <summary>
        /// Each row holds one buffer byte, filled from index 0 in reader order, while ProgCode and
        /// ModelName end up with the last row's values. If the file is missing, all ref arguments
        /// are left unchanged. More rows than the buffer holds raise an index error, which the
        /// catch block reports.
        /// </summary>
        private void ReadConfigure(string FileName, ref byte[] ReadDataBuffer, ref double ProgCode, ref string ModelName)
        {
            if (!File.Exists(FileName))
            {
                return;
            }

            try
            {
                using (SQLiteConnection connection = new SQLiteConnection("Data Source = " + FileName + ";Version = 3 ; Password = " + Global.DEFAULTPASSWORD))
                {
                    int dataIdx = 0;
                    connection.Open();
                    if (IsTableExist(connection, "BC_Set_Configure"))
                    {
                        using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM BC_Set_Configure", connection))
                        {
                            command.CommandType = System.Data.CommandType.Text;
                            using (SQLiteDataReader reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    ProgCode = Convert.ToDouble(reader[1]);
                                    ModelName = reader[2].ToString();
                                    ReadDataBuffer[dataIdx++] = Convert.ToByte(reader[3]);
                                }
                            }
                        }
                    }
                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ":" + Global.m_DataBaseName);
            }
        }

        /// <summary>
        /// Stores the node's whole buffer as one row per byte, each repeating the node's program
        /// code and model name, so ReadConfigure can rebuild the buffer in order. The existing
        /// table is dropped first, so the file holds only this node's data.
        /// </summary>
        private void WriteConfigure(string FileName, int NodeIdx)
        {
            if (!File.Exists(FileName))
            {
                SQLiteConnection.CreateFile(FileName);
            }

            try
            {
                using (SQLiteConnection connection = new SQLiteConnection("Data Source = " + FileName + ";Version = 3 ; Password = " + Global.DEFAULTPASSWORD))
                {
                    connection.Open();
                    using (SQLiteTransaction transaction = connection.BeginTransaction())
                    {
                        if (IsTableExist(connection, "BC_Set_Configure"))
                        {
                            using (SQLiteCommand dropCommand = new SQLiteCommand("DROP TABLE IF EXISTS BC_Set_Configure", connection))
                            {
                                dropCommand.ExecuteNonQuery();
                            }
                        }

                        using (SQLiteCommand createCommand = new SQLiteCommand("CREATE TABLE IF NOT EXISTS BC_Set_Configure(Data_Id INTEGER PRIMARY KEY AUTOINCREMENT,ProgCode REAL NOT NULL,ModelName VARCHAR NOT NULL,Data INTEGER NOT NULL)", connection))
                        {
                            createCommand.ExecuteNonQuery();
                        }

                        using (SQLiteCommand insertCommand = new SQLiteCommand())
                        {
                            insertCommand.Connection = connection;
                            insertCommand.CommandText = "INSERT INTO BC_Set_Configure(ProgCode,ModelName,Data)VALUES (@ProgCode,@ModelName,@Data)";
                            byte[] dataBuffer = Global.m_ReadDataBufferList[NodeIdx];
                            for (int dataIdx = 0; dataIdx < dataBuffer.Length; dataIdx++)
                            {
                                insertCommand.Parameters.AddWithValue("ProgCode", Global.m_ProgCodeList[NodeIdx]);
                                insertCommand.Parameters.AddWithValue("ModelName", Global.m_ModelNameList[NodeIdx]);
                                insertCommand.Parameters.AddWithValue("Data", dataBuffer[dataIdx]);
                                insertCommand.ExecuteNonQuery();
                            }
                        }

                        transaction.Commit();
                    }
                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ":" + Global.m_DataBaseName);
            }
        }

        private static bool IsTableExist(SQLiteConnection connection, string name)
        {
            // Filters the schema's table list by name. Single quotes are doubled so the filter
            // expression stays valid, e.g. a'b becomes 'a''b'.
            return connection.GetSchema("Tables").Select("Table_Name = '" + name.Replace("'", "''") + "'").Length != 0;
        }
    }
}
