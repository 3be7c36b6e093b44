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
		private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
		{
			if (!m_OldData.IsEnable && !Global.m_UserEdited)
			{
				return;
			}
			String[] PackData = Global.m_ProgCodeList[ControllerTab.SelectedIndex].ToString().Split(Global.m_DecimalSeparator.ToCharArray());
			double val = 0;
			if (VisualTreeHelper.GetChildrenCount(e.EditingElement as DependencyObject) > 0)
			{
				double result = 0;
				bool wb = false;
				bool bHex = false;
				bool mBox = false;
				string ruleVal = "";
				string ucalc_val = "";
				string realVal = "";
				object myElement = (object)VisualTreeHelper.GetChild(e.EditingElement as DependencyObject, 0);
				DataGrid get = (DataGrid)sender;
				if (VisualTreeHelper.GetChildrenCount(myElement as DependencyObject) > 0)
				{
					ContentPresenter cp = VisualTreeHelper.GetChild(myElement as DependencyObject, 0) as ContentPresenter;
					TextBox tb = cp.Content as TextBox;
					if (tb != null)
					{
						try
						{
							if ((m_OldData.DataValue != null && tb.Text == Global.m_ParameterContentList[m_OldData.ParameterListIdx]) || tb.Text == "")
							{
								tb.Text = m_OldData.DataValue.ToString();
								ClearOldData();
								get.CommitEdit(DataGridEditingUnit.Cell, true);
								return;
							}
							double num = double.Parse(tb.Text);
							ucalc_val = tb.Text;
							realVal = tb.Text;
						}
						catch
						{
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
						mBox = true;
					}
					else
					{
						ComboBox cb = cp.Content as ComboBox;
						if (cb != null)
						{
							try
							{
								TabItem item = ControllerTab.Items[ControllerTab.SelectedIndex] as TabItem;
								string[] array = Global.IniFileControl.ContentReader(GetTableSection(Global.m_ModelNameList[ControllerTab.SelectedIndex], "SupportVer"), m_SelectItem.ParamName, "", Environment.CurrentDirectory + "\\ControllerTable.ini").Split(';');
								int num2 = ComboboxToVar(array[3], cb.SelectedIndex, m_SelectItem.ParamName, cb);
								ucalc_val = num2.ToString();
								if (m_OldData.DataValue != null && ucalc_val == Global.m_ParameterContentList[m_OldData.ParameterListIdx])
								{
									ClearOldData();
									get.CommitEdit(DataGridEditingUnit.Cell, true);
									return;
								}
								realVal = cb.Text;
							}
							catch
							{
								MessageBox.Show(BC_Set.Properties.Resources.InvalidContent, BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
								ClearOldData();
								get.CommitEdit(DataGridEditingUnit.Cell, true);
							}
						}
					}
					try
					{
						if (Global.m_MainWindow.ParamRuleCheck(Convert.ToInt32(PackData[0]), ControllerTab.SelectedIndex, Global.m_16BRegister[ControllerTab.SelectedIndex], m_SelectItem.ParamName, ucalc_val, m_SelectItem.DataType.ToString(), ResetSocket: true))
						{
							double maxb = 0.0;
							double minb = 0.0;
							bool checknptw = false;
							int rIdx = 0;
							int pIdx = 0;
							ushort orData = 0;
							uint bw2w = 0u;
							byte b = 0;
							byte b2 = 0;
							byte b3 = 0;
							byte b5 = 0;
							if (GetTCParam(Convert.ToInt32(PackData[0]), m_SelectItem.ParamName, ref rIdx, ref pIdx, ref maxb, ref minb, CheckVer: false, checknptw, Is_WriteData: false, Global.m_16BRegister[ControllerTab.SelectedIndex], ControllerTab.SelectedIndex))
							{
								if (Convert.ToInt32(PackData[0]) == 52 || Convert.ToInt32(PackData[0]) == 53)
								{
									switch (rIdx)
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
												bw2w = FloatToMbs(Convert.ToInt32(PackData[0]), Convert.ToDouble(ucalc_val), pIdx, Global.m_16BRegister[ControllerTab.SelectedIndex]);
												b = Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][Convert.ToInt32(m_SelectItem.RegAddr) * 2];
												b2 = Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][Convert.ToInt32(m_SelectItem.RegAddr) * 2 + 1];
												b3 = Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][Convert.ToInt32(m_SelectItem.RegAddr) * 2 + 2];
												b5 = Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][Convert.ToInt32(m_SelectItem.RegAddr) * 2 + 3];
												ushort num11 = HIWORD(bw2w);
												ushort num12 = LOWORD(bw2w);
												Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][Convert.ToInt32(m_SelectItem.RegAddr) * 2] = HIBYTE(num11);
												Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][Convert.ToInt32(m_SelectItem.RegAddr) * 2 + 1] = LOBYTE(num11);
												Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][Convert.ToInt32(m_SelectItem.RegAddr) * 2 + 2] = HIBYTE(num12);
												Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][Convert.ToInt32(m_SelectItem.RegAddr) * 2 + 3] = LOBYTE(num12);
												break;
											}
										default:
											{
												orData = FloatToMbs(Convert.ToInt32(PackData[0]), minb, Convert.ToDouble(ucalc_val), pIdx, Global.m_16BRegister[ControllerTab.SelectedIndex]);
												b = Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][Convert.ToInt32(m_SelectItem.RegAddr) * 2];
												b2 = Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][Convert.ToInt32(m_SelectItem.RegAddr) * 2 + 1];
												Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][Convert.ToInt32(m_SelectItem.RegAddr) * 2] = HIBYTE(orData);
												Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][Convert.ToInt32(m_SelectItem.RegAddr) * 2 + 1] = LOBYTE(orData);
												break;
											}
									}
								}
								else
								{
									orData = FloatToMbs(Convert.ToInt32(PackData[0]), minb, Convert.ToDouble(ucalc_val), pIdx, Global.m_16BRegister[ControllerTab.SelectedIndex]);
									b = Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][Convert.ToInt32(m_SelectItem.RegAddr) * 2];
									b2 = Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][Convert.ToInt32(m_SelectItem.RegAddr) * 2 + 1];
									Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][Convert.ToInt32(m_SelectItem.RegAddr) * 2] = HIBYTE(orData);
									Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][Convert.ToInt32(m_SelectItem.RegAddr) * 2 + 1] = LOBYTE(orData);
								}
							}
							if (Global.m_MainWindow.ErrorCheck(Convert.ToInt32(PackData[0]), Global.m_16BRegister[ControllerTab.SelectedIndex], ControllerTab.SelectedIndex))
							{
								double num4;
								if (Global.m_ModelNameList[ControllerTab.SelectedIndex] != "NC200" && m_SelectItem.ParamName != "LOCK" && m_SelectItem.ParamName != "PASS" && m_SelectItem.ParamName != "CODE")
								{
									if (!Global.m_MainWindow.Unlock(Convert.ToInt32(PackData[0]), ResetSocket: true, m_SelectItem.ParamName, Global.m_ControllerStatus[ControllerTab.SelectedIndex], Global.m_16BRegister[ControllerTab.SelectedIndex], ControllerTab.SelectedIndex))
									{
										string[] arrResource = BC_Set.Properties.Resources.TheTargetDevice___.Split('^');
										MessageBox.Show((ControllerTab.SelectedItem as TabItem).Header?.ToString() + arrResource[1], BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);

										if (mBox)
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
											ComboBox cb2 = cp.Content as ComboBox;
											if (m_OldData.DataValue != null)
											{
												cb2.SelectedValue = m_OldData.DataValue;
											}
										}
										ClearOldData();
										get.CommitEdit(DataGridEditingUnit.Cell, true);
										return;
									}
								}
								num4 = GetControllerModel(Global.m_NodeAddrList[ControllerTab.SelectedIndex], ResetSocket: true, ControllerTab.SelectedIndex, true);
								if (num4 < 0.0)
								{
									if (num4 == -1.0)
									{
										MessageBox.Show(BC_Set.Properties.Resources.NoResponseFromDevice___, BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
									}
									else if ( num4 == - 2.0 )
									{
										MessageBox.Show(BC_Set.Properties.Resources.Node +
											Global.m_NodeAddrList[ControllerTab.SelectedIndex] + ": " +
											BC_Set.Properties.Resources.TheConfigurationCorresponding___, BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
									}
									ClearOldData();
									get.CommitEdit(DataGridEditingUnit.Cell, true);
									return;
								}
								if (Convert.ToInt32(num4.ToString().Split(Global.m_DecimalSeparator.ToCharArray())[0]) != Convert.ToInt32(PackData[0]))
								{
									MessageBox.Show(BC_Set.Properties.Resources.Node
										+ Global.m_NodeAddrList[ControllerTab.SelectedIndex] + ": "
										+ BC_Set.Properties.Resources.TheConfigurationCorresponding___, BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
									ClearOldData();
									get.CommitEdit(DataGridEditingUnit.Cell, true);
									return;
								}
								if (Convert.ToInt32(PackData[0]) == 22 || Convert.ToInt32(PackData[0]) == 23 ||
									Convert.ToInt32(PackData[0]) == 42 || Convert.ToInt32(PackData[0]) == 44 ||
									Convert.ToInt32(PackData[0]) == 62 || Convert.ToInt32(PackData[0]) == 72 ||
									Convert.ToInt32(PackData[0]) == 73 || Convert.ToInt32(PackData[0]) == 82 ||
									Convert.ToInt32(PackData[0]) == 83 || Convert.ToInt32(PackData[0]) == 84 ||
									Convert.ToInt32(PackData[0]) == 85)
								{
									if (GetTCParamVal(Convert.ToInt32(PackData[0]), "OFS1", ref val, ResetSocket: true, CheckVer: true, 0, ControllerTab.SelectedIndex))
									{
										Global.m_16BRegister[ControllerTab.SelectedIndex] = (int)val;
									}
								}
								Global.m_UseLocalParameter = true;
								if (!mBox)
								{
									TabItem item2 = ControllerTab.Items[ControllerTab.SelectedIndex] as TabItem;
									string[] array2 = Global.IniFileControl.ContentReader(GetTableSection(Global.m_ModelNameList[ControllerTab.SelectedIndex], "SupportVer"), m_SelectItem.ParamName, "", Environment.CurrentDirectory + "\\ControllerTable.ini").Split(';');
									if (array2[3] == "Sel_O1FT" || array2[3] == "Sel_O1FT_P41")
									{
										switch (Convert.ToInt32(PackData[0]))
										{
											default:
												result = ((m_SelectItem.DataValue.ToString() == "ON") ? 1.0 : 0.9);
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
												result = ((m_SelectItem.DataValue.ToString() == "ON") ? 0.1 : 0.0);
												break;
										}
										wb = Global.m_MainWindow.SetTCParamVal(result, Convert.ToInt32(PackData[0]), m_SelectItem.ParamName, ResetSocket: true, Global.m_16BRegister[ControllerTab.SelectedIndex], ControllerTab.SelectedIndex, "");
									}
									else
									{
										List<string> list = Global.IniFileControl.GetKeys(Environment.CurrentDirectory + "\\ControllerTable.ini", array2[3], "Item");
										if (Convert.ToInt32(PackData[0]) == 82 || Convert.ToInt32(PackData[0]) == 83 || Convert.ToInt32(PackData[0]) == 72 || Convert.ToInt32(PackData[0]) == 42)
										{
											if (m_SelectItem.ParamName == "E1FN" || m_SelectItem.ParamName == "E2FN")
											{
												if (Convert.ToInt32(PackData[1]) < 21)
												{
													list.RemoveAt(15);
												}
											}
											else if ((m_SelectItem.ParamName == "E3FN" || m_SelectItem.ParamName == "E4FN" || m_SelectItem.ParamName == "E5FN" || m_SelectItem.ParamName == "E6FN") && Convert.ToInt32(PackData[1]) < 21)
											{
												list.RemoveAt(14);
											}
											if (m_SelectItem.ParamName == "OFS1" && Convert.ToInt32(PackData[1]) >= 21)
											{
												list.Add("2  S16B");
											}
										}
										if (Convert.ToInt32(PackData[0]) == 44 || Convert.ToInt32(PackData[0]) == 73 || Convert.ToInt32(PackData[0]) == 84 || Convert.ToInt32(PackData[0]) == 85)
										{
											if (m_SelectItem.ParamName == "OFS1" && Convert.ToInt32(PackData[1]) >= 21)
											{
												list.Add("2  S16B");
											}
											if (m_SelectItem.ParamName == "INPT" && Convert.ToInt32(PackData[1]) < 21)
											{
												list.RemoveAt(21);
											}
										}
										if (Convert.ToInt32(PackData[0]) == 53 && (m_SelectItem.ParamName == "DSP1" || m_SelectItem.ParamName == "DSP2"))
										{
											ComboBox cb3 = cp.Content as ComboBox;
											list.Clear();
											list = cb3.Items.Cast<String>().ToList();
										}
										for (int i = 0; i < list.Count; i++)
										{
											String[] array3 = list[i].Split('=');
											if (m_SelectItem.DataValue.ToString() != array3[0])
											{
												continue;
											}
											if (m_SelectItem.ParamName == "STEP")
											{
												ruleVal = Global.m_MainWindow.GetTCParamValStr(Convert.ToInt32(PackData[0]), "PROF", ref bHex, ResetSocket: true, Global.m_16BRegister[ControllerTab.SelectedIndex], ControllerTab.SelectedIndex);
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
											if (Global.m_IsUpdateData)
											{
												break;
											}
											ComboBox cb4 = cp.Content as ComboBox;
											wb = Global.m_MainWindow.SetTCParamVal(ComboboxToVar(array2[3], i, m_SelectItem.ParamName, cb4), Convert.ToInt32(PackData[0]), m_SelectItem.ParamName, ResetSocket: true, Global.m_16BRegister[ControllerTab.SelectedIndex], ControllerTab.SelectedIndex, "");
											if (Convert.ToInt32(PackData[0]) == 2 || Convert.ToInt32(PackData[0]) == 5 || Convert.ToInt32(PackData[0]) == 36)
											{
												SetTCParamVal(0.0, Convert.ToInt32(PackData[0]), "CMND", checknptw, Global.m_16BRegister[ControllerTab.SelectedIndex], ControllerTab.SelectedIndex, "");
											}
											break;
										}
									}
								}
								else if (!Global.m_IsUpdateData)
								{
									if (m_SelectItem.ParamName == "HBT")
									{
										if (tb.Text.IndexOf(Global.m_DecimalSeparator) == -1)
										{
											result = Convert.ToDouble(tb.Text) * 60.0 / 100.0;
											wb = Global.m_MainWindow.SetTCParamVal(result, Convert.ToInt32(PackData[0]), m_SelectItem.ParamName, ResetSocket: true, Global.m_16BRegister[ControllerTab.SelectedIndex], ControllerTab.SelectedIndex, tb.Text);
										}
										else
										{
											string text = tb.Text.Substring(0, tb.Text.IndexOf(Global.m_DecimalSeparator));
											string text2 = tb.Text.Substring(tb.Text.IndexOf(Global.m_DecimalSeparator) + 1, tb.Text.Length - tb.Text.IndexOf(Global.m_DecimalSeparator) - 1);
											if (Convert.ToInt32(PackData[0]) == 37 || Convert.ToInt32(PackData[0]) == 38)
											{
												result = (Convert.ToDouble(text) * 100.0 + Convert.ToDouble(text2)) / 100.0;
											}
											else
											{
												result = (Convert.ToDouble(text) * 60.0 + Convert.ToDouble(text2)) / 100.0;
											}
											wb = Global.m_MainWindow.SetTCParamVal(result, Convert.ToInt32(PackData[0]), m_SelectItem.ParamName, ResetSocket: true, Global.m_16BRegister[ControllerTab.SelectedIndex], ControllerTab.SelectedIndex, tb.Text);
										}
									}
									else
									{
										wb = Global.m_MainWindow.SetTCParamVal(Convert.ToDouble(tb.Text), Convert.ToInt32(PackData[0]), m_SelectItem.ParamName, ResetSocket: true, Global.m_16BRegister[ControllerTab.SelectedIndex], ControllerTab.SelectedIndex, tb.Text);
									}
									if (Convert.ToInt32(PackData[0]) == 2 || Convert.ToInt32(PackData[0]) == 5 || Convert.ToInt32(PackData[0]) == 36)
									{
										SetTCParamVal(0.0, Convert.ToInt32(PackData[0]), "CMND", checknptw, Global.m_16BRegister[ControllerTab.SelectedIndex], ControllerTab.SelectedIndex, "");
									}
								}
								Global.m_UseLocalParameter = false;
								if (!Global.m_IsUpdateData)
								{
									Thread.Sleep(10);
									if (!wb)
									{
										string[] array4 = BC_Set.Properties.Resources.WriteParameterFail.Split('^');
										MessageBox.Show(array4[0] + m_SelectItem.ParamName + array4[1], BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
									}
									else if (!Global.m_MainWindow.ReadDataFunction(false, true))
									{
										MessageBox.Show(BC_Set.Properties.Resources.NoResponseFromDevice___, BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
									}
								}
								else
								{
									Global.m_IsUpdateData = false;
									m_SelectItem.DataValue = realVal;
								}
							}
							else
							{
								if (mBox)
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
								if (Convert.ToInt32(PackData[0]) == 52 || Convert.ToInt32(PackData[0]) == 53)
								{
									switch (rIdx)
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
											Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][Convert.ToInt32(m_SelectItem.RegAddr) * 2] = b;
											Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][Convert.ToInt32(m_SelectItem.RegAddr) * 2 + 1] = b2;
											Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][Convert.ToInt32(m_SelectItem.RegAddr) * 2 + 2] = b3;
											Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][Convert.ToInt32(m_SelectItem.RegAddr) * 2 + 3] = b5;
											break;
										default:
											Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][Convert.ToInt32(m_SelectItem.RegAddr) * 2] = b;
											Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][Convert.ToInt32(m_SelectItem.RegAddr) * 2 + 1] = b2;
											break;
									}
								}
								else
								{
									Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][Convert.ToInt32(m_SelectItem.RegAddr) * 2] = b;
									Global.m_ReadDataBufferList[ControllerTab.SelectedIndex][Convert.ToInt32(m_SelectItem.RegAddr) * 2 + 1] = b2;
								}
							}
							ClearOldData();
							get.CommitEdit(DataGridEditingUnit.Cell, true);
						}
						else
						{
							if (mBox)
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
							get.CommitEdit(DataGridEditingUnit.Cell, true);
						}
					}
					catch (Exception ex)
					{
						MessageBox.Show(ex.Message, BC_Set.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
						ClearOldData();
						get.CommitEdit(DataGridEditingUnit.Cell, true);
					}
				}
			}
		}
	}
}
