/*
 * Validates the value typed or picked in a controller-parameter grid cell and writes it to the
 * device behind the selected controller tab. The edited TextBox or ComboBox is found through the
 * visual tree, and the entry becomes a number that ParamRuleCheck checks. When GetTCParam
 * succeeds, the number is also encoded into the tab's read buffer before ErrorCheck runs. If both
 * checks pass, the device is unlocked when needed, its model code is matched against the tab's
 * program code, and SetTCParamVal writes the value before ReadDataFunction re-reads it. Rejected
 * entries put back the row's saved old value, and most exit paths end with ClearOldData followed
 * by a cell commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Threading;
using System.IO;
using System.Windows.Documents;
using Path = System.IO.Path;
using Application = System.Windows.Application;

namespace BC_Set
{
	public partial class MainWindow
	{
		/// <summary>
		/// Handles the grid's CellEditEnding for the row held in m_SelectItem, whose value before
		/// the edit is kept in m_OldData. The selected tab index picks the entry in every Global
		/// per-controller list used here, and the tab's program code decides register widths, list
		/// adjustments and the extra CMND write.
		/// </summary>
		private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
		{
			// Unless the saved old data is enabled or the user-edited flag is set, the method
			// returns without touching the device or committing anything itself.
			if (!m_OldData.IsEnable && !Global.m_UserEdited)
			{
				return;
			}
			// The program code is split on the current decimal separator. With '.' as the
			// separator, "52.3" gives ProgCode[0] "52" and ProgCode[1] "3". The next line turns
			// "3" into "30", so the later "< 21" and ">= 21" tests compare 30.
			String[] ProgCode = Global.m_ProgCodeList[ControllerTab.SelectedIndex].ToString().Split(Global.m_DecimalSeparator.ToCharArray());
			if (ProgCode.Length > 1 && ProgCode[1].Length == 1) ProgCode[1] += "0"; // firmware version in hundredths, as GetControllerModel reads it
			double RegisterVal = 0;
			// The editing element's first visual child is expected to hold a ContentPresenter
			// whose Content is the real TextBox or ComboBox. If there are no children, nothing
			// happens.
			if (VisualTreeHelper.GetChildrenCount(e.EditingElement as DependencyObject) > 0)
			{
				double SetVal = 0;
				bool WriteSuccess = false;
				bool ConnectSuccess = false;
				bool IsTextBox = false;
				string ruleVal = "";
				// ucalc_val carries the numeric form handed to the rule check and the encoder.
				// realVal keeps what the cell shows, either the typed text or the combo box text.
				string ucalc_val = "";
				string realVal = "";
				object myElement = VisualTreeHelper.GetChild(e.EditingElement as DependencyObject, 0);
				DataGrid dataGrid = (DataGrid)sender;
				if (VisualTreeHelper.GetChildrenCount(myElement as DependencyObject) > 0)
				{
					ContentPresenter cp = VisualTreeHelper.GetChild(myElement as DependencyObject, 0) as ContentPresenter;
					TextBox tb = cp.Content as TextBox;
					if (tb != null)
					{
						try
						{
							// An empty entry, or one equal to the parameter content stored at
							// m_OldData.ParameterListIdx, counts as no change. The old value goes
							// back into the text box and the cell is committed without any device
							// access.
							if ((m_OldData.DataValue != null && tb.Text == Global.m_ParameterContentList[m_OldData.ParameterListIdx]) || tb.Text == "")
							{
								tb.Text = m_OldData.DataValue.ToString();
								ClearOldData();
								dataGrid.CommitEdit(DataGridEditingUnit.Cell, true);
								return;
							}
							// Parsing only confirms that the entry is a number in the current
							// culture. The text itself is what gets kept in ucalc_val and realVal.
							double num = double.Parse(tb.Text);
							ucalc_val = tb.Text;
							realVal = tb.Text;
						}
						catch
						{
							// On a parse failure the row's DataValue is set back to the saved old
							// value when one exists, and the text box edit is undone.
							MessageBox.Show(BC_Set.Properties.Resources.InvalidContent, BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
							int index = ((sender as DataGrid).ItemsSource as ObservableCollection<Global.ControllerData>).IndexOf(m_SelectItem);
							ObservableCollection<Global.ControllerData> itemsSource = (sender as DataGrid).ItemsSource as ObservableCollection<Global.ControllerData>;
							if (itemsSource[index].DataValue.ToString() != tb.Text)
							{
								itemsSource[index].DataValue = tb.Text;
							}
							if (m_OldData.DataValue != null)
							{
								itemsSource[index].DataValue = m_OldData.DataValue;
							}
							tb.Undo();
						}
						// IsTextBox later decides which control gets restored and which write path
						// runs.
						IsTextBox = true;
					}
					else
					{
						ComboBox cb = cp.Content as ComboBox;
						if (cb != null)
						{
							try
							{
								// The parameter spec is read from ControllerTable.ini in the
								// working directory, under the section GetTableSection returns for
								// the tab's model. It is a ';'-separated string, and its fourth
								// field names a list that is also used as an ini section for the
								// item lookup further down.
								string[] ParamSpec = Global.IniFileControl.ContentReader(GetTableSection(Global.m_ModelNameList[ControllerTab.SelectedIndex], "SupportVer"), m_SelectItem.ParamName, "", Environment.CurrentDirectory + "\\ControllerTable.ini").Split(';');
								// ComboboxToVar turns the selected position into the value meant
								// for the device. If it equals the stored parameter content, the
								// edit is committed as a no-op.
								int ListValue = ComboboxToVar(ParamSpec[3], cb.SelectedIndex, m_SelectItem.ParamName, cb);
								ucalc_val = ListValue.ToString();
								if (m_OldData.DataValue != null && ucalc_val == Global.m_ParameterContentList[m_OldData.ParameterListIdx])
								{
									ClearOldData();
									dataGrid.CommitEdit(DataGridEditingUnit.Cell, true);
									return;
								}
								realVal = cb.Text;
							}
							catch
							{
								// A combo box choice that cannot be mapped is reported as invalid
								// content, the old data is cleared and the cell is committed.
								MessageBox.Show(BC_Set.Properties.Resources.InvalidContent, BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
								ClearOldData();
								dataGrid.CommitEdit(DataGridEditingUnit.Cell, true);
							}
						}
					}
					try
					{
						// ParamRuleCheck receives the numeric value as a string together with the
						// row's data type. Only a value that passes goes on to be encoded and
						// sent.
						if (Global.m_MainWindow.ParamRuleCheck(Convert.ToInt32(ProgCode[0]), ControllerTab.SelectedIndex, Global.m_16BRegister[ControllerTab.SelectedIndex], m_SelectItem.ParamName, ucalc_val, m_SelectItem.DataType.ToString(), ResetSocket: true))
						{
							double EngHi = 0.0;
							double EngLo = 0.0;
							bool resetSocket = false;
							int RegAddr = 0;
							int Dec = 0;
							ushort sVal = 0;
							uint dVal = 0u;
							byte OldByte0 = 0;
							byte OldByte1 = 0;
							byte OldByte2 = 0;
							byte OldByte3 = 0;
							// GetTCParam fills in the register address, decimal places and
							// engineering range. The returned address chooses the encoding, while
							// buffer positions use the row's own RegAddr at two bytes per
							// register, so RegAddr 22 covers bytes 44 to 47 when the value is 32
							// bits wide.
							if (GetTCParam(Convert.ToInt32(ProgCode[0]), m_SelectItem.ParamName, ref RegAddr, ref Dec, ref EngHi, ref EngLo, CheckVer: false, resetSocket, Is_WriteData: false, Global.m_16BRegister[ControllerTab.SelectedIndex], ControllerTab.SelectedIndex))
							{
								// For program codes 52 and 53, the listed even addresses hold
								// two-register values. Every other address, and every other
								// program code, uses a single 16-bit register.
								if (Convert.ToInt32(ProgCode[0]) == 52 || Convert.ToInt32(ProgCode[0]) == 53)
								{
									switch (RegAddr)
									{
										case 22:
										case 24:
										case 26:
										case 28:
										case 30:
										case 32:
										case 34:
										case 36:
										case 38:
										case 40:
										case 106:
										case 108:
										case 110:
										case 112:
										case 114:
										case 116:
										case 118:
										case 120:
										case 122:
										case 124:
										case 126:
										case 142:
										case 144:
										case 146:
										case 148:
										case 150:
										case 152:
										case 154:
										case 156:
										case 158:
										case 160:
										case 162:
											{
												// The 32-bit value is stored high word first and,
												// within each word, high byte first. The four old
												// bytes are saved beforehand so they can be written
												// back if ErrorCheck rejects the value.
												dVal = FloatToMbs(Convert.ToInt32(ProgCode[0]), Convert.ToDouble(ucalc_val), Dec, Global.m_16BRegister[ControllerTab.SelectedIndex]);
												OldByte0 = Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][m_SelectItem.RegAddr * 2];
												OldByte1 = Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][m_SelectItem.RegAddr * 2 + 1];
												OldByte2 = Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][m_SelectItem.RegAddr * 2 + 2];
												OldByte3 = Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][m_SelectItem.RegAddr * 2 + 3];
												ushort HiWord = HIWORD(dVal);
												ushort LoWord = LOWORD(dVal);
												Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][m_SelectItem.RegAddr * 2] = HIBYTE(HiWord);
												Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][m_SelectItem.RegAddr * 2 + 1] = LOBYTE(HiWord);
												Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][m_SelectItem.RegAddr * 2 + 2] = HIBYTE(LoWord);
												Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][m_SelectItem.RegAddr * 2 + 3] = LOBYTE(LoWord);
												break;
											}
										default:
											{
												// Here FloatToMbs takes the engineering low limit
												// and the decimals and returns one 16-bit word. That
												// word is written high byte first after the two old
												// bytes are saved.
												sVal = FloatToMbs(Convert.ToInt32(ProgCode[0]), EngLo, Convert.ToDouble(ucalc_val), Dec, Global.m_16BRegister[ControllerTab.SelectedIndex]);
												OldByte0 = Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][m_SelectItem.RegAddr * 2];
												OldByte1 = Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][m_SelectItem.RegAddr * 2 + 1];
												Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][m_SelectItem.RegAddr * 2] = HIBYTE(sVal);
												Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][m_SelectItem.RegAddr * 2 + 1] = LOBYTE(sVal);
												break;
											}
									}
								}
								else
								{
									// Uses the same 16-bit encoding as the default case above, for
									// all other program codes.
									sVal = FloatToMbs(Convert.ToInt32(ProgCode[0]), EngLo, Convert.ToDouble(ucalc_val), Dec, Global.m_16BRegister[ControllerTab.SelectedIndex]);
									OldByte0 = Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][m_SelectItem.RegAddr * 2];
									OldByte1 = Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][m_SelectItem.RegAddr * 2 + 1];
									Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][m_SelectItem.RegAddr * 2] = HIBYTE(sVal);
									Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][m_SelectItem.RegAddr * 2 + 1] = LOBYTE(sVal);
								}
							}
							// ErrorCheck is called only after the candidate bytes are already in
							// the read buffer. If it fails, the else branch below writes the saved
							// bytes back.
							if (Global.m_MainWindow.ErrorCheck(Convert.ToInt32(ProgCode[0]), Global.m_16BRegister[ControllerTab.SelectedIndex], ControllerTab.SelectedIndex))
							{
								double ModelCode;
								// NC200 controllers and the LOCK, PASS and CODE parameters skip
								// the unlock step. A failed unlock restores the old value in the
								// control and returns without writing.
								if (Global.m_ModelNameList[ControllerTab.SelectedIndex] != "NC200" && m_SelectItem.ParamName != "LOCK" && m_SelectItem.ParamName != "PASS" && m_SelectItem.ParamName != "CODE")
								{
									if (!Global.m_MainWindow.Unlock(Convert.ToInt32(ProgCode[0]), ResetSocket: true, m_SelectItem.ParamName, Global.m_ControllerStatus[ControllerTab.SelectedIndex], Global.m_16BRegister[ControllerTab.SelectedIndex], ControllerTab.SelectedIndex))
									{
										// The resource text is split on '^', and its second part
										// is shown after the tab header.
										string[] arrResource = BC_Set.Properties.Resources.TheTargetDevice___.Split('^');
										MessageBox.Show((ControllerTab.SelectedItem as TabItem).Header?.ToString() + arrResource[1], BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);

										if (IsTextBox)
										{
											int idx2 = ((sender as DataGrid).ItemsSource as ObservableCollection<Global.ControllerData>).IndexOf(m_SelectItem);
											ObservableCollection<Global.ControllerData> itemsSource2 = (sender as DataGrid).ItemsSource as ObservableCollection<Global.ControllerData>;
											if (itemsSource2[idx2].DataValue.ToString() != tb.Text)
											{
												itemsSource2[idx2].DataValue = tb.Text;
											}
											if (m_OldData.DataValue != null)
											{
												itemsSource2[idx2].DataValue = m_OldData.DataValue;
											}
											tb.Undo();
										}
										else
										{
											// For a combo box, the old selection is put back when
											// an old value was saved.
											ComboBox cb2 = cp.Content as ComboBox;
											if (m_OldData.DataValue != null)
											{
												cb2.SelectedValue = m_OldData.DataValue;
											}
										}
										ClearOldData();
										dataGrid.CommitEdit(DataGridEditingUnit.Cell, true);
										return;
									}
								}
								// GetControllerModel returns a negative code on failure: -1.0 is
								// reported as no response and -2.0 as a configuration mismatch.
								// Any negative code aborts the edit.
								ModelCode = GetControllerModel(Global.m_NodeAddrList[ControllerTab.SelectedIndex], ResetSocket: true, ControllerTab.SelectedIndex, true);
								if (ModelCode < 0.0)
								{
									if (ModelCode == -1.0)
									{
										MessageBox.Show(BC_Set.Properties.Resources.NoResponseFromDevice___, BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
									}
									else if ( ModelCode == - 2.0 )
									{
										MessageBox.Show(BC_Set.Properties.Resources.Node +
											Global.m_NodeAddrList[ControllerTab.SelectedIndex] + ": " +
											BC_Set.Properties.Resources.TheConfigurationCorresponding___, BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
									}
									ClearOldData();
									dataGrid.CommitEdit(DataGridEditingUnit.Cell, true);
									return;
								}
								// The integer part of the model code must match ProgCode[0]. For a
								// model code of 52.3 with '.' as the separator, "52" is compared
								// with the tab's 52, and any difference aborts the edit.
								if (Convert.ToInt32(ModelCode.ToString().Split(Global.m_DecimalSeparator.ToCharArray())[0]) != Convert.ToInt32(ProgCode[0]))
								{
									MessageBox.Show(BC_Set.Properties.Resources.Node
										+ Global.m_NodeAddrList[ControllerTab.SelectedIndex] + ": "
										+ BC_Set.Properties.Resources.TheConfigurationCorresponding___, BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
									ClearOldData();
									dataGrid.CommitEdit(DataGridEditingUnit.Cell, true);
									return;
								}
								// For these program codes OFS1 is re-read from the device, and its
								// value replaces the tab's entry in Global.m_16BRegister. Every
								// later read and write call in this method receives that entry.
								if (Convert.ToInt32(ProgCode[0]) == 22 || Convert.ToInt32(ProgCode[0]) == 23 ||
									Convert.ToInt32(ProgCode[0]) == 42 || Convert.ToInt32(ProgCode[0]) == 44 ||
									Convert.ToInt32(ProgCode[0]) == 62 || Convert.ToInt32(ProgCode[0]) == 72 ||
									Convert.ToInt32(ProgCode[0]) == 73 || Convert.ToInt32(ProgCode[0]) == 82 ||
									Convert.ToInt32(ProgCode[0]) == 83 || Convert.ToInt32(ProgCode[0]) == 84 ||
									Convert.ToInt32(ProgCode[0]) == 85)
								{
									if (GetTCParamVal(Convert.ToInt32(ProgCode[0]), "OFS1", ref RegisterVal, ResetSocket: true, CheckVer: true, 0, ControllerTab.SelectedIndex))
									{
										Global.m_16BRegister[ControllerTab.SelectedIndex] = (int)RegisterVal;
									}
								}
								// Global.m_UseLocalParameter is set true for the write calls below
								// and set back to false once they finish.
								Global.m_UseLocalParameter = true;
								if (!IsTextBox)
								{
									string[] ParamSpec = Global.IniFileControl.ContentReader(GetTableSection(Global.m_ModelNameList[ControllerTab.SelectedIndex], "SupportVer"), m_SelectItem.ParamName, "", Environment.CurrentDirectory + "\\ControllerTable.ini").Split(';');
									// Lists named Sel_O1FT or Sel_O1FT_P41 write a fixed pair of
									// values, chosen by whether the row shows "ON". The listed
									// program codes use 0.1 or 0.0, and every other code uses 1.0
									// or 0.9.
									if (ParamSpec[3] == "Sel_O1FT" || ParamSpec[3] == "Sel_O1FT_P41")
									{
										switch (Convert.ToInt32(ProgCode[0]))
										{
											default:
												SetVal = ((m_SelectItem.DataValue.ToString() == "ON") ? 1.0 : 0.9);
												break;
											case 22:
											case 23:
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
												SetVal = ((m_SelectItem.DataValue.ToString() == "ON") ? 0.1 : 0.0);
												break;
										}
										WriteSuccess = Global.m_MainWindow.SetTCParamVal(SetVal, Convert.ToInt32(ProgCode[0]), m_SelectItem.ParamName, ResetSocket: true, Global.m_16BRegister[ControllerTab.SelectedIndex], ControllerTab.SelectedIndex, "");
									}
									else
									{
										// Otherwise the item keys of that list section are read
										// and then adjusted to the version part of the program
										// code. Entries at fixed positions are removed when the
										// version is below 21, and "2  S16B" is appended for OFS1
										// when it is 21 or above.
										List<string> ItemList = Global.IniFileControl.GetKeys(Environment.CurrentDirectory + "\\ControllerTable.ini", ParamSpec[3], "Item");
										if (Convert.ToInt32(ProgCode[0]) == 82 || Convert.ToInt32(ProgCode[0]) == 83 || Convert.ToInt32(ProgCode[0]) == 72 || Convert.ToInt32(ProgCode[0]) == 42)
										{
											if (m_SelectItem.ParamName == "E1FN" || m_SelectItem.ParamName == "E2FN")
											{
												if (Convert.ToInt32(ProgCode[1]) < 21)
												{
													ItemList.RemoveAt(15);
												}
											}
											else if ((m_SelectItem.ParamName == "E3FN" || m_SelectItem.ParamName == "E4FN" || m_SelectItem.ParamName == "E5FN" || m_SelectItem.ParamName == "E6FN") && Convert.ToInt32(ProgCode[1]) < 21)
											{
												ItemList.RemoveAt(14);
											}
											if (m_SelectItem.ParamName == "OFS1" && Convert.ToInt32(ProgCode[1]) >= 21)
											{
												ItemList.Add("2  S16B");
											}
										}
										if (Convert.ToInt32(ProgCode[0]) == 44 || Convert.ToInt32(ProgCode[0]) == 73 || Convert.ToInt32(ProgCode[0]) == 84 || Convert.ToInt32(ProgCode[0]) == 85)
										{
											if (m_SelectItem.ParamName == "OFS1" && Convert.ToInt32(ProgCode[1]) >= 21)
											{
												ItemList.Add("2  S16B");
											}
											if (m_SelectItem.ParamName == "INPT" && Convert.ToInt32(ProgCode[1]) < 21)
											{
												ItemList.RemoveAt(21);
											}
										}
										// For program code 53, the DSP1 and DSP2 entries are taken
										// from the combo box's own items instead of the ini list.
										if (Convert.ToInt32(ProgCode[0]) == 53 && (m_SelectItem.ParamName == "DSP1" || m_SelectItem.ParamName == "DSP2"))
										{
											ComboBox cb3 = cp.Content as ComboBox;
											ItemList.Clear();
											ItemList = cb3.Items.Cast<String>().ToList();
										}
										// The loop looks for the entry whose key, the text before
										// '=', equals the row's displayed value. Its position i is
										// passed to ComboboxToVar where cb.SelectedIndex was
										// passed earlier, so the removals and additions above
										// change which value is written. If nothing matches,
										// nothing is written and WriteSuccess stays false.
										for (int i = 0; i < ItemList.Count; i++)
										{
											String[] ItemKey = ItemList[i].Split('=');
											if (m_SelectItem.DataValue.ToString() != ItemKey[0])
											{
												continue;
											}
											// For STEP, the device's PROF value limits which
											// positions may be written: 0 allows none, 1 allows
											// 1–8, 2 allows 9–16, 3 allows 1–16, 4 allows 17–24, 5
											// allows 25 and up, 6 allows 17 and up, and 7 allows 1
											// and up. Any other PROF value sets no limit, and a
											// blocked position leaves the loop without writing.
											if (m_SelectItem.ParamName == "STEP")
											{
												ruleVal = Global.m_MainWindow.GetTCParamValStr(Convert.ToInt32(ProgCode[0]), "PROF", ref ConnectSuccess, ResetSocket: true, Global.m_16BRegister[ControllerTab.SelectedIndex], ControllerTab.SelectedIndex);
												if (Convert.ToDouble(ruleVal) == 0.0)
												{
													break;
												}
												if (Convert.ToDouble(ruleVal) == 1.0)
												{
													if (i < 1 || i > 8)
													{
														break;
													}
												}
												else if (Convert.ToDouble(ruleVal) == 2.0)
												{
													if (i < 9 || i > 16)
													{
														break;
													}
												}
												else if (Convert.ToDouble(ruleVal) == 3.0)
												{
													if (i < 1 || i > 16)
													{
														break;
													}
												}
												else if (Convert.ToDouble(ruleVal) == 4.0)
												{
													if (i < 17 || i > 24)
													{
														break;
													}
												}
												else if (Convert.ToDouble(ruleVal) == 5.0)
												{
													if (i < 25)
													{
														break;
													}
												}
												else if (Convert.ToDouble(ruleVal) == 6.0)
												{
													if (i < 17)
													{
														break;
													}
												}
												else if (Convert.ToDouble(ruleVal) == 7.0 && i < 1)
												{
													break;
												}
											}
											// When Global.m_IsUpdateData is set, the loop stops
											// before writing anything. The flag itself is cleared
											// after the write section.
											if (Global.m_IsUpdateData)
											{
												break;
											}
											ComboBox cb4 = cp.Content as ComboBox;
											WriteSuccess = Global.m_MainWindow.SetTCParamVal(ComboboxToVar(ParamSpec[3], i, m_SelectItem.ParamName, cb4), Convert.ToInt32(ProgCode[0]), m_SelectItem.ParamName, ResetSocket: true, Global.m_16BRegister[ControllerTab.SelectedIndex], ControllerTab.SelectedIndex, "");
											// Program codes 2, 5 and 36 also get 0.0 written to
											// CMND after the parameter. This call passes the local
											// resetSocket, which is false, where the other calls
											// pass true.
											if (Convert.ToInt32(ProgCode[0]) == 2 || Convert.ToInt32(ProgCode[0]) == 5 || Convert.ToInt32(ProgCode[0]) == 36)
											{
												SetTCParamVal(0.0, Convert.ToInt32(ProgCode[0]), "CMND", resetSocket, Global.m_16BRegister[ControllerTab.SelectedIndex], ControllerTab.SelectedIndex, "");
											}
											break;
										}
									}
								}
								else if (!Global.m_IsUpdateData)
								{
									// HBT entries are turned into a scaled time value. Without a
									// decimal separator, the number is multiplied by 60 and
									// divided by 100, so "2" becomes 1.2.
									if (m_SelectItem.ParamName == "HBT")
									{
										if (tb.Text.IndexOf(Global.m_DecimalSeparator) == -1)
										{
											SetVal = Convert.ToDouble(tb.Text) * 60.0 / 100.0;
											WriteSuccess = Global.m_MainWindow.SetTCParamVal(SetVal, Convert.ToInt32(ProgCode[0]), m_SelectItem.ParamName, ResetSocket: true, Global.m_16BRegister[ControllerTab.SelectedIndex], ControllerTab.SelectedIndex, tb.Text);
										}
										else
										{
											// With a separator, the parts before and after it are
											// read as hours and minutes. "1.30" gives
											// (1*60+30)/100 = 0.9 for most codes, while codes 37
											// and 38 use 100 in place of 60, giving 1.3.
											string HourText = tb.Text.Substring(0, tb.Text.IndexOf(Global.m_DecimalSeparator));
											string MinuteText = tb.Text.Substring(tb.Text.IndexOf(Global.m_DecimalSeparator) + 1, tb.Text.Length - tb.Text.IndexOf(Global.m_DecimalSeparator) - 1);
											if (Convert.ToInt32(ProgCode[0]) == 37 || Convert.ToInt32(ProgCode[0]) == 38)
											{
												SetVal = (Convert.ToDouble(HourText) * 100.0 + Convert.ToDouble(MinuteText)) / 100.0;
											}
											else
											{
												SetVal = (Convert.ToDouble(HourText) * 60.0 + Convert.ToDouble(MinuteText)) / 100.0;
											}
											WriteSuccess = Global.m_MainWindow.SetTCParamVal(SetVal, Convert.ToInt32(ProgCode[0]), m_SelectItem.ParamName, ResetSocket: true, Global.m_16BRegister[ControllerTab.SelectedIndex], ControllerTab.SelectedIndex, tb.Text);
										}
									}
									else
									{
										// Any other text parameter is written as the parsed
										// number, with the raw text passed along as the last
										// argument.
										WriteSuccess = Global.m_MainWindow.SetTCParamVal(Convert.ToDouble(tb.Text), Convert.ToInt32(ProgCode[0]), m_SelectItem.ParamName, ResetSocket: true, Global.m_16BRegister[ControllerTab.SelectedIndex], ControllerTab.SelectedIndex, tb.Text);
									}
									if (Convert.ToInt32(ProgCode[0]) == 2 || Convert.ToInt32(ProgCode[0]) == 5 || Convert.ToInt32(ProgCode[0]) == 36)
									{
										SetTCParamVal(0.0, Convert.ToInt32(ProgCode[0]), "CMND", resetSocket, Global.m_16BRegister[ControllerTab.SelectedIndex], ControllerTab.SelectedIndex, "");
									}
								}
								Global.m_UseLocalParameter = false;
								// After a real write, the method waits 10 ms and then either
								// reports the failed parameter or re-reads the device through
								// ReadDataFunction.
								if (!Global.m_IsUpdateData)
								{
									Thread.Sleep(10);
									if (!WriteSuccess)
									{
										// The failure message is split on '^', and the parameter
										// name is placed between its first two parts.
										string[] MsgParts = BC_Set.Properties.Resources.WriteParameterFail.Split('^');
										MessageBox.Show(MsgParts[0] + m_SelectItem.ParamName + MsgParts[1], BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
									}
									else if (!Global.m_MainWindow.ReadDataFunction(false, true))
									{
										MessageBox.Show(BC_Set.Properties.Resources.NoResponseFromDevice___, BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
									}
								}
								else
								{
									// In update-data mode no failure check or re-read follows. The
									// flag is cleared and the row simply shows realVal.
									Global.m_IsUpdateData = false;
									m_SelectItem.DataValue = realVal;
								}
							}
							else
							{
								// ErrorCheck failed, so the text box or combo box goes back to the
								// saved old value. The buffer bytes saved before encoding are
								// written back as well: four for the 32-bit addresses of codes 52
								// and 53, and two otherwise.
								if (IsTextBox)
								{
									int idx3 = ((sender as DataGrid).ItemsSource as ObservableCollection<Global.ControllerData>).IndexOf(m_SelectItem);
									ObservableCollection<Global.ControllerData> itemsSource3 = (sender as DataGrid).ItemsSource as ObservableCollection<Global.ControllerData>;
									if (itemsSource3[idx3].DataValue.ToString() != tb.Text)
									{
										itemsSource3[idx3].DataValue = tb.Text;
									}
									if (m_OldData.DataValue != null)
									{
										itemsSource3[idx3].DataValue = m_OldData.DataValue;
									}
									tb.Undo();
								}
								else
								{
									ComboBox cb5 = cp.Content as ComboBox;
									if (m_OldData.DataValue != null)
									{
										cb5.SelectedValue = m_OldData.DataValue;
									}
								}
								if (Convert.ToInt32(ProgCode[0]) == 52 || Convert.ToInt32(ProgCode[0]) == 53)
								{
									switch (RegAddr)
									{
										case 22:
										case 24:
										case 26:
										case 28:
										case 30:
										case 32:
										case 34:
										case 36:
										case 38:
										case 40:
										case 106:
										case 108:
										case 110:
										case 112:
										case 114:
										case 116:
										case 118:
										case 120:
										case 122:
										case 124:
										case 126:
										case 142:
										case 144:
										case 146:
										case 148:
										case 150:
										case 152:
										case 154:
										case 156:
										case 158:
										case 160:
										case 162:
											Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][m_SelectItem.RegAddr * 2] = OldByte0;
											Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][m_SelectItem.RegAddr * 2 + 1] = OldByte1;
											Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][m_SelectItem.RegAddr * 2 + 2] = OldByte2;
											Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][m_SelectItem.RegAddr * 2 + 3] = OldByte3;
											break;
										default:
											Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][m_SelectItem.RegAddr * 2] = OldByte0;
											Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][m_SelectItem.RegAddr * 2 + 1] = OldByte1;
											break;
									}
								}
								else
								{
									Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][m_SelectItem.RegAddr * 2] = OldByte0;
									Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][m_SelectItem.RegAddr * 2 + 1] = OldByte1;
								}
							}
							// Both ErrorCheck outcomes end by clearing the saved old data and
							// committing the cell.
							ClearOldData();
							dataGrid.CommitEdit(DataGridEditingUnit.Cell, true);
						}
						else
						{
							// ParamRuleCheck rejected the value, and nothing has been put into the
							// buffer or sent. The text box is reset to the row's current DataValue
							// and undone, or the combo box returns to its old selection.
							if (IsTextBox)
							{
								ObservableCollection<Global.ControllerData> itemsSource4 = (sender as DataGrid).ItemsSource as ObservableCollection<Global.ControllerData>;
								int index2 = itemsSource4.IndexOf(m_SelectItem);
								if (tb.Text != itemsSource4[index2].DataValue.ToString())
								{
									tb.Text = itemsSource4[index2].DataValue.ToString();
								}
								tb.Undo();
							}
							else
							{
								ComboBox cb6 = cp.Content as ComboBox;
								if (m_OldData.DataValue != null)
								{
									cb6.SelectedValue = m_OldData.DataValue;
								}
							}
							ClearOldData();
							dataGrid.CommitEdit(DataGridEditingUnit.Cell, true);
						}
					}
					catch (Exception ex)
					{
						// Any exception from the checks, the encoding or the device calls is shown
						// with its own message, and then the old data is cleared and the cell
						// committed.
						MessageBox.Show(ex.Message, BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
						ClearOldData();
						dataGrid.CommitEdit(DataGridEditingUnit.Cell, true);
					}
				}
			}
		}
	}
}
