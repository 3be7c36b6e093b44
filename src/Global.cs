using System;
using System.Collections.Generic;
using ModbusClient;
using System.Windows;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.ComponentModel;
using System.Threading;
using System.Windows.Interop;
using System.Windows.Documents;
using System.Data;

namespace BC_Set
{
    /// <summary>
    /// Process-wide static state shared by all windows: version, the Bank.cfg buffer, controller
    /// model tables, scaling tables and INI helpers.
    /// </summary>
    class Global
    {
        /// <summary>
        /// Selectors for GetLocaleInfo. The high values at the end are flags that are OR-ed onto a
        /// selector, not selectors themselves.
        /// </summary>
        public enum LCTYPE : uint
        {
            LOCALE_SENGLISHLANGUAGENAME = 0x00001001,   // English name of language
            LOCALE_SABBREVLANGNAME = 0x00000003,   // abbreviated language name
            LOCALE_SNATIVELANGUAGENAME = 0x00000004,   // native name of language
            LOCALE_SLOCALIZEDLANGUAGENAME = 0x0000006F,   // localized name of language
            LOCALE_SLOCALIZEDCOUNTRYNAME = 0x00000006,   // localized name of country
            LOCALE_SENGLISHCOUNTRYNAME = 0x00001002,   // English name of country
            LOCALE_SNATIVECOUNTRYNAME = 0x00000008,   // native name of country
            LOCALE_ICOUNTRY = 0x00000005,   // country code
            LOCALE_SABBREVCTRYNAME = 0x00000007,   // abbreviated country name
            LOCALE_IGEOID = 0x0000005B,   // geographical location id
            LOCALE_IDEFAULTLANGUAGE = 0x00000009,   // default language id
            LOCALE_IDEFAULTCOUNTRY = 0x0000000A,   // default country code
            LOCALE_IDEFAULTANSICODEPAGE = 0x00001004,   // default ansi code page
            LOCALE_IDEFAULTCODEPAGE = 0x0000000B,   // default oem code page
            LOCALE_IDEFAULTMACCODEPAGE = 0x00001011,   // default mac code page
            LOCALE_SLIST = 0x0000000C,   // list item separator
            LOCALE_IMEASURE = 0x0000000D,   // 0 = metric, 1 = US
            LOCALE_SDECIMAL = 0x0000000E,   // decimal separator
            LOCALE_STHOUSAND = 0x0000000F,   // thousand separator
            LOCALE_SGROUPING = 0x00000010,   // digit grouping
            LOCALE_IDIGITS = 0x00000011,   // number of fractional digits
            LOCALE_ILZERO = 0x00000012,   // leading zeros for decimal
            LOCALE_INEGNUMBER = 0x00001010,   // negative number mode
            LOCALE_SNATIVEDIGITS = 0x00000013,   // native ascii 0-9
            LOCALE_SCURRENCY = 0x00000014,   // local monetary symbol
            LOCALE_SINTLSYMBOL = 0x00000015,   // intl monetary symbol
            LOCALE_SMONDECIMALSEP = 0x00000016,   // monetary decimal separator
            LOCALE_SMONTHOUSANDSEP = 0x00000017,   // monetary thousand separator
            LOCALE_SMONGROUPING = 0x00000018,   // monetary grouping
            LOCALE_ICURRDIGITS = 0x00000019,   // # local monetary digits
            LOCALE_IINTLCURRDIGITS = 0x0000001A,   // # intl monetary digits
            LOCALE_ICURRENCY = 0x0000001B,   // positive currency mode
            LOCALE_INEGCURR = 0x0000001C,   // negative currency mode
            LOCALE_SPOSINFINITY = 0x0000006A,   // + Infinity
            LOCALE_SNEGINFINITY = 0x0000006B,   // - Infinity
            LOCALE_SNAN = 0x00000069,   // Not a Number
            LOCALE_SDATE = 0x0000001D,   // date separator
            LOCALE_STIME = 0x0000001E,   // time separator
            LOCALE_SSHORTDATE = 0x0000001F,   // short date format string
            LOCALE_SLONGDATE = 0x00000020,   // long date format string
            LOCALE_STIMEFORMAT = 0x00001003,   // time format string
            LOCALE_IDATE = 0x00000021,   // short date format ordering
            LOCALE_ILDATE = 0x00000022,   // long date format ordering
            LOCALE_ITIME = 0x00000023,   // time format specifier
            LOCALE_ITIMEMARKPOSN = 0x00001005,   // time marker position
            LOCALE_ICENTURY = 0x00000024,   // century format specifier (short date)
            LOCALE_ITLZERO = 0x00000025,   // leading zeros in time field
            LOCALE_IDAYLZERO = 0x00000026,   // leading zeros in day field (short date)
            LOCALE_IMONLZERO = 0x00000027,   // leading zeros in month field (short date)
            LOCALE_S1159 = 0x00000028,   // AM designator
            LOCALE_S2359 = 0x00000029,   // PM designator
            LOCALE_ICALENDARTYPE = 0x00001009,   // type of calendar specifier
            LOCALE_IOPTIONALCALENDAR = 0x0000100B,   // additional calendar types specifier
            LOCALE_IFIRSTDAYOFWEEK = 0x0000100C,   // first day of week specifier
            LOCALE_IFIRSTWEEKOFYEAR = 0x0000100D,   // first week of year specifier
            LOCALE_SDAYNAME1 = 0x0000002A,   // long name for Monday
            LOCALE_SDAYNAME2 = 0x0000002B,   // long name for Tuesday
            LOCALE_SDAYNAME3 = 0x0000002C,   // long name for Wednesday
            LOCALE_SDAYNAME4 = 0x0000002D,   // long name for Thursday
            LOCALE_SDAYNAME5 = 0x0000002E,   // long name for Friday
            LOCALE_SDAYNAME6 = 0x0000002F,   // long name for Saturday
            LOCALE_SDAYNAME7 = 0x00000030,   // long name for Sunday
            LOCALE_SABBREVDAYNAME1 = 0x00000031,   // abbreviated name for Monday
            LOCALE_SABBREVDAYNAME2 = 0x00000032,   // abbreviated name for Tuesday
            LOCALE_SABBREVDAYNAME3 = 0x00000033,   // abbreviated name for Wednesday
            LOCALE_SABBREVDAYNAME4 = 0x00000034,   // abbreviated name for Thursday
            LOCALE_SABBREVDAYNAME5 = 0x00000035,   // abbreviated name for Friday
            LOCALE_SABBREVDAYNAME6 = 0x00000036,   // abbreviated name for Saturday
            LOCALE_SABBREVDAYNAME7 = 0x00000037,   // abbreviated name for Sunday
            LOCALE_SMONTHNAME1 = 0x00000038,   // long name for January
            LOCALE_SMONTHNAME2 = 0x00000039,   // long name for February
            LOCALE_SMONTHNAME3 = 0x0000003A,   // long name for March
            LOCALE_SMONTHNAME4 = 0x0000003B,   // long name for April
            LOCALE_SMONTHNAME5 = 0x0000003C,   // long name for May
            LOCALE_SMONTHNAME6 = 0x0000003D,   // long name for June
            LOCALE_SMONTHNAME7 = 0x0000003E,   // long name for July
            LOCALE_SMONTHNAME8 = 0x0000003F,   // long name for August
            LOCALE_SMONTHNAME9 = 0x00000040,   // long name for September
            LOCALE_SMONTHNAME10 = 0x00000041,   // long name for October
            LOCALE_SMONTHNAME11 = 0x00000042,   // long name for November
            LOCALE_SMONTHNAME12 = 0x00000043,   // long name for December
            LOCALE_SMONTHNAME13 = 0x0000100E,   // long name for 13th month (if exists)
            LOCALE_SABBREVMONTHNAME1 = 0x00000044,   // abbreviated name for January
            LOCALE_SABBREVMONTHNAME2 = 0x00000045,   // abbreviated name for February
            LOCALE_SABBREVMONTHNAME3 = 0x00000046,   // abbreviated name for March
            LOCALE_SABBREVMONTHNAME4 = 0x00000047,   // abbreviated name for April
            LOCALE_SABBREVMONTHNAME5 = 0x00000048,   // abbreviated name for May
            LOCALE_SABBREVMONTHNAME6 = 0x00000049,   // abbreviated name for June
            LOCALE_SABBREVMONTHNAME7 = 0x0000004A,   // abbreviated name for July
            LOCALE_SABBREVMONTHNAME8 = 0x0000004B,   // abbreviated name for August
            LOCALE_SABBREVMONTHNAME9 = 0x0000004C,   // abbreviated name for September
            LOCALE_SABBREVMONTHNAME10 = 0x0000004D,   // abbreviated name for October
            LOCALE_SABBREVMONTHNAME11 = 0x0000004E,   // abbreviated name for November
            LOCALE_SABBREVMONTHNAME12 = 0x0000004F,   // abbreviated name for December
            LOCALE_SABBREVMONTHNAME13 = 0x0000100F,   // abbreviated name for 13th month (if exists)
            LOCALE_SPOSITIVESIGN = 0x00000050,   // positive sign
            LOCALE_SNEGATIVESIGN = 0x00000051,   // negative sign
            LOCALE_IPOSSIGNPOSN = 0x00000052,   // positive sign position (derived from INEGCURR)
            LOCALE_INEGSIGNPOSN = 0x00000053,   // negative sign position (derived from INEGCURR)
            LOCALE_IPOSSYMPRECEDES = 0x00000054,   // mon sym precedes pos amt (derived from IPOSCURR)
            LOCALE_IPOSSEPBYSPACE = 0x00000055,   // mon sym sep by space from pos amt (derived from IPOSCURR)
            LOCALE_INEGSYMPRECEDES = 0x00000056,   // mon sym precedes neg amt (derived from INEGCURR)
            LOCALE_INEGSEPBYSPACE = 0x00000057,   // mon sym sep by space from neg amt (derived from INEGCURR)
            LOCALE_FONTSIGNATURE = 0x00000058,   // font signature
            LOCALE_SISO639LANGNAME = 0x00000059,   // ISO abbreviated language name
            LOCALE_SISO3166CTRYNAME = 0x0000005A,   // ISO abbreviated country name
            LOCALE_IDEFAULTEBCDICCODEPAGE = 0x00001012,   // default ebcdic code page
            LOCALE_IPAPERSIZE = 0x0000100A,   // 1 = letter, 5 = legal, 8 = a3, 9 = a4
            LOCALE_SENGCURRNAME = 0x00001007,   // english name of currency
            LOCALE_SNATIVECURRNAME = 0x00001008,   // native name of currency
            LOCALE_SYEARMONTH = 0x00001006,   // year month format string
            LOCALE_SSORTNAME = 0x00001013,   // sort name
            LOCALE_IDIGITSUBSTITUTION = 0x00001014,   // 0 = context, 1 = none, 2 = national
            LOCALE_SNAME = 0x0000005C,   // locale name (ie: en-us)
            LOCALE_SDURATION = 0x0000005D,   // time duration format
            LOCALE_SKEYBOARDSTOINSTALL = 0x0000005E,   // build numbers of keyboard layouts to be installed during OS install
            LOCALE_SSHORTESTDAYNAME1 = 0x00000060,   // Shortest abbreviated day name for Monday
            LOCALE_SSHORTESTDAYNAME2 = 0x00000061,   // Shortest abbreviated day name for Tuesday
            LOCALE_SSHORTESTDAYNAME3 = 0x00000062,   // Shortest abbreviated day name for Wednesday
            LOCALE_SSHORTESTDAYNAME4 = 0x00000063,   // Shortest abbreviated day name for Thursday
            LOCALE_SSHORTESTDAYNAME5 = 0x00000064,   // Shortest abbreviated day name for Friday
            LOCALE_SSHORTESTDAYNAME6 = 0x00000065,   // Shortest abbreviated day name for Saturday
            LOCALE_SSHORTESTDAYNAME7 = 0x00000066,   // Shortest abbreviated day name for Sunday
            LOCALE_SISO639LANGNAME2 = 0x00000067,   // 3 character ISO abbreviated language name
            LOCALE_SISO3166CTRYNAME2 = 0x00000068,   // 3 character ISO country name
            LOCALE_SPARENT = 0x0000006d,   // Fallback name for resources
            LOCALE_SCONSOLEFALLBACKNAME = 0x0000006e,   // Fallback name for within the console
            LOCALE_SSCRIPTS = 0x0000006C,   // Language Groups available for use with this locale

            LOCALE_RETURN_NUMBER = 0x20000000,   // return number instead of string
            LOCALE_RETURN_GENITIVE_NAMES = 0x10000000,   // Flag to get the Genitive form of month names

            LOCALE_SLOCALIZEDDISPLAYNAME = 0x00000002,   // localized name of locale, eg "German (Germany)" in UI language
            LOCALE_SENGLISHDISPLAYNAME = 0x00000072,   //  Display name (language + country usually) in English, eg "German (Germany)"
            LOCALE_SNATIVEDISPLAYNAME = 0x00000073,   //  Display name in native locale language, eg "Deutsch (Deutschland)

            LOCALE_NOUSEROVERRIDE = 0x80000000,   // do not use user overrides
        }

        /// <summary>
        /// DetermineDefaultLanguage maps the LCID returned here onto a LanguageList name.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern uint GetUserDefaultLCID();

        /// <summary>
        /// Returns the number of characters written, including the terminating NUL, or 0 on
        /// failure.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int GetLocaleInfo(uint Locale, LCTYPE LCType, [Out] StringBuilder lpLCData, int cchData);

        /// <summary>
        /// Returns the user's decimal separator. If GetLocaleInfo fails, nothing was copied, so
        /// appending '.' leaves exactly ".".
        /// </summary>
        public static StringBuilder GetDecSymbol()
        {
            StringBuilder strSymbol = new StringBuilder(10);
            uint userLcid = GetUserDefaultLCID();
            // The capacity is passed as cchData, so the API never writes more than 10 characters
            // into the builder.
            int iElmtsCopied = GetLocaleInfo(userLcid, LCTYPE.LOCALE_SDECIMAL, strSymbol, strSymbol.Capacity);

            if (iElmtsCopied == 0)
                strSymbol.Append('.');

            return strSymbol;
        }

        public static Mutex appMutex;

        public static ushort m_Ver_Major = 1;
        public static ushort m_Ver_Minor = 3;
        public static ushort m_Ver_BugFixed = 0;
        public static ushort m_Ver_Beta = 3;
        public static bool m_Is_Beta_Ver = true;
        public static bool m_CreateOLEServer = false;
        public static bool m_LoadData = false;
        public static bool m_UseLocalParameter = false;
        public static bool m_UserEdited = false;
        public static bool m_IsUpdateData = false;
        public static string m_DataBaseName = "";
        public static string DEFAULTPASSWORD = "26530493";
        public static string m_DBVersion = "";
        public static string m_ImportType = "Modbus_RS232";
        public static string m_ProductName = "";
        public static string m_Company = "";
        public static string m_DecimalSeparator = "";
        public static SystemInfo m_SystemInfo = new();
        /// <summary>
        /// Selects which record of Bank.cfg the Configuration window edits. The record offset is
        /// this value × CModbusClient.BankRecordSize.
        /// </summary>
        public static int m_BankNum = 9;
        public static int m_Timeout = 1000;
        public static int m_GatewayNode = 0;
        public static int m_DllDataLength = 0;
        public static int m_NoOfNC200 = 0;
        public static int m_CopySource = -1;
        public static int m_MaxRowCount = 36;
        /// <summary>
        /// This is just below double.MaxValue (about 1.797E+308), far outside every scaled range
        /// below, whose largest magnitude is 65535.
        /// </summary>
        public static double ERRORVALUE = 1.7E+308;

        /// <summary>
        /// Null until ReadBankConfigure or Configuration.OK_Click fills it. Both of them size it to
        /// 1000 bytes.
        /// </summary>
        public static byte[] m_DllSetBuffer = null;


        /// <summary>
        /// Built during type initialisation. m_CreateOLEServer is passed by ref, so its value after
        /// this line is whatever the constructor left in it.
        /// </summary>
        public static CModbusClient m_ModbusClient = new CModbusClient(ref m_CreateOLEServer);
        public static MainWindow m_MainWindow;

        public static List<double> m_ProgCodeList = [];
        public static List<string> m_ModelNameList = [];
        public static List<int> m_NodeAddrList = [];
        public static List<int> m_16BRegister = [];
        public static List<string> m_ParameterContentList = [];
        public static List<string> m_ControllerStatus = [];
        public static List<string> m_TabItemList = [];
        public static List<int> m_MultiWriteNodeList = [];

        public static int m_CurrentIdx = 0;
        public static List<byte[]> m_ReadDataBufferList = [];
        public static decimal m_NodeAddrStart = 1;
        public static decimal m_NodeAddrEnd = 1;

        public static MessageWindow? m_MessageWindow = null;

        public static List<string> LanguageList =
        [
            "English",
            "Chinese(Traditional)",
            "Chinese(Simplified)",
            "Japanese",
            "Korean",
            "French",
            "German",
            "Italian",
            "Polish",
            "Spanish",
            "Portuguese",
            "Brazil_Portuguese",
            "Russian",
            "Thai",
            "Czech",
            "Danish",
            "Dutch",
            "Swedish",
            "Turkish",
            "Greek",
        ];

        /// <summary>
        /// The position in this list is the index into ControllerReadCount and
        /// ControllerUpdateCount. For example, "NC200" is at index 31, and both counts there are
        /// 3351.
        /// </summary>
        public static List<string> ControllerModelList =
        [
            "2500",
            "9300",
            "L91",
            "8300",
            "4300",
            "9100",
            "8100",
            "4100",
            "7100",
            "C22",
            "R22",
            "RSC",
            "L22",
            "NC30",
            "C21",
            "C91",
            "L41",
            "P41",
            "P91",
            "C42",
            "C42-P",
            "L42",
            "C62",
            "L62",
            "C72",
            "C72-P",
            "C82",
            "C83",
            "C82-P",
            "C83-P",
            "9100(V6.52)",
            "NC200",
            "PCM",
            "WP10",
            "RSC_DRATAZO",
            "E62",
            "CM5X",
            "IA10",
        ];

        // Keep in sync with ControllerModelList
        public static List<int> ControllerReadCount =
        [
            149,
            149,
            144,
            149,
            149,
            77,
            77,
            77,
            77,
            156,
            156,
            62,
            144,
            64,
            77,
            77,
            144,
            118,
            118,
            156,
            223,
            144,
            156,
            144,
            156,
            223,
            156,
            156,
            223,
            223,
            77,
            3351,
            118,
            97,
            62,
            73,
            124,
            180,
        ];

        // Keep in sync with ControllerModelList
        public static List<int> ControllerUpdateCount =
        [
            139,
            139,
            132,
            139,
            139,
            70,
            70,
            70,
            70,
            154,
            154,
            61,
            133,
            54,
            68,
            68,
            132,
            143,
            143,
            154,
            222,
            133,
            154,
            133,
            154,
            222,
            154,
            154,
            222,
            222,
            70,
            3351,
            143,
            97,
            61,
            73,
            124,
            180,
        ];

        /// <summary>
        /// All five range tables are indexed by decimal-place count 0..5; each entry is the first
        /// divided by 10^index. AI low and high span 65535, for example 45536 + 19999 = 65535.
        /// </summary>
        public static List<double> AI_RngLo =
        [
            -19999,
            -1999.9,
            -199.99,
            -19.999,
            -1.9999,
            -0.19999,
        ];

        public static List<double> AI_RngHi =
        [
            45536,
            4553.6,
            455.36,
            45.536,
            4.5536,
            .45536,
        ];
        /// <summary>
        /// These are the signed 16-bit limits scaled by decimals. At index 2 they become
        /// -327.68..327.67.
        /// </summary>
        public static List<double> Math_RngLo =
        [
            -32768,
            -3276.8,
            -327.68,
            -32.768,
            -3.2768,
            -.32768,
        ];
        public static List<double> Math_RngHi =
        [
            32767,
            3276.7,
            327.67,
            32.767,
            3.2767,
            .32767,
        ];
        /// <summary>
        /// This is the unsigned 16-bit maximum 65535 scaled by decimals. At index 3 it is 65.535.
        /// </summary>
        public static List<double> Unsign_Scl_Hi =
        [
            65535,
            6553.5,
            655.35,
            65.535,
            6.5535,
            0.65535,
        ];

        public static string[] HomePageItem =
        [
            "PASS",
            "ASP1",
            "ASP2",
            "ASP3",
            "PB1",
            "TI1",
            "TD1",
            "CYC1",
        ];

        /// <summary>
        /// ControllerDec[d] × ShiftDec[d] is 1 for every d. For example, a raw 1234 at d = 2 gives
        /// 1234 × 0.01 = 12.34, and 12.34 × 100 = 1234. Because 0.1 has no exact binary form,
        /// results may need rounding.
        /// </summary>
        public static double[] ControllerDec =
        [
            1,
            10,
            100,
            1000,
            10000,
            100000

        ];

        public static double[] ShiftDec =
        [
            1,
            0.1,
            0.01,
            0.001,
           0.0001,
           0.00001,
        ];

        /// <summary>
        /// This table holds the same multipliers as ControllerDec.
        /// </summary>
        public static double[] VR18Dec_Table =
        {
            1,
            10,
            100,
            1000,
            10000,
            100000
        };


        /// <summary>
        /// Sequential layout keeps the three byte fields in declaration order whenever the object
        /// is marshalled.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public class SystemInfo
        {
            public byte m_Language = 0;
            public byte m_ConnectStartNode = 0;
            public byte m_ConnectEndNode = 0;
        }

        //資料列的編輯方式: 數值 (TextBox) 或清單 (ComboBox)
        public enum ItemDataType
        {
            CheckData = 0,
            ComboData = 1,
        }

        /// <summary>
        /// A plain row with no change notification. ControllerData is the bindable form and also
        /// carries IsEnable and ParameterListIdx.
        /// </summary>
        public class ControllerItem
        {
            public int RegAddr
            {
                get;
                set;
            }
            public string? ParamName
            {
                get;
                set;
            }
            public int DataType
            {
                get;
                set;
            }
            public object DataValue
            {
                get;
                set;
            }
            public string[]? Items
            {
                get;
                set;
            }
        }

        /// <summary>
        /// A bindable grid row. Every setter raises PropertyChanged only when the new value differs
        /// from the stored one.
        /// </summary>
        public class ControllerData : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler? PropertyChanged;

            /// <summary>
            /// The name passed in must match the property name exactly, or WPF bindings will not
            /// refresh.
            /// </summary>
            private void Notify(string PropertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }

            private int m_RegAddr;
            public int RegAddr
            {
                get { return m_RegAddr; }
                set
                {
                    if (value != m_RegAddr)
                    {
                        m_RegAddr = value;
                        Notify("RegAddr");
                    }
                }
            }

            private string? m_ParamName;
            public string? ParamName
            {
                get { return m_ParamName; }
                set
                {
                    if (value != m_ParamName)
                    {
                        m_ParamName = value;
                        Notify("ParamName");
                    }
                }
            }

            private int m_DataType;
            public int DataType
            {
                get { return m_DataType; }
                set
                {
                    if (value != m_DataType)
                    {
                        m_DataType = value;
                        Notify("DataType");
                    }
                }
            }
            private object m_DataValue;
            public object DataValue
            {
                get { return m_DataValue; }
                set
                {
                    // DataValue is an object, so != compares references. A new boxed number equal
                    // to the old one still counts as a change and notifies.
                    if (value != m_DataValue)
                    {
                        m_DataValue = value;
                        Notify("DataValue");
                    }
                }
            }

            private string[]? m_Items;
            public string[]? Items
            {
                get { return m_Items; }
                set
                {
                    // Arrays are compared by reference too, so assigning a new array with the same
                    // contents still notifies.
                    if (value != m_Items)
                    {
                        m_Items = value;
                        Notify("Items");
                    }
                }
            }

            private bool m_IsEnable;
            public bool IsEnable
            {
                get { return m_IsEnable; }
                set
                {
                    if (value != m_IsEnable)
                    {
                        m_IsEnable = value;
                        Notify("IsEnable");
                    }
                }
            }

            private int m_ParameterListIdx;
            public int ParameterListIdx
            {
                get { return m_ParameterListIdx; }
                set
                {
                    if (value != m_ParameterListIdx)
                    {
                        m_ParameterListIdx = value;
                        Notify("ParameterListIdx");
                    }
                }
            }
        }

        public static class IniFileControl
        {
            [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
            private static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);

            [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern long WritePrivateProfileString(string mpAppName, string mpKeyName, string mpDefault, string mpFileName);

            [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
            private static extern int GetPrivateProfileSection(string lpAppName, byte[] lpszReturnBuffer, int nSize, string lpFileName);

            [DllImport("kernel32")]
            private static extern uint GetPrivateProfileSectionNames(IntPtr pszReturnBuffer, uint nSize, string lpFileName);


            /// <summary>
            /// Returns key names from one INI section. For "Item" the '=' must be at index 3 or
            /// later; for "Parameter" at index 2 or later. Any other KeyType gives an empty list.
            /// For example, "AB=1" is kept only for "Parameter".
            /// </summary>
            public static List<string> GetKeys(string iniFile, String Section, String KeyType)
            {
                Byte[] buffer = new Byte[32767 * 2]; // nSize counts UTF-16 characters
                GetPrivateProfileSection(Section, buffer, 32767, iniFile);

                // The section comes back as NUL-separated UTF-16 "key=value" entries. Trimming
                // first stops the unused buffer tail from producing empty entries. An empty or
                // missing section yields one "" entry, which has no '=' and is skipped.
                String[] aKeys = System.Text.Encoding.Unicode.GetString(buffer).Trim('\0').Split('\0');

                List<string> KeyList = new List<string>();

                foreach (string Key in aKeys)
                {

                    if (KeyType == "Item")
                    {
                        if (Key.IndexOf("=") > 2)
                        {
                            KeyList.Add(Key.Substring(0, Key.IndexOf("=")));
                        }
                    }

                    if (KeyType == "Parameter")
                    {
                        if (Key.IndexOf("=") > 1)
                        {
                            KeyList.Add(Key.Substring(0, Key.IndexOf("=")));
                        }
                    }

                }
                return KeyList;
            }

            /// <summary>
            /// Returns null when the file has no sections or cannot be read. The import has no
            /// CharSet, so it uses the ANSI entry point, and the result is decoded as ANSI.
            /// </summary>
            public static string[] SectionNames(string path)
            {
                path = System.IO.Path.GetFullPath(path);
                uint MAX_BUFFER = 32767;
                // The block is freed on both return paths.
                IntPtr pReturnedString = System.Runtime.InteropServices.Marshal.AllocCoTaskMem((int)MAX_BUFFER);
                uint bytesReturned = GetPrivateProfileSectionNames(pReturnedString, MAX_BUFFER, path);
                if (bytesReturned != 0)
                {
                    string local = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(pReturnedString, (int)bytesReturned).ToString();
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pReturnedString);

                    //use of Substring below removes terminating null for split
                    return local.Substring(0, local.Length - 1).Split('\0');
                }
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pReturnedString);
                return null;
            }

            /// <summary>
            /// A missing key yields DefaultValue, and a null FilePath yields "". Values longer than
            /// 254 characters are cut, because the 255-character buffer includes the NUL.
            /// </summary>
            public static string ContentReader(string Section, string Selectkey, string DefaultValue, string FilePath)
            {
                string ContentReader = "";
                //定義StringBuilder變數
                StringBuilder temp = new StringBuilder(255);
                //如果路徑不為null
                if (FilePath != null)
                {
                    //獲取該鍵值對所指向的鍵值
                    GetPrivateProfileString(Section, Selectkey, DefaultValue, temp, 255, FilePath);
                    ContentReader = temp.ToString();
                    temp = null;
                }
                return ContentReader;
            }

            /// <summary>
            /// Counts consecutive numeric keys starting at StartIndex and stops at the first
            /// missing one. For example, keys 1, 2, 3, 5 counted from 1 give 3. A key with an empty
            /// value also stops the count, because it cannot be told apart from a missing key.
            /// </summary>
            public static int CalculateIniList(string sectionName, string iniFilePath, int StartIndex)
            {
                string Idx;
                int TempIndex = StartIndex;
                int DataCount = 0;
                do
                {
                    Idx = ContentReader(sectionName, TempIndex.ToString(), "", iniFilePath);
                    if (Idx != "")
                    {
                        TempIndex++;
                        DataCount++;
                    }
                } while (Idx != "");
                return DataCount;
            }
        }

        /// <summary>
        /// Loads Bank.cfg into m_DllSetBuffer. OpenOrCreate creates an empty file when none exists.
        /// In that case the user is sent to Configuration, whose OK writes the file, and nothing is
        /// loaded here.
        /// </summary>
        public static void ReadBankConfigure(string Path)
        {
            byte[] bytes = new byte[1000];
            // ReadWrite sharing lets this open succeed while another handle on the same file is
            // open.
            FileStream DLLfileStream = File.Open(Path + "\\Bank.cfg", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);

            if (DLLfileStream.Length == 0)
            {
                DLLfileStream.Close();
                MessageBox.Show(BC_Set.Properties.Resources.YouShouldSetUpConfigureFirst, BC_Set.Properties.Resources.Information, MessageBoxButton.OK, MessageBoxImage.Information);
                Configuration configure = new Configuration();
                configure.ShowDialog();
                return;
            }

            BinaryReader DLLfileReader = new BinaryReader(DLLfileStream);
            // Up to 1000 bytes are read. If the file is shorter, the rest of the array stays zero,
            // and those zeros are copied over any earlier buffer contents below.
            DLLfileReader.Read(bytes, 0, bytes.Length);
            DLLfileReader.Close();
            DLLfileStream.Close();
            if (m_DllSetBuffer == null)
            {
                m_DllSetBuffer = bytes;
            }
            else
            {
                Array.Resize(ref m_DllSetBuffer, 1000);
                Array.Copy(bytes, m_DllSetBuffer, 1000);
            }


        }

        /// <summary>
        /// Writes the buffer from the start of Bank.cfg. OpenOrCreate does not shorten an existing
        /// file, so bytes past the buffer length keep their old values. With a null buffer, the
        /// file is only created.
        /// </summary>
        public static void WriteBankConfigure(string Path)
        {
            FileStream DLLfileStream = File.Open(Path + "\\Bank.cfg", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            if (m_DllSetBuffer != null)
            {
                DLLfileStream.Write(m_DllSetBuffer, 0, m_DllSetBuffer.Length);
            }
            DLLfileStream.Flush();
            DLLfileStream.Close();
        }
    }
}
