/*
 * Decides which parameters and parameter options are shown for a given controller model and
 * firmware version, sets the UI culture, and routes menu and button clicks to the file, read,
 * write, rescan, copy and paste actions. Both click handlers dispatch on the clicked element's
 * Name, and every save or write path first calls UpdateDataGrid so that a cell still being edited
 * is committed to its bound data. The write paths share Global.m_MessageWindow as a busy indicator
 * and report failure per tab through a '^'-split resource text. Copy, paste and multi-write share
 * Global.m_CopySource, where -1 means no source is chosen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Net.Sockets;
using System.Windows.Markup;
using System.Data.SQLite;
using System.IO.Ports;

namespace BC_Set
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 檢查內容是否正確

        /// <summary>
        /// 檢查內容是否正確
        /// </summary>
        /// <param name="ModelName">模式名稱</param>
        /// <param name="ShowParam">顯示參數</param>
        /// <param name="Ver">版本號</param>
        /// <param name="ContentList">內容列表</param>
        /// <param name="ParameterItemList">參數項目列表</param>
        private void CheckContent(string ModelName, string ShowParam, string Ver, ref List<string> ContentList, List<string> ParameterItemList)
        {
            //C42,C72,C82,C83
            if (ModelName=="C42" ||
                ModelName=="C72" ||
                ModelName=="C82" ||
                ModelName=="C83")
            {
                //輸出用警報功能
                if (ShowParam == "E1FN" ||
                    ShowParam == "E2FN")
                {
                    // Ver is parsed again for each check. A null Ver converts to 0 and so counts
                    // as older than 21. A non-numeric Ver throws FormatException out of this
                    // method.
                    if (Convert.ToInt32(Ver) < 21)
                    {
                        // Removal is by position. The list must still be in its unfiltered order
                        // and hold at least 16 entries, or RemoveAt throws
                        // ArgumentOutOfRangeException.
                        ContentList.RemoveAt(15);
                    }
                }
                //輸出用定時器功能
                if (ShowParam == "E3FN" ||
                    ShowParam == "E4FN" ||
                    ShowParam == "E5FN" ||
                    ShowParam == "E6FN")
                {
                    if (Convert.ToInt32(Ver) < 21)
                    {
                        // The timer functions on these models drop the fifteenth entry (index 14),
                        // not the sixteenth as the alarm functions do.
                        ContentList.RemoveAt(14);
                    }
                }
                //A/D轉換時間
                if(ShowParam == "OFS1")
                {
                    if(Convert.ToInt32(Ver)>=21)
                    {
                        // From version 21 on, the extra option is appended at the end, so it
                        // follows all the options the list already held.
                        ContentList.Add("2  S16B");
                    }
                }
            }
            //C42-P，C72-P，C82-P，C83-P
            if (ModelName == "C42-P" ||
                ModelName == "C72-P" ||
                ModelName == "C82-P" ||
                ModelName == "C83-P")
            {
                //輸出用警報功能
                if (ShowParam == "E1FN" ||
                    ShowParam == "E2FN")
                {
                    if (Convert.ToInt32(Ver) < 21)
                    {
                        ContentList.RemoveAt(15);
                    }
                }
                //輸出用定時器功能
                if (ShowParam == "E3FN" ||
                    ShowParam == "E4FN")
                {
                    if (Convert.ToInt32(Ver) < 21)
                    {
                        // On the -P models, E3FN/E4FN drop index 19, while E5FN/E6FN below drop
                        // index 14, so the two pairs need separate branches.
                        ContentList.RemoveAt(19);
                    }
                }
                //輸出用定時器功能
                if (ShowParam == "E5FN" ||
                    ShowParam == "E6FN")
                {
                    if (Convert.ToInt32(Ver) < 21)
                    {
                        ContentList.RemoveAt(14);
                    }
                }
                //A/D轉換時間
                if (ShowParam == "OFS1")
                {
                    if (Convert.ToInt32(Ver) >= 21)
                    {
                        ContentList.Add("2  S16B");
                    }
                }
                //數位輸入
                if (ShowParam == "INPT")
                {
                    if (Convert.ToInt32(Ver) < 21)
                    {
                        // The list needs at least 22 entries here for RemoveAt(21) to succeed.
                        ContentList.RemoveAt(21);
                    }
                }
                //顯示選擇
                if (ShowParam == "SEL1" ||
                    ShowParam == "SEL2" ||
                    ShowParam == "SEL3" ||
                    ShowParam == "SEL4" ||
                    ShowParam == "SEL5" ||
                    ShowParam == "SEL6" ||
                    ShowParam == "SEL7" ||
                    ShowParam == "SEL8")
                {
                    if (Convert.ToInt32(Ver) < 21)
                    {
                        // The higher index is removed first so that index 34 still names the
                        // original item. In the reverse order, removing 34 would shift the old 35
                        // down to 34, and the second call would then remove the original 36
                        // instead.
                        ContentList.RemoveAt(35);
                        ContentList.RemoveAt(34);
                    }
                }
            }
            //R22
            if (ModelName == "R22")
            {
                //A/D轉換時間
                if (ShowParam == "OFS1")
                {
                    if (Convert.ToInt32(Ver) < 18)
                    {
                        // R22 uses its own threshold, 18, and removes a low index, so its OFS1
                        // list needs at least 6 entries.
                        ContentList.RemoveAt(5);
                    }
                }
            }
            //IA10
            if (ModelName == "IA10")
            {
                //加上內容
                if (ShowParam == "DSP1" ||
                    ShowParam == "DSP2")
                {
                    // Each value is read from Global.m_ParameterContentList four positions before
                    // its name's position in ParameterItemList; for example, if "OFS1" is at index
                    // 10, its value comes from index 6. If a name is missing, IndexOf gives -1,
                    // and the read at -5 throws ArgumentOutOfRangeException.
                    int Loop = ParameterItemList.IndexOf("OFS1");
                    int OFS1 = Convert.ToInt32(Global.m_ParameterContentList[Loop-4]);
                    Loop = ParameterItemList.IndexOf("OFS2");
                    int OFS2 = Convert.ToInt32(Global.m_ParameterContentList[Loop - 4]);
                    Loop = ParameterItemList.IndexOf("OFS3");
                    int OFS3 = Convert.ToInt32(Global.m_ParameterContentList[Loop - 4]);
                    Loop = ParameterItemList.IndexOf("OFS4");
                    int OFS4 = Convert.ToInt32(Global.m_ParameterContentList[Loop - 4]);
                    Loop = ParameterItemList.IndexOf("INPT1");
                    int INPT1 = Convert.ToInt32(Global.m_ParameterContentList[Loop - 4]);
                    Loop = ParameterItemList.IndexOf("A1FN");
                    int A1FN = Convert.ToInt32(Global.m_ParameterContentList[Loop - 4]);
                    Loop = ParameterItemList.IndexOf("A2FN");
                    int A2FN = Convert.ToInt32(Global.m_ParameterContentList[Loop - 4]);
                    Loop = ParameterItemList.IndexOf("A3FN");
                    int A3FN = Convert.ToInt32(Global.m_ParameterContentList[Loop - 4]);
                    Loop = ParameterItemList.IndexOf("A4FN");
                    int A4FN = Convert.ToInt32(Global.m_ParameterContentList[Loop - 4]);
                    Loop = ParameterItemList.IndexOf("A5FN");
                    int A5FN = Convert.ToInt32(Global.m_ParameterContentList[Loop - 4]);
                    //第二迴路顯示
                    if (ShowParam=="DSP2" && OFS1<=1)
                    {
                        // Remove by value drops only the first matching entry and does nothing if
                        // the entry is absent, so this block cannot fail on an already-trimmed
                        // list.
                        ContentList.Remove("1  PV2");
                    }
                    //比例演算功能
                    if (OFS1 <= 1)
                    {
                        // This applies to both DSP1 and DSP2, while PV2 above is removed only for
                        // DSP2. With OFS1 = 1, DSP2 loses both PV2 and MATH, and DSP1 loses only
                        // MATH.
                        ContentList.Remove("2  MATH");
                    }
                    //警報一
                    if (A1FN==0)
                    {
                        ContentList.Remove("3  A1.SP");
                    }
                    //警報二
                    if (A2FN == 0)
                    {
                        ContentList.Remove("4  A2.SP");
                    }
                    //警報三
                    if (A3FN == 0)
                    {
                        // A3.SP stays only when A3FN is non-zero and OFS4 equals 3. For example,
                        // A3FN = 2 with OFS4 = 1 still removes it through the else branch.
                        ContentList.Remove("5  A3.SP");
                    }
                    else
                    {
                        if (OFS4 != 3)
                        {
                            ContentList.Remove("5  A3.SP");
                        }
                    }
                    //警報四
                    if (A4FN == 0)
                    {
                        // A4.SP follows the same rule but checks OFS3: it is kept only for A4FN !=
                        // 0 and OFS3 == 3.
                        ContentList.Remove("6  A4.SP");
                    }
                    else
                    {
                        if (OFS3 != 3)
                        {
                            ContentList.Remove("6  A4.SP");
                        }
                    }
                    //警報五
                    if (A5FN == 0)
                    {
                        // A5.SP is kept when A5FN != 0 and OFS2 is 2 or more. It uses a range
                        // test, unlike the equality tests for A3 and A4, so OFS2 = 5 keeps it and
                        // OFS2 = 1 removes it.
                        ContentList.Remove("7  A5.SP");
                    }
                    else
                    {
                        if (OFS2 < 2)
                        {
                            ContentList.Remove("7  A5.SP");
                        }
                    }
                }
            }
        }
        #endregion
        #region 檢查參數是否需要顯示

        /// <summary>
        /// 檢查參數是否需要顯示
        /// </summary>
        /// <param name="ModelName">模式名稱</param>
        /// <param name="ShowParam">顯示參數</param>
        /// <param name="Ver">版本號</param>
        /// <returns>是否需要顯示</returns>
        private bool CheckParameterExist(string ModelName,string ShowParam,string Ver)
        {
            //PRON
            if (ShowParam == "PRON")
            {
                //C62,C22,R22
                if (ModelName == "C62" ||
                    ModelName == "C22" ||
                    ModelName == "R22")
                {
                    // PRON is hidden on C62/C22/R22 below version 20. The C42 families below
                    // require 21.
                    if (Convert.ToInt32(Ver) < 20)
                    {
                        return false;
                    }

                }
                //C42,C72,C82,C83
                if (ModelName == "C42" ||
                    ModelName == "C72" ||
                    ModelName == "C82" ||
                    ModelName == "C83")
                {
                    // The model groups are tested in sequence rather than with else, but a model
                    // name can match only one group, so at most one version test runs.
                    if (Convert.ToInt32(Ver) < 21)
                    {
                        return false;
                    }
                }
                //C42-P,C72-P,C82-P,C83-P
                if (ModelName == "C42-P" ||
                    ModelName == "C72-P" ||
                    ModelName == "C82-P" ||
                    ModelName == "C83-P")
                {
                    if (Convert.ToInt32(Ver) < 21)
                    {
                        return false;
                    }
                }
            }
            //E62
            if (ModelName == "E62")
            {
                //CICF
                if(ShowParam=="CICF")
                {
                    // For E62, only CICF depends on the version, and it is hidden below version 2.
                    // Every other E62 parameter is shown.
                    if (Convert.ToInt32(Ver) < 2)
                    {
                        return false;
                    }
                }
            }
            // Any model and parameter pair not caught above is shown. Ver is parsed only inside a
            // matched case, so a non-numeric Ver causes no error for the other pairs.
            return true;
        }
        #endregion
        #region 更換語系顯示資訊

        /// <summary>
        /// 更換語系顯示資訊
        /// </summary>
        /// <param name="LanguageIdx">語系編號</param>
        private void SetLanguageCulture(int LanguageIdx)
        {
            // Only CurrentUICulture of the calling thread is set, so resource lookups that follow
            // the UI culture switch languages, while CurrentCulture, and with it number and date
            // formatting, is left as it was. Other threads keep their cultures.
            switch (LanguageIdx)
            {
                case 0:     //English
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                    break;
                case 1:     //正體中文
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-TW");
                    break;
                case 2:     //簡體中文
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN");
                    break;
                case 3:     //日本語
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("ja");
                    break;
                case 4:     //한국인
                    // Korean and the two Portuguese entries use region-specific cultures, while
                    // the others use neutral ones. Portuguese needs the region to tell pt-PT (10)
                    // from pt-BR (11).
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("ko-KR");
                    break;
                case 5:     //français
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr");
                    break;
                case 6:     //Deutsch
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("de");
                    break;
                case 7:     //Italiano
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("it");
                    break;
                case 8:     //Polski
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("pl");
                    break;
                case 9:     //Español
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("es");
                    break;
                case 10:    //Português
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("pt-PT");
                    break;
                case 11:    //Brasil_português
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("pt-BR");
                    break;
                case 12:    //Русский
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("ru");
                    break;
                case 13:    //ภาษาไทย
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("th");
                    break;
                case 14:    //čeština
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("cs");
                    break;
                case 15:    //Dansk
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("da");
                    break;
                case 16:    //Nederlands
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("nl");
                    break;
                case 17:    //Svensk
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("sv");
                    break;
                case 18:    //Türk
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("tr");
                    break;
                case 19:    //Ελληνικά
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("el");
                    break;
                // Any index outside 0–19, including negative values, falls back to English, the
                // same as index 0.
                default:    //default:English
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                    break;
            }
        }
        #endregion
        #region 取得系統預設語系

        /// <summary>
        /// 取得系統預設語系
        /// </summary>
        /// <returns>系統預設語系</returns>
        public static string DetermineDefaultLanguage()
        {
            // The result is a language name such as "German", not a culture code like those used
            // in SetLanguageCulture.
            string sysCulture = "";
            // The LCID of the user's default locale; it selects the language name below. For
            // example, 1028 gives "Chinese(Traditional)" and 2052 gives "Chinese(Simplified)".
            uint i = GetUserDefaultLCID();
            switch (i)
            {
                case 2052:  //中國
                    sysCulture = "Chinese(Simplified)";
                    break;
                case 1028:  //台湾
                    sysCulture = "Chinese(Traditional)";
                    break;
                case 1036:  //法語
                    sysCulture = "French";
                    break;
                case 1031:  //德文
                    sysCulture = "German";
                    break;
                case 1040:  //意大利
                    sysCulture = "Italian";
                    break;
                case 1041:  //日本
                    sysCulture = "Japanese";
                    break;
                case 1042:  //韓国
                    sysCulture = "Korean";
                    break;
                case 1045:  //波蘭
                    sysCulture = "Polish";
                    break;
                case 1046:  //巴西 
                    sysCulture = "Brazil_Portuguese";
                    break;
                case 2070:  //葡萄牙
                    sysCulture = "Portuguese";
                    break;
                case 1049:  //俄罗斯
                    sysCulture = "Russian";
                    break;
                // Three different Spanish LCIDs share a single label, so 1034, 3082 and 13322 all
                // return "Spanish".
                case 1034:  //西班牙1
                case 3082:  //西班牙2
                case 13322: //拉丁美洲
                    sysCulture = "Spanish";
                    break;
                case 1054:  //泰國
                    sysCulture = "Thai";
                    break;
                case 1029:  //捷克
                    sysCulture = "Czech";
                    break;
                case 1030:  //丹麥
                    sysCulture = "Danish";
                    break;
                case 1043:  //荷兰
                    sysCulture = "Dutch";
                    break;
                case 1053:  //瑞典
                    sysCulture = "Swedish";
                    break;
                case 1055:  //土耳其
                    sysCulture = "Turkish";
                    break;
                case 1032:  //希腊
                    sysCulture = "Greek";
                    break;
                // Any LCID not listed, including regional variants of the languages above that
                // have other LCIDs, returns "English".
                default:    //English
                    sysCulture = "English";
                    break;
            }
            return sysCulture;
        }
        #endregion
        #region 視窗關閉

        /// <summary>
        /// 視窗關閉
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">EventArgs</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // WriteSystemTable runs before the Modbus client reference is cleared. Clearing the
            // reference makes no close or dispose call here.
            WriteSystemTable();
            if (Global.m_ModbusClient != null)
            {
                Global.m_ModbusClient = null;
            }
        }
        #endregion
        #region 關閉事件觸發

        /// <summary>
        /// 關閉事件觸發
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">CancelEventArgs</param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {

        }
        #endregion
        #region 選單項目點擊

        /// <summary>
        /// 選單項目點擊
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The switch uses the x:Name of the element that raised the event. A source that is
            // not a FrameworkElement makes the cast null, and reading Name then throws
            // NullReferenceException.
            switch ((e.Source as FrameworkElement).Name)
            {
                case "OpenFile":                //開啟設定檔
                    OpenFileFunction();
                    break;
                case "SaveFile":                //另存設定檔
                    // A value typed into a cell that is still in edit mode has not yet reached the
                    // bound data. Committing it first makes the save include it.
                    UpdateDataGrid();           //更新DataGrid裡的資料
                    SaveFileFunction();
                    break;
                case "WriteData":               //寫入設定值
                    UpdateDataGrid();           //更新DataGrid裡的資料
                    WriteDataFunction();
                    break;
                case "WriteMultipleAddr":       //複製貼上傳送
                    UpdateDataGrid();           //更新DataGrid裡的資料
                    WriteMultiAddrFunction();
                    break;
                case "Exit":                    //關閉
                    Close();
                    break;
                case "Rescan":                  //掃描設備並自動設定Address，讀取資料
                    // Global.m_LoadData is true only while DoRescan runs on this thread, and it is
                    // reset as soon as DoRescan returns.
                    Global.m_LoadData = true;
                    DoRescan();
                    Global.m_LoadData = false;
                    break;
                case "ReadData":                //讀取目前設定
                    // The read here passes (true, false), whereas the read after a single write in
                    // WriteDataFunction passes (false, true).
                    ReadDataFunction(true,false);
                    break;
                case "Configuration":           //設備資訊
                    Configuration configuration = new Configuration();
                    configuration.ShowDialog();
                    break;
                case "Help":                    //手冊
                    try
                    {
                        // A bare file name is resolved against the current working directory and
                        // opened through the shell's file association. A missing file or a missing
                        // viewer raises an exception, whose message is shown.
                        System.Diagnostics.Process.Start("GALDALIA-Set Pro.pdf");
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                    break;
                case "About":                   //關於
                    About about = new About();
                    about.ShowDialog();
                    break;
                default:
                    break;
            }
            // Marking the routed event handled stops it from bubbling on to parent elements, for
            // both matched and unmatched names.
            e.Handled = true;
        }
        #endregion
        #region 按鈕按下

        /// <summary>
        /// 按鈕按下
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            switch ((e.Source as FrameworkElement).Name)
            {
                case "ButtonOpenFile":          //開啟設定檔
                    OpenFileFunction();
                    break;
                case "ButtonSaveFileAs":        //另存設定檔
                    UpdateDataGrid();           //更新DataGrid裡的資料
                    SaveFileFunction();
                    break;
                case "ButtonWriteData":         //寫入設定值
                    UpdateDataGrid();           //更新DataGrid裡的資料
                    WriteDataFunction();
                    break;
                case "ButtonWriteMultipleAddr": //複製貼上傳送
                    UpdateDataGrid();           //更新DataGrid裡的資料
                    WriteMultiAddrFunction();
                    break;
                case "ButtonReadData":          //讀取目前設定
                    ReadDataFunction(true, false);
                    break;
                case "ButtonRescan":            //掃描設備並自動設定Address，讀取資料
                    Global.m_LoadData = true;
                    DoRescan();
                    Global.m_LoadData = false;
                    break;
                case "ButtonCopy":              //複製
                    // Copy only records the selected tab index and enables Paste. No data is
                    // copied at this point; a SelectedIndex of -1 means no tab is selected.
                    if (ControllerTab.SelectedIndex!=-1)
                    {
                        ButtonPaste.IsEnabled = true;
                        Global.m_CopySource = ControllerTab.SelectedIndex;
                    }
                    else
                    {
                        MessageBox.Show(BC_Set.Properties.Resources.PleaseSelectOneCopyNode, BC_Set.Properties.Resources.Information, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    break;
                case "ButtonPaste":             //貼上

                    // The copy source is reset and Paste is disabled whatever PasteFunction
                    // returns, so each copy allows only one paste.
                    PasteFunction("Paste");
                    Global.m_CopySource = -1;
                    ButtonPaste.IsEnabled = false;
                    break;
                case "ButtonAbout":             //關於
                    About about = new About();
                    about.ShowDialog();
                    break;
                default:
                    break;
            }
            e.Handled = true;
        }
        #endregion
        #region 更新DataGrid裡的資料

        /// <summary>
        /// 更新DataGrid裡的資料
        /// </summary>
        private void UpdateDataGrid()
        {
            // The eight grids are checked in turn, and only a grid with selected cells is
            // committed. Global.m_IsUpdateData stays true while those commits run and is set back
            // to false at the end, even if no grid committed.
            if (dg1.SelectedCells.Count != 0)
            {
                Global.m_IsUpdateData = true;
                // Commits the edit of the current cell and leaves edit mode. The result of
                // CommitEdit is not checked.
                dg1.CommitEdit(DataGridEditingUnit.Cell, true);
            }
            if (dg2.SelectedCells.Count != 0)
            {
                Global.m_IsUpdateData = true;
                dg2.CommitEdit(DataGridEditingUnit.Cell, true);
            }
            if (dg3.SelectedCells.Count != 0)
            {
                Global.m_IsUpdateData = true;
                dg3.CommitEdit(DataGridEditingUnit.Cell, true);
            }
            if (dg4.SelectedCells.Count != 0)
            {
                Global.m_IsUpdateData = true;
                dg4.CommitEdit(DataGridEditingUnit.Cell, true);
            }
            if (dg5.SelectedCells.Count != 0)
            {
                Global.m_IsUpdateData = true;
                dg5.CommitEdit(DataGridEditingUnit.Cell, true);
            }
            if (dg6.SelectedCells.Count != 0)
            {
                Global.m_IsUpdateData = true;
                dg6.CommitEdit(DataGridEditingUnit.Cell, true);
            }
            if (dg7.SelectedCells.Count != 0)
            {
                Global.m_IsUpdateData = true;
                dg7.CommitEdit(DataGridEditingUnit.Cell, true);
            }
            if (dg8.SelectedCells.Count != 0)
            {
                Global.m_IsUpdateData = true;
                dg8.CommitEdit(DataGridEditingUnit.Cell, true);
            }
            Global.m_IsUpdateData = false;
        }
        #endregion
        #region 寫入Address

        /// <summary>
        /// 寫入Address
        /// </summary>
        private void WriteMultiAddrFunction()
        {
            try
            {
                // With no tab selected, nothing happens and no message is shown.
                if (ControllerTab.SelectedIndex != -1)
                {
                    // The selected tab becomes the copy source. PasteFunction("Multi-Write")
                    // decides whether to go on, and the code then reads the target nodes from
                    // Global.m_MultiWriteNodeList.
                    Global.m_CopySource = ControllerTab.SelectedIndex;
                    // When PasteFunction returns false, the copy state is reset and the method
                    // returns before any window is shown or any write is made.
                    if (!PasteFunction("Multi-Write"))
                    {
                        Global.m_CopySource = -1;
                        ButtonPaste.IsEnabled = false;
                        return;
                    }
                    Global.m_CopySource = -1;
                    ButtonPaste.IsEnabled = false;
                    // An empty node list ends the method quietly, with no busy window and no
                    // success message.
                    if (Global.m_MultiWriteNodeList.Count == 0)
                    {
                        return;
                    }
                    // An existing message window is reused, and a new one is created only when
                    // none is stored.
                    if (Global.m_MessageWindow == null)
                    {
                        Global.m_MessageWindow = new MessageWindow();
                    }
                    Global.m_MessageWindow.Show();
                    // Invoking at Background priority on the UI thread makes the call wait until
                    // queued work of higher priority, such as layout and render, has run. The
                    // message is therefore drawn before the blocking write loop holds the thread.
                    Global.m_MessageWindow.MessageContent.Dispatcher.Invoke(new Action<DependencyProperty, Object>(Global.m_MessageWindow.MessageContent.SetValue), DispatcherPriority.Background, TextBlock.TextProperty, Properties.Resources.PleaseWaitAMoment);
                    bool Flag = true;
                    // The loop keeps going after a failure, so every node is tried. Each failing
                    // tab gets its own error box, and any failure suppresses the final success
                    // message.
                    for (int i=0;i< Global.m_MultiWriteNodeList.Count;i++)
                    {
                        if(!WriteControllerParam(Global.m_MultiWriteNodeList[i]))
                        {
                            Flag = false;
                            // The resource text is split at '^' and the tab header is inserted in
                            // single quotes between the two parts, so a text of the form A^B
                            // becomes A'header'B. The text must contain a '^' for Str[1] to exist.
                            string[] Str = Properties.Resources.WriteParameterFail.Split('^');
                            TabItem tabItem = ControllerTab.Items[Global.m_MultiWriteNodeList[i]] as TabItem;
                            MessageBox.Show(Str[0] + "\'" + tabItem.Header?.ToString() + "\'" + Str[1], Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    Global.m_MessageWindow.Close();
                    Global.m_MessageWindow = null;
                    if (Flag)
                        MessageBox.Show(Properties.Resources.WriteSuccessfully, Properties.Resources.Information, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                // The null-conditional close covers an exception raised before the window was
                // created, and the stored window is then cleared so the next write creates a fresh
                // one.
                Global.m_MessageWindow?.Close();
                Global.m_MessageWindow = null;
                MessageBox.Show(ex.Message, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion
        #region 寫入參數

        /// <summary>
        /// 寫入參數
        /// </summary>
        private void WriteDataFunction()
        {
            // Only the selected tab is written. Unlike the multi-write path, this method has no
            // catch, so exceptions from the write reach the caller.
            bool Flag = true;
            if (ControllerTab.SelectedIndex != -1)
            {
                if(Global.m_MessageWindow==null)
                {
                    Global.m_MessageWindow = new MessageWindow();
                }
                Global.m_MessageWindow.Show();
                Global.m_MessageWindow.MessageContent.Dispatcher.Invoke(new Action<DependencyProperty, Object>(Global.m_MessageWindow.MessageContent.SetValue), DispatcherPriority.Background, TextBlock.TextProperty, Properties.Resources.PleaseWaitAMoment);
                //寫入參數
                if (WriteControllerParam(ControllerTab.SelectedIndex))
                {
                    // After a successful write, the values are read back while the busy window is
                    // still open, so the success message comes after the readback.
                    Global.m_MainWindow.ReadDataFunction(false, true);
                }
                else
                {
                    Flag = false;
                }
                // The busy window is closed and cleared before any message box appears, on both
                // success and failure.
                Global.m_MessageWindow.Close();
                Global.m_MessageWindow = null;
                if (Flag)
                {
                    MessageBox.Show(Properties.Resources.WriteSuccessfully, Properties.Resources.Information, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    // The failure text is built the same way as in the multi-write path, with the
                    // selected tab's header inserted between the two parts at '^'.
                    string[] Str = Properties.Resources.WriteParameterFail.Split('^');
                    TabItem tabItem = ControllerTab.Items[ControllerTab.SelectedIndex] as TabItem;
                    MessageBox.Show(Str[0]+"\'"+tabItem.Header?.ToString()+"\'"+Str[1], Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }                   
            }
        }
        #endregion
    }
}
