/*
 * Maps register values to list positions for the grids' drop-down items, blocks edits on disabled
 * rows, and loads a node's parameters when the user switches tabs. List items are text whose first
 * space-separated token is the register value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Security.Permissions;
using Microsoft.Win32;
using DataTable = System.Data.DataTable;
using ComboBox = System.Windows.Controls.ComboBox;
using MessageBox = System.Windows.MessageBox;


namespace BC_Set
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    /// 
    
    public partial class MainWindow : Window
    {
        //清單項目 "N  NAME" 的 N 即暫存器數值
        private static int ItemValue(string Item)
        {
            // For example, "3  Auto" trims and splits on ' ' to give 3; a first token that is not
            // a number makes Convert throw.
            return Convert.ToInt32(Item.Trim().Split(' ')[0]);
        }

        //暫存器數值 → 清單索引，找不到時為 -1
        private int VarToComboBox(string Key, int NodeIdx, int Value, List<string> Keys, List<string> Items)
        {
            // Only Value and Items affect the result. The first matching item wins, and -1 means
            // no item carries this value.
            for (int i = 0; i < Items.Count; i++)
            {
                if (ItemValue(Items[i]) == Value)
                {
                    return i;
                }
            }
            return -1;
        }

        //清單索引 → 暫存器數值
        private int ComboboxToVar(string ItemSection, int Index, string Param, ComboBox cb)
        {
            // Only cb and Index are used, and Index must lie within cb.Items.
            return ItemValue(cb.Items[Index].ToString());
        }

        //記錄正在編輯的資料列，不可編輯的資料列不進入編輯
        private void DataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            m_SelectItem = e.Row.Item as Global.ControllerData;
            // Disabled rows, such as MV outputs outside manual control, are cancelled before
            // anything is recorded.
            if (!m_SelectItem.IsEnable)
            {
                e.Cancel = true;
                return;
            }
            // m_OldData keeps the row's field values as they were before the edit.
            m_OldData.RegAddr = m_SelectItem.RegAddr;
            m_OldData.ParamName = m_SelectItem.ParamName;
            m_OldData.DataType = m_SelectItem.DataType;
            m_OldData.DataValue = m_SelectItem.DataValue;
            m_OldData.Items = m_SelectItem.Items;
            m_OldData.IsEnable = m_SelectItem.IsEnable;
            m_OldData.ParameterListIdx = m_SelectItem.ParameterListIdx;
        }

        //切換分頁: 讀取並顯示該節點的參數
        private void ControllerTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int NodeIdx = ControllerTab.SelectedIndex;
            bool UpdateTab = false;
            // Does nothing while m_LoadData is set, when no tab is selected, or when the node is
            // already current.
            if (Global.m_LoadData || NodeIdx == -1 || NodeIdx == Global.m_CurrentIdx)
            {
                return;
            }
            if (ReadControllerParameter(NodeIdx, false, false, false, ref UpdateTab, -1))
            {
                CreateTableContent(NodeIdx);
            }
            else
            {
                MessageBox.Show(Properties.Resources.NoResponseFromDevice___, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                // Setting SelectedIndex raises this handler again, and it returns at the guard
                // when the index equals m_CurrentIdx.
                ControllerTab.SelectedIndex = Global.m_CurrentIdx;
            }
        }
    }
}
