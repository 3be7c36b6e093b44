using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Data.SQLite;
using Microsoft.Win32;
using MessageBox = System.Windows.MessageBox;
using System.Net.Sockets;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

namespace BC_Set
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Only ever compared with "1" here: for model type 24 a value of "1" makes GetTCParam and
        /// GetParamDec append "_CHUNDE" to the class name. They then read that class's controller
        /// table instead of the plain one.
        /// </summary>
        string Is_CHUNDE = "";

        /// <summary>
        /// Turns one raw register in DataPtr, starting at byte offset Index, into an engineering
        /// value. The model type, Index and ModbusRegister choose how the bytes are combined
        /// (unsigned word, signed 16-bit, 32-bit, or two decimal digits per byte). The result is
        /// then scaled over ScaleLo..ScaleHi. The caller must make sure DataPtr holds Index+1, and
        /// for the 32-bit offsets of models 52/53 Index+3, or the array access throws.
        /// </summary>
        public double GetRegistValue(int GetModelType, byte[] DataPtr, double ScaleHi, double ScaleLo, int Index, bool VR18Mode, bool Is_P91Mode,int ModbusRegister)
        {
            // Every intermediate starts at zero, so a decoding branch that fills only one of
            // RegistWord, m_ModbusValue or m_ModbusValueInt leaves the others at 0 for the scaling
            // step.
            double RegistValue = 0.0;
            double RegistValue1 = 0.0;
            UInt32 RegistWord = 0;
            short Value = 0;
            short m_ModbusValue = 0;
            int m_ModbusValueInt = 0;
            ushort ushortValue = 0;
            // With a null buffer nothing is decoded and the method returns 0.0, not an error
            // value.
            if (DataPtr != null)
            {
                if (GetModelType == 22 || GetModelType == 23)
                {
                    // For models 22/23, ModbusRegister 4 selects a signed 16-bit reading; any
                    // other register number keeps the unsigned word. On a little-endian host the
                    // swapped array puts DataPtr[Index] in the high byte, so bytes 0xFF,0x38 give
                    // -200.
                    if (ModbusRegister == 4)
                        m_ModbusValue = BitConverter.ToInt16(new byte[] { DataPtr[Index + 1], DataPtr[Index] }, 0);
                    else
                        RegistWord = MakeWord(DataPtr[Index + 1], DataPtr[Index]);
                }
                else if (GetModelType == 42 || GetModelType == 62 || GetModelType == 72 || GetModelType == 82 || GetModelType == 83 || GetModelType == 44 || GetModelType == 73 || GetModelType == 84 || GetModelType == 85)
                {
                    // The same signed/unsigned split as models 22/23, but keyed on ModbusRegister
                    // 2 for this group of model types.
                    if (ModbusRegister == 2)
                        m_ModbusValue = BitConverter.ToInt16(new byte[] { DataPtr[Index + 1], DataPtr[Index] }, 0);
                    else
                        RegistWord = MakeWord(DataPtr[Index + 1], DataPtr[Index]);
                }
                else
                {
                    if (GetModelType == 10)
                    {
                        // At these offsets each byte holds a two-digit part and the parts are
                        // joined in decimal. Bytes 3 and 25 give 3*100+25 = 325, not 0x0319.
                        if ((Index == 192) || (Index == 280) || (Index == 82) || (Index == 86))
                        {
                            m_ModbusValue = (short)(Convert.ToInt16(DataPtr[Index]) * 100 + Convert.ToInt16(DataPtr[Index + 1]));
                        }
                        else
                            m_ModbusValue = BitConverter.ToInt16(new byte[] { DataPtr[Index + 1], DataPtr[Index] }, 0);
                        // Model 10 fills both the signed reading and the unsigned word, so the
                        // scaling step can pick one per offset and per high byte.
                        RegistWord = MakeWord(DataPtr[Index + 1], DataPtr[Index]);
                    }
                    else if (GetModelType == 67)
                    {
                        m_ModbusValue = BitConverter.ToInt16(new byte[] { DataPtr[Index + 1], DataPtr[Index] }, 0);
                    }
                    else if (GetModelType == 52 || GetModelType == 53)
                    {
                        // Models 52/53 decode by offset. Offset 0 is an unsigned word. The listed
                        // offsets are 32-bit signed values spread over four bytes. Offsets 14, 26
                        // and 336 are unsigned 16-bit values with a sentinel. Everything else is
                        // signed 16-bit.
                        if (Index == 0)
                            RegistWord = MakeWord(DataPtr[Index + 1], DataPtr[Index]);
                        else if (Index == 44 || Index == 48 || Index == 52 || Index == 56 || Index == 60 || Index == 64 || Index == 68 || Index == 72 || Index == 76 || Index == 80 || Index == 208 || Index == 212 || Index == 216 ||
                            Index == 220 || Index == 224 || Index == 228 || Index == 232 || Index == 236 || Index == 240 || Index == 244 || Index == 248 || Index == 252)
                        {
                            // The four bytes are reversed so DataPtr[Index] becomes the most
                            // significant byte on a little-endian host. Bytes 0xFF,0xFF,0xFF,0xFE
                            // give -2.
                            m_ModbusValueInt = BitConverter.ToInt32(new byte[] { DataPtr[Index + 3], DataPtr[Index + 2], DataPtr[Index + 1], DataPtr[Index] }, 0);
                        }
                        else if (Index == 14 || Index == 26 || Index == 336 )
                        {                            
                            ushortValue = BitConverter.ToUInt16(new byte[] { DataPtr[Index + 1], DataPtr[Index] }, 0);
                            // 65535 at these offsets is kept as the marker -1 rather than as an
                            // unsigned count. The scaling step passes that -1 through unscaled.
                            if (ushortValue == 65535)
                                m_ModbusValueInt = -1;
                            else
                                m_ModbusValueInt = ushortValue;
                        }
                        else
                            m_ModbusValue = BitConverter.ToInt16(new byte[] { DataPtr[Index + 1], DataPtr[Index] }, 0);
                    }
                    else
                        RegistWord = MakeWord(DataPtr[Index + 1], DataPtr[Index]);
                }
                // Size of one raw step when the full unsigned range 0..65535 spans
                // ScaleLo..ScaleHi. With ScaleHi 100 and ScaleLo 0, one step is about 0.0015259
                // and a raw 65535 maps to 100.
                double m_Reso = (ScaleHi - ScaleLo) / 65535;
                // In VR18 mode only the unsigned word is scaled and ScaleLo is always added. For
                // model types whose decode fills only a signed or 32-bit value, RegistWord is 0
                // here and the result is ScaleLo.
                if (VR18Mode)
                {
                    // A raw 65535 is reported as Global.ERRORVALUE instead of being scaled.
                    if (RegistWord == 65535)
                    {
                        RegistValue = Global.ERRORVALUE;
                    }
                    else
                    {
                        // 65534 is lifted to 65535 so it lands exactly on ScaleHi once scaled and
                        // offset.
                        if (RegistWord == 65534)
                            RegistWord = 65535;

                        // When ScaleHi equals ScaleLo the scaled part stays 0 and the result is
                        // ScaleLo.
                        if (ScaleHi - ScaleLo != 0)
                        {
                            RegistValue1 = Convert.ToDouble(RegistWord) * m_Reso;
                        }
                        RegistValue = RegistValue1 + ScaleLo;
                    }
                }
                else
                {
                    // In P91 mode a word above 32767 is read as a two's-complement short, so 65535
                    // becomes -1 and 65000 becomes -536. This branch then skips all model-specific
                    // choices below; only the ScaleLo offset step still applies.
                    if (Is_P91Mode && RegistWord > 32767)
                    {
                        Value = (short)RegistWord;
                        if (ScaleHi - ScaleLo != 0)
                        {
                            RegistValue1 = Convert.ToDouble(Value) * m_Reso;
                        }
                    }
                    else if (ScaleHi - ScaleLo != 0)
                    {
                        // Signed readings chosen at decode time are scaled here. The matching
                        // branch further down returns them without adding ScaleLo.
                        if (GetModelType == 22 || GetModelType == 23)
                        {
                            if (ModbusRegister == 4)
                                RegistValue1 = Convert.ToDouble(m_ModbusValue) * m_Reso;
                            else
                                RegistValue1 = Convert.ToDouble(RegistWord) * m_Reso;
                        }
                        else if (GetModelType == 42 || GetModelType == 62 || GetModelType == 72 || GetModelType == 82 || GetModelType == 83)
                        {
                            if (ModbusRegister == 2)
                                RegistValue1 = Convert.ToDouble(m_ModbusValue) * m_Reso;
                            else
                                RegistValue1 = Convert.ToDouble(RegistWord) * m_Reso;
                        }
                        else if (GetModelType == 44 || GetModelType == 73 || GetModelType == 84 || GetModelType == 85)
                        {
                            if (ModbusRegister == 2)
                            {
                                // Offset 338 holds a count split into whole units of 60 plus a
                                // remainder. Integer division gives the whole part, and only the
                                // remainder is scaled. With m_Reso 0.01, a raw 125 gives 2 +
                                // 5*0.01 = 2.05.
                                if (Index == 338)
                                    RegistValue1 = m_ModbusValue / 60 + m_ModbusValue % 60 * m_Reso;
                                else
                                    RegistValue1 = Convert.ToDouble(m_ModbusValue) * m_Reso;
                            }
                            else
                            {
                                if (Index == 338)
                                    RegistValue1 = RegistWord / 60 + RegistWord % 60 * m_Reso;
                                else
                                    RegistValue1 = Convert.ToDouble(RegistWord) * m_Reso;
                            }

                        }
                        else if (GetModelType == 37 || GetModelType == 38)
                        {
                            // For models 37/38 offset 168 packs a whole part in the hundreds. Raw
                            // 1234 gives WholePart 12 plus 34*m_Reso. Values under 100 are scaled
                            // entirely.
                            if (Index == 168)
                            {
                                if (RegistWord >= 100)
                                {
                                    int WholePart = (int)RegistWord / 100;
                                    RegistValue1 = WholePart + (RegistWord - (100 * WholePart)) * m_Reso;
                                }
                                else
                                    RegistValue1 = RegistWord * m_Reso;
                            }
                            else
                                RegistValue1 = Convert.ToDouble(RegistWord) * m_Reso;
                        }
                        else if (GetModelType == 10)
                        {
                            // Model 10 uses the signed reading at these offsets. Elsewhere the
                            // high byte decides. High bytes 128..176 use the unsigned word. A high
                            // byte of exactly 177 uses the unsigned word when the low byte is
                            // below 225 (177,224 unsigned; 177,225 signed). All other high bytes
                            // use the signed reading.
                            if (Index == 194 || Index == 280 || Index == 52)
                                RegistValue1 = Convert.ToDouble(m_ModbusValue) * m_Reso;
                            else if (DataPtr[Index] >= 128 && DataPtr[Index] < 177)
                                RegistValue1 = Convert.ToDouble(RegistWord) * m_Reso;
                            else if (DataPtr[Index] == 177)
                            {
                                if (DataPtr[Index + 1] < 225)
                                    RegistValue1 = Convert.ToDouble(RegistWord) * m_Reso;
                                else
                                    RegistValue1 = Convert.ToDouble(m_ModbusValue) * m_Reso;
                            }
                            else
                                RegistValue1 = Convert.ToDouble(m_ModbusValue) * m_Reso;
                        }
                        else if (GetModelType == 67)
                            RegistValue1 = Convert.ToDouble(m_ModbusValue) * m_Reso;
                        else if (GetModelType == 52 || GetModelType == 53)
                        {
                            // The branches mirror the decode step for models 52/53, so offset 0
                            // scales the word, the listed offsets scale the 32-bit value, and the
                            // rest scale the signed short.
                            if (Index == 0)
                                RegistValue1 = Convert.ToDouble(RegistWord) * m_Reso;
                            else if (Index == 44 || Index == 48 || Index == 52 || Index == 56 || Index == 60 || Index == 64 || Index == 68 || Index == 72 || Index == 76 || Index == 80 || Index == 208 || Index == 212 || Index == 216 ||
                                Index == 220 || Index == 224 || Index == 228 || Index == 232 || Index == 236 || Index == 240 || Index == 244 || Index == 248 || Index == 252)
                                RegistValue1 = Convert.ToDouble(m_ModbusValueInt) * m_Reso;
                            else if (Index == 14 || Index == 26 || Index == 336)
                            {
                                // The -1 marker from decoding is returned as -1 itself. It is not
                                // multiplied by m_Reso, and since models 52/53 skip the ScaleLo
                                // offset it reaches the caller unchanged.
                                if (m_ModbusValueInt != -1)
                                    RegistValue1 = Convert.ToDouble(m_ModbusValueInt) * m_Reso;
                                else
                                    RegistValue1 = m_ModbusValueInt;
                            }
                            else
                                RegistValue1 = Convert.ToDouble(m_ModbusValue) * m_Reso;
                            
                        }
                        else
                            RegistValue1 = Convert.ToDouble(RegistWord) * m_Reso;
                    }
                    // Final offset: signed readings (register 4 for 22/23, register 2 for the
                    // second group) and every reading of models 10, 67, 52 and 53 are returned as
                    // scaled. All other cases are shifted up by ScaleLo.
                    if (GetModelType == 22 || GetModelType == 23)
                    {
                        if (ModbusRegister == 4)
                            RegistValue = RegistValue1;
                        else
                            RegistValue = RegistValue1 + ScaleLo;
                    }
                    else if (GetModelType == 42 || GetModelType == 62 || GetModelType == 72 || GetModelType == 82 || GetModelType == 83 || GetModelType == 44 || GetModelType == 73 || GetModelType == 84 || GetModelType == 85)
                    {
                        if (ModbusRegister == 2)
                            RegistValue = RegistValue1;
                        else
                            RegistValue = RegistValue1 + ScaleLo;
                    }
                    else
                    {
                        if (GetModelType == 10)
                            RegistValue = RegistValue1;
                        else if (GetModelType == 67)
                            RegistValue = RegistValue1;
                        else if (GetModelType == 52 || GetModelType == 53)
                            RegistValue = RegistValue1;
                        else
                            RegistValue = RegistValue1 + ScaleLo;
                    }
                }
            }
            return RegistValue;
        }

        /// <summary>
        /// Resolves a named parameter of the given model into its register address, decimal count
        /// and engineering range. It reads the model's spec string from the controller tables and
        /// lets GetParamDec work out the decimals. It returns false when the model, the parameter
        /// or its decimal rule cannot be resolved, and the ref outputs may then be partly set.
        /// </summary>
        public bool GetTCParam(int GetModelType, string Param, ref int RegAddr, ref int Dec, ref double EngHi, ref double EngLo,
            bool CheckVer, bool ResetSocket, bool Is_WriteData, int ModbusRegister, int NodeIdx)
        {
            string m_Class = "";
            string m_Spec;
            string ScaleType;
            // The model number is looked up in the "Model" table to get the class name. That name
            // is then the table where the parameter spec lives.
            m_Class = GetControllerTable("Model", GetModelType.ToString());
            if (GetModelType == 24)
            {
                if (Is_CHUNDE == "1")
                {
                    m_Class = m_Class + "_" + "CHUNDE";
                }
            }

            // An unknown model yields an empty class name and stops here.
            if (m_Class == "")
            {
                return false;
            }

            // Both branches do the same lookup. For the PROG class the empty-spec check is simply
            // left to the shared test that follows, so an empty spec returns false either way.
            if (m_Class != "PROG")
            {
                m_Spec = GetControllerTable(m_Class, Param);
                if (m_Spec == "")
                {
                    return false;
                }
            }
            else
            {
                m_Spec = GetControllerTable(m_Class, Param);
            }

            if (m_Spec == "")
            {
                return false;
            }
            
            // The spec holds ';'-separated fields. Field 0 is the register address, field 1 the
            // scale type, and field 2 the decimal rule read by GetParamDec. A spec with fewer than
            // three fields throws there.
            string[] strArray = m_Spec.Split(';');
            if (GetModelType != 125)
                RegAddr = Convert.ToInt32(strArray[0]);
            else
            {
                // Model 125 stores two addresses as "a/b". Writes use b plus 256 times
                // Global.m_NoOfNC200; reads use a plus Global.m_NoOfNC200. With "10/20" and
                // m_NoOfNC200 = 2, a write maps to 532 and a read to 12.
                string[] strReg = strArray[0].Split('/');
                if (Is_WriteData)
                    RegAddr = Convert.ToInt32(strReg[1]) + 256 * Global.m_NoOfNC200;
                else
                    RegAddr = Convert.ToInt32(strReg[0]) + Global.m_NoOfNC200;
            }
            ScaleType = strArray[1];
            // Decimals are resolved before the range because Dec is the index into the Global
            // range arrays. It has to stay within their bounds.
            if (!GetParamDec(GetModelType, Param, ref Dec, ModbusRegister,NodeIdx))
            {
                return false;
            }

            // "+-" takes the signed range for Dec from the AI arrays. "-+" takes EngHi from
            // Math_RngLo and EngLo from Math_RngHi. Any other scale type is unsigned, spanning 0
            // to Unsign_Scl_Hi[Dec].
            if (ScaleType == "+-")
            {
                EngHi = Global.AI_RngHi[Dec];
                EngLo = Global.AI_RngLo[Dec];
            }
            else if (ScaleType == "-+")
            {
                EngHi = Global.Math_RngLo[Dec];
                EngLo = Global.Math_RngHi[Dec];
            }
            else
            {
                EngHi = Global.Unsign_Scl_Hi[Dec];
                EngLo = 0;
            }
            
            return true;
        }

        /// <summary>
        /// Decimal count for an RE1/RE2/RE3 item, found in two reads. First the item's own value
        /// selects DP2 (value 1) or DP1 (any other value). Then the selected parameter's value
        /// becomes Dec.
        /// </summary>
        private bool GetREDec(int GetModelType,string Param, ref int Dec, int ModbusRegister, int NodeIdx)
        {           
            string m_Param = Param;
            double m_Value = 0;

            // m_Value is reused: the first read holds the selector, and the second overwrites it
            // with the decimal count.
            if (!GetTCParamVal(GetModelType, m_Param, ref m_Value, true, true, ModbusRegister, NodeIdx))
            {
                return false;
            }
            if (m_Value == 0)
                m_Param = "DP1";
            else if (m_Value == 1)
                m_Param = "DP2";
            else if (m_Value == 2)
                m_Param = "DP1";
            else
                m_Param = "DP1";

            if (!GetTCParamVal(GetModelType, m_Param, ref m_Value, true, true, ModbusRegister, NodeIdx))
            {
                return false;
            }
            Dec = Convert.ToInt32(m_Value);
            return true;
        }

        /// <summary>
        /// Finds how many decimals a parameter's value carries, from field 2 of its spec. A field
        /// containing "*" names a rule table that is walked row by row. A field containing "#"
        /// names a numbered rule handled by Get93DDP. Anything else is a literal count. Some paths
        /// read other parameters from the controller through GetTCParamVal, and any failed read
        /// returns false.
        /// </summary>
        private bool GetParamDec(int GetModelType,string Param, ref int Dec, int ModbusRegister, int NodeIdx)
        {
            
            string m_Item;
            string m_Class="";
            string m_Spec="";
            string m_Spec_Table = "";
            int m_Ind = 1;
            int m_INPT;
            int m_DP;
            int m_Cnt;
            int m_DPRule;
            int m_MDP = 0;
            double m_Value = 0;
            double m_Value2 = 0;

            m_Class = GetControllerTable("Model", GetModelType.ToString());
            if (GetModelType == 24)
            {
                if (Is_CHUNDE == "1")
                {
                    m_Class = m_Class + "_" + "CHUNDE";
                }
            }
            if (m_Class == "")
            {
                return false;
            }
            if (m_Class != "PROG")
            {
                m_Spec = GetControllerTable(m_Class, Param);
                if (m_Spec == "")
                {
                    return false;
                }
            }
            else
            {
                m_Spec = GetControllerTable(m_Class, Param);
            }
            if (m_Spec == "")
            {
                return false;
            }
            string[] strArray = m_Spec.Split(';');
            // Rule-table mode: rows are keyed "1", "2", ... and read until the first empty result.
            // Each row is "item;threshold;dp", and later rows may overwrite a Dec set by earlier
            // ones unless the loop breaks.
            if (strArray[2].IndexOf("*") != -1)
            {
                m_Spec_Table = strArray[2];
                while (true)
                {
                    m_Spec = GetControllerTable(m_Spec_Table, m_Ind.ToString());
                    if (m_Spec == "")
                    {
                        break;
                    }
                    // A row with fewer than three fields, or non-numeric threshold or dp, throws
                    // here.
                    string[] mStrArr2 = m_Spec.Split(';');
                    m_Item = mStrArr2[0];
                    m_INPT = Convert.ToInt32(mStrArr2[1]);
                    m_DP = Convert.ToInt32(mStrArr2[2]);
                    // An INPT row always ends the walk. If the INPT value is at or below the
                    // threshold, the row's dp is used. Otherwise the decimals come from RESO for
                    // models 2, 5 and 36, and from DP for all other models.
                    if (m_Item == "INPT")
                    {
                        
                        
                        if (!GetTCParamVal(GetModelType, m_Item, ref m_Value, true, true,ModbusRegister, NodeIdx))
                        {
                            return false;
                        }
                        if (m_Value <= m_INPT)
                        {
                            Dec = m_DP;
                            break;
                        }
                        else
                        {
                            if (GetModelType == 2 || GetModelType == 5 || GetModelType == 36)
                            {
                                if (!GetTCParamVal(GetModelType, "RESO", ref m_Value, true, true, ModbusRegister,NodeIdx))
                                {
                                    return false;
                                }
                                Dec = Convert.ToInt32(m_Value);
                            }
                            else
                            {
                                if (!GetTCParamVal(GetModelType, "DP", ref m_Value, true, true, ModbusRegister, NodeIdx))
                                {
                                    return false;
                                }
                                Dec = Convert.ToInt32(m_Value);
                            }
                            break;
                        }
                    }
                    // CM5XINPT does not read its own item. It uses whatever m_Value the previous
                    // read left, which is 0 on the first row. 0 gives the row's dp, 1..4 reads
                    // DP1, 5..8 reads DP2, and anything else gives 0. The walk then continues.
                    if (m_Item == "CM5XINPT")
                    {
                        if (m_Value == 0)
                            Dec = m_DP;
                        else if (m_Value > 0 && m_Value <= 4)
                        {
                            // These reads pass fixed register numbers (3 for DP1, 44 for DP2) in
                            // place of the caller's ModbusRegister.
                            if (!GetTCParamVal(GetModelType, "DP1", ref m_Value, true, true, 3, NodeIdx))
                            {
                                return false;
                            }
                            Dec = Convert.ToInt32(m_Value);
                        }
                        else if (m_Value > 4 && m_Value <= 8)
                        {
                            if (!GetTCParamVal(GetModelType, "DP2", ref m_Value, true, true, 44, NodeIdx))
                            {
                                return false;
                            }
                            Dec = Convert.ToInt32(m_Value);
                        }
                        else
                            Dec = 0;
                    }
                    else if (m_Item == "CM5XMATHD")
                    {
                        // CM5XMATHD keeps the value left from earlier reads, reads DP2, and takes
                        // the smaller of the two as Dec. If the earlier value is 1 and DP2 is 3,
                        // Dec is 1.
                        m_Value2 = m_Value;
                        if (!GetTCParamVal(GetModelType, "DP2", ref m_Value, true, true, 44, NodeIdx))
                        {
                            return false;
                        }
                        if (m_Value2 <= m_Value)
                            Dec = Convert.ToInt32(m_Value2);
                        else
                            Dec = Convert.ToInt32(m_Value);
                    }
                    else
                    {
                        
                        // RE rows delegate to GetREDec and end the walk on success.
                        if (m_Item == "RE1" || m_Item == "RE2" || m_Item == "RE3")
                        {
                            if (!GetREDec(GetModelType, m_Item, ref Dec, ModbusRegister, NodeIdx))
                            {
                                return false;
                            }
                            else
                                break;
                        }

                        // Alarm-function rows read the alarm function value and choose decimals
                        // from it. The walk continues afterwards, so a later row can still change
                        // Dec.
                        if (m_Item == "A1FN" || m_Item == "A2FN" || m_Item == "A3FN" || m_Item == "A4FN" || m_Item == "A5FN")
                        {
                            if (!GetTCParamVal(GetModelType, m_Item, ref m_Value, true, true, ModbusRegister, NodeIdx))
                            {
                                return false;
                            }

                            // For model 53, function values 0..2, and any value outside 0..4, take
                            // the same path. Values 3..4 always use DP2.
                            if (GetModelType == 53)
                            {
                                if (m_Value >= 0 && m_Value <= 2)
                                {
                                    // Setpoint parameters A1SP..A5SP take DP1 directly. Other
                                    // parameters compare INPT1 with the row threshold: below it
                                    // the row's dp applies, otherwise DP1.
                                    if (Param == "A1SP" || Param == "A2SP" || Param == "A3SP" || Param == "A4SP" || Param == "A5SP")
                                    {
                                        m_Item = "DP1";
                                        if (!GetTCParamVal(GetModelType, m_Item, ref m_Value, true, true, ModbusRegister, NodeIdx))
                                        {
                                            return false;
                                        }
                                        Dec = Convert.ToInt32(m_Value);
                                    }
                                    else
                                    {
                                        m_Item = "INPT1";
                                        if (!GetTCParamVal(GetModelType, m_Item, ref m_Value, true, true, ModbusRegister, NodeIdx))
                                        {
                                            return false;
                                        }
                                        if (m_Value < m_INPT)
                                        {
                                            Dec = m_DP;
                                        }
                                        else
                                        {
                                            m_Item = "DP1";
                                            if (!GetTCParamVal(GetModelType, m_Item, ref m_Value, true, true, ModbusRegister, NodeIdx))
                                            {
                                                return false;
                                            }
                                            Dec = Convert.ToInt32(m_Value);
                                        }
                                    }
                                }
                                else if (m_Value > 2 && m_Value <= 4)
                                {
                                    m_Item = "DP2";
                                    if (!GetTCParamVal(GetModelType, m_Item, ref m_Value, true, true, ModbusRegister, NodeIdx))
                                    {
                                        return false;
                                    }
                                    Dec = Convert.ToInt32(m_Value);
                                }
                                else
                                {
                                    if (Param == "A1SP" || Param == "A2SP" || Param == "A3SP" || Param == "A4SP" || Param == "A5SP")
                                    {
                                        m_Item = "DP1";
                                        if (!GetTCParamVal(GetModelType, m_Item, ref m_Value, true, true, ModbusRegister, NodeIdx))
                                        {
                                            return false;
                                        }
                                        Dec = Convert.ToInt32(m_Value);
                                    }
                                    else
                                    {
                                        m_Item = "INPT1";
                                        if (!GetTCParamVal(GetModelType, m_Item, ref m_Value, true, true, ModbusRegister, NodeIdx))
                                        {
                                            return false;
                                        }
                                        if (m_Value < m_INPT)
                                        {
                                            Dec = m_DP;
                                        }
                                        else
                                        {
                                            m_Item = "DP1";
                                            if (!GetTCParamVal(GetModelType, m_Item, ref m_Value, true, true, ModbusRegister, NodeIdx))
                                            {
                                                return false;
                                            }
                                            Dec = Convert.ToInt32(m_Value);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // For other models: 0 gives the row's dp. Values below 5 compare
                                // INPT1 with the threshold as above. 5..8 use DP2. 9 gives the
                                // row's dp. 10 defers to RE3 for A3FN and RE1 for A4FN. Any other
                                // value leaves Dec unchanged.
                                if (m_Value == 0)
                                    Dec = m_DP;
                                else if (m_Value < 5)
                                {
                                    m_Item = "INPT1";
                                    if (!GetTCParamVal(GetModelType, m_Item, ref m_Value, true, true, ModbusRegister, NodeIdx))
                                    {
                                        return false;
                                    }
                                    if (m_Value < m_INPT)
                                    {
                                        Dec = m_DP;
                                    }
                                    else
                                    {
                                        m_Item = "DP1";
                                        if (!GetTCParamVal(GetModelType, m_Item, ref m_Value, true, true, ModbusRegister, NodeIdx))
                                        {
                                            return false;
                                        }
                                        Dec = Convert.ToInt32(m_Value);
                                    }
                                }
                                else if (m_Value >= 5 && m_Value < 9)
                                {
                                    // INPT2 only has to read successfully; its value is replaced
                                    // by the DP2 read, and Dec comes from DP2.
                                    m_Item = "INPT2";
                                    if (!GetTCParamVal(GetModelType, m_Item, ref m_Value, true, true, ModbusRegister, NodeIdx))
                                    {
                                        return false;
                                    }
                                    m_Item = "DP2";
                                    if (!GetTCParamVal(GetModelType, m_Item, ref m_Value, true, true, ModbusRegister, NodeIdx))
                                    {
                                        return false;
                                    }
                                    Dec = Convert.ToInt32(m_Value);
                                }
                                else if (m_Value == 9)
                                    Dec = m_DP;
                                else if (m_Value == 10)
                                {
                                    // m_Item is only reassigned in the other branches, so here it
                                    // still names the row's item.
                                    if (m_Item == "A3FN")
                                    {
                                        if (!GetREDec(GetModelType, "RE3", ref Dec, ModbusRegister, NodeIdx))
                                        {
                                            return false;
                                        }
                                    }
                                    else if (m_Item == "A4FN")
                                    {
                                        if (!GetREDec(GetModelType, "RE1", ref Dec, ModbusRegister, NodeIdx))
                                        {
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Generic rows read the row's own item and map its value to decimals.
                            if (!GetTCParamVal(GetModelType, m_Item, ref m_Value, true, true, ModbusRegister, NodeIdx))
                            {
                                return false;
                            }

                            
                            // RMPU values 0 and 1 mean two decimals; any other value means none.
                            if (m_Item == "RMPU")
                            {
                                if (m_Value == 0 || m_Value == 1)
                                    Dec = 2;
                                else
                                    Dec = 0;
                            }
                            else if (m_Item == "DP" || m_Item == "DP1" || m_Item == "DP2")
                            {
                                Dec = Convert.ToInt32(m_Value);
                            }
                            else if (m_Item == "A1FN" || m_Item == "A2FN" || m_Item == "A3FN" || m_Item == "A4FN" || m_Item == "A5FN")
                            {
                                Dec = m_DP;
                            }
                            else
                            {
                                // Other items act as an exact-match lookup. When the item's value
                                // equals the row threshold, the row's dp is used and the walk
                                // stops. Otherwise the next row is tried. If no row matches, Dec
                                // keeps the value the caller passed in.
                                if (m_Value == m_INPT)
                                {
                                    Dec = m_DP;
                                    break;
                                }
                            }
                        }
                        
                    }
                    m_Ind++;
                }
            }
            else
            {
                // "#n" form: everything after the first character is the rule number, so "#12"
                // gives rule 12 for Get93DDP.
                if (strArray[2].IndexOf("#") != -1)
                {
                    m_Cnt = strArray[2].Length;
                    m_DPRule = Convert.ToInt32(strArray[2].Substring(1, m_Cnt - 1));
                    if (!Get93DDP(GetModelType, m_DPRule, ref m_MDP, ModbusRegister, NodeIdx))
                    {
                        return false;
                    }
                    Dec = m_MDP;
                }
                else
                    Dec = Convert.ToInt32(strArray[2]);
            }
            return true;
        }

        /// <summary>
        /// Works out decimals from a numbered rule. Rules 0..3 are the decimal count itself. Higher
        /// rules read input types, modes or function settings from the controller and choose
        /// between DP1, DP2 or a fixed count. Some rules reuse others by recursion, and those
        /// always go to rules 2, 4, 5 or 6, with 6 going only to 4 or 5, so recursion is bounded.
        /// An unknown rule leaves MDP at 0 and returns true.
        /// </summary>
        private bool Get93DDP(int GetModelType,int DP,ref int MDP, int ModbusRegister, int NodeIdx)
        {
            double m_Value = 0;
            int m_MDP = 0;
            // MDP is cleared first so a rule that sets nothing, like an unmatched AOFN value,
            // reports 0 decimals.
            MDP = 0;
            switch (DP)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                    MDP = DP;
                    break;
                case 4:
                    // Rule 4: an IN1 value below 11 means one decimal, and higher values use DP1.
                    // IN1 = 5 gives 1.
                    if (!GetTCParamVal(GetModelType, "IN1", ref m_Value, true, true, ModbusRegister, NodeIdx))
                    {
                        return false;
                    }
                    if (m_Value < 11)
                        MDP = 1;
                    else
                    {
                        if (!GetTCParamVal(GetModelType, "DP1", ref m_Value, true, true, ModbusRegister, NodeIdx))
                        {
                            return false;
                        }
                        MDP = Convert.ToInt32(m_Value);
                    }
                    break;
                case 5:
                    // Rule 5: an IN2 value of 1 or of 8..18 means one decimal; other values use
                    // DP2.
                    if (!GetTCParamVal(GetModelType, "IN2", ref m_Value, true, true, ModbusRegister, NodeIdx))
                    {
                        return false;
                    }
                    if (m_Value == 1 || (m_Value >= 8 && m_Value <= 18))
                        MDP = 1;
                    else
                    {
                        if (!GetTCParamVal(GetModelType, "DP2", ref m_Value, true, true, ModbusRegister, NodeIdx))
                        {
                            return false;
                        }
                        MDP = Convert.ToInt32(m_Value);
                    }
                    break;
                case 6:
                    // Rule 6 picks the input by PVMD: 1 applies rule 5 and anything else rule 4.
                    if (!GetTCParamVal(GetModelType, "PVMD", ref m_Value, true, true, ModbusRegister, NodeIdx))
                    {
                        return false;
                    }
                    if (m_Value == 1)
                    {
                        if (!Get93DDP(GetModelType, 5, ref m_MDP, ModbusRegister, NodeIdx))
                        {
                            return false;
                        }
                        MDP = m_MDP;
                    }
                    else
                    {
                        if (!Get93DDP(GetModelType, 4, ref m_MDP, ModbusRegister, NodeIdx))
                        {
                            return false;
                        }
                        MDP = m_MDP;
                    }
                    break;
                case 7:
                    // Rule 7: IN1 of 17 or more uses DP1. Otherwise IN2 of 19 or more uses DP2,
                    // and any other case gives 0.
                    if (!GetTCParamVal(GetModelType, "IN1", ref m_Value, true, true, ModbusRegister, NodeIdx))
                    {
                        return false;
                    }
                    if (m_Value >= 17)
                    {
                        if (!GetTCParamVal(GetModelType, "DP1", ref m_Value, true, true, ModbusRegister, NodeIdx))
                        {
                            return false;
                        }
                        MDP = Convert.ToInt32(m_Value);
                    }
                    else
                    {
                        if (!GetTCParamVal(GetModelType, "IN2", ref m_Value, true, true, ModbusRegister, NodeIdx))
                        {
                            return false;
                        }
                        if (m_Value >= 19)
                        {
                            if (!GetTCParamVal(GetModelType, "DP2", ref m_Value, true, true, ModbusRegister, NodeIdx))
                            {
                                return false;
                            }
                            MDP = Convert.ToInt32(m_Value);
                        }
                        else
                            MDP = 0;
                    }
                    break;
                case 8:
                    // Rule 8 is like rule 6, except that on the IN2 side only 8..18 give one
                    // decimal; an IN2 value of 1 falls through to DP2.
                    if (!GetTCParamVal(GetModelType, "PVMD", ref m_Value, true, true, ModbusRegister, NodeIdx))
                    {
                        return false;
                    }
                    if (m_Value == 1)
                    {
                        if (!GetTCParamVal(GetModelType, "IN2", ref m_Value, true, true, ModbusRegister, NodeIdx))
                        {
                            return false;
                        }
                        m_MDP = Convert.ToInt32(m_Value);
                        if (m_MDP >= 8 && m_MDP <= 18)
                            MDP = 1;
                        else
                        {
                            if (!GetTCParamVal(GetModelType, "DP2", ref m_Value, true, true, ModbusRegister, NodeIdx))
                            {
                                return false;
                            }
                            MDP = Convert.ToInt32(m_Value);
                        }
                    }
                    else
                    {
                        if (!GetTCParamVal(GetModelType, "IN1", ref m_Value, true, true, ModbusRegister, NodeIdx))
                        {
                            return false;
                        }
                        if (m_Value < 11)
                            MDP = 1;
                        else
                        {
                            if (!GetTCParamVal(GetModelType, "DP1", ref m_Value, true, true, ModbusRegister, NodeIdx))
                            {
                                return false;
                            }
                            MDP = Convert.ToInt32(m_Value);
                        }
                    }
                    break;
                case 9:
                    // Rule 9 maps the AOFN setting. 0, 2 and 3 use rule 4; 1 uses rule 5; 5 and 6
                    // fix two decimals; 4 and 7 use rule 6; other values leave 0.
                    if (!GetTCParamVal(GetModelType, "AOFN", ref m_Value, true, true, ModbusRegister, NodeIdx))
                    {
                        return false;
                    }
                    switch (Convert.ToInt32(m_Value))
                    {
                        case 0:
                        case 2:
                        case 3:
                            if (!Get93DDP(GetModelType, 4, ref m_MDP, ModbusRegister, NodeIdx))
                            {
                                return false;
                            }
                            MDP = m_MDP;
                            break;
                        case 1:
                            if (!Get93DDP(GetModelType, 5, ref m_MDP, ModbusRegister, NodeIdx))
                            {
                                return false;
                            }
                            MDP = m_MDP;
                            break;
                        case 5:
                        case 6:
                            MDP = 2;
                            break;
                        case 4:
                        case 7:
                            if (!Get93DDP(GetModelType, 6, ref m_MDP, ModbusRegister, NodeIdx))
                            {
                                return false;
                            }
                            MDP = m_MDP;
                            break;
                        default:
                            break;
                    }
                    break;
                case 10:
                    // Rules 10 and 11 check one alarm function (A1FN or A2FN): values 8 and 9 use
                    // rule 5, all others rule 4.
                    if (!GetTCParamVal(GetModelType, "A1FN", ref m_Value, true, true, ModbusRegister, NodeIdx))
                    {
                        return false;
                    }
                    m_MDP = Convert.ToInt32(m_Value);
                    if (m_MDP == 8 || m_MDP == 9)
                    {
                        if (!Get93DDP(GetModelType, 5, ref m_MDP, ModbusRegister, NodeIdx))
                        {
                            return false;
                        }
                        MDP = m_MDP;
                    }
                    else
                    {
                        if (!Get93DDP(GetModelType, 4, ref m_MDP, ModbusRegister, NodeIdx))
                        {
                            return false;
                        }
                        MDP = m_MDP;
                    }
                    break;
                case 11:
                    if (!GetTCParamVal(GetModelType, "A2FN", ref m_Value, true, true, ModbusRegister, NodeIdx))
                    {
                        return false;
                    }
                    m_MDP = Convert.ToInt32(m_Value);
                    if (m_MDP == 8 || m_MDP == 9)
                    {
                        if (!Get93DDP(GetModelType, 5, ref m_MDP, ModbusRegister, NodeIdx))
                        {
                            return false;
                        }
                        MDP = m_MDP;
                    }
                    else
                    {
                        if (!Get93DDP(GetModelType, 4, ref m_MDP, ModbusRegister, NodeIdx))
                        {
                            return false;
                        }
                        MDP = m_MDP;
                    }
                    break;
                case 12:
                    // Rule 12 ends with 2 in both branches, since rule 2 returns the number
                    // itself. The PROG read still has to succeed.
                    if (!GetTCParamVal(GetModelType, "PROG", ref m_Value, true, true, ModbusRegister, NodeIdx))
                    {
                        return false;
                    }
                    if (Convert.ToInt32(m_Value) < 5)
                    {
                        if (!Get93DDP(GetModelType, 2, ref m_MDP, ModbusRegister, NodeIdx))
                        {
                            return false;
                        }
                        MDP = m_MDP;
                    }
                    else
                        MDP = 2;
                    break;
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Checks combinations of the controller's current settings for the given model and shows a
        /// numbered error box for the first conflict found. It returns false only when a conflict
        /// was shown. Model types outside both case groups are not checked and return true.
        /// </summary>
        public bool ErrorCheck(int GetModelType,int ModbusRegister, int NodeIdx)
        {
            bool rc = true;
            int Error = 0;
            double m_OUT2 = 0;
            double m_OUT1 = 0;
            double m_AOHI = 0;
            double m_PVMD = 0;
            double m_SPMD = 0;
            double m_IN1U = 0;
            double m_IN2U = 0;
            double m_PB1 = 0;
            double m_PB2 = 0;
            double m_TI1 = 0;
            double m_TI2 = 0;
            double m_DP1 = 0;
            double m_DP2 = 0;
            double m_A1FN = 0;
            double m_A2FN = 0;
            double m_AOLO = 0;
            
            // The flag is raised for every read in this method and lowered before returning. The
            // return values of these reads are not checked, so a failed read leaves its local at
            // 0.
            Global.m_UseLocalParameter = true;
            switch (GetModelType)
            {
                case 0:
                case 1:
                case 3:
                case 4:
                    {
                        // Checks run in a fixed order, and each later group runs only while Error
                        // is still 0, so only the first conflict is reported.
                        GetTCParamVal(GetModelType, "PVMD", ref m_PVMD, true,true, ModbusRegister,NodeIdx);

                        GetTCParamVal(GetModelType, "SPMD", ref m_SPMD, true,true, ModbusRegister, NodeIdx);
                        
                        // Errors 1..3 are PV/SP mode clashes: PVMD 0 with SPMD 3, PVMD 1 with SPMD
                        // 4, or PVMD 2 or 3 with SPMD 3 or 4.
                        if (m_PVMD == 0 && m_SPMD == 3)
                            Error = 1;
                        else if (m_PVMD == 1 && m_SPMD == 4)
                            Error = 2;
                        else if (m_PVMD == 2 || m_PVMD == 3)
                        {
                            if (m_SPMD == 3 || m_SPMD == 4)
                                Error = 3;
                        }
                        if (Error <= 0)
                        {
                            GetTCParamVal(GetModelType, "OUT1", ref m_OUT1, true, true, ModbusRegister, NodeIdx);
                            GetTCParamVal(GetModelType, "OUT2", ref m_OUT2, true, true, ModbusRegister, NodeIdx);
                            GetTCParamVal(GetModelType, "PB1", ref m_PB1, true, true, ModbusRegister, NodeIdx);
                            GetTCParamVal(GetModelType, "PB2", ref m_PB2, true, true, ModbusRegister, NodeIdx);
                            GetTCParamVal(GetModelType, "TI1", ref m_TI1, true, true, ModbusRegister, NodeIdx);
                            GetTCParamVal(GetModelType, "TI2", ref m_TI2, true, true, ModbusRegister, NodeIdx);
                            
                            if (m_OUT2 == 1)
                            {
                                // && binds tighter than ||. With OUT2 at 1, error 4 is raised when
                                // OUT1 is also 1, or when PB1 and TI1 are both 0, or when PB2 and
                                // TI2 are both 0.
                                if (m_OUT1 == 1 || m_PB1 == 0 && m_TI1 == 0 || (m_PB2 == 0 && m_TI2 == 0))
                                    Error = 4;
                            }
                            if (Error <= 0)
                            {
                                GetTCParamVal(GetModelType, "IN1U", ref m_IN1U,true,true,ModbusRegister, NodeIdx);
                                
                                GetTCParamVal(GetModelType, "IN2U", ref m_IN2U, true, true, ModbusRegister, NodeIdx);
                                GetTCParamVal(GetModelType, "DP1", ref m_DP1, true, true, ModbusRegister, NodeIdx);
                                GetTCParamVal(GetModelType, "DP2", ref m_DP2, true, true, ModbusRegister, NodeIdx);
                                GetTCParamVal(GetModelType, "A1FN", ref m_A1FN, true, true, ModbusRegister, NodeIdx);
                                
                                GetTCParamVal(GetModelType, "A2FN", ref m_A2FN, true, true, ModbusRegister, NodeIdx);
                                
                                // Error 5 applies when either PV/SP mode or an alarm function in
                                // 10..13 ties the two inputs together. Both inputs then need equal
                                // units (IN1U/IN2U) and equal decimals (DP1/DP2).
                                if (m_PVMD == 2 || m_PVMD == 3 || m_SPMD == 3 || m_SPMD == 4 || (m_A1FN >= 10 && m_A1FN <= 13 || m_A2FN >= 10 && m_A2FN <= 13))
                                {
                                    if (m_IN1U != m_IN2U || m_DP1 != m_DP2)
                                        Error = 5;
                                }
                                if (Error <= 0)
                                {
                                    // Error 6 is OUT2 set to 2 while A2FN is 0; error 7 is both
                                    // alarm functions set to 1.
                                    if (m_OUT2 == 2 && m_A2FN == 0)
                                        Error = 6;
                                    if (Error <= 0 && m_A1FN == 1 && m_A2FN == 1)
                                        Error = 7;
                                    if (Error <= 0)
                                    {
                                        GetTCParamVal(GetModelType, "AOLO", ref m_AOLO, true, true, ModbusRegister, NodeIdx);
                                        
                                        GetTCParamVal(GetModelType, "AOHI", ref m_AOHI, true, true, ModbusRegister, NodeIdx);
                                        // Error 19 is an analog output range with equal low and
                                        // high ends.
                                        if (m_AOLO == m_AOHI)
                                            Error = 19;
                                    }
                                }
                            }
                        }
                        break;
                    }
                case 6:
                case 11:
                case 12:
                case 13:
                case 22:
                case 23:
                case 24:
                case 33:
                case 34:
                case 37:
                case 38:
                case 42:
                case 44:
                case 62:
                case 72:
                case 73:
                case 82:
                case 83:
                case 84:
                case 85:
                    {
                        // For this group OUT1, OUT2, PB and TI are read for every model. Models
                        // 37/38 read PB1 and TI1 instead, and only they are then tested.
                        GetTCParamVal(GetModelType, "OUT1", ref m_OUT1, true, true, ModbusRegister, NodeIdx);
                        GetTCParamVal(GetModelType, "OUT2", ref m_OUT2, true, true, ModbusRegister, NodeIdx);
                        if (GetModelType == 37 || GetModelType == 38)
                        {
                            GetTCParamVal(GetModelType, "PB1", ref m_PB1, true, true, ModbusRegister, NodeIdx);
                            GetTCParamVal(GetModelType, "TI1", ref m_TI1, true, true, ModbusRegister, NodeIdx);
                        }
                        else
                        {
                            GetTCParamVal(GetModelType, "PB", ref m_PB1, true, true, ModbusRegister, NodeIdx);
                            GetTCParamVal(GetModelType, "TI", ref m_TI1, true, true, ModbusRegister, NodeIdx);
                        }
                        if (GetModelType == 37 || GetModelType == 38)
                        {
                            // For models 37/38, with OUT2 at 1 or 2, error 4 is raised when OUT1
                            // is 4, 5 or 6, or when PB1 or TI1 is 0.
                            if (m_OUT2 == 1 || m_OUT2 == 2)
                            {
                                if (m_OUT1 == 4 || m_OUT1 == 5 || m_OUT1 == 6)
                                    Error = 4;
                                else if (m_PB1 == 0 || m_TI1 == 0)
                                    Error = 4;
                            }
                        }
                        break;
                    }
            }


            // Reset before the error box, so the flag is back to false on every normal return.
            Global.m_UseLocalParameter = false;
            if (Error > 0)
            {
                rc = false;
                // The dialog shows only the numeric code, and the caller gets false.
                MessageBox.Show($"{BC_Set.Properties.Resources.Error}: Error Code {Error}.", BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return rc;
        }
    }
}
