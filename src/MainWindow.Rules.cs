/*
 * Checks a value the user enters for one controller parameter before it is accepted, and works out
 * the range that value must fall in. ParamRuleCheck first applies model- and parameter-specific
 * refusals, each of which shows an error box and returns false. For Type "0" entries it then calls
 * ExtractParamRanges to build low and high bounds as strings, and CheckValueRule to turn a bound
 * violation into message text. ExtractParamRanges reads the parameter's range spec from the
 * controller table and fills the bounds from literals, from other parameters read with
 * GetTCParamVal or GetTCParamValStr, or from input-type tables, then adjusts them for temperature
 * unit and decimal places. Global.m_UseLocalParameter is switched on around parameter reads in
 * these methods and cleared again afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BC_Set
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Returns true when the entry may be accepted and false when it is refused. Every false
        /// return is preceded by an error box, shown either here or inside Is_Number, so callers
        /// need not report the refusal again. Checks run in order and the first refusal wins.
        /// Entries whose Type is not "0" return true once the model rules have passed. A Type "0"
        /// entry whose range cannot be extracted is also accepted, because CheckRule then stays
        /// empty.
        /// </summary>
        public bool ParamRuleCheck(int GetModelType, int NodeIdx, int ModbusRegister, string ParamName, string DataValue, string DataType, bool ResetSocket)
        {
            string Param, Value, Type;
            string RngHi, RngLo, CheckRule;
            // GetInptType is reused as the target for the INPT, INPT1 and OFS2 reads. GetShift
            // holds the partner limit in the model 53 pair checks.
            double GetContent, GetShift, GetInptType;
            int RangeIdx;

            // These are local copies, so reassigning Value below does not change DataValue. The
            // DP/RESO and DISP rules parse DataValue directly, not Value.
            Param = ParamName;
            Value = DataValue;
            Type = DataType;
            RngHi = "";
            RngLo = "";
            CheckRule = "";
            GetContent = 0;
            GetShift = 0;
            GetInptType = 0;
            RangeIdx = 0;
            if ((Param == "O1FT") || (Param == "O2FT"))
            {
                // The text BPLS under Type "0" is accepted at once, skipping every later rule and
                // the numeric range check it would otherwise fail.
                if ((Type == "0") && (Value == "BPLS"))
                {
                    Value = "-0.1";
                    return true;
                }
                else if ((Type == "1") && (Is_Number(ParamName, Value)))
                {
                    // The entry is scaled by ten and its parity picks one of the first two Item
                    // keys in the parameter's section of ControllerTable.ini. For example, "0.3"
                    // gives 3 and index 1, while "-0.2" gives -2, made positive, and index 0. If
                    // Is_Number fails, its box has already been shown and this block is skipped.
                    if (Value != "")
                        GetContent = Convert.ToDouble(Value) * 10;
                    if (GetContent < 0)
                        RangeIdx = (-1 * (int)GetContent) % 2;
                    else
                        RangeIdx = (int)GetContent % 2;
                    // The looked-up key replaces Value. Since Type is "1" here, the Type "0" range
                    // check at the end does not run on it.
                    Value = Global.IniFileControl.GetKeys(Environment.CurrentDirectory + @"\ControllerTable.ini", Param, "Item")[RangeIdx];
                }
            }
            // For DP and RESO on the listed model groups, a DataValue above 1 is refused when the
            // controller's current INPT value is below the group's threshold: 15, 11 or 13.
            if ((Param == "DP") || (Param == "RESO"))
            {
                if ((GetModelType == 22) || (GetModelType == 23) || (GetModelType == 24) || 
                    (GetModelType == 26) || (GetModelType == 42) || (GetModelType == 44) || 
                    (GetModelType == 45) || (GetModelType == 62) || (GetModelType == 64) || 
                    (GetModelType == 72) || (GetModelType == 73) || (GetModelType == 82) || 
                    (GetModelType == 83) || (GetModelType == 84) || (GetModelType == 85))
                {
                    // GetTCParamVal writes the current INPT value into GetInptType through its ref
                    // argument. The read happens only when the model is in this group.
                    GetTCParamVal(GetModelType, "INPT", ref GetInptType, true, true, ModbusRegister, NodeIdx);
                    // DataValue must be an integer string here, because Convert.ToInt32 throws on
                    // anything else. For example, "2" with INPT 14 is refused, while INPT 15 lets
                    // it pass.
                    if ((Convert.ToInt32(DataValue) > 1) && (GetInptType < 15))
                    {
                        // The resource text is split on '^' around the parameter name, so it must
                        // contain at least one '^' for Data[1] to exist.
                        string[] Data = BC_Set.Properties.Resources.TheContentOf___.Split('^');
                        MessageBox.Show(Data[0] + Param + Data[1], BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }
                }
                else if ((GetModelType == 11) || (GetModelType == 12) || (GetModelType == 13) ||
                    (GetModelType == 52) || (GetModelType == 33) || (GetModelType == 34))
                {
                    // Same rule for the second model group with threshold 11: DataValue 2 with
                    // INPT 10 is refused.
                    GetTCParamVal(GetModelType, "INPT", ref GetInptType, true, true, ModbusRegister, NodeIdx);
                    if ((Convert.ToInt32(DataValue) > 1) && (GetInptType < 11))
                    {
                        string[] Data = BC_Set.Properties.Resources.TheContentOf___.Split('^');
                        MessageBox.Show(Data[0] + Param + Data[1], BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }
                }
                else if ((GetModelType == 2) || (GetModelType == 5) || (GetModelType == 36) || (GetModelType == 37) || (GetModelType == 38))
                {
                    // Same rule for the third model group with threshold 13.
                    GetTCParamVal(GetModelType, "INPT", ref GetInptType, true, true, ModbusRegister, NodeIdx);
                    if ((Convert.ToInt32(DataValue) > 1) && (GetInptType < 13))
                    {
                        string[] Data = BC_Set.Properties.Resources.TheContentOf___.Split('^');
                        MessageBox.Show(Data[0] + Param + Data[1], BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }
                }
            }
            // LCUT entered as the text OFF is accepted directly, before the numeric check that
            // would reject a non-number.
            if ((Param == "LCUT") && (Type == "0") && (Value == "OFF"))
            {
                Value = "-0.1";
                return true;
            }
            // Model 24 only: a DISP value of 2 requires OFS2 to read exactly 1. The OFS2 value
            // lands in GetInptType.
            if ((GetModelType == 24) && ((Param == "DISP")))
            {
                GetTCParamVal(GetModelType, "OFS2", ref GetInptType, true, true, ModbusRegister, NodeIdx);
                if ((Convert.ToInt32(DataValue) == 2) && (GetInptType != 1))
                {
                    string[] Data = BC_Set.Properties.Resources.TheContentOf___.Split('^');
                    MessageBox.Show(Data[0] + Param + Data[1], BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
            }
            if ((GetModelType == 6) || (GetModelType == 11) || (GetModelType == 12) || (GetModelType == 13))
            {
                // The node's program code is split at the decimal separator so that ProgCode[1]
                // holds the fractional part compared below.
                string[] ProgCode = Global.m_ProgCodeList[NodeIdx].ToString().Split(Global.m_DecimalSeparator.ToCharArray());
                if (ProgCode.Length > 1 && ProgCode[1].Length == 1) ProgCode[1] += "0"; // firmware version in hundredths, as GetControllerModel reads it
                if (Param == "OUT2")
                {
                    // For OUT2, the choices D.H.HO, D.L.HO, P.H.HO and P.L.HO are refused when the
                    // padded fraction is below 30 or exactly 52. For example, code "2.5" pads to
                    // "50" and passes, while "2.52" is refused.
                    if ((Convert.ToInt32(ProgCode[1]) < 30) || (Convert.ToInt32(ProgCode[1]) == 52))
                        if ((Value == "D.H.HO") || (Value == "D.L.HO") ||
                            (Value == "P.H.HO") || (Value == "P.L.HO"))
                        {
                            // The update message names the model using text read from the
                            // ControllerList section of Product.ini, looked up with the node's
                            // model name.
                            string[] Data = BC_Set.Properties.Resources.PleaseUpdate___.Split('^');
                            string MyPath = Environment.CurrentDirectory + "\\" + "Product.ini";
                            string ModelName = Global.IniFileControl.ContentReader("ControllerList"
                                , Global.m_ModelNameList[NodeIdx], Global.m_ModelNameList[NodeIdx], MyPath);
                            MessageBox.Show(Data[0] + ModelName + Data[1], BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                            return false;
                        }
                }
            }

            // DP1 on models 52 and 53 follows the DP rule but reads INPT1: a DataValue above 1
            // with INPT1 below 15 is refused.
            if ((Param == "DP1"))
            {
                if ((GetModelType == 52) || (GetModelType == 53))
                {
                    GetTCParamVal(GetModelType, "INPT1", ref GetInptType, true, true, ModbusRegister, NodeIdx);
                    if ((Convert.ToInt32(DataValue) > 1) && (GetInptType < 15))
                    {
                        string[] Data = BC_Set.Properties.Resources.TheContentOf___.Split('^');
                        MessageBox.Show(Data[0] + Param + Data[1], BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }
                }
            }
            else if ((GetModelType == 53) && float.TryParse(Value, out _) && ((Param == "IN1LO") || (Param == "IN1HI") || (Param == "IN2LO") || (Param == "IN2HI") || (Param == "ANL1") || (Param == "ANH1") || (Param == "ANL2") || (Param == "ANH2") || (Param == "ANL3") || (Param == "ANH3")))
            {
                // Model 53 limit pairs (IN1LO/IN1HI, IN2LO/IN2HI, ANL1/ANH1, ANL2/ANH2, ANL3/ANH3)
                // refuse a numeric entry equal to the other end's current value, so this check
                // stops a pair from being set to a zero span.
                if (Param == "IN1LO")
                {
                    // Global.m_UseLocalParameter is true only for this partner read and is cleared
                    // right after. Other GetTCParamVal calls in this method run with whatever
                    // value it already has.
                    Global.m_UseLocalParameter = true;
                    GetTCParamVal(GetModelType, "IN1HI", ref GetShift, true, true, ModbusRegister, NodeIdx);
                    Global.m_UseLocalParameter = false;
                    // Exact double equality is used: 10 against a stored 10.0 is refused, while
                    // 10.1 is not.
                    if (Convert.ToDouble(Value) == GetShift)
                    {
                        string[] Data = BC_Set.Properties.Resources.TheContentOf___.Split('^');
                        MessageBox.Show(Data[0] + Param + Data[1], BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }
                }
                else if (Param == "IN1HI")
                {
                    Global.m_UseLocalParameter = true;
                    // Mirror of the IN1LO rule with the roles swapped.
                    GetTCParamVal(GetModelType, "IN1LO", ref GetShift, true, true, ModbusRegister, NodeIdx);
                    Global.m_UseLocalParameter = false;
                    if (Convert.ToDouble(Value) == GetShift)
                    {
                        string[] Data = BC_Set.Properties.Resources.TheContentOf___.Split('^');
                        MessageBox.Show(Data[0] + Param + Data[1], BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }
                }
                else if (Param == "IN2LO")
                {
                    Global.m_UseLocalParameter = true;
                    // The second input pair follows the same pattern as the first.
                    GetTCParamVal(GetModelType, "IN2HI", ref GetShift, true, true, ModbusRegister, NodeIdx);
                    Global.m_UseLocalParameter = false;
                    if (Convert.ToDouble(Value) == GetShift)
                    {
                        string[] Data = BC_Set.Properties.Resources.TheContentOf___.Split('^');
                        MessageBox.Show(Data[0] + Param + Data[1], BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }
                }
                else if (Param == "IN2HI")
                {
                    Global.m_UseLocalParameter = true;
                    GetTCParamVal(GetModelType, "IN2LO", ref GetShift, true, true, ModbusRegister, NodeIdx);
                    Global.m_UseLocalParameter = false;
                    if (Convert.ToDouble(Value) == GetShift)
                    {
                        string[] Data = BC_Set.Properties.Resources.TheContentOf___.Split('^');
                        MessageBox.Show(Data[0] + Param + Data[1], BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }
                }
                else if (Param == "ANL1")
                {
                    Global.m_UseLocalParameter = true;
                    // The ANL/ANH pairs use the same equality test, one pair per index.
                    GetTCParamVal(GetModelType, "ANH1", ref GetShift, true, true, ModbusRegister, NodeIdx);
                    Global.m_UseLocalParameter = false;
                    if (Convert.ToDouble(Value) == GetShift)
                    {
                        string[] Data = BC_Set.Properties.Resources.TheContentOf___.Split('^');
                        MessageBox.Show(Data[0] + Param + Data[1], BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }
                }
                else if (Param == "ANH1")
                {
                    Global.m_UseLocalParameter = true;
                    GetTCParamVal(GetModelType, "ANL1", ref GetShift, true, true, ModbusRegister, NodeIdx);
                    Global.m_UseLocalParameter = false;
                    if (Convert.ToDouble(Value) == GetShift)
                    {
                        string[] Data = BC_Set.Properties.Resources.TheContentOf___.Split('^');
                        MessageBox.Show(Data[0] + Param + Data[1], BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }
                }
                else if (Param == "ANL2")
                {
                    Global.m_UseLocalParameter = true;
                    GetTCParamVal(GetModelType, "ANH2", ref GetShift, true, true, ModbusRegister, NodeIdx);
                    Global.m_UseLocalParameter = false;
                    if (Convert.ToDouble(Value) == GetShift)
                    {
                        string[] Data = BC_Set.Properties.Resources.TheContentOf___.Split('^');
                        MessageBox.Show(Data[0] + Param + Data[1], BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }
                }
                else if (Param == "ANH2")
                {
                    Global.m_UseLocalParameter = true;
                    GetTCParamVal(GetModelType, "ANL2", ref GetShift, true, true, ModbusRegister, NodeIdx);
                    Global.m_UseLocalParameter = false;
                    if (Convert.ToDouble(Value) == GetShift)
                    {
                        string[] Data = BC_Set.Properties.Resources.TheContentOf___.Split('^');
                        MessageBox.Show(Data[0] + Param + Data[1], BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }
                }
                else if (Param == "ANL3")
                {
                    Global.m_UseLocalParameter = true;
                    GetTCParamVal(GetModelType, "ANH3", ref GetShift, true, true, ModbusRegister, NodeIdx);
                    Global.m_UseLocalParameter = false;
                    if (Convert.ToDouble(Value) == GetShift)
                    {
                        string[] Data = BC_Set.Properties.Resources.TheContentOf___.Split('^');
                        MessageBox.Show(Data[0] + Param + Data[1], BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }
                }
                else if (Param == "ANH3")
                {
                    Global.m_UseLocalParameter = true;
                    GetTCParamVal(GetModelType, "ANL3", ref GetShift, true, true, ModbusRegister, NodeIdx);
                    Global.m_UseLocalParameter = false;
                    if (Convert.ToDouble(Value) == GetShift)
                    {
                        string[] Data = BC_Set.Properties.Resources.TheContentOf___.Split('^');
                        MessageBox.Show(Data[0] + Param + Data[1], BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }
                }
            }
            // Only Type "0" entries reach the numeric range test. Is_Number shows its own box on
            // failure, which is why the else branch returns without one.
            if (Type == "0")
            {
                if (Is_Number(ParamName, Value))
                {
                    // If ExtractParamRanges returns false, CheckRule stays empty and the entry is
                    // accepted without a range test.
                    if (ExtractParamRanges(GetModelType, Param, ref RngHi, ref RngLo, ResetSocket, ModbusRegister, NodeIdx))
                    {
                        CheckRule = CheckValueRule(GetModelType, Param, Value, RngHi, RngLo);
                    }
                }
                else
                {
                    return false;
                }
                // An empty rule result means the entry fits its range. Any text is the message to
                // show before refusing.
                if (CheckRule == "")
                {
                    return true;
                }
                else if (CheckRule != "")
                {
                    MessageBox.Show(CheckRule, BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                return false;
            }
            return true;
        }
        string CheckValueRule(int GetModelType, string Param, string ParamVal, string RngHi, string RngLo)
        {
            string ExceptionMessage = "";
            string Para = "";

            string ReasonableRange = "";

            // 是否超過極大值
            if (Convert.ToDouble(ParamVal) > Convert.ToDouble(RngHi))
            {
                // The resource must contain two '^' separators, because the message is built as
                // Data[0] + name + Data[1] + limit + Data[2].
                string[] Data = BC_Set.Properties.Resources.TheValueInFieldCannotBeMoreThen.Split('^');
                ExceptionMessage = Data[0] + Param + Data[1] + RngHi + Data[2];
            }
            // 是否低於極小值
            else if (Convert.ToDouble(ParamVal) < Convert.ToDouble(RngLo))
            {
                string[] Data = BC_Set.Properties.Resources.TheValueInFieldCannotBeLessThen.Split('^');
                ExceptionMessage = Data[0] + Param + Data[1] + RngLo + Data[2];
            }
            // 是否小數點大於合理值
            if ((Param == "HBT") || (Param == "ALTM"))
            {
                // HBT and ALTM are treated as hours and minutes written as h<separator>mm. The
                // part after the separator must be at least two characters and no more than 59.
                // For example, "1.30" passes, "1.5" is a format error, and "1.75" yields the limit
                // "1:59".
                if (ParamVal.IndexOf(Global.m_DecimalSeparator) != -1)
                {
                    // Para takes everything after the first separator, so "2.075" gives "075",
                    // which is three characters and parses as 75.
                    Para = ParamVal.Substring(ParamVal.IndexOf(Global.m_DecimalSeparator) + 1, ParamVal.Length - ParamVal.IndexOf(Global.m_DecimalSeparator) - 1);
                    if (Para.Length < 2)
                    {
                        ExceptionMessage = Param + ":" + BC_Set.Properties.Resources.TheInputFormatError___;
                    }
                    else if (Convert.ToDouble(Para) > 59)
                    {
                        // The suggested maximum keeps the hours that were entered and caps the
                        // minutes at 59.
                        ReasonableRange = ParamVal.Substring(0, ParamVal.IndexOf(Global.m_DecimalSeparator)) + ":59";
                        Para = BC_Set.Properties.Resources.Hour + ":" + BC_Set.Properties.Resources.Minute;
                        string[] Data = BC_Set.Properties.Resources.TheValueInFieldCannotBeMoreThen.Split('^');
                        ExceptionMessage = Data[0] + Para + Data[1] + ReasonableRange + Data[2];
                    }
                }
                else if (Convert.ToDouble(ParamVal) > 59)
                {
                    // Without a separator, the whole entry is compared against 59, so "75" is
                    // refused and 0:59 is shown as the limit.
                    ReasonableRange = "0:59";
                    Para = BC_Set.Properties.Resources.Hour + ":" + BC_Set.Properties.Resources.Minute;
                    string[] Data = BC_Set.Properties.Resources.TheValueInFieldCannotBeMoreThen.Split('^');
                    ExceptionMessage = Data[0] + Para + Data[1] + ReasonableRange + Data[2];
                }
            }

            // On model 24, a low input or calibration limit may not equal RngHi, and a high one
            // may not equal RngLo. This tightens the inclusive range test above into a strict one
            // at the opposite end.
            if (GetModelType == 24)
            {
                if ((Param == "INLO") || (Param == "CALO"))
                {
                    if (Convert.ToDouble(ParamVal) == Convert.ToDouble(RngHi))
                    {
                        string[] Data = BC_Set.Properties.Resources.TheValueInFieldCannotBeMoreThen.Split('^');
                        ExceptionMessage = Data[0] + Param + Data[1] + RngHi + Data[2];
                    }
                }
                if ((Param == "INHI") || (Param == "CAHI"))
                {
                    if (Convert.ToDouble(ParamVal) == Convert.ToDouble(RngLo))
                    {
                        string[] Data = BC_Set.Properties.Resources.TheValueInFieldCannotBeLessThen.Split('^');
                        ExceptionMessage = Data[0] + Param + Data[1] + RngLo + Data[2];
                    }
                }
            }

            // An empty string means no rule was broken.
            return ExceptionMessage;
        }
        /// <summary>
        /// float.TryParse follows the current culture's number format. An empty or non-numeric
        /// string shows the error naming ParamName and returns false, and the callers in this class
        /// do not show a second box after it.
        /// </summary>
        bool Is_Number(string ParamName, string CheckContent)
        {
            float x = 0;
            bool canconvert = float.TryParse(CheckContent, out x);
            if (canconvert == false)
            {
                string[] Data = BC_Set.Properties.Resources.TheContentOf___.Split('^');
                MessageBox.Show(Data[0] + ParamName + Data[1], BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Fills RngLo and RngHi with the allowed range for Param on this model. The range spec is
        /// taken from field 3 of the parameter's controller-table record, and its tag selects how
        /// the bounds are built. ExtractSuccess starts false and is set true by each recognised
        /// tag. When the decimal step runs, it is replaced by GetParamDec's result. Any failure of
        /// GetParamUnit returns false at once.
        /// </summary>
        bool ExtractParamRanges(int GetModelType, string Param, ref string RngHi, 
            ref string RngLo, bool ResetSocket, int ModbusRegister, int NodeIdx)
        {
            int GetInptType;
            int ParamDecimal, CurrentUnit;
            int RngDecimal;
            int TempLen, TempIdxSta, TempIdxRel, TempIdxBak, TempIdxSym;
            // TempReaded marks a low bound copied from another parameter, and HeadReaded a high
            // bound copied from one. Either flag stops the later unit conversion and decimal
            // rescaling of that bound. LcutConverted is passed on to DCToDF and DFToDC.
            bool ExtractSuccess, TempReaded, HeadReaded, LcutConverted, ToFahrenheit;
            // SensorFunctCfg picks the wide fallback range in the 93 branch and gates the
            // conversion in the E62 branch. In every case it also skips the oC/oF step.
            // RngPvFunctCfg only receives GetTCParamValStr's ref output.
            bool SensorFunctCfg, RngPvFunctCfg;
            string ReadKey, ParamRangeContent, TempKey;
            double TempContent, TempContent2, In1Type;
            // RngLOx is the rescaling factor used in the decimal step. It keeps 1 unless that step
            // recomputes it.
            double RngLOx;
            double IN1U, IN2U, DP1, DP2;
            string Max_Rng1, Min_Rng1, Max_Rng2, Min_Rng2;

            GetInptType = 0;
            ParamDecimal = 0;
            CurrentUnit = 0;
            RngDecimal = 0;
            TempLen = 0;
            TempIdxSta = 0;
            TempIdxRel = 0;
            TempIdxBak = 0;
            TempIdxSym = 0;
            ExtractSuccess = false;
            TempReaded = false;
            HeadReaded = false;
            LcutConverted = true;
            ToFahrenheit = false;
            SensorFunctCfg = false;
            RngPvFunctCfg = false;

            // The model number maps to a section name in the controller table. RSC has a separate
            // _DRATAZO section chosen when Is_DRATAZO is "1".
            ReadKey = GetControllerTable("Model", GetModelType.ToString());
            if ((ReadKey == "RSC") && (Is_DRATAZO == "1"))
                ReadKey += "_DRATAZO";
            // ParamKey is a ';'-separated record: field 2 marks decimal-dependent ranges with '*'
            // or '#', and field 3 is the range spec parsed below. The record needs at least four
            // fields, or indexing ParamRange[3] throws.
            string ParamKey = GetControllerTable(ReadKey, Param);
            ParamRangeContent = "";
            TempKey = "";
            TempContent = 0;
            TempContent2 = 0;
            In1Type = 0;
            IN1U = 0;
            IN2U = 0;
            DP1 = 0;
            DP2 = 0;
            RngLOx = 1;
            Max_Rng1 = "";
            Min_Rng1 = "";
            Max_Rng2 = "";
            Min_Rng2 = "";

            // 取得currentUnit
            Global.m_UseLocalParameter = true;
            // m_UseLocalParameter stays true for the rest of the method and is cleared on both
            // return paths.
            CurrentUnit = GetParamUnit(GetModelType, Param, ModbusRegister, NodeIdx);
            if (CurrentUnit == -1)
            {
                Global.m_UseLocalParameter = false;
                return ExtractSuccess;
            }

            string[] ParamRange = ParamKey.Split(';');
            ParamRangeContent = ParamRange[3];
            TempLen = ParamRangeContent.Length;
            // These are offsets into the spec: TempIdxSta is just after ':', TempIdxRel is at '/',
            // TempIdxBak is just after '/', and TempIdxSym is just after the last '@', or 0 when
            // there is none. For "V:0/100", the first three are 2, 3 and 4, so RngLo is
            // Substring(2, 1) = "0" and RngHi is Substring(4, 7 - 3 - 1) = "100".
            TempIdxSta = ParamRangeContent.IndexOf(":") + 1;
            TempIdxRel = ParamRangeContent.IndexOf("/");
            TempIdxBak = ParamRangeContent.IndexOf("/") + 1;
            TempIdxSym = ParamRangeContent.LastIndexOf("@") + 1;
            // 搜尋需要checkrange的參數
            // 1:Pv/SV
            if ((ParamRangeContent.IndexOf("93_B1") != -1) || (ParamRangeContent.IndexOf("93_B2") != -1))
            {
                // A1SP and A2SP follow the function read from A1FN or A2FN: 6-7 use input 1, 8-9
                // use input 2, and 10-13 use both. Any other function falls back to the wide
                // range.
                if ((Param == "A1SP") || (Param == "A2SP"))
                {
                    TempKey = Param.Substring(0, 2) + "FN";
                    GetTCParamVal(GetModelType, TempKey, ref TempContent, true, true, ModbusRegister, NodeIdx);
                    switch ((int)TempContent)
                    {
                        case 6:
                        case 7:
                            GetInptType = 1;
                            break;
                        case 8:
                        case 9:
                            GetInptType = 2;
                            break;
                        case 10:
                        case 11:
                        case 12:
                        case 13:
                            GetInptType = 3;
                            break;
                        default:
                            SensorFunctCfg = true;
                            break;
                    }
                }
                else if (Param == "SP2")
                {
                    // SP2 follows PVMD: 0 uses input 1, 1 uses input 2, and 2-3 use both. Other
                    // PVMD values, and parameters other than these three, leave GetInptType at 0.
                    // That matches no case below, so both bounds are left as empty strings.
                    GetTCParamVal(GetModelType, "PVMD", ref TempContent, true, true, ModbusRegister, NodeIdx);
                    switch ((int)TempContent)
                    {
                        case 0:
                            GetInptType = 1;
                            break;
                        case 1:
                            GetInptType = 2;
                            break;
                        case 2:
                        case 3:
                            GetInptType = 3;
                            break;
                        default:
                            break;
                    }
                }
                if (!SensorFunctCfg)
                {
                    // All four unit and decimal settings are read up front, whichever input case
                    // applies.
                    GetTCParamVal(GetModelType, "IN1U", ref IN1U, true, true, ModbusRegister, NodeIdx);
                    GetTCParamVal(GetModelType, "IN2U", ref IN2U, true, true, ModbusRegister, NodeIdx);
                    GetTCParamVal(GetModelType, "DP1", ref DP1, true, true, ModbusRegister, NodeIdx);
                    GetTCParamVal(GetModelType, "DP2", ref DP2, true, true, ModbusRegister, NodeIdx);
                    switch (GetInptType)
                    {
                        case 1:
                            GetTCParamVal(GetModelType, "IN1", ref In1Type, true, true, ModbusRegister, NodeIdx);
                            GetInptRanges(1, (int)In1Type, ref Min_Rng1, ref Max_Rng1);
                            // Input 1 takes the table 1 range for its IN1 type. DCToDF is applied
                            // afterwards only for types below 11 when IN1U is above 0.
                            if ((In1Type < 11) && (IN1U > 0))
                                ToFahrenheit = true;
                            break;
                        case 2:
                            GetTCParamVal(GetModelType, "IN2", ref TempContent2, true, true, ModbusRegister, NodeIdx);
                            // An IN2 type of 1 selects the wide fallback range instead of a table
                            // lookup.
                            if (TempContent2 == 1)
                                SensorFunctCfg = true;
                            else
                                GetInptRanges(2, (int)TempContent2, ref Min_Rng1, ref Max_Rng1);
                            break;
                        case 3:
                            GetTCParamVal(GetModelType, "IN1", ref In1Type, true, true, ModbusRegister, NodeIdx);
                            GetInptRanges(1, (int)In1Type, ref Min_Rng1, ref Max_Rng1);
                            GetTCParamVal(GetModelType, "IN2", ref TempContent2, true, true, ModbusRegister, NodeIdx);
                            GetInptRanges(2, (int)TempContent2, ref Min_Rng2, ref Max_Rng2);
                            // With both inputs, the allowed span is the overlap: the larger low
                            // and the smaller high. For example, -200..1300 and 0..1000 give
                            // 0..1000.
                            if (Convert.ToDouble(Min_Rng1) < Convert.ToDouble(Min_Rng2))
                                Min_Rng1 = Min_Rng2;
                            if (Convert.ToDouble(Max_Rng1) > Convert.ToDouble(Max_Rng2))
                                Max_Rng1 = Max_Rng2;
                            // Conversion applies only when both inputs share the same nonzero unit
                            // and the same decimal setting.
                            if ((IN1U > 0) && (IN1U == IN2U) && (DP1 == DP2))
                                ToFahrenheit = true;
                            break;
                    }
                    if (ToFahrenheit)
                    {
                        Min_Rng1 = DCToDF(Min_Rng1, true);
                        Max_Rng1 = DCToDF(Max_Rng1, true);
                    }
                }
                if (SensorFunctCfg)
                {
                    // -19999 to 45536 is the wide range used when no input-based limit applies.
                    RngLo = "-19999";
                    RngHi = "45536";
                }
                else
                {
                    RngLo = Min_Rng1;
                    RngHi = Max_Rng1;
                }
                ExtractSuccess = true;
            }
            // 2:Input range
            else if ((ParamRangeContent.IndexOf("91_B1") != -1) || (ParamRangeContent.IndexOf("91_B2") != -1) || (ParamRangeContent.IndexOf("C91_B1") != -1))
            {
                // 91_B2 specs depend on ALFN, and the others on OUT2. That function value picks
                // the range through the case labels.
                if (ParamRangeContent.IndexOf("91_B2") != -1)
                    TempKey = "ALFN";
                else
                    TempKey = "OUT2";
                GetTCParamVal(GetModelType, TempKey, ref TempContent, true, true, ModbusRegister, NodeIdx);
                switch ((int)TempContent)
                {
                    case 1:	// Relay
                        // Relay limits are fixed values formatted by CutDecimal with one decimal
                        // place.
                        RngLo = CutDecimal(1, 0.1);
                        RngHi = CutDecimal(1, 4553.6);
                        break;
                    case 2:	// Linear 0-20mA
                    case 3:	// Linear 4-20mA
                    case 4:	// Linear 0-5V
                    case 5:	// Linear 1-5V
                        RngLo = CutDecimal(1, -200);
                        RngHi = CutDecimal(1, 200);
                        // Linear outputs use -200..200 and pass LcutConverted false to the
                        // conversion below.
                        LcutConverted = false;
                        ToFahrenheit = true;
                        break;
                    case 6:	// PV
                    case 7:	// SV
                        GetTCParamVal(GetModelType, "INPT", ref TempContent2, true, true, ModbusRegister, NodeIdx);
                        // PV and SV take the table 1 range for the INPT type. Conversion applies
                        // only for INPT below 11.
                        GetInptRanges(1, (int)TempContent2, ref RngLo, ref RngHi);
                        LcutConverted = true;
                        if (TempContent2 < 11)
                            ToFahrenheit = true;
                        break;
                    default:	// Undefined
                        // Any other function gets 1..45536.
                        RngLo = "1";
                        RngHi = "45536";
                        break;
                }
                if (ToFahrenheit)
                {
                    // Even when ToFahrenheit is set, DCToDF runs only when the unit is above 0.
                    if (CurrentUnit > 0)
                    {
                        RngLo = DCToDF(RngLo, LcutConverted);
                        RngHi = DCToDF(RngHi, LcutConverted);
                    }
                }
                ExtractSuccess = true;
            }
            // Level
            else if (ParamRangeContent.IndexOf("P41_B1") != -1)
            {
                // PROF 1-4 allows 0-15, 5-7 allows 0-31, and 8-9 allows 0-63. Any other PROF
                // leaves RngLo and RngHi as passed in but still reports success.
                GetTCParamVal(GetModelType, "PROF", ref TempContent2, true, true, ModbusRegister, NodeIdx);
                switch ((int)TempContent2)
                {
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                        RngLo = "0";
                        RngHi = "15";
                        break;
                    case 5:
                    case 6:
                    case 7:
                        RngLo = "0";
                        RngHi = "31";
                        break;
                    case 8:
                    case 9:
                        RngLo = "0";
                        RngHi = "63";
                        break;
                }
                ExtractSuccess = true;
            }
            else if (ParamRangeContent.IndexOf("E62_B1") != -1)
            {
                // 1:Pv/SV
                GetTCParamVal(GetModelType, "INPT", ref TempContent2, true, true, ModbusRegister, NodeIdx);
                // E62 uses table 8 for the INPT type. INPT below 5 enables DCToDF on the table
                // bound when the unit is above 0, and it also makes the later oC/oF step skip.
                GetInptRanges(8, (int)TempContent2, ref Min_Rng1, ref Max_Rng1);
                if (TempContent2 < 5)
                    SensorFunctCfg = true;
                if (Param == "SP1L")
                {
                    RngLo = Min_Rng1;
                    // SP1L runs from the table minimum up to the current SP1H, and SP1H from the
                    // current SP1L up to the table maximum, keeping the pair ordered.
                    RngHi = GetTCParamValStr(GetModelType, "SP1H", ref RngPvFunctCfg, ResetSocket, ModbusRegister, NodeIdx);
                    if (SensorFunctCfg)
                    {
                        if (CurrentUnit > 0)
                        {
                            RngLo = DCToDF(RngLo, LcutConverted);
                        }
                    }
                }
                else if (Param == "SP1H")
                {
                    RngLo = GetTCParamValStr(GetModelType, "SP1L", ref RngPvFunctCfg, ResetSocket, ModbusRegister, NodeIdx);
                    RngHi = Max_Rng1;
                    if (SensorFunctCfg)
                    {
                        if (CurrentUnit > 0)
                        {
                            RngHi = DCToDF(RngHi, LcutConverted);
                        }
                    }
                }
                ExtractSuccess = true;
            }
            else
            {
                // 1:Reference and range
                if (ParamRangeContent.IndexOf("RV:") != -1)
                {
                    // Reference and free
                    TempReaded = true;
                    // Tags are tested so that longer tags containing shorter ones come first.
                    // "RV:" and "RMV:" contain "V:", and "VR:" contains "R:". For RV, the low
                    // bound is read from the parameter named between ':' and '/', and the high
                    // bound is the literal after '/'. For example, "RV:KEY/500" gives KEY's
                    // current value and "500".
                    TempKey = ParamRangeContent.Substring(TempIdxSta, TempIdxRel - TempIdxSta);
                    RngLo = GetTCParamValStr(GetModelType, TempKey, ref RngPvFunctCfg, ResetSocket, ModbusRegister, NodeIdx);
                    RngHi = ParamRangeContent.Substring(TempIdxBak, TempLen - TempIdxRel - 1);
                    ExtractSuccess = true;
                }
                // 2:Range and Reference
                else if (ParamRangeContent.IndexOf("VR:") != -1)
                {
                    // free and Reference
                    HeadReaded = true;
                    // VR is the reverse of RV: the low bound is the literal between ':' and '/',
                    // and the high bound is read from the parameter named after '/'.
                    RngLo = ParamRangeContent.Substring(TempIdxSta, TempIdxRel - TempIdxSta);
                    TempKey = ParamRangeContent.Substring(TempIdxBak, TempLen - TempIdxRel - 1);
                    RngHi = GetTCParamValStr(GetModelType, TempKey, ref RngPvFunctCfg, ResetSocket, ModbusRegister, NodeIdx);
                    if ((Param == "PL1L") || (Param == "PL2L"))
                    {
                        // PL1L and PL2L have their referenced high bound capped at 50.
                        if (Convert.ToDouble(RngHi) > 50)
                            RngHi = "50";
                    }
                    ExtractSuccess = true;
                }
                // 3:Reference Minus and range
                else if (ParamRangeContent.IndexOf("RMV:") != -1)
                {
                    // Reference and free
                    double TempDecimal = 0;
                    // On models 52 and 53, IN1HI, ANH1 and CAHI1 take the decimal count from DP1
                    // and every other parameter from DP2. All other models use DP.
                    if ((GetModelType == 52) || (GetModelType == 53))
                    {
                        if (Param == "IN1HI" || Param == "ANH1" || Param == "CAHI1")
                            GetTCParamVal(GetModelType, "DP1", ref TempDecimal, true, true, ModbusRegister, NodeIdx);
                        else
                            GetTCParamVal(GetModelType, "DP2", ref TempDecimal, true, true, ModbusRegister, NodeIdx);
                    }
                    else
                    {
                        GetTCParamVal(GetModelType, "DP", ref TempDecimal, true, true, ModbusRegister, NodeIdx);
                    }
                    ParamDecimal = (int)TempDecimal;
                    TempReaded = true;
                    TempIdxSym = ParamRangeContent.IndexOf("+");
                    // TempIdxSym is reused for the '+' position. For "RMV:KEY+n/m", the low bound
                    // is KEY's value plus n scaled by Global.ShiftDec at the decimal count, and
                    // the high bound is m scaled the same way.
                    TempKey = ParamRangeContent.Substring(TempIdxSta, TempIdxSym - TempIdxSta);
                    TempContent = Convert.ToDouble(GetTCParamValStr(GetModelType, TempKey, ref RngPvFunctCfg, ResetSocket, ModbusRegister, NodeIdx));
                    TempContent2 = Convert.ToDouble(ParamRangeContent.Substring(TempIdxSym + 1, TempIdxRel - TempIdxSym - 1));
                    RngLo = (TempContent + (TempContent2 * Global.ShiftDec[ParamDecimal])).ToString();
                    RngHi = (Convert.ToDouble(ParamRangeContent.Substring(TempIdxBak, TempLen - TempIdxRel - 1)) * Global.ShiftDec[ParamDecimal]).ToString();
                    ExtractSuccess = true;
                }
                // 4:Range and Reference Minus
                else if (ParamRangeContent.IndexOf("VRM:") != -1)
                {
                    // free and Reference
                    double TempDecimal = 0;
                    if ((GetModelType == 52) || (GetModelType == 53))
                    {
                        if (Param == "IN1LO" || Param == "ANL1" || Param == "CALO1")
                            GetTCParamVal(GetModelType, "DP1", ref TempDecimal, true, true, ModbusRegister, NodeIdx);
                        else
                            GetTCParamVal(GetModelType, "DP2", ref TempDecimal, true, true, ModbusRegister, NodeIdx);
                    }
                    else
                    {
                        GetTCParamVal(GetModelType, "DP", ref TempDecimal, true, true, ModbusRegister, NodeIdx);
                    }
                    ParamDecimal = (int)TempDecimal;
                    // For "VRM:n/KEY-m", the low bound is n scaled by Global.ShiftDec, and the
                    // high bound is KEY's value minus m scaled the same way. The text after '/' is
                    // split at its first '-'.
                    RngLo = (Convert.ToDouble(ParamRangeContent.Substring(TempIdxSta, TempIdxRel - TempIdxSta)) * Global.ShiftDec[ParamDecimal]).ToString();
                    TempKey = ParamRangeContent.Substring(TempIdxRel + 1, TempLen - TempIdxRel - 1);
                    TempIdxSym = TempKey.IndexOf("-");
                    TempContent2 = Convert.ToDouble(TempKey.Substring(TempIdxSym + 1, TempKey.Length - TempIdxSym - 1));
                    TempKey = TempKey.Substring(0, TempIdxSym);
                    TempContent = Convert.ToDouble(GetTCParamValStr(GetModelType, TempKey, ref RngPvFunctCfg, ResetSocket, ModbusRegister, NodeIdx));
                    RngHi = (TempContent - (TempContent2 * Global.ShiftDec[ParamDecimal])).ToString();
                    // A whole-number result gets zeros appended when decimals are set: one zero
                    // for 1 decimal, two for 2, and three for any other count. For example, "100"
                    // with 2 decimals becomes "100.00".
                    if ((RngHi.IndexOf(Global.m_DecimalSeparator) == -1) && (ParamDecimal != 0))
                    {
                        switch (ParamDecimal)
                        {
                            case 1:
                                RngHi = RngHi + ".0";
                                break;
                            case 2:
                                RngHi = RngHi + ".00";
                                break;
                            default:
                                RngHi = RngHi + ".000";
                                break;
                        }
                    }
                    ExtractSuccess = true;
                }
                // 5:Range
                else if (ParamRangeContent.IndexOf("V:") != -1)
                {
                    // "+-" selects the wide signed range.
                    if (ParamRangeContent.IndexOf("+-") != -1)
                    {
                        RngLo = "-19999";
                        RngHi = "45536";
                    }
                    else if (ParamRangeContent.IndexOf("+") != -1)
                    {
                        // Because "+-" also contains "+", the "+-" test must come first. A plain
                        // "+" gives 0..65535.
                        RngLo = "0";
                        RngHi = "65535";
                    }
                    else if (ParamRangeContent.IndexOf("@") != -1)
                    {
                        double TempDecimal = 0;
                        // For A1DV and A2DV on models 0, 1, 3 and 4, the decimal count comes from
                        // DP1 or DP2; otherwise it comes from DP. The decimal step below may
                        // replace ParamDecimal with GetParamDec's value.
                        if ((Param == "A1DV") && ((GetModelType == 0) || (GetModelType == 1) || (GetModelType == 3) || (GetModelType == 4)))
                            GetTCParamVal(GetModelType, "DP1", ref TempDecimal, true, true, ModbusRegister, NodeIdx);
                        else if ((Param == "A2DV") && ((GetModelType == 0) || (GetModelType == 1) || (GetModelType == 3) || (GetModelType == 4)))
                            GetTCParamVal(GetModelType, "DP2", ref TempDecimal, true, true, ModbusRegister, NodeIdx);
                        else
                            GetTCParamVal(GetModelType, "DP", ref TempDecimal, true, true, ModbusRegister, NodeIdx);
                        ParamDecimal = (int)TempDecimal;
                        LcutConverted = false;
                        // The low bound starts after the last '@' and ends at '/'.
                        RngLo = ParamRangeContent.Substring(TempIdxSym, TempIdxRel - TempIdxSym);
                        RngHi = ParamRangeContent.Substring(TempIdxBak, TempLen - TempIdxRel - 1);
                    }
                    else
                    {
                        // A plain spec gives literal bounds on both sides of '/'.
                        RngLo = ParamRangeContent.Substring(TempIdxSta, TempIdxRel - TempIdxSta);
                        RngHi = ParamRangeContent.Substring(TempIdxBak, TempLen - TempIdxRel - 1);
                    }
                    ExtractSuccess = true;
                }
                // 6:Reference
                else if (ParamRangeContent.IndexOf("R:") != -1)
                {
                    // Reference and free
                    TempReaded = true;
                    HeadReaded = true;
                    // For R, both bounds are read from named parameters. Both flags are set, so
                    // neither bound is converted or rescaled later.
                    TempKey = ParamRangeContent.Substring(TempIdxSta, TempIdxRel - TempIdxSta);
                    RngLo = GetTCParamValStr(GetModelType, TempKey, ref RngPvFunctCfg, ResetSocket, ModbusRegister, NodeIdx);
                    TempKey = ParamRangeContent.Substring(TempIdxBak, TempLen - TempIdxRel - 1);
                    RngHi = GetTCParamValStr(GetModelType, TempKey, ref RngPvFunctCfg, ResetSocket, ModbusRegister, NodeIdx);
                    ExtractSuccess = true;
                }
                // Only bounds from the generic tags pass through ConvertStrDec. The branches above
                // keep the separator their sources produced.
                ConvertStrDec(Param, ref RngLo);
                ConvertStrDec(Param, ref RngHi);
            }
            if (!SensorFunctCfg)
            {
                // An "oC" spec with unit 1 or more gets DCToDF on its literal bounds. An "oF" spec
                // with unit 0 or 2 gets DFToDC. The low bound is also left alone whenever the spec
                // contains any 'H'.
                if ((ParamRangeContent.IndexOf("oC") != -1) && (CurrentUnit >= 1))
                {
                    if ((!TempReaded) && ParamRangeContent.IndexOf("H") == -1)
                    {
                        RngLo = DCToDF(RngLo, LcutConverted);
                    }
                    if (!HeadReaded)
                    {
                        RngHi = DCToDF(RngHi, LcutConverted);

                    }
                }
                else if (ParamRangeContent.IndexOf("oF") != -1)
                {
                    if ((CurrentUnit == 0) || (CurrentUnit == 2))
                    {
                        if ((!TempReaded) && ParamRangeContent.IndexOf("H") == -1)
                        {
                            RngLo = DFToDC(RngLo, LcutConverted);
                        }
                        if (!HeadReaded)
                        {
                            RngHi = DFToDC(RngHi, LcutConverted);
                        }
                    }
                }
            }
            // 偵測是否該範圍是根據decimal而定
            if ((ParamRange[2].IndexOf("*") != -1) || (ParamRange[2].IndexOf("#") != -1) && (CurrentUnit >= 0))
            {
                // && binds tighter than ||, so '*' in field 2 always enters this step and '#'
                // enters when CurrentUnit >= 0, which already holds after the -1 exit. GetParamDec
                // sets ParamDecimal, and its result replaces ExtractSuccess.
                ExtractSuccess = GetParamDec(GetModelType, Param, ref ParamDecimal, ModbusRegister, NodeIdx);
                if (!TempReaded)
                {
                   // The low bound is skipped only for LCUT1, SB and LCUT2 on model 53.
                   if (GetModelType != 53 || (Param != "LCUT1") && (Param != "SB") && (Param != "LCUT2"))
                    {
                        // Each literal bound is rescaled from the decimals it is written with to
                        // ParamDecimal. RngDecimal counts the digits after the separator. The
                        // factor is 1 / ControllerDec[ParamDecimal - RngDecimal] when the
                        // parameter has at least as many decimals, and ControllerDec[RngDecimal -
                        // ParamDecimal] otherwise. CutDecimal then formats the product.
                        RngDecimal = GetDecimal(RngLo);
                        if (ParamDecimal - RngDecimal >= 0)
                            RngLOx = 1d / Global.ControllerDec[ParamDecimal - RngDecimal];
                        else
                            RngLOx = Global.ControllerDec[RngDecimal - ParamDecimal];
                        RngLo = CutDecimal(ParamDecimal, (Convert.ToDouble(RngLo) * RngLOx));
                    }
                }
                if (!HeadReaded)
                {
                    // The high bound is rescaled the same way whenever it was not read from a
                    // parameter.
                    RngDecimal = GetDecimal(RngHi);
                    if (ParamDecimal - RngDecimal >= 0)
                        RngLOx = 1d / Global.ControllerDec[ParamDecimal - RngDecimal];
                    else
                        RngLOx = Global.ControllerDec[RngDecimal - ParamDecimal];
                    RngHi = CutDecimal(ParamDecimal, (Convert.ToDouble(RngHi) * RngLOx));
                }
            }
            // The flag is cleared on this path too, matching the early return.
            Global.m_UseLocalParameter = false;
            return ExtractSuccess;
        }
        /// <summary>
        /// Rewrites Source so that each Global.m_DecimalSeparator becomes the symbol from
        /// Global.GetDecSymbol(), and keeps the result only if Is_Number accepts it. Otherwise
        /// Source is left unchanged, and Is_Number has already shown its error naming ParamName.
        /// </summary>
        void ConvertStrDec(string ParamName, ref string Source)
        {
            string DataSep = Global.GetDecSymbol().ToString();
            string OrgnSep = Global.m_DecimalSeparator;
            string SrcData = Source;
            int index;

            // When both symbols match there is nothing to rewrite.
            if (DataSep == OrgnSep)
                return;

            index = SrcData.IndexOf(OrgnSep);
            // A separator in the first position stops the rewrite and leaves Source untouched.
            if (index == 0)
                return;
            // Each pass replaces the first remaining separator. For example, "1,5" becomes "1.5"
            // when ',' is the stored separator and '.' the data symbol. With no separator present,
            // the loop is skipped but the string still goes through Is_Number.
            while (index > 0)
            {
                SrcData = SrcData.Remove(index, 1);
                SrcData = SrcData.Insert(index, DataSep);
                index = SrcData.IndexOf(OrgnSep);
            }
            if (Is_Number(ParamName, SrcData))
                Source = SrcData;
        }
        /// <summary>
        /// Counts the characters after the first GetDecSymbol() separator. With '.' as the symbol,
        /// "12.345" gives 3. No separator, or one in the first position, gives 0.
        /// </summary>
        int GetDecimal(string Value1)
        {
            string DataSep = Global.GetDecSymbol().ToString();
            int GetDecimal = 0;
            int index = Value1.IndexOf(DataSep);
            int realsize = Value1.Length;
            if (index > 0)
                GetDecimal = realsize - index - 1;
            else
                GetDecimal = 0;
            return GetDecimal;
        }
    }
}
