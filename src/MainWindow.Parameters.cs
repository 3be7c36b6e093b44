/*
 * Reads controller parameter definitions from ControllerTable.ini, converts values between display
 * text and Modbus register words, and builds the per-node parameter grids in the window.
 * GetControllerTable and GetTableSection resolve a section/item pair, following one level of
 * section link when the item is missing. The unit, lock and write helpers call GetTCParam,
 * GetTCParamVal and the shared Modbus client to read or write single parameters of the node at
 * NodeIdx. Writes scale a value with FloatToMbs and split it into big-endian bytes with the
 * HIWORD/LOWORD/HIBYTE/LOBYTE helpers. Display building runs CreateControllerTab, then
 * CreateTableContent, which fills the DataGrids in dgList from the table keys and
 * Global.m_ParameterContentList and then clears the pending-edit state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BC_Set.Properties;
using System.Security.Cryptography;

namespace BC_Set
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Looks up the input range for sensor Input of kind Type in the "Sensor&lt;Input&gt;"
        /// section. It writes the low and high limits as text into RngLo and RngHi.
        /// </summary>
        private void GetInptRanges(int Input, int Type, ref string RngLo, ref string RngHi)
        {
            string idx = "Sensor" + Input.ToString();
            string str = GetControllerTable(idx, Type.ToString());

            // An empty string means neither the section nor its linked section holds this Type.
            if (str != "")
            {
                // The entry must have at least three ';'-separated fields; field 1 is the low
                // limit and field 2 the high limit, and field 0 is not used here.
                string[] strArrayTemp = str.Split(';');
                RngLo = strArrayTemp[1];
                RngHi = strArrayTemp[2];
            }
            else
            {
                // These fixed limits are used when the table has no entry for this input type.
                RngLo = "-19999";
                RngHi = "45536";
            }
        }

        /// <summary>
        /// Converts a Celsius value held as text to Fahrenheit text with one decimal. When Relative
        /// is true the 32-degree offset is added; otherwise only the 9/5 span factor is applied.
        /// </summary>
        private string DCToDF(string DC, bool Relative)
        {
            double InpVal = 0;
            double InpValC = 0;
            string NegSign = "";

            // The sign is taken off and the remaining magnitude is parsed, so the arithmetic below
            // works on a non-negative number.
            if (DC.IndexOf("-") != -1)
            {
                InpVal = Convert.ToDouble(DC.Substring(1, (DC.Length - 1)));
                NegSign = "-";
            }
            else
            {
                InpVal = Convert.ToDouble(DC.Substring(0, (DC.Length)));
            }

            if (Relative == true)
            {
                if (NegSign == "-")
                {
                    // For a negative input, 32 minus the scaled magnitude gives the correct
                    // result, which may itself be negative, so the saved sign is dropped. For
                    // example, "-10" becomes 32 - 18 = 14, and "-20" becomes 32 - 36 = -4, which
                    // CutDecimal formats with its own sign.
                    InpValC = 32 - (InpVal * 9 / 5);
                    NegSign = "";
                }
                else
                {
                    // Example: "25" gives 25 * 9 / 5 + 32 = 77.
                    InpValC = (InpVal * 9 / 5) + 32;
                }
            }
            else
            {
                // Only the span is scaled here, with no offset, so "10" becomes 18 and a leading
                // "-" is kept in front of the result.
                InpValC = (InpVal * 9 / 5);
            }

            // The saved sign, empty unless the input was negative and no offset was applied, is
            // prefixed to the value that CutDecimal formats with one decimal.
            NegSign += CutDecimal(1, InpValC);

            return NegSign;
        }

        /// <summary>
        /// Converts a Fahrenheit value held as text to Celsius text with one decimal. It mirrors
        /// DCToDF: Relative true removes the 32-degree offset, false scales only the span.
        /// </summary>
        private string DFToDC(string DF, bool Relative)
        {
            double InpVal = 0;
            double InpValF = 0;
            string NegSign = "";

            if (DF.IndexOf("-") != -1)
            {
                InpValF = Convert.ToDouble(DF.Substring(1, (DF.Length - 1)));
                NegSign = "-";
            }
            else
            {
                InpValF = Convert.ToDouble(DF.Substring(0, (DF.Length)));
            }

            if (Relative == true)
            {
                if (NegSign == "-")
                {
                    // A negative Fahrenheit input always gives a negative Celsius result, so the
                    // magnitude is computed and the "-" is kept. For example, "-40" gives (40 +
                    // 32) * 5 / 9 = 40, returned as "-" followed by the formatted 40.
                    InpVal = (InpValF + 32) * 5 / 9;
                }
                else
                {
                    // Example: "50" gives (50 - 32) * 5 / 9 = 10.
                    InpVal = (InpValF - 32) * 5 / 9;
                }
            }
            else
            {
                // Only the span is scaled here: "18" becomes 10, and a leading "-" is kept.
                InpVal = (InpValF * 5 / 9);
            }

            NegSign += CutDecimal(1, InpVal);

            return NegSign;
        }

        /// <summary>
        /// Works out the unit code of parameter Param for the node. It reads the unit marker from
        /// field 4 of the parameter's table entry and, depending on the marker, reads one or more
        /// unit-selecting parameters from the controller. The result is -1 when the marker is not
        /// one of the handled forms.
        /// </summary>
        private int GetParamUnit(int GetModelType, string Param, int ModbusRegister, int NodeIdx)
        {
            int Unit = -1;
            string TableName = "";
            string strTemp = "";
            string strItem = "";
            string[] strArray = null;
            double val1 = 0;
            double val2 = 0;
            double val3 = 0;

            // The "Model" section maps the numeric model type to the name of the section that
            // lists that model's parameters.
            TableName = GetControllerTable("Model", GetModelType.ToString());

            // When Is_DRATAZO is "1", RSC models read their parameters from a separate section
            // with the "_DRATAZO" suffix.
            if (TableName == "RSC" && Is_DRATAZO == "1")
            {
                TableName += "_DRATAZO";
            }

            strTemp = GetControllerTable(TableName, Param);

            // The entry must have at least five ';'-separated fields; an empty or missing entry
            // splits into a single field, and the index below then throws.
            strArray = strTemp.Split(';');

            strItem = strArray[4];

            // "*E" means the unit follows the controller's main process input, as chosen by
            // GetTCUnit.
            if (strItem == "*E")
            {
                GetTCUnit(GetModelType, ref Unit, ModbusRegister, NodeIdx);
            }
            else if ((strItem == "*E1") || (strItem == "*E2"))
            {
                // Builds the function key from the marker's digit, so "*E1" reads "A1FN" and "*E2"
                // reads "A2FN".
                strTemp = "A" + strItem.Substring(2,1) + "FN";
                GetTCParamVal(GetModelType, strTemp, ref val2, true, true, ModbusRegister, NodeIdx);

                // The function value picks the unit source: 0–5, 14 and 15 use the main input
                // unit; 6 and 7 use IN1U; 8 to 13 use IN2U. Any other value leaves Unit at -1.
                switch ((int)val2)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 14:
                    case 15:
                        GetTCUnit(GetModelType, ref Unit, ModbusRegister, NodeIdx);
                        break;
                    case 6:
                    case 7:
                        GetTCParamVal(GetModelType, "IN1U", ref val1, true, true, ModbusRegister, NodeIdx);
                        Unit = (int)val1;
                        break;
                    case 8:
                    case 9:
                        GetTCParamVal(GetModelType, "IN2U", ref val1, true, true, ModbusRegister, NodeIdx);
                        Unit = (int)val1;
                        break;
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                        GetTCParamVal(GetModelType, "IN2U", ref val1, true, true, ModbusRegister, NodeIdx);
                        Unit = (int)val1;
                        break;
                }
            }
            else if (strItem == "*E3")
            {
                // "*E3" takes the unit of the PV parameter by running this lookup again on "PV",
                // whose own marker then decides.
                Unit = GetParamUnit(GetModelType, "PV", ModbusRegister, NodeIdx);
            }
            else if (strItem == "*E4")
            {
                strTemp = "";

                // "*E4" reads AOFN, and its value names the parameter whose unit is reused: 0, 2
                // and 3 give "PV1", 1 gives "PV2", and 4 gives "PV".
                GetTCParamVal(GetModelType, "AOFN", ref val3, true, true, ModbusRegister, NodeIdx);

                switch ((int)val3)
                {
                    case 0:
                        strTemp = "PV1";
                        break;
                    case 1:
                        strTemp = "PV2";
                        break;
                    case 2:
                    case 3:
                        strTemp = "PV1";
                        break;
                    case 4:
                        strTemp = "PV";
                        break;
                    case 5:
                        break;
                    case 6:
                        break;
                }

                // AOFN values 5, 6 and any unlisted value leave strTemp empty, so unit code 2 is
                // returned without a further lookup.
                if (strTemp != "")
                {
                    Unit = GetParamUnit(GetModelType, strTemp, ModbusRegister, NodeIdx);
                }
                else
                {
                    Unit = 2;
                }
            }
            else if (strItem == "*E5")
            {
                // "*E5" and "*E6" take the unit directly from the IN1U and IN2U parameters.
                GetTCParamVal(GetModelType, "IN1U", ref val1, true, true, ModbusRegister, NodeIdx);
                Unit = (int)val1;
            }
            else if (strItem == "*E6")
            {
                GetTCParamVal(GetModelType, "IN2U", ref val1, true, true, ModbusRegister, NodeIdx);
                Unit = (int)val1;
            }

            return Unit;
        }

        /// <summary>
        /// Reads the unit code of the controller's process input into Unit. It returns false as
        /// soon as any controller read fails, and true otherwise.
        /// </summary>
        private bool GetTCUnit(int GetModelType, ref int Unit, int ModbusRegister, int NodeIdx)
        {
            double GetValue = 0;
            int PV_Input = 0;

            // Unit starts at 0, so model types not listed below, and PVMD values other than 0 to
            // 3, return true with unit 0.
            Unit = 0;

            switch (GetModelType)
            {
                case 0:
                case 1:
                case 3:
                case 4:
                    if (GetTCParamVal(GetModelType, "PVMD", ref GetValue, true, true, ModbusRegister, NodeIdx) == false)
                    {
                        return false;
                    }
                    else
                    {
                        PV_Input = (int)GetValue;
                        // For these models PVMD selects the input: values 0, 2 and 3 take the unit
                        // from IN1U, and 1 takes it from IN2U.
                        if (PV_Input == 0 || PV_Input == 2 || PV_Input == 3)
                        {
                            if (GetTCParamVal(GetModelType, "IN1U", ref GetValue, true, true, ModbusRegister, NodeIdx) == false)
                            {
                                return false;
                            }
                            else
                            {
                                Unit = (int)GetValue;
                            }
                        }
                        else if (PV_Input == 1)
                        {
                            if (GetTCParamVal(GetModelType, "IN2U", ref GetValue, true, true, ModbusRegister, NodeIdx) == false)
                            {
                                return false;
                            }
                            else
                            {
                                Unit = (int)GetValue;
                            }
                        }
                    }

                    break;
                case 2:
                case 5:
                case 6:
                case 11:
                case 12:
                case 13:
                case 22:
                case 23:
                case 24:
                case 26:
                case 30:
                case 33:
                case 34:
                case 36:
                case 37:
                case 38:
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
                    // These models expose their unit directly in a parameter named "Unit".
                    if (GetTCParamVal(GetModelType, "Unit", ref GetValue, true, true, ModbusRegister, NodeIdx) == false)
                    {
                        return false;
                    }
                    else
                    {
                        Unit = (int)GetValue;
                    }

                    break;
            }

            return true;
        }

        /// <summary>
        /// Decides the returned IsLock flag for parameter SelParam on the node, based on the model
        /// type and on the controller's LOCK, CODE, PASS and RUN values; Status is the node's
        /// control-mode text. Model types 2, 5 and 36 are handled by writing to the controller
        /// instead of reading from it.
        /// </summary>
        public bool Unlock(int GetModelType,bool ResetSocket, string SelParam, string Status, int ModbusRegister, int NodeIdx)
        {
            bool IsLock = false;
            double val = 0;
            double val1 = 0;
            double val2 = 0;
            double val3 = 0;

            // The shared flag is set for the whole decision and cleared before returning. The
            // switch has no return statement, so every normal exit passes through the reset.
            Global.m_UseLocalParameter = true;

            switch (GetModelType)
            {
                case 2:
                case 5:
                case 36:
                    // Writes 26668 to CMND, and the flag is the result of that write.
                    IsLock = SetTCParamVal(26668, GetModelType, "CMND", ResetSocket, ModbusRegister, NodeIdx, ""); 
                    break;
                case 6:
                case 11:
                case 12:
                case 13:
                case 33:
                case 34:
                    // For these models, LOCK 0 gives true, LOCK 1 and 2 give true only for
                    // parameters outside their lists, any other LOCK value leaves false, and a
                    // failed read gives true.
                    if (GetTCParamVal(GetModelType, "LOCK", ref val, ResetSocket, true, ModbusRegister, NodeIdx) == true)
                    {
                        if (val == 0)
                        {
                            IsLock = true;
                        }
                        else if (val == 1)
                        {
                            // With LOCK 1, only parameters outside this list give true.
                            if (!((SelParam == "LOCK") || (SelParam == "INPT") ||
                                (SelParam == "UNIT") || (SelParam == "DP") ||
                                (SelParam == "INLO") || (SelParam == "INHI") ||
                                (SelParam == "SP1L") || (SelParam == "SP1H") ||
                                (SelParam == "SHIF") || (SelParam == "FILT") ||
                                (SelParam == "PB") || (SelParam == "TI") ||
                                (SelParam == "TD") || (SelParam == "OUT1") ||
                                (SelParam == "O1TY") || (SelParam == "O1FT") ||
                                (SelParam == "O1HY") || (SelParam == "CYC1") ||
                                (SelParam == "OFST") || (SelParam == "RAMP") ||
                                (SelParam == "RR") || (SelParam == "OUT2") ||
                                (SelParam == "O2TY") || (SelParam == "O2FT") ||
                                (SelParam == "O2HY") || (SelParam == "CYC2") ||
                                (SelParam == "CPB") || (SelParam == "DB") ||
                                (SelParam == "ALFN") || (SelParam == "ALMD") ||
                                (SelParam == "ALHY") ||
                                (SelParam == "ALFT") || (SelParam == "COMM") ||
                                (SelParam == "ADDR") || (SelParam == "BAUD") ||
                                (SelParam == "DATA") || (SelParam == "PARI") ||
                                (SelParam == "STOP") || 
                                (SelParam == "RELO") || (SelParam == "REHI") ||
                                (SelParam == "SEL1") || (SelParam == "SEL2") ||
                                (SelParam == "SEL3") || (SelParam == "SEL4") ||
                                (SelParam == "SEL5") || (SelParam == "SEL6") ||
                                (SelParam == "SEL7") || (SelParam == "SEL8") ))
                            {
                                IsLock = true;
                            }
                        }
                        else if (val == 2)
                        {
                            // LOCK 2 uses the same list as LOCK 1 plus SP2 and SP3.
                            if (!((SelParam == "LOCK") || (SelParam == "INPT") ||
                                (SelParam == "UNIT") || (SelParam == "DP") ||
                                (SelParam == "INLO") || (SelParam == "INHI") ||
                                (SelParam == "SP1L") || (SelParam == "SP1H") ||
                                (SelParam == "SHIF") || (SelParam == "FILT") ||
                                (SelParam == "PB") || (SelParam == "TI") ||
                                (SelParam == "TD") || (SelParam == "OUT1") ||
                                (SelParam == "O1TY") || (SelParam == "O1FT") ||
                                (SelParam == "O1HY") || (SelParam == "CYC1") ||
                                (SelParam == "OFST") || (SelParam == "RAMP") ||
                                (SelParam == "RR") || (SelParam == "OUT2") ||
                                (SelParam == "O2TY") || (SelParam == "O2FT") ||
                                (SelParam == "O2HY") || (SelParam == "CYC2") ||
                                (SelParam == "CPB") || (SelParam == "DB") ||
                                (SelParam == "ALFN") || (SelParam == "ALMD") ||
                                (SelParam == "ALHY") ||
                                (SelParam == "ALFT") || (SelParam == "COMM") ||
                                (SelParam == "ADDR") || (SelParam == "BAUD") ||
                                (SelParam == "DATA") || (SelParam == "PARI") ||
                                (SelParam == "STOP") || 
                                (SelParam == "RELO") || (SelParam == "REHI") ||
                                (SelParam == "SEL1") || (SelParam == "SEL2") ||
                                (SelParam == "SEL3") || (SelParam == "SEL4") ||
                                (SelParam == "SEL5") || (SelParam == "SEL6") ||
                                (SelParam == "SEL7") || (SelParam == "SEL8") ||
                                (SelParam == "SP2") || (SelParam == "SP3")))
                            {
                                IsLock = true;
                            }
                        }
                    }
                    else
                    {
                        // A failed LOCK read gives true.
                        IsLock = true;
                    }

                    break;
                case 22:
                case 23:
                case 24:
                case 30:
                case 42:
                case 44:
                case 62:
                case 72:
                case 73:
                case 82:
                case 83:
                case 84:
                case 85:
                    // Model 24 checks LOCK first. A non-zero LOCK ends the decision with false; a
                    // zero LOCK or a failed read sets true and then goes on to the CODE checks,
                    // which may change the result.
                    if (GetModelType == 24)
                    {
                        if (GetTCParamVal(GetModelType, "LOCK", ref val, ResetSocket, true, ModbusRegister, NodeIdx) == false)
                        {
                            IsLock = true;
                        }
                        else if (val != 0)
                        {
                            // This break leaves the switch, not just the if, so the CODE checks
                            // are skipped and the flag reset after the switch still runs.
                            break;
                        }
                        else
                        {
                            IsLock = true;
                        }
                    }
                    // CODE drives the decision from here: a failed read gives true, 0 uses the
                    // manual-mode rule, and any other value is compared with PASS.
                    if (GetTCParamVal(GetModelType, "CODE", ref val1, ResetSocket, true, ModbusRegister, NodeIdx) == false)
                    {
                        IsLock = true;
                    }
                    else
                    {
                        // With CODE 0, the MV parameters give true in "Manual control" and false
                        // otherwise; every other parameter gives true.
                        if (val1 == 0)
                        {
                            if ((SelParam == "MV1") || (SelParam == "MV2") || (SelParam == "MV3") || (SelParam == "MV1 66") || (SelParam == "MV2 67"))
                            {
                                if (Status == "Manual control")
                                { IsLock = true; }
                                else
                                { IsLock = false; }
                            }
                            else
                            {
                                IsLock = true;
                            }
                        }
                        else
                        {
                            // A failed PASS read gives false.
                            if (GetTCParamVal(GetModelType, "PASS", ref val2, ResetSocket, true, ModbusRegister, NodeIdx) == false)
                            {
                                IsLock = false;
                            }
                            else
                            {
                                // A PASS equal to CODE is tested first, so it takes precedence
                                // over the special CODE values 500, 1000 and 9999 and applies the
                                // same rule as CODE 0.
                                if (val1 == val2)
                                {
                                    if ((SelParam == "MV1") || (SelParam == "MV2") || (SelParam == "MV3") || (SelParam == "MV1 66") || (SelParam == "MV2 67"))
                                    {
                                        if (Status == "Manual control")
                                        { IsLock = true; }
                                        else
                                        { IsLock = false; }
                                    }
                                    else
                                    {
                                        IsLock = true;
                                    }
                                }
                                else if (val1 == 500)
                                {
                                    // With CODE 500 and a non-matching PASS, these
                                    // calibration-style parameters give false; the MV parameters
                                    // follow the manual-mode rule, and everything else gives true.
                                    if ((SelParam == "ADLO") || (SelParam == "ADHI") ||
                                        (SelParam == "RTDL") || (SelParam == "RTDH") ||
                                        (SelParam == "CJLO") || (SelParam == "CJHI") ||
                                        (SelParam == "V1L") || (SelParam == "V1G") ||
                                        (SelParam == "MA1L") || (SelParam == "MA1G") ||
                                        (SelParam == "V2L") || (SelParam == "V2G") ||
                                        (SelParam == "MA2L") || (SelParam == "MA2G"))
                                    {
                                        IsLock = false;
                                    }
                                    else
                                    {
                                        if ((SelParam == "MV1") || (SelParam == "MV2") || (SelParam == "MV3") || (SelParam == "MV1 66") || (SelParam == "MV2 67"))
                                        {
                                            if (Status == "Manual control")
                                            { IsLock = true; }
                                            else
                                            { IsLock = false; }
                                        }
                                        else
                                        {
                                            IsLock = true;
                                        }
                                    }
                                }
                                else if (val1 == 1000)
                                {
                                    // With CODE 1000 and a non-matching PASS, parameters in this
                                    // list give true and all others give false, except STEP and
                                    // TIMR, which depend on RUN.
                                    if ((SelParam == "SP1") || (SelParam == "SP2") || (SelParam == "SP3") ||
                                        (SelParam == "SP4") || (SelParam == "SP5") || (SelParam == "SP6") ||
                                        (SelParam == "SP7") || (SelParam == "DTMR") || (SelParam == "RUN") ||
                                        (SelParam == "STEP") || (SelParam == "TIMR") ||
                                        (SelParam == "SEL1") || (SelParam == "SEL2") ||
                                        (SelParam == "SEL3") || (SelParam == "SEL4") ||
                                        (SelParam == "SEL5") || (SelParam == "SEL6") ||
                                        (SelParam == "SEL7") || (SelParam == "SEL8"))
                                    {
                                        if ((SelParam == "STEP") || (SelParam == "TIMR"))
                                        {
                                            // STEP and TIMR give false only when RUN reads 4; if
                                            // the RUN read fails, IsLock keeps whatever value it
                                            // already held.
                                            if (GetTCParamVal(GetModelType, "RUN", ref val3, ResetSocket, true, ModbusRegister, NodeIdx) == true)
                                            {
                                                if (val3 == 4)
                                                {
                                                    IsLock = false;
                                                }
                                                else
                                                {
                                                    IsLock = true;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            IsLock = true;
                                        }
                                    }
                                    else
                                    {
                                        IsLock = false;
                                    }
                                }
                                else if (val1 == 9999)
                                {
                                    // With CODE 9999 and a non-matching PASS, only SP1 to SP7 give
                                    // true. Any other CODE with a non-matching PASS leaves IsLock
                                    // unchanged.
                                    if ((SelParam == "SP1") || (SelParam == "SP2") || (SelParam == "SP3") ||
                                        (SelParam == "SP4") || (SelParam == "SP5") || (SelParam == "SP6") ||
                                        (SelParam == "SP7"))
                                    {
                                        IsLock = true;
                                    }
                                    else
                                    {
                                        IsLock = false;
                                    }
                                }
                            }
                        }
                    }

                    break;
                case 37:
                case 38:
                    // Models 37 and 38: a failed CODE read or CODE 0 gives true; after that, a
                    // failed PASS read gives false.
                    if (GetTCParamVal(GetModelType, "CODE", ref val1, ResetSocket, true, ModbusRegister, NodeIdx) == false)
                    {
                        IsLock = true;
                    }
                    else
                    {
                        if (val1 == 0)
                        {
                            IsLock = true;
                        }
                        else
                        {
                            if (GetTCParamVal(GetModelType, "PASS", ref val2, ResetSocket, true, ModbusRegister, NodeIdx) == false)
                            {
                                IsLock = false;
                            }
                            else
                            {
                                // With CODE 1000 both branches give true, whatever PASS holds;
                                // otherwise a matching PASS gives true and a different PASS gives
                                // false.
                                if (val1 == 1000)
                                {
                                    if(val2 == 1000)
                                    {
                                        IsLock = true;
                                    }
                                    else
                                    {
                                        IsLock = true;
                                    }
                                }
                                else if (val1 == val2)
                                {
                                    IsLock = true;
                                }
                                else
                                {
                                    IsLock = false;
                                }
                            }
                        }
                    }
                    break;
                default:
                    // Model types without a rule give true.
                    IsLock = true;
                    break;
            }

            Global.m_UseLocalParameter = false;

            return IsLock;
        }

        /// <summary>
        /// Writes Value, or sValue for the text-formatted case, to parameter Param on the node at
        /// NodeIdx. It looks up the register, then encodes the value into WriteData for the model,
        /// then sends it over Modbus. It returns true only when the write succeeds, and false
        /// without any bus traffic when the parameter lookup fails.
        /// </summary>
        public bool SetTCParamVal(double Value, int GetModelType, string Param, bool ResetSocket, int ModbusRegister, int NodeIdx, string sValue)
        {
            int RegisterAddr = 0;
            int DecimalNum = 0;
            int FunctionCode = 16;
            int RegisterSize = 1;
            double ScaleLo = 0;
            double ScaleHi = 0;
            bool Status = false;
            ushort sVal = 0;
            ushort HiVal = 0;
            ushort LoVal = 0;
            uint dVal = 0;
            string[] strArray;

            // Model 125 looks the parameter up with a different set of GetTCParam flags from every
            // other model.
            if (GetModelType != 125)
            {
                if (GetTCParam(GetModelType, Param, ref RegisterAddr, ref DecimalNum, ref ScaleHi, ref ScaleLo, false, ResetSocket, false, ModbusRegister, NodeIdx) == false)
                {
                    return Status;
                }
            }
            else
            {
                if (GetTCParam(GetModelType, Param, ref RegisterAddr, ref DecimalNum, ref ScaleHi, ref ScaleLo, ResetSocket, true, true, ModbusRegister, NodeIdx) == false)
                {
                    return Status;
                }
            }

            // The shared client is re-initialised for this node's address before each write, so
            // the target node always comes from NodeIdx.
            Global.m_ModbusClient.InitialModbus(Global.m_BankNum, Global.m_NodeAddrList[NodeIdx],
                                            Global.m_Timeout, "Modbus_RS232", "");

            // Only the first two bytes, or four for the 32-bit case, are filled; RegisterSize
            // tells WriteModbus how many registers to send.
            byte[] WriteData = new byte[10];

            if ((GetModelType == 0) || (GetModelType == 1)
               || (GetModelType == 3) || (GetModelType == 4))
            {
                // On models 0, 1, 3 and 4, MV1 and MV2 are multiplied by 100 before the normal
                // scaling, so 12.5 becomes 1250.
                if (Param == "MV1" || Param == "MV2")
                {
                    Value = Value * 100.0;
                }

                // IN2 is written with Modbus function 6 (write single register) instead of the
                // default 16 (write multiple registers).
                if (Param == "IN2")
                {
                    FunctionCode = 6;
                }
            }

            if (GetModelType == 24)
            {
                if (Param == "ANL1" || Param == "ANH1"
                    || Param == "ANL2" || Param == "ANH2"
                    || Param == "ANL3" || Param == "ANH3")
                {                    
                    // On model 24, when byte 5 of the node's read buffer is 0, the ANL/ANH limits
                    // are converted with *9/5+32 before the write; for example, 100 becomes 212.
                    if (Global.m_ReadDataBufferList[NodeIdx][5] == 0)
                    {
                        Value = Value*9/5+32;
                    }             
                } 
            }

            if (GetModelType == 10 && Param == "ALTM")
            {
                // ALTM on model 10 packs two whole numbers into two bytes, split at the decimal
                // separator: "3.25" with "." gives bytes 3 and 25, and "7" gives 0 and 7. Each
                // part must fit in a byte, or Convert.ToByte throws.
                strArray = sValue.Split(Global.m_DecimalSeparator.ToCharArray());

                if (strArray.Length > 1)
                {
                    WriteData[0] = Convert.ToByte(strArray[0]);
                    WriteData[1] = Convert.ToByte(strArray[1]);
                }
                else
                {
                    WriteData[0] = 0;
                    WriteData[1] = Convert.ToByte(sValue);
                }
            }
            else if (GetModelType == 52 || GetModelType == 53)
            {
                // On models 52 and 53, even registers in 22–40 and 104–126 take a 32-bit value
                // across two registers, high word first and each word big-endian. For example,
                // 0x00012345 is sent as 00 01 23 45.
                if (((RegisterAddr >= 22 && RegisterAddr <= 40) || (RegisterAddr >= 104 && RegisterAddr <= 126))
                    && (RegisterAddr % 2 == 0))
                {
                    dVal = FloatToMbs(GetModelType, Value, DecimalNum, Global.m_16BRegister[ControllerTab.SelectedIndex]);
                    HiVal = HIWORD(dVal);
                    LoVal = LOWORD(dVal);
                    WriteData[0] = HIBYTE(HiVal);
                    WriteData[1] = LOBYTE(HiVal);
                    WriteData[2] = HIBYTE(LoVal);
                    WriteData[3] = LOBYTE(LoVal);
                    RegisterSize = 2;
                }
                else
                {
                    // For these cut-off parameters, -1 is cast directly instead of being offset
                    // and scaled.
                    if ((Param == "LCUT" || Param == "LCUT1" || Param == "LCUT2" || Param == "SB") && Value == -1)
                    {
                        sVal = (ushort)Value;
                    }
                    else
                    {
                        sVal = FloatToMbs(GetModelType, ScaleLo, Value, DecimalNum, ModbusRegister);
                    }

                    WriteData[0] = HIBYTE(sVal);
                    WriteData[1] = LOBYTE(sVal);
                }
            }
            else
            {
                // Every other case sends one 16-bit register, with the high byte first.
                sVal = FloatToMbs(GetModelType, ScaleLo, Value, DecimalNum, ModbusRegister);
                WriteData[0] = HIBYTE(sVal);
                WriteData[1] = LOBYTE(sVal);
            }

            // Status stays false unless the client reports a successful write.
            if (Global.m_ModbusClient.WriteModbus(FunctionCode, RegisterAddr, RegisterSize, ref WriteData) == true)
            {
                Status = true;
            }

            return Status;
        }

        /// <summary>
        /// Produces the 32-bit register value by multiplying Value by the VR18Dec_Table entry for
        /// Dec and truncating the result to uint.
        /// </summary>
        private uint FloatToMbs(int GetModelType, double Value, int Dec, int ModbusRegister)
        {
            uint sVal = 0;

            sVal = (uint)(Value*Global.VR18Dec_Table[Dec]);

            return sVal;
        }

        /// <summary>
        /// Produces the 16-bit register value: the value is multiplied by the VR18Dec_Table entry
        /// for Dec, with ScaleLo subtracted first for the models and register modes chosen below.
        /// </summary>
        private ushort FloatToMbs(int GetModelType, double ScaleLo, double Value, int Dec, int ModbusRegister)
        {
            double sVal = 0;

            if ((GetModelType == 22) ||
                (GetModelType == 23) ||
                (GetModelType == 42) ||
                (GetModelType == 44) ||
                (GetModelType == 62) ||
                (GetModelType == 72) ||
                (GetModelType == 73) ||
                (GetModelType == 82) ||
                (GetModelType == 83) ||
                (GetModelType == 84) ||
                (GetModelType == 85))
            {
                // Models 22 and 23 skip the ScaleLo offset only when ModbusRegister is 4; the
                // other models in this group skip it only when ModbusRegister is 2.
                if ((GetModelType == 22) ||
                    (GetModelType == 23))
                {
                    if (ModbusRegister == 4)
                    {
                        sVal = Value * Global.VR18Dec_Table[Dec];
                    }
                    else
                    {
                        sVal = (Value - ScaleLo) * Global.VR18Dec_Table[Dec];
                    }
                }
                else
                {
                    if (ModbusRegister == 2)
                    {
                        sVal = Value * Global.VR18Dec_Table[Dec];
                    }
                    else
                    {
                        sVal = (Value - ScaleLo) * Global.VR18Dec_Table[Dec];
                    }
                }
            }
            else if (GetModelType == 10)
            {
                sVal = Value * Global.VR18Dec_Table[Dec];
            }
            else if (GetModelType == 67)
            {
                sVal = Value * Global.VR18Dec_Table[Dec];
            }
            else if (GetModelType == 52 || GetModelType == 53)
            {
                sVal = Value * Global.VR18Dec_Table[Dec];
            }
            else
            {
                // Models outside the listed ones are offset from ScaleLo. For example, with
                // ScaleLo -50 and Value 20, 70 is multiplied by the table entry.
                sVal = (Value - ScaleLo) * Global.VR18Dec_Table[Dec];
            }

            //fixed float error (it is ok on vs2010, but error on vs2015)
            //cint(0.2*100) = 19.999999999999996 --> 20 in vs2010
            //                                  --> 19 in vs2015

            if (sVal.ToString("f3").IndexOf(Global.m_DecimalSeparator) > 0)
            {
                // Formatting with "f0" and parsing the text back rounds to the nearest whole
                // number, so the cast below does not drop a fraction that is just under an
                // integer.
                sVal = Convert.ToDouble(sVal.ToString("f0"));
            }

            // The cast keeps only the whole part, so the register gets the rounded integer.
            return (ushort)sVal;
        }

        /// <summary>
        /// Reads item ItemName from section SectionName of ControllerTable.ini in the current
        /// directory, returning "" when it is not found or when either name is empty.
        /// </summary>
        private string GetControllerTable(string SectionName, string ItemName)
        {
            string strValue = "";
            string l_strFilename = "";
            string l_strLinkSection = "";

            l_strFilename = System.Environment.CurrentDirectory + "\\ControllerTable.ini";

            if (SectionName != "" && ItemName != "")
            {
                strValue = Global.IniFileControl.ContentReader(SectionName, ItemName, "", l_strFilename);

                if (strValue == "")
                {
                    // If the section lacks the item, a key named after the section itself can name
                    // a linked section, and the item is then read from there. Only one level of
                    // link is followed.
                    l_strLinkSection = Global.IniFileControl.ContentReader(SectionName, SectionName, "", l_strFilename);

                    if (l_strLinkSection != "")
                    {
                        strValue = Global.IniFileControl.ContentReader(l_strLinkSection, ItemName, "", l_strFilename);
                    }
                }
            }

            return strValue;
        }

        /// <summary>
        /// Uses the same lookup as GetControllerTable but returns the name of the section that
        /// holds the item: SectionName for a direct hit, the linked section for a hit through the
        /// link, and "" otherwise.
        /// </summary>
        private string GetTableSection(string SectionName, string ItemName)
        {
            string strSection = "";
            string l_strLinkSection = "";
            string l_strFilename = "";

            l_strFilename = System.Environment.CurrentDirectory + "\\ControllerTable.ini";

            if (SectionName != "" && ItemName != "")
            {
                strSection = Global.IniFileControl.ContentReader(SectionName, ItemName, "", l_strFilename);

                if (strSection == "")
                {
                    l_strLinkSection = Global.IniFileControl.ContentReader(SectionName, SectionName, "", l_strFilename);

                    if (l_strLinkSection != "")
                    {
                        strSection = Global.IniFileControl.ContentReader(l_strLinkSection, ItemName, "", l_strFilename);

                        if (strSection != "")
                        {
                            // The item was found only through the link, so the linked section's
                            // name is returned instead of the item's value.
                            strSection = l_strLinkSection;
                        }
                    }
                }
                else
                {
                    // A direct hit returns the section passed in, not the item's value.
                    strSection = SectionName;
                }
            }

            return strSection;
        }

        /// <summary>
        /// Joins two bytes into a word with high in the upper byte: low 0x34 and high 0x12 give
        /// 0x1234.
        /// </summary>
        public uint MakeWord(byte low, byte high)
        {
            return (uint)((high) << 8 | (low));
        }

        /// <summary>
        /// Keeps the lower 16 bits: 0x12345678 gives 0x5678.
        /// </summary>
        public UInt16 LOWORD(UInt32 value)
        {
            return ((UInt16)((value) & 0xffff));
        }
        /// <summary>
        /// Keeps the upper 16 bits: 0x12345678 gives 0x1234.
        /// </summary>
        public UInt16 HIWORD(UInt32 value)
        {
            return ((UInt16)((value) >> 16));
        }

        /// <summary>
        /// Keeps the lower 8 bits: 0x1234 gives 0x34.
        /// </summary>
        public byte LOBYTE(UInt16 value)
        {
            return ((byte)((value) & 0xff));
        }

        /// <summary>
        /// Keeps the upper 8 bits: 0x1234 gives 0x12.
        /// </summary>
        public byte HIBYTE(UInt16 value)
        {
            return ((byte)((value) >> 8));
        }

        /// <summary>
        /// Adds a tab for the node, with a header made of the address prefix, the node address and
        /// a bracketed label. The same header text is appended to Global.m_TabItemList, so that
        /// list stays in the same order as ControllerTab.Items.
        /// </summary>
        private void CreateControllerTab(int NodeIdx)
        {
            TabItem l_tabItem = new TabItem();
            l_tabItem.Width = 150;
            l_tabItem.Height = 30;

            if (Global.m_ModelNameList[NodeIdx] == "L41")
            {
                // For L41 nodes, the whole-number part of the program code, taken before the
                // decimal separator, is compared with 36; that part must parse as an integer or
                // Convert.ToInt32 throws.
                if (Convert.ToInt32(Global.m_ProgCodeList[NodeIdx].ToString().Split(Global.m_DecimalSeparator.ToCharArray())[0]) == 36)
                {
                    l_tabItem.Header = Properties.Resources.Addr_ + Global.m_NodeAddrList[NodeIdx].ToString() + "[HLM]";
                    Global.m_TabItemList.Add(Properties.Resources.Addr_ + Global.m_NodeAddrList[NodeIdx].ToString() + "[HLM]");
                }
                else
                {
                    string l_strPath = System.Environment.CurrentDirectory + "\\Product.ini";
                    // The label comes from the ControllerList section of Product.ini, and the
                    // model name itself is used when no entry exists.
                    string l_value = Global.IniFileControl.ContentReader("ControllerList", Global.m_ModelNameList[NodeIdx], Global.m_ModelNameList[NodeIdx], l_strPath);
                    l_tabItem.Header = Properties.Resources.Addr_ + Global.m_NodeAddrList[NodeIdx].ToString() + "[" + l_value + "]";
                    Global.m_TabItemList.Add(Properties.Resources.Addr_ + Global.m_NodeAddrList[NodeIdx].ToString() + "[" + l_value + "]");
                }
            }
            else
            {
                string l_strPath = System.Environment.CurrentDirectory + "\\Product.ini";
                string l_value = Global.IniFileControl.ContentReader("ControllerList", Global.m_ModelNameList[NodeIdx], Global.m_ModelNameList[NodeIdx], l_strPath);
                l_tabItem.Header = Properties.Resources.Addr_ + Global.m_NodeAddrList[NodeIdx].ToString() + "[" + l_value + "]";
                Global.m_TabItemList.Add(Properties.Resources.Addr_ + Global.m_NodeAddrList[NodeIdx].ToString() + "[" + l_value + "]");
            }

            ControllerTab.Items.Add(l_tabItem);
        }

        /// <summary>
        /// Fills the grids for the node, then selects its tab and records it as current. Any
        /// pending edit state from the previously shown node is discarded last.
        /// </summary>
        private void CreateTableContent(int NodeIdx)
        {
            BindControllerData(NodeIdx);

            ControllerTab.SelectedIndex = NodeIdx;
            Global.m_CurrentIdx = NodeIdx;

            ClearOldData();
        }

        /// <summary>
        /// Resets the remembered edit row and the user-edited flag, so no earlier edit is carried
        /// over to newly bound data.
        /// </summary>
        private void ClearOldData()
        {
            m_OldData.IsEnable = false;
            m_OldData.Items = null;
            m_OldData.ParamName = null;
            m_OldData.RegAddr = 0;
            m_OldData.DataType = 0;
            m_OldData.DataValue = null;
            m_OldData.ParameterListIdx = 0;
            Global.m_UserEdited = false;
        }

        /// <summary>
        /// Builds the parameter rows for the node from its table section and spreads them over the
        /// DataGrids in dgList, at most Global.m_MaxRowCount rows per grid. Grids that receive rows
        /// are shown and the rest are hidden.
        /// </summary>
        public void BindControllerData(int NodeIdx)
        {
            // The model's parameters live in the section that holds its "SupportVer" item, which
            // may be a linked section.
            string l_SectionName = GetTableSection(Global.m_ModelNameList[NodeIdx], "SupportVer");
            List<string> l_Keys = Global.IniFileControl.GetKeys(System.Environment.CurrentDirectory + "\\ControllerTable.ini", l_SectionName, "Parameter");
            ObservableCollection<Global.ControllerData> l_collection = null;
            // The first four keys are not parameters, so the key at index i matches
            // Global.m_ParameterContentList[i - 4].
            int i = 4;
            int l_count = 0;
            int gridCount = 0;
            bool isEnable = false;

            // The program code is the text after the last decimal separator of the PROG value:
            // with "." as separator, "12.16" gives "16". This runs outside the try block, so a
            // missing PROG key or value throws to the caller.
            string l_progCode = Global.m_ParameterContentList[l_Keys.IndexOf("PROG") - 4].Substring(Global.m_ParameterContentList[l_Keys.IndexOf("PROG") - 4].LastIndexOf(Global.m_DecimalSeparator) + 1, Global.m_ParameterContentList[l_Keys.IndexOf("PROG") - 4].Length - Global.m_ParameterContentList[l_Keys.IndexOf("PROG") - 4].LastIndexOf(Global.m_DecimalSeparator) - 1);

            try
            {
                while (i < l_Keys.Count)
                {
                    // A new collection and grid are started each time the row count wraps to 0.
                    if (l_count == 0)
                    {
                        l_collection = new ObservableCollection<Global.ControllerData>();
                        gridCount++;
                    }

                    isEnable = false;

                    string l_sTempCellContent = Global.IniFileControl.ContentReader(l_SectionName, l_Keys[i],
                            "", System.Environment.CurrentDirectory + "\\ControllerTable.ini");

                    string[] l_CellContent = l_sTempCellContent.Split(';');

                    string[] l_Key = l_Keys[i].Split(' ');

                    // Parameters that CheckParameterExist rejects are skipped. If the skipped key
                    // would have opened a new grid, the grid count is undone so the next shown key
                    // opens it instead.
                    if (CheckParameterExist(Global.m_ModelNameList[NodeIdx], l_Key[0], l_progCode) == false)
                    {
                        if (l_count == 0)
                        {
                            gridCount--;
                        }
                        i++;
                        continue;
                    }

                    // MV rows can be edited only while the node is in "Manual control"; this flag
                    // is used only for entries marked R or X.
                    if ((l_Key[0] == "MV1") || (l_Key[0] == "MV2") || (l_Key[0] == "MV3") || (l_Key[0] == "MV1 66") || (l_Key[0] == "MV2 67"))
                    {
                        if (Global.m_ControllerStatus[NodeIdx] == "Manual control")
                        {
                            isEnable = true;
                        }
                    }

                    // A "*" in field 4 marks a value shown as text in a CheckData row, rather than
                    // chosen from a list.
                    if (l_CellContent[4].IndexOf("*") != -1)
                    {
                        // Field 5 without R or X makes the row editable; with R or X, editing
                        // depends on the manual-mode flag above.
                        if (l_CellContent[5].IndexOf("R") == -1
                            && l_CellContent[5].IndexOf("X") == -1)
                        {
                            // On PCM nodes with program code "16", MEO2 and A1DL to A3DL are shown
                            // but cannot be edited.
                            if (Global.m_ModelNameList[NodeIdx] == "PCM" && l_progCode == "16")
                            {
                                if (l_Key[0] == "MEO2" || l_Key[0] == "A1DL" || l_Key[0] == "A2DL" || l_Key[0] == "A3DL")
                                {
                                    l_collection.Add(new Global.ControllerData()
                                    {
                                        RegAddr = Convert.ToInt32(l_CellContent[0]),
                                        ParamName = l_Key[0],
                                        DataType = (int)Global.ItemDataType.CheckData,
                                        DataValue = Global.m_ParameterContentList[(i - 4)],
                                        IsEnable = false,
                                        ParameterListIdx = (i - 4)
                                    });
                                }
                                else
                                {
                                    l_collection.Add(new Global.ControllerData()
                                    {
                                        RegAddr = Convert.ToInt32(l_CellContent[0]),
                                        ParamName = l_Key[0],
                                        DataType = (int)Global.ItemDataType.CheckData,
                                        DataValue = Global.m_ParameterContentList[(i - 4)],
                                        IsEnable = true,
                                        ParameterListIdx = (i - 4)
                                    }); 
                                }                              
                            }
                            else
                            {
                                l_collection.Add(new Global.ControllerData()
                                {
                                    RegAddr = Convert.ToInt32(l_CellContent[0]),
                                    ParamName = l_Key[0],
                                    DataType = (int)Global.ItemDataType.CheckData,
                                    DataValue = Global.m_ParameterContentList[(i - 4)],
                                    IsEnable = true,
                                    ParameterListIdx = (i - 4)
                                });
                            }                            
                        }
                        else
                        {
                            l_collection.Add(new Global.ControllerData()
                            {
                                RegAddr = Convert.ToInt32(l_CellContent[0]),
                                ParamName = l_Key[0],
                                DataType = (int)Global.ItemDataType.CheckData,
                                DataValue = Global.m_ParameterContentList[(i - 4)],
                                IsEnable = isEnable,
                                ParameterListIdx = (i - 4)
                            });
                        }
                    }
                    else
                    {
                        // For list rows, field 3 names the section whose item keys become the
                        // choices, and CheckContent then narrows them for this model and program
                        // code.
                        List<string> l_items = Global.IniFileControl.GetKeys(System.Environment.CurrentDirectory + "\\ControllerTable.ini", l_CellContent[3], "Item");
                        CheckContent(Global.m_ModelNameList[NodeIdx], l_Key[0], l_progCode, ref l_items, l_Keys);
                        string l_value = "";

                        // The stored raw value is mapped to an index into the choices; -1 means no
                        // choice matches it.
                        int l_itemIdx = VarToComboBox(l_Keys[i], NodeIdx, Convert.ToInt32(Global.m_ParameterContentList[(i - 4)]), 
                                                                l_Keys, l_items);

                        if (l_itemIdx < l_items.Count)
                        {
                            if (l_itemIdx == -1)
                            {
                                l_value = l_items[0];

                                if (Global.m_ModelNameList[NodeIdx] == "IA10"
                                    && l_Keys[i] == "DSP1")
                                {
                                    // An unmatched value falls back to the first choice and is
                                    // forced to 0 (1 for DSP1 on IA10) in both the content list
                                    // and the low byte of the register in the read buffer. For
                                    // example, register 10 writes buffer index 21.
                                    Global.m_ParameterContentList[(i - 4)] = "1";
                                    //Force the read buffer to 1.
                                    Global.m_ReadDataBufferList[NodeIdx][Convert.ToInt32 (l_CellContent[0]) * 2 + 1] = 1;
                                }
                                else
                                {
                                    Global.m_ParameterContentList[(i - 4)] = "0";
                                    //Force the read buffer to 0.
                                    Global.m_ReadDataBufferList[NodeIdx][Convert.ToInt32(l_CellContent[0]) * 2 + 1] = 0;
                                }
                            }
                            else
                            {
                                l_value = l_items[l_itemIdx];
                            }
                        }
                        else
                        {
                            // An index past the end of the list also shows the first choice, but
                            // the stored value is left as it is.
                            l_value = l_items[0];
                        }

                        // The same R/X rule as for text rows decides whether the list row is
                        // editable.
                        if (l_CellContent[5].IndexOf("R") == -1
                            && l_CellContent[5].IndexOf("X") == -1)
                        {
                            l_collection.Add(new Global.ControllerData()
                            {
                                RegAddr = Convert.ToInt32(l_CellContent[0]),
                                ParamName = l_Key[0],
                                DataType = (int)Global.ItemDataType.ComboData,
                                DataValue = l_value,
                                Items = l_items.ToArray(),
                                IsEnable = true,
                                ParameterListIdx = (i - 4)
                            });
                        }
                        else
                        {
                            l_collection.Add(new Global.ControllerData()
                            {
                                RegAddr = Convert.ToInt32(l_CellContent[0]),
                                ParamName = l_Key[0],
                                DataType = (int)Global.ItemDataType.ComboData,
                                DataValue = l_value,
                                Items = l_items.ToArray(),
                                IsEnable = isEnable,
                                ParameterListIdx = (i - 4)
                            });
                        }
                    }
                    l_count++;

                    // A grid is bound when it reaches the row limit or when the last key has been
                    // processed. With a limit of 10 and 23 shown rows, the grids get 10, 10 and 3
                    // rows.
                    if (l_count >= Global.m_MaxRowCount || i == (l_Keys.Count - 1))
                    {
                        l_count = 0;
                        dgList[gridCount - 1].ItemsSource = l_collection;
                    }
                    i++;
                }

                // Binds the last partly filled grid when the final key was skipped and the in-loop
                // flush therefore did not run.
                if (l_count > 0)
                {
                    dgList[gridCount - 1].ItemsSource = l_collection;
                }
            }
            catch (Exception ex)
            {
                // A failure part-way through shows the message, but the grids bound so far stay,
                // and the visibility pass below still runs.
                MessageBox.Show(ex.Message, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Grids up to gridCount are shown and the rest hidden; dgList must hold at least as
            // many grids as were filled, because gridCount - 1 indexes it above.
            for (int k = 0; k < dgList.Count; k++)
            {
                if (k < gridCount)
                {
                    dgList[k].Visibility = Visibility.Visible;
                }
                else
                {
                    dgList[k].Visibility = Visibility.Hidden;
                }
            }
        }
    }
}
