/*
 * Drives the main window of a WPF utility that reads and writes firmware setup options through the
 * native AldeTor wrapper in common. On load it initializes the library, stops unless the BIOS
 * version prefix and a set firmware password pass its checks, and fills the version and DMI
 * labels. It then loads per-model block flags and label overrides from XML files it creates when
 * they are missing, reads the settings and draws the checkboxes. Every read and write passes
 * through AldeTor.ini: ReadButton_Click copies firmware settings into the ini and GUI_update draws
 * from it, while WriteButton_Click stores checkbox states in the ini and applies them from there.
 * The bl* fields hold the last parsed ini values and the blBlk* fields the per-model allow flags;
 * SetBlockItems must fill the latter before GUI_update runs, because each box shows the AND of
 * both.
 */
using AldeTor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Text;
using System.Xml.Serialization;

namespace AldeTor_GUI
{
    public partial class MainWindow
    {
        /// <summary>
        /// Last values parsed from the AldeTor section of AldeTor.ini by GUI_update, one per
        /// checkbox. A key that fails to parse leaves its field false rather than keeping the
        /// earlier value, because Boolean.TryParse always assigns its out argument.
        /// </summary>
        bool blCSMSUPPORT;
        bool blQUICKBOOT;
        bool blLEGACYBOOT;
        bool blNETWORKSTACK;
        bool blFRONTCAMERA;
        bool blREARCAMERA;
        bool blWIFI;
        bool blBLUETOOTH;
        bool blWWAN;
        bool blLAN;
        bool blGPS;
        bool blTOUCH;
        bool blSENSORHUB;
        bool blUSBPORT1;
        bool blUSBPORT2;
        bool blMSR;
        bool blBARCODE;
        bool blFINGERPRINTER;
        bool blAUDIOCONTROLLER;


        /// <summary>
        /// Per-model allow flags copied from the matching AldeTorBlockItem by SetBlockItems; true
        /// lets the checkbox be used. As plain fields they start false, so if SetBlockItems returns
        /// early for an unknown EC major version, GUI_update draws every box unchecked.
        /// </summary>
        bool blBlkCSMSUPPORT;
        bool blBlkQUICKBOOT;
        bool blBlkLEGACYBOOT;
        bool blBlkNETWORKSTACK;
        bool blBlkFRONTCAMERA;
        bool blBlkREARCAMERA;
        bool blBlkWIFI;
        bool blBlkBLUETOOTH;
        bool blBlkWWAN;
        bool blBlkLAN;
        bool blBlkGPS;
        bool blBlkTOUCH;
        bool blBlkSENSORHUB;
        bool blBlkUSBPORT1;
       bool blBlkUSBPORT2;
        bool blBlkMSR;
        bool blBlkBARCODE;
        bool blBlkFINGERPRINTER;
        bool blBlkAUDIOCONTROLLER;
        /// <summary>
        /// GUI_update and WriteButton_Click each assign a new instance built from strAldeTor on
        /// every call, so nothing from an earlier call carries over through this field.
        /// </summary>
        Ini.IniFile iniAldeTor;
        /// <summary>
        /// Delegate type with the same signature as ChangeLabel, so that method can be wrapped in
        /// an instance of it.
        /// </summary>
        private delegate void _ChangeLabel(System.Windows.Controls.Label label_in, string input);
        static string strAldeTorDir = @"C:\Users\Public\Desktop\AldeTor\source\";
        static string strAldeTorFile = "AldeTor.ini";

        /// <summary>
        /// Full ini path. Static fields are initialized before any instance field, so both parts
        /// already hold their values when this concatenation runs.
        /// </summary>
        string strAldeTor = strAldeTorDir + strAldeTorFile;
        /// <summary>
        /// Starts as an empty index and is replaced by the contents of HotFix.xml in
        /// MainWindow_Loaded.
        /// </summary>
        BIOS_Setup_hotfix_index bIOS_Setup_Hotfix_Index = new BIOS_Setup_hotfix_index();
 
        /// <summary>
        /// Bare file name; in SetBlockItems it is only ever used joined to the folder above
        /// strAldeTorDir.
        /// </summary>
        String strBlockXmlPath = "AldeTorBlockItems.xml";
        /// <summary>
        /// Root object for HotFix.xml. XmlSerializer needs the nested types here to be public with
        /// parameterless constructors, and it serializes this public list field as an element of
        /// the file.
        /// </summary>
        public class BIOS_Setup_hotfix_index
        {
            public List<BIOS_Setup_hotfix> bIOS_Setup_Hotfixes = new List<BIOS_Setup_hotfix>();
        }
        /// <summary>
        /// One model's label overrides for the setting checkboxes, looked up by ModelName. A null
        /// or empty string keeps the checkbox's current label; only non-empty strings replace it in
        /// MainWindow_Loaded.
        /// </summary>
        public class BIOS_Setup_hotfix
        {
            public string ModelName { get; set; }
            public string CSMSUPPORT { get; set; }
            public string AUDIOCONTROLLER { get; set; }
            public string QUICKBOOT { get; set; }
            public string FRONTCAMERA { get; set; }
            public string REARCAMERA { get; set; }
            public string TOUCH { get; set; }
            public string SENSORHUB { get; set; }
            public string WIFI { get; set; }
            public string WWAN { get; set; }
            public string LEGACYBOOT { get; set; }
            public string NETWORKSTACK { get; set; }
            public string BLUETOOTH { get; set; }
            public string LAN { get; set; }
            public string GPS { get; set; }
            public string FINGERPRINTER { get; set; }
            public string USBPORT1 { get; set; }
            public string USBPORT2 { get; set; }
            public string MSR { get; set; }
            public string BARCODE { get; set; }
            public int ECDigits { get; set; } = 4;
        }

        /// <summary>
        /// Describes a model for the file that CreateXml writes: header values, a list of named
        /// command items and a list of named setup items with addresses. The property initializers
        /// supply the header values, because CreateXml sets only the two lists.
        /// </summary>
        public class AldeTorXmlDetail
        {
            public string ModelName { get; set; } = "PX501C";
            public byte Trigger { get; set; } = 0x2D; //=45=PX501C
            public string METXE { get; set; } = "ME";
            public uint Read_Buffer_Start { get; set; } = 0x18;
            public uint Read_Buffer_Length { get; set; } = 0x2B;

            public List<SMI_Items> _SMI_Items = new List<SMI_Items>();
            public List<BIOS_Setup> _BIOS_Setups = new List<BIOS_Setup>();
        }
        public class SMI_Items
        {
            public string ItemName { get; set; } = "BIOS Version";
            public uint Command { get; set; } = 0xE0;
        }
        public class BIOS_Setup
        {
            public string ItemName { get; set; } = "CSM Support";
            public uint Address { get; set; } = 0x18;
        }


        /// <summary>
        /// Root object of the block XML. SetBlockItems writes a default copy of it when the file is
        /// missing and then reads it back from disk.
        /// </summary>
        public class AldeTorBlockItems
        {
            public List<AldeTorBlockItem> aldeTorBlockItems = new List<AldeTorBlockItem>();
        }
        /// <summary>
        /// One model's allow flags. Every flag defaults to true, so an entry only has to name the
        /// items that are blocked. When deserializing, XmlSerializer builds the object through its
        /// constructor, so a flag missing from the XML keeps that true default.
        /// </summary>
        public class AldeTorBlockItem
        {
            /// <summary>
            /// Matched with Contains in SetBlockItems, so any entry whose name includes the model
            /// string counts as a match, not only an exact one.
            /// </summary>
            public string strModelName { get; set; } = "";

            public uint uiECVer_Maj { get; set; }
            public uint uiECVer_Min { get; set; }

            public bool blCSMSUPPORT { get; set; } = true;
            public bool blQUICKBOOT { get; set; } = true;
            public bool blLEGACYBOOT { get; set; } = true;
            public bool blNETWORKSTACK { get; set; } = true;
            public bool blFRONTCAMERA { get; set; } = true;
            public bool blREARCAMERA { get; set; } = true;
            public bool blWIFI { get; set; } = true;
            public bool blBLUETOOTH { get; set; } = true;
            public bool blWWAN { get; set; } = true;
            public bool blLAN { get; set; } = true;
            public bool blGPS { get; set; } = true;
            public bool blTOUCH { get; set; } = true;
            public bool blSENSORHUB { get; set; } = true;
            public bool blUSBPORT1 { get; set; } = true;
            public bool blUSBPORT2 { get; set; } = true;
            public bool blMSR { get; set; } = true;
            public bool blBARCODE { get; set; } = true;
            public bool blFINGERPRINTER { get; set; } = true;
            public bool blAUDIOCONTROLLER { get; set; } = true;
        }
        /// <summary>
        /// Hooks startup and shutdown and applies a ControlzEx theme to this window. All device
        /// access waits for Loaded.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            Loaded += MainWindow_Loaded;
            Closing += MainWindow_Closing;

            ControlzEx.Theming.ThemeManager.Current.ChangeTheme(this, "PELREDEX" , false);
        }

        /// <summary>
        /// Pairs with AldeTor_Init in MainWindow_Loaded. The Environment.Exit paths there end the
        /// process without raising Closing, so they do not reach this handler.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            common.AldeTor_Uninit();
        }

        /// <summary>
        /// Runs startup in a fixed order: library init, platform check, password check, labels,
        /// block flags, first read, HotFix.xml label overrides and a final redraw. Each check that
        /// fails shows a message and ends the process with exit code 1, so nothing after it runs.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            uint l_Ret;

            l_Ret = common.AldeTor_Init();
            // Both codes come from AldeTor_Init and mean a runtime library could not be loaded. Any
            // other return value, including other failures, lets startup continue.
            if (l_Ret == 0x80050001u)
            {
                MessageBox.Show("Need to install the Visual C++ 2015-2019 x64 package");
                Environment.Exit(1);
            }
            else if (l_Ret == 0x80050002u)
            {
                MessageBox.Show("Need to install the Visual C++ 2015-2019 x86 package");
                Environment.Exit(1);
            }

            // DMI Board String
            String board = (String)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS", "BIOSVersion", "Test");
            // Only the first three characters choose the platform. If the BIOSVersion value is
            // absent, the default "Test" gives "Tes", which fails this check and exits before
            // Substring(3, 2) below is reached.
            String prefix = board.Substring(0, 3);
            if (!(prefix == "IZB" || prefix == "IUC" || prefix == "IUI" || prefix == "JCA"))
            {
                MessageBox.Show("Platform is not support, please contact with your  manufacturer.");
                Environment.Exit(1);
            }
            // Characters 3 and 4 are packed into value1 with the first as the high byte. For a
            // suffix "A1" the bytes are 0x41 and 0x31, giving (0x41 << 8) + 0x31 = 0x4131.
            String suffix = board.Substring(3, 2);
            Byte[] bytes = Encoding.ASCII.GetBytes(suffix);
            UInt32 value1 = ((UInt32)bytes[0] << 8) + bytes[1];
            prefix = board.Substring(0, 3);
            // For "IZB", "IUC" and "IUI", value1 must be above that prefix's threshold or the
            // process exits. "JCA" has no threshold and always continues.
            switch (prefix)
            {
                case "IZB":
                    {
                        if (value1 > 0xBA) //186 = PX501
                            break;
                        else {
                            MessageBox.Show("This AldeTor is only compatible with AlviRio products. Please contact your representative to get a suitable utility.");
                            Environment.Exit(1);
                        }
                            

                    }
                    break;
                case "IUC":
                    {
                        if (value1 > 0x20) //32 = PM521
                            break;
                        else
                        {
                            MessageBox.Show("This AldeTor is only compatible with AlviRio products. Please contact your representative to get a suitable utility.");
                            Environment.Exit(1);
                        }
                    }
                    break;
                case "IUI":
                    {
                        if (value1 > 0xE6) //230 =PM311B
                            break;
                        else
                        {
                            MessageBox.Show("This AldeTor is only compatible with AlviRio products. Please contact your representative to get a suitable utility.");
                            Environment.Exit(1);
                        }
                    }
                    break;
                case "JCA":
                    break;
                default:
                    {
                        MessageBox.Show("This AldeTor is only compatible with AlviRio products. Please contact your representative to get a suitable utility.");
                        Environment.Exit(1);
                    }
                    break;
            }


            // Shows the whole BIOSVersion string, not just the prefix.
            lbBIOSVer.Content = board;

            // Check BIOS Password Enable?
            bool blBiosPasswordEnable = false;
            // A false result ends the process, so the code below runs only when the library
            // reported that a password is set.
            common.AldeTor_GetBIOSPasswordEnable(ref blBiosPasswordEnable);
            if (!blBiosPasswordEnable)
            {
                MessageBox.Show("Need to setup password in BIOS first.");
                Environment.Exit(1);
            }

            // The version is read from the running assembly's own file, wherever it is started from.
            String strGUIVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;
            // Appends " V" and the file version to the title given in the markup.
            this.Title = Title + " V" + strGUIVersion;
            byte byECMaj = 0, byECMin = 0;
            byte byECsubMaj = 0, byECsubMin = 0;
            
            // EC version
            common.AldeTor_GetECVersion(ref byECMaj, ref byECMin);
            // Each byte is printed as two uppercase hex digits: major 0x2D and minor 0x05 give
            // "2D05".
            lbECVer.Content = byECMaj.ToString("X2") + byECMin.ToString("X2");

            // Reads the same registry value again. For prefixes other than "IUC" and "IUI" the EC
            // sub-version is appended, so major 0x2D, minor 0x05 and sub 0x01, 0x02 display as
            // "2D050102".
            prefix = (String)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS", "BIOSVersion", "Test");
            if (prefix.Substring(0, 3) != "IUC" && prefix.Substring(0, 3) != "IUI")
            {
                common.AldeTor_GetECSubVersion(ref byECsubMaj, ref byECsubMin);
                lbECVer.Content += byECsubMaj.ToString("X2") + byECsubMin.ToString("X2");
            }
                
            // ME version
            string strMEver = null;
            common.AldeTor_GetMEVersion(ref strMEver);
            lbMEVer.Content = strMEver;

            //product name
            String strProductName = null;
            common.AldeTor_GetDMIProductName(ref strProductName);
            // For the two product names listed, the version caption is retitled and both SKU
            // labels are hidden. The SKU is still read and assigned below.
            if (strProductName == "PM-311B" || strProductName == "PM-521")  //PM-521,PM-311B change "ME Version" to "TXE Version"
            {
                lbMETXEVer.Content = "TXE Version";
                lbSKUNum.Visibility = Visibility.Hidden;
                lbSKUNumber.Visibility = Visibility.Hidden;
            }
            // Must run before ReadButton_Click, because GUI_update ANDs every stored value with
            // the blBlk flags filled here. The model is chosen here from the EC major version,
            // while the HotFix.xml lookup below uses the BIOS prefix.
            SetBlockItems(byECMaj, byECMin);
            lbProductName.Content = strProductName;
            String strSerialNumber = null;
            common.AldeTor_GetDMISerialNumber(ref strSerialNumber);
            lbSerialNumber.Content = strSerialNumber;
            String strUUID = null;
            common.AldeTor_GetDMIUUID(ref strUUID);
            lbUUID.Content = strUUID;
            string strSKUNumber = null;
            common.AldeTor_GetDMISKUNumber(ref strSKUNumber);
            // An empty SKU string is shown as "None".
            if (strSKUNumber.Length == 0)
                strSKUNumber = "None";
            lbSKUNumber.Content = strSKUNumber;
            bool blPWDStatus = false;
            // Second query of the same flag checked above, used only to set the status label.
            l_Ret = common.AldeTor_GetBIOSPasswordEnable(ref blPWDStatus);
            lbPwdStatus.Content = blPWDStatus ? "Password is set" : "Password is empty";


            // Calls the Read handler directly with null arguments, which it never uses. This loads
            // the firmware settings into the ini and draws the checkboxes once the block flags are
            // set.
            ReadButton_Click(null, null);


            // Hotfix setting
            if (!System.IO.File.Exists(strAldeTorDir + @"..\HotFix.xml"))       // if HotFix.xml doesn't exist
            {
                // Default labels are written only when the file is missing. An existing HotFix.xml
                // is never overwritten, so edits to it persist, and changed defaults appear only
                // after the file is deleted.
                CreateHotFixXml(strAldeTorDir + @"..\HotFix.xml");
            }
            // Read value from xml
            if (System.IO.File.Exists(strAldeTorDir + @"..\HotFix.xml"))      // if HotFix.xml is existing
                using (FileStream fs = new FileStream(strAldeTorDir + @"..\HotFix.xml", FileMode.Open))
                {
                    // Replaces the empty index from the field initializer with the entries in the
                    // file.
                    var x = new XmlSerializer(typeof(BIOS_Setup_hotfix_index));
                    bIOS_Setup_Hotfix_Index = (BIOS_Setup_hotfix_index)x.Deserialize(fs);
                }

            // The BIOS prefix picks the entry. Find returns the first entry whose ModelName is
            // exactly equal, so a later duplicate in the file is ignored.
            BIOS_Setup_hotfix selectedItem = new BIOS_Setup_hotfix();
            bool blNotMatched = false;
            prefix = board.Substring(0, 3);
            switch (prefix)
            {
                case "IZB":
                    selectedItem = bIOS_Setup_Hotfix_Index.bIOS_Setup_Hotfixes.Find(x => x.ModelName == "PX501C");
                    break;
                case "IUC":
                    selectedItem = bIOS_Setup_Hotfix_Index.bIOS_Setup_Hotfixes.Find(x => x.ModelName == "PM521");
                    break;
                case "IUI":
                    selectedItem = bIOS_Setup_Hotfix_Index.bIOS_Setup_Hotfixes.Find(x => x.ModelName == "PM311B");
                    break;
                case "JCA":
                    selectedItem = bIOS_Setup_Hotfix_Index.bIOS_Setup_Hotfixes.Find(x => x.ModelName == "LUNA3");
                    break;
                default:
                    MessageBox.Show("HotFix setting is fail");
                    Environment.Exit(1);
                    break;

            }

            // Each override is applied only when its string is non-null and non-empty, so an entry
            // that sets just the two USB labels changes only those two checkboxes.
            if (!blNotMatched)
            {
                if (selectedItem.CSMSUPPORT != null && selectedItem.CSMSUPPORT.Length > 0)
                    cbCSMSUPPORT.Content = selectedItem.CSMSUPPORT;
                if (selectedItem.AUDIOCONTROLLER != null && selectedItem.AUDIOCONTROLLER.Length > 0)
                    cbAUDIOCONTROLLER.Content = selectedItem.AUDIOCONTROLLER;
                if (selectedItem.QUICKBOOT != null && selectedItem.QUICKBOOT.Length > 0)
                    cbQUICKBOOT.Content = selectedItem.QUICKBOOT;
                if (selectedItem.FRONTCAMERA != null && selectedItem.FRONTCAMERA.Length > 0)
                    cbFRONTCAMERA.Content = selectedItem.FRONTCAMERA;
                if (selectedItem.REARCAMERA != null && selectedItem.REARCAMERA.Length > 0)
                    cbREARCAMERA.Content = selectedItem.REARCAMERA;
                if (selectedItem.TOUCH != null && selectedItem.TOUCH.Length > 0)
                    cbTOUCH.Content = selectedItem.TOUCH;
                if (selectedItem.SENSORHUB != null && selectedItem.SENSORHUB.Length > 0)
                    cbSENSORHUB.Content = selectedItem.SENSORHUB;
                if (selectedItem.WIFI != null && selectedItem.WIFI.Length > 0)
                    cbWIFI.Content = selectedItem.WIFI;
                if (selectedItem.WWAN != null && selectedItem.WWAN.Length > 0)
                    cbWWAN.Content = selectedItem.WWAN;
                if (selectedItem.LEGACYBOOT != null && selectedItem.LEGACYBOOT.Length > 0)
                    cbLEGACYBOOT.Content = selectedItem.LEGACYBOOT;
                if (selectedItem.NETWORKSTACK != null && selectedItem.NETWORKSTACK.Length > 0)
                    cbNETWORKSTACK.Content = selectedItem.NETWORKSTACK;
                if (selectedItem.BLUETOOTH != null && selectedItem.BLUETOOTH.Length > 0)
                    cbBLUETOOTH.Content = selectedItem.BLUETOOTH;
                if (selectedItem.LAN != null && selectedItem.LAN.Length > 0)
                    cbLAN.Content = selectedItem.LAN;
                if (selectedItem.GPS != null && selectedItem.GPS.Length > 0)
                    cbGPS.Content = selectedItem.GPS;
                if (selectedItem.FINGERPRINTER != null && selectedItem.FINGERPRINTER.Length > 0)
                    cbFINGERPRINTER.Content = selectedItem.FINGERPRINTER;
                if (selectedItem.USBPORT1 != null && selectedItem.USBPORT1.Length > 0)
                    cbUSBPORT1.Content = selectedItem.USBPORT1;
                if (selectedItem.USBPORT2 != null && selectedItem.USBPORT2.Length > 0)
                    cbUSBPORT2.Content = selectedItem.USBPORT2;
                if (selectedItem.MSR != null && selectedItem.MSR.Length > 0)
                    cbMSR.Content = selectedItem.MSR;
                if (selectedItem.BARCODE != null && selectedItem.BARCODE.Length > 0)
                    cbBARCODE.Content = selectedItem.BARCODE;
            }

            // Redraws the checkboxes from the ini a second time, after the label overrides, so
            // captions and states are both current.
            GUI_update();
        }

        /// <summary>
        /// Writes a HotFix.xml with one entry for each of the four model strings the lookup in
        /// MainWindow_Loaded searches for. FileMode.Create truncates an existing file, but
        /// MainWindow_Loaded calls this only when the file is missing. Properties left unset in an
        /// entry stay null and so leave their labels unchanged.
        /// </summary>
        private void CreateHotFixXml(string strFilePath)
        {
            using (FileStream fs = new FileStream(strFilePath, FileMode.Create))
            {
                BIOS_Setup_hotfix_index _BIOS_Setup_Hotfix_Index = new BIOS_Setup_hotfix_index();
                XmlSerializer ser = new XmlSerializer(typeof(BIOS_Setup_hotfix_index));

                _BIOS_Setup_Hotfix_Index.bIOS_Setup_Hotfixes.AddRange(
              new List<BIOS_Setup_hotfix>()
              {
                  new BIOS_Setup_hotfix()
                  {
                      ModelName = "PX501C",
                      USBPORT1 = "USB Type-C",
                      USBPORT2 = "USB Type-A",
                      ECDigits = 4
                  },
                  new BIOS_Setup_hotfix()
                  {
                      ModelName = "PM521",
                      USBPORT1 = "USB 2 Port",
                      USBPORT2 = "USB 3 Port",
                      ECDigits = 4
                  },
                  new BIOS_Setup_hotfix()
                  {
                      ModelName = "PM311B",
                      USBPORT1 = "USB Port 1",
                      USBPORT2 = "USB Port 2" ,
                      ECDigits = 4
                  },
                  new BIOS_Setup_hotfix()
                  {
                      ModelName = "LUNA3",
                      CSMSUPPORT="SATA Controller",
                      AUDIOCONTROLLER="HD Audio",
                      QUICKBOOT="ISH Controller",
                      FRONTCAMERA="Front Cam",
                      REARCAMERA="Back Cam",
                      TOUCH="Touch",
                      SENSORHUB="Digitizer",
                      WIFI="WiFi",
                      WWAN="WWAN",
                      LEGACYBOOT="PowerOnAC",
                      NETWORKSTACK="---",
                      BLUETOOTH="---",
                      LAN="---",
                      GPS="---",
                      FINGERPRINTER="---",
                      USBPORT1="---",
                      USBPORT2="---",
                      MSR="---",
                      BARCODE="---",
                      ECDigits = 4
                  }
              });
                // The using block disposes the stream right after serialization, so
                // MainWindow_Loaded can open the file again straight away.
                ser.Serialize(fs,_BIOS_Setup_Hotfix_Index);
            }
        }

        /// <summary>
        /// Serializes an AldeTorXmlDetail whose header keeps its property defaults and whose two
        /// lists are built below. strModelName is used as the file path, and FileMode.Create
        /// truncates any file already there.
        /// </summary>
        private void CreateXml(String strModelName)
        {
            using (FileStream fs = new FileStream(strModelName, FileMode.Create))
            {
                
                XmlSerializer ser = new XmlSerializer(typeof(AldeTorXmlDetail));

                // Item names paired with command values that rise by one from 0xE0 to 0xE6, seven
                // entries in all.
                List<SMI_Items> _SMI_items = new List<SMI_Items>()
                {
                    new SMI_Items(){ItemName = "BIOS Version", Command =0xE0},
                    new SMI_Items(){ItemName = "EC Firmware Version", Command = 0xE1},
                    new SMI_Items(){ItemName = "ME Firmware Version", Command = 0xE2},
                    new SMI_Items(){ItemName = "DMI Product Name", Command =0xE3},
                    new SMI_Items(){ItemName = "DMI Serial Number", Command = 0xE4},
                    new SMI_Items(){ItemName = "DMI UUID", Command = 0xE5},
                    new SMI_Items(){ItemName = "DMI SKU Number", Command = 0xE6}
                };
                // Setup items with consecutive addresses from 24 to 51, twenty-eight entries. The
                // first address, 24, equals 0x18, the default of both BIOS_Setup.Address and
                // Read_Buffer_Start.
                List<BIOS_Setup> _BIOS_Setups = new List<BIOS_Setup>()
                {
                    new BIOS_Setup(){ItemName = "CSM Support", Address =24},
                    new BIOS_Setup(){ItemName = "Quick Boot", Address =25},
                    new BIOS_Setup(){ItemName = "USB Legacy", Address =26},
                    new BIOS_Setup(){ItemName = "UEFI Boot", Address =27},
                    new BIOS_Setup(){ItemName = "Legacy Boot", Address =28},
                    new BIOS_Setup(){ItemName = "Boot Priority", Address =29},
                    new BIOS_Setup(){ItemName = "Network Stack", Address =30},
                    new BIOS_Setup(){ItemName = "SATA Port0", Address =31},
                    new BIOS_Setup(){ItemName = "HD Audio", Address =32},
                    new BIOS_Setup(){ItemName = "Onboard LAN", Address =33},
                    new BIOS_Setup(){ItemName = "Front Camera", Address =34},
                    new BIOS_Setup(){ItemName = "Rear Camera", Address =35},
                    new BIOS_Setup(){ItemName = "Sensor HUB", Address =36},
                    new BIOS_Setup(){ItemName = "USB Type C", Address =37},
                    new BIOS_Setup(){ItemName = "USB Type A", Address =38},
                    new BIOS_Setup(){ItemName = "Bar-code scanner", Address =39},
                    new BIOS_Setup(){ItemName = "Digitizer", Address =40},
                    new BIOS_Setup(){ItemName = "Expansion Card", Address =41},
                    new BIOS_Setup(){ItemName = "WLAN", Address =42},
                    new BIOS_Setup(){ItemName = "Blue Tooth", Address =43},
                    new BIOS_Setup(){ItemName = "WWAN", Address =44},
                    new BIOS_Setup(){ItemName = "GPS", Address =45},
                    new BIOS_Setup(){ItemName = "Multi-Processing", Address =46},
                    new BIOS_Setup(){ItemName = "Hyper Threading", Address =47},
                    new BIOS_Setup(){ItemName = "Enable VT-d", Address =48},
                    new BIOS_Setup(){ItemName = "Intel Virtualization Technology", Address =49},
                    new BIOS_Setup(){ItemName = "Turbo Mode", Address =50},
                    new BIOS_Setup(){ItemName = "Password On Boot", Address =51},
                };

                // The object initializer replaces the empty default lists with the two built here;
                // the header properties keep their initializer values.
                ser.Serialize(fs, new AldeTorXmlDetail()
                {
                    _SMI_Items = _SMI_items,
                    _BIOS_Setups = _BIOS_Setups
                });
            }
        }

        /// <summary>
        /// Reloads every checkbox from AldeTor.ini. Each displayed state is the stored value ANDed
        /// with the model's block flag, so a blocked item always shows unchecked whatever the
        /// firmware reports.
        /// </summary>
        private void GUI_update()
        {
            // Without the ini nothing is parsed or drawn, and the checkboxes keep whatever states
            // they already had.
            if (!File.Exists(strAldeTor))
            {
                MessageBox.Show("AldeTor.ini file is not exist");
                return;
            }
            iniAldeTor = new Ini.IniFile(strAldeTor);

            // Boolean.TryParse accepts "True" or "False" in any case, ignoring surrounding white
            // space. Any other text, including an empty value, sets the field false and shows a
            // message, and parsing goes on with the next key.
            if (!Boolean.TryParse(iniAldeTor.IniReadValue("AldeTor", "CSMSUPPORT"), out blCSMSUPPORT))
            {
                MessageBox.Show("CSMSUPPORT Parameter invalid");
            }

            if (!Boolean.TryParse(iniAldeTor.IniReadValue("AldeTor", "QUICKBOOT"), out blQUICKBOOT))
            {
                MessageBox.Show("QUICKBOOT Parameter invalid");
            }

            if (!Boolean.TryParse(iniAldeTor.IniReadValue("AldeTor", "LEGACYBOOT"), out blLEGACYBOOT))
            {
                MessageBox.Show("LEGACYBOOT Parameter invalid");
            }

            if (!Boolean.TryParse(iniAldeTor.IniReadValue("AldeTor", "NETWORKSTACK"), out blNETWORKSTACK))
            {
                MessageBox.Show("NETWORKSTACK Parameter invalid");
            }

            if (!Boolean.TryParse(iniAldeTor.IniReadValue("AldeTor", "FRONTCAMERA"), out blFRONTCAMERA))
            {
                MessageBox.Show("FRONTCAMERA Parameter invalid");
            }

            if (!Boolean.TryParse(iniAldeTor.IniReadValue("AldeTor", "REARCAMERA"), out blREARCAMERA))
            {
                MessageBox.Show("REARCAMERA Parameter invalid");
            }

            if (!Boolean.TryParse(iniAldeTor.IniReadValue("AldeTor", "WIFI"), out blWIFI))
            {
                MessageBox.Show("WIFI Parameter invalid");
            }

            if (!Boolean.TryParse(iniAldeTor.IniReadValue("AldeTor", "BLUETOOTH"), out blBLUETOOTH))
            {
                MessageBox.Show("BLUETOOTH Parameter invalid");
            }

            if (!Boolean.TryParse(iniAldeTor.IniReadValue("AldeTor", "WWAN"), out blWWAN))
            {
                MessageBox.Show("WWAN Parameter invalid");
            }

            if (!Boolean.TryParse(iniAldeTor.IniReadValue("AldeTor", "LAN"), out blLAN))
            {
                MessageBox.Show("LAN Parameter invalid");
            }

            if (!Boolean.TryParse(iniAldeTor.IniReadValue("AldeTor", "GPS"), out blGPS))
            {
                MessageBox.Show("GPS Parameter invalid");
            }

            if (!Boolean.TryParse(iniAldeTor.IniReadValue("AldeTor", "TOUCH"), out blTOUCH))
            {
                MessageBox.Show("TOUCH Parameter invalid");
            }

            if (!Boolean.TryParse(iniAldeTor.IniReadValue("AldeTor", "SENSORHUB"), out blSENSORHUB))
            {
                MessageBox.Show("SENSORHUB Parameter invalid");
            }

            if (!Boolean.TryParse(iniAldeTor.IniReadValue("AldeTor", "USBPORT1"), out blUSBPORT1))
            {
                MessageBox.Show("USBPORT1 Parameter invalid");
            }

            if (!Boolean.TryParse(iniAldeTor.IniReadValue("AldeTor", "USBPORT2"), out blUSBPORT2))
            {
                MessageBox.Show("USBPORT2 Parameter invalid");
            }

            if (!Boolean.TryParse(iniAldeTor.IniReadValue("AldeTor", "MSR"), out blMSR))
            {
                MessageBox.Show("MSR Parameter invalid");
            }

            if (!Boolean.TryParse(iniAldeTor.IniReadValue("AldeTor", "BARCODE"), out blBARCODE))
            {
                MessageBox.Show("BARCODE Parameter invalid");
            }

            if (!Boolean.TryParse(iniAldeTor.IniReadValue("AldeTor", "FINGERPRINTER"), out blFINGERPRINTER))
            {
                MessageBox.Show("FINGERPRINTER Parameter invalid");
            }

            if (!Boolean.TryParse(iniAldeTor.IniReadValue("AldeTor", "AUDIOCONTROLLER"), out blAUDIOCONTROLLER))
            {
                MessageBox.Show("AUDIOCONTROLLER Parameter invalid");
            }

            // The & here ANDs two bools. A stored true with block flag false shows unchecked, and
            // SetBlockItems has disabled that box, so the user cannot check it.
            cbCSMSUPPORT.IsChecked = blCSMSUPPORT & blBlkCSMSUPPORT;
            cbQUICKBOOT.IsChecked = blQUICKBOOT & blBlkQUICKBOOT ;
            cbLEGACYBOOT.IsChecked = blLEGACYBOOT & blBlkLEGACYBOOT ;
            cbNETWORKSTACK.IsChecked = blNETWORKSTACK & blBlkNETWORKSTACK ;
            cbFRONTCAMERA.IsChecked = blFRONTCAMERA & blBlkFRONTCAMERA ;
            cbREARCAMERA.IsChecked = blREARCAMERA & blBlkREARCAMERA ;
            cbWIFI.IsChecked = blWIFI & blBlkWIFI;
            cbBLUETOOTH.IsChecked = blBLUETOOTH & blBlkBLUETOOTH;
            cbWWAN.IsChecked = blWWAN & blBlkWWAN;
            cbLAN.IsChecked = blLAN & blBlkLAN ;
            cbGPS.IsChecked = blGPS & blBlkGPS;
            cbTOUCH.IsChecked = blTOUCH & blBlkTOUCH ;
            cbSENSORHUB.IsChecked = blSENSORHUB & blBlkSENSORHUB;
            cbUSBPORT1.IsChecked = blUSBPORT1 & blBlkUSBPORT1;
            cbUSBPORT2.IsChecked = blUSBPORT2 & blBlkUSBPORT2;
            cbMSR.IsChecked = blMSR & blBlkMSR;
            cbBARCODE.IsChecked = blBARCODE & blBlkBARCODE;
            cbFINGERPRINTER.IsChecked = blFINGERPRINTER & blBlkFINGERPRINTER;
            cbAUDIOCONTROLLER.IsChecked = blAUDIOCONTROLLER & blBlkAUDIOCONTROLLER;
        }

        /// <summary>
        /// Maps the EC major version to a model string, makes sure the block XML exists, loads it,
        /// and copies the matching entry's flags into the blBlk fields and each checkbox's
        /// IsEnabled. An unknown major version returns before any of this, leaving the flags false
        /// and each box's enabled state as the markup set it.
        /// </summary>
        private void SetBlockItems(byte byECMaj,byte byECMin)
        {
            AldeTorBlockItems aldeTorBlockItems = null;
            AldeTorBlockItem BlkItem = null;
            string strPMType = "";

            // byECMaj alone picks the model: 0x2D selects the string on that case and 0x20, 0x27
            // and 0x36 select the others. The minor version passed in is not read in this method.
            switch (byECMaj)
            {
                case 0x20:       // PM-521
                    strPMType = "PM521";
                    break;
                case 0x27:       // PM-311B
                    strPMType = "PM311B";
                    break;
                case 0x2D:      // PX501C
                    strPMType = "PX501C";
                    break;
                case 0x36:      //Luna3
                    strPMType = "LUNA3";
                    break;
                default:
                    return;
            }
            

            // The default file is written only when it is missing, so existing edits are kept.
            // Each default entry sets just its blocked items to false, and every other flag stays
            // at its true default.
            if (!File.Exists(strAldeTorDir + @"..\" + strBlockXmlPath))       // if AldeTorBlockItems.xml doesn't exist
            {
                using (FileStream fs = new FileStream(strAldeTorDir + @"..\" + strBlockXmlPath, FileMode.Create))
                {
                    AldeTorBlockItems _AldeTorBlockItems = new AldeTorBlockItems();
                    XmlSerializer ser = new XmlSerializer(typeof(AldeTorBlockItems));

                    AldeTorBlockItem _PM521= new AldeTorBlockItem() { strModelName = "PM521" ,blFINGERPRINTER=false};

                    AldeTorBlockItem _PM311B= new AldeTorBlockItem() { strModelName = "PM311B"};

                    AldeTorBlockItem _PX501= new AldeTorBlockItem() { strModelName = "PX501C",blTOUCH =false,blMSR=false, blFINGERPRINTER=false };

                    AldeTorBlockItem _LUNA3 = new AldeTorBlockItem() { strModelName = "LUNA3",
                        blNETWORKSTACK = false, blBLUETOOTH = false, blLAN = false, blGPS = false,
                        blFINGERPRINTER= false, blUSBPORT1 = false, blUSBPORT2 = false,
                        blMSR = false, blBARCODE = false
                    };
                    
                    _AldeTorBlockItems.aldeTorBlockItems.Add(_PM521);
                    _AldeTorBlockItems.aldeTorBlockItems.Add(_PM311B);
                    _AldeTorBlockItems.aldeTorBlockItems.Add(_PX501);
                    _AldeTorBlockItems.aldeTorBlockItems.Add(_LUNA3);
                    ser.Serialize(fs, _AldeTorBlockItems);
                }
            }
            // If the file cannot be created or opened, aldeTorBlockItems stays null and the loop
            // below throws.
            if (File.Exists(strAldeTorDir + @"..\" + strBlockXmlPath))      // if AldeTorBlockItems.xml is existing
                using (FileStream fs = new FileStream(strAldeTorDir + @"..\" + strBlockXmlPath, FileMode.Open))
                {
                    var x = new XmlSerializer(typeof(AldeTorBlockItems));
                    aldeTorBlockItems = (AldeTorBlockItems)x.Deserialize(fs);
                }

            // Every entry is checked and the last one whose name contains strPMType is kept. With
            // duplicates, the later entry in the file takes effect.
            foreach (var item in aldeTorBlockItems.aldeTorBlockItems)
            {
                if (item.strModelName.Contains(strPMType))
                {
                    BlkItem = item;
                }
            }
            blBlkCSMSUPPORT  = BlkItem.blCSMSUPPORT;
            blBlkQUICKBOOT = BlkItem.blQUICKBOOT;
            blBlkLEGACYBOOT = BlkItem.blLEGACYBOOT;
            blBlkNETWORKSTACK = BlkItem.blNETWORKSTACK;
            blBlkFRONTCAMERA = BlkItem.blFRONTCAMERA;
            blBlkREARCAMERA = BlkItem.blREARCAMERA;
            blBlkWIFI = BlkItem.blWIFI;
            blBlkBLUETOOTH = BlkItem.blBLUETOOTH;
            blBlkWWAN = BlkItem.blWWAN;
            blBlkLAN = BlkItem.blLAN;
            blBlkGPS = BlkItem.blGPS;
            blBlkTOUCH = BlkItem.blTOUCH;
            blBlkSENSORHUB = BlkItem.blSENSORHUB;
            blBlkUSBPORT1 = BlkItem.blUSBPORT1;
            blBlkUSBPORT2 = BlkItem.blUSBPORT2;
            blBlkMSR = BlkItem.blMSR;
            blBlkBARCODE = BlkItem.blBARCODE;
            blBlkFINGERPRINTER = BlkItem.blFINGERPRINTER;
            blBlkAUDIOCONTROLLER = BlkItem.blAUDIOCONTROLLER;

            // A blocked item's checkbox is disabled here. Together with the AND in GUI_update it
            // always shows unchecked, so WriteButton_Click writes False for it.
            cbCSMSUPPORT.IsEnabled   = blBlkCSMSUPPORT;
            cbQUICKBOOT.IsEnabled   = blBlkQUICKBOOT;
            cbLEGACYBOOT.IsEnabled   = blBlkLEGACYBOOT;
            cbNETWORKSTACK.IsEnabled   = blBlkNETWORKSTACK;
            cbFRONTCAMERA.IsEnabled   = blBlkFRONTCAMERA;
            cbREARCAMERA.IsEnabled   = blBlkREARCAMERA;
            cbWIFI.IsEnabled  = blBlkWIFI;
            cbBLUETOOTH.IsEnabled  = blBlkBLUETOOTH;
            cbWWAN.IsEnabled  = blBlkWWAN;
            cbLAN.IsEnabled   = blBlkLAN;
            cbGPS.IsEnabled  = blBlkGPS;
            cbTOUCH.IsEnabled   = blBlkTOUCH;
            cbSENSORHUB.IsEnabled  = blBlkSENSORHUB;
            cbUSBPORT1.IsEnabled  = blBlkUSBPORT1;
            cbUSBPORT2.IsEnabled  = blBlkUSBPORT2;
            cbMSR.IsEnabled  = blBlkMSR;
            cbBARCODE.IsEnabled  = blBlkBARCODE;
            cbFINGERPRINTER.IsEnabled  = blBlkFINGERPRINTER;
            cbAUDIOCONTROLLER.IsEnabled   = blBlkAUDIOCONTROLLER;
        }


        /// <summary>
        /// Sets a label's content directly. Like any access to a WPF control, it has to run on the
        /// UI thread.
        /// </summary>
        private void ChangeLabel(Label label_in, String input)
        {
            label_in.Content = input;
        }

        /// <summary>
        /// Reads firmware settings into AldeTor.ini and then redraws from that file, so the ini acts
        /// as the go-between for every read. A failed read leaves the ini as it was.
        /// </summary>
        private void ReadButton_Click(object sender, RoutedEventArgs e)
        {
            // Zero is the only return value treated as success. The redraw below runs either way.
            common.Setting SettingIn = new common.Setting();
            if (common.AldeTor_GetBIOSSetting(ref SettingIn) == 0)
                common.MappingSettingToIni(SettingIn);

            GUI_update();
        }

        /// <summary>
        /// Writes the checkbox states to AldeTor.ini and then maps the ini into a firmware setting
        /// that is applied. A failed set is reported; otherwise the user is asked to reboot.
        /// </summary>
        private void WriteButton_Click(object sender, RoutedEventArgs e)
        {
            if (!File.Exists(strAldeTor))
            {
                MessageBox.Show("AldeTor.ini file is not exist");
            }
            iniAldeTor = new Ini.IniFile(strAldeTor);


            // The nullable IsChecked converts to "True" or "False". A null state would write an
            // empty string, which GUI_update then reports as an invalid parameter.
            iniAldeTor.IniWriteValue("AldeTor", "CSMSUPPORT", cbCSMSUPPORT.IsChecked.ToString());
            iniAldeTor.IniWriteValue("AldeTor", "QUICKBOOT", cbQUICKBOOT.IsChecked.ToString());
            iniAldeTor.IniWriteValue("AldeTor", "LEGACYBOOT", cbLEGACYBOOT.IsChecked.ToString());
            iniAldeTor.IniWriteValue("AldeTor", "NETWORKSTACK", cbNETWORKSTACK.IsChecked.ToString());
            iniAldeTor.IniWriteValue("AldeTor", "FRONTCAMERA", cbFRONTCAMERA.IsChecked.ToString());
            iniAldeTor.IniWriteValue("AldeTor", "REARCAMERA", cbREARCAMERA.IsChecked.ToString());
            iniAldeTor.IniWriteValue("AldeTor", "WIFI", cbWIFI.IsChecked.ToString());
            iniAldeTor.IniWriteValue("AldeTor", "BLUETOOTH", cbBLUETOOTH.IsChecked.ToString());
            iniAldeTor.IniWriteValue("AldeTor", "WWAN", cbWWAN.IsChecked.ToString());
            iniAldeTor.IniWriteValue("AldeTor", "LAN", cbLAN.IsChecked.ToString());
            iniAldeTor.IniWriteValue("AldeTor", "GPS", cbGPS.IsChecked.ToString());
            iniAldeTor.IniWriteValue("AldeTor", "TOUCH", cbTOUCH.IsChecked.ToString());
            iniAldeTor.IniWriteValue("AldeTor", "SENSORHUB", cbSENSORHUB.IsChecked.ToString());
            iniAldeTor.IniWriteValue("AldeTor", "USBPORT1", cbUSBPORT1.IsChecked.ToString());
            iniAldeTor.IniWriteValue("AldeTor", "USBPORT2", cbUSBPORT2.IsChecked.ToString());
            iniAldeTor.IniWriteValue("AldeTor", "MSR", cbMSR.IsChecked.ToString());
            iniAldeTor.IniWriteValue("AldeTor", "BARCODE", cbBARCODE.IsChecked.ToString());
            iniAldeTor.IniWriteValue("AldeTor", "FINGERPRINTER", cbFINGERPRINTER.IsChecked.ToString());
            iniAldeTor.IniWriteValue("AldeTor", "AUDIOCONTROLLER", cbAUDIOCONTROLLER.IsChecked.ToString());

            common.Setting SettingIn = new common.Setting();
            // The setting is built from the ini values just written, not from the checkboxes, so
            // all the writes above must finish first.
            common.MappingIniToSetting(ref SettingIn);
            if (common.AldeTor_SetBIOSSetting(SettingIn) != 0)
            {
                MessageBox.Show("Fail, cannot write settings");
                return;
            }

            // Shown only when the set call returned zero.
            MessageBox.Show("Please reboot your computer for these settings to take effect after tap [WRITE] for settings changed.", "Required!");
        }
        /// <summary>
        /// The old password typed in pwdOld is verified first; its Pass/Fail shows in lbVerify.
        /// </summary>
        private void btnSetPWD_Click(object sender, RoutedEventArgs e)
        {
            // An empty new password is rejected before the old password is checked.
            if (pwdNew.Password != string.Empty)
            {
                bool blResult = false;
                // Both new entries must match. On a mismatch both boxes are cleared and the old
                // password is not verified.
                if (pwdNew.Password == pwdNew_confirm.Password)
                {
                    common.AldeTor_VerifyBIOSPassword(pwdOld.Password, ref blResult);
                    lbVerify.Content = blResult ? "Pass" : "Fail";

                    // A failed verification changes only lbVerify, so the user can correct the old
                    // password and try again.
                    if (blResult)
                    {
                        // Reset before the set call, so lbSet reflects that call's result and not
                        // the verification's result.
                        blResult = false;
                        common.AldeTor_SetBIOSPassword(pwdNew.Password, ref blResult);
                        lbSet.Content = blResult ? "Password changed, please relaunch AldeTor" : "Fail, cannot set password";
                        // Disabled after any set attempt, successful or not, so the window must be
                        // relaunched before any further changes.
                        btnSetPWD.IsEnabled = false;
                        tabAllItems.IsEnabled = false;
                    }
                }
                else
                {
                    lbSet.Content = "Entered passwords are different, please retype password again";
                    pwdNew.Clear();
                    pwdNew_confirm.Clear();
                }
            }
            else
            {
                lbSet.Content = "Fail, cannot be empty";
            }

        }


        /// <summary>
        /// Counts unlock attempts for the life of the window, successful ones included; nothing
        /// resets it.
        /// </summary>
        uint uiRetryCounter = 0;
        private void btnAdvancedUnlock_Click(object sender, RoutedEventArgs e)
        {
            bool blResult = false;
            common.AldeTor_VerifyBIOSPassword(pwdBIOS.Password, ref blResult);
            // Incremented before the result is checked, so the first failure sees 1. Failures 1 to
            // 3 show the short message, and from the fourth on the reboot message.
            uiRetryCounter++;
            if (blResult)
            {
                // On success the two tabs are made visible and the unlock grid is disabled, so the
                // unlock controls cannot be used again.
                tabSetting.Visibility = Visibility.Visible;
                tabPassword.Visibility = Visibility.Visible;
                gridAdvanced.IsEnabled = false;
            }
            else
            {
                if (uiRetryCounter <= 3)
                    tbEnterPassword.Text = "Enter BIOS password failed";
                else
                    tbEnterPassword.Text = "BIOS password failed over 3 times," + Environment.NewLine + "please reboot current machine.";
            }
        }

        private void pwdBIOS_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter in the password box acts like the unlock button. The handler never reads
                // its arguments, so null is passed.
                btnAdvancedUnlock_Click(null, null);
            }
        }
        private void TabItem_GotFocus(object sender, RoutedEventArgs e)
        {
            // Moves keyboard focus to the password box, so the password can be typed without
            // clicking it first.
            pwdBIOS.Focus();
        }
    }
}
