/*
 * Wraps the PELSAZO.IOControl driver in a static API that reads firmware identity values, reads
 * and writes BIOS setup switches, and checks, verifies and sets a BIOS password. Init must run
 * first. It checks two runtime packages, starts the driver and reads the EC value that tags every
 * SMI call. It then loads a per-model XML detail, writing a default one first when the file is
 * absent, chosen by the registry BIOS version. Each operation uses a window of CMOS bank-2
 * addresses from that detail as a mailbox: the window is filled with 0xFF or zero, an input may be
 * written into it, an SMI command found by item name is issued with the model's trigger, and the
 * reply is read back from the same addresses. The loaded detail, the init flag, the XML path and
 * the EC value are static state shared by every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using PELSAZO;

namespace AldeTor2
{
    /// <summary>
    /// All members are static and share the runtime fields at the end of the class. Each
    /// parameterless public overload passes Current_bios_xml_detail to the overload that takes an
    /// AldeTorXmlDetail, and that overload takes its command code and trigger from the detail it is
    /// given.
    /// </summary>
    public static class Command
    {
        #region class type

        /// <summary>
        /// XmlSerializer writes these per-model settings to the XML file and reads them back. The
        /// five properties become child elements, and the two public list fields become element
        /// lists whose items carry XmlAttribute values. The initializers are what a freshly
        /// constructed instance holds, including Current_bios_xml_detail before Init.
        /// </summary>
        [Serializable]
        public class AldeTorXmlDetail
        {
            /// <summary>
            /// ModelName is only stored and serialized; no method here branches on it.
            /// </summary>
            public string ModelName { get; set; } = "PX501C";
            /// <summary>
            /// Trigger is passed unchanged as the uiTrigger argument of each ReadSMI call made with
            /// this detail.
            /// </summary>
            public byte Trigger { get; set; } = 0x2d;
            /// <summary>
            /// METXE is serialized with the rest of the detail, but no method here reads it.
            /// </summary>
            public string METXE { get; set; } = "ME";
            /// <summary>
            /// Read_Buffer_Start and Read_Buffer_Length give the first CMOS bank-2 address and the
            /// byte count of the mailbox window; with these defaults the window is addresses 24 to
            /// 66.
            /// </summary>
            public uint Read_Buffer_Start { get; set; } = 24;
            /// <summary>
            /// Length is also the size of the buffers that the string and byte-array readers
            /// allocate, so it caps how many reply bytes one read returns and how many password
            /// bytes get written.
            /// </summary>
            public uint Read_Buffer_Length { get; set; } = 43;

            /// <summary>
            /// Each entry maps an item name to an SMI command code. The operations look up their
            /// code with List.Find on an exact, case-sensitive name, so a renamed or missing entry
            /// makes Find return null and the following .Command access throws
            /// NullReferenceException.
            /// </summary>
            public List<SMI_Items> _SMI_Items = new List<SMI_Items>();
            /// <summary>
            /// Each entry is one on/off BIOS switch stored as a single byte at its own CMOS
            /// address. ReadBIOS_Setups and WriteBios_Setup walk this list in order and use each
            /// Address as an absolute address, not relative to the window start.
            /// </summary>
            public List<BIOS_Setup> _BIOS_Setups = new List<BIOS_Setup>();
        }

        /// <summary>
        /// One SMI command entry; both properties serialize as attributes of the item's element.
        /// </summary>
        public class SMI_Items
        {
            [XmlAttribute("ItemName")]
            public string ItemName { get; set; } = "BIOS Version";
            [XmlAttribute("Command")]
            public uint Command { get; set; } = 0xe0;
        }

        /// <summary>
        /// One BIOS switch entry; Status is true when the byte at Address reads 1, and
        /// WriteBios_Setup stores it back as 1 or 0.
        /// </summary>
        public class BIOS_Setup
        {
            [XmlAttribute("ItemName")]
            public string ItemName { get; set; } = "CSM Support";
            [XmlAttribute("Address")]
            public uint Address { get; set; } = 24;
            [XmlAttribute("Status")]
            public bool Status { get; set; } = false;
        }

        #endregion

        #region refined command

        /// <summary>
        /// Fills the current window with 0xFF through the driver before uninitializing it, so these
        /// two calls must stay in this order.
        /// </summary>
        public static void UnInit()
        {
            ClearCmos();
            PELSAZO.IOControl.Uninitialize();
        }

        /// <summary>
        /// Uses strXmlPath, which holds ".\AldeTor.xml", resolved against the current working
        /// directory, until an Init(string) call replaces it with its argument.
        /// </summary>
        public static uint Init()
        {
            return Init(strXmlPath);
        }

        /// <summary>
        /// Use Init to initialize all boundary.<para>
        /// <param name="strInputXmlPath">classic case ".\\AldeTor.xml"</param></para>
        /// /// </summary>
        /// <param name="strInputXmlPath"></param>
        /// <returns>Function status</returns>
        public static uint Init(string strInputXmlPath)
        {
            // uiRet carries the driver status and, when the XML is generated, the InitXml result;
            // each failure below returns at once, so only the final return can report success.
            uint uiRet = ALDETOR_SUCCESS;

            // The x64 package is checked before the x86 one, so a machine missing both reports the
            // x64 code; neither check touches the driver or the XML.
            if (!VSCheck.RedistributableChecker.RedistributablePackage.IsInstalled(VSCheck.RedistributableChecker.RedistributablePackageVersion.VC2015to2019x64))
            {
                return ALDETOR_VX2015TO2019_X64_FAIL;
            }

            if (!VSCheck.RedistributableChecker.RedistributablePackage.IsInstalled(VSCheck.RedistributableChecker.RedistributablePackageVersion.VC2015to2019x86))
            {
                return ALDETOR_VX2015TO2019_X32_FAIL;
            }

            // The driver must start before anything below, because GetECVersion and every later
            // CMOS or SMI access go through it; a nonzero status is returned as is and leaves
            // bInit false.
            uiRet = PELSAZO.IOControl.Initialize();

            if (uiRet != ALDETOR_SUCCESS)
            {
                return uiRet;
            }

            // bInit is set before the XML is loaded so that the ReadBIOS_Setups call during
            // first-time XML generation passes its own init check.
            bInit = true;

            // uiMaj receives the EC byte read at 254 and is passed as the project argument of
            // every later ReadSMI call; uiMin receives the byte at 255.
            GetECVersion(ref uiMaj, ref uiMin);

            // Registry.GetValue yields the "Test" default when the BIOSVersion value is missing,
            // whose prefix "Tes" then matches no model. When the key itself is missing it yields
            // null, and the Substring call below throws. The value is only used when the XML file
            // does not exist yet.
            strBIOSRegistry = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS", "BIOSVersion", "Test");

            // load xml
            strXmlPath = strInputXmlPath;
            // Check file exist

            if (!File.Exists(strXmlPath))
            {
                // The first three characters of the registry BIOS version select the model. A
                // version string shorter than three characters makes Substring throw. An unknown
                // prefix yields ALDETOR_XML_FAIL and no file is written.
                uiRet = InitXml(strBIOSRegistry.Substring(0, 3), strXmlPath);

                // Only a file that InitXml actually wrote is refreshed here; otherwise the uiRet
                // or File.Exists check below ends Init with an error code.
                if (File.Exists(strXmlPath))
                {
                    XmlSerializer save_xz = new XmlSerializer(typeof(AldeTorXmlDetail));

                    try
                    {
                        // The generated file is read back from disk because InitXml writes it but
                        // does not hand the object to its caller.
                        using (FileStream read_xml_stream = new FileStream(strXmlPath, FileMode.Open))
                        {
                            Current_bios_xml_detail = (AldeTorXmlDetail)save_xz.Deserialize(read_xml_stream);
                        }

                        // The newly generated XML is refreshed with the switch states the BIOS
                        // currently reports, then rewritten. This makes the first saved file
                        // reflect the machine rather than the defaults. When the BIOS reports no
                        // states, the defaults are kept. Failures here are only logged, and Init
                        // goes on to load whatever file exists.
                        Current_bios_xml_detail._BIOS_Setups = ReadBIOS_Setups() ?? Current_bios_xml_detail._BIOS_Setups;

                        // The file is deleted and recreated with the refreshed switch list. An
                        // exception after the Delete and before the write completes leaves no
                        // file, and the File.Exists check below then returns ALDETOR_XML_FAIL.
                        File.Delete(strXmlPath);
                        using (FileStream write_xml_stream = new FileStream(strXmlPath, FileMode.Create))
                        {
                            XmlSerializer save_xml = new XmlSerializer(typeof(AldeTorXmlDetail));

                            save_xml.Serialize(write_xml_stream, Current_bios_xml_detail);
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        dbgmsg.printlog("write bios_setup first time failed");
                        dbgmsg.printlog(ex.Message);
                        dbgmsg.printlog(ex.StackTrace);
                    }
                }
            }

            // This point is reached in two ways. When the file already existed, uiRet is still
            // ALDETOR_SUCCESS. After generation, an unknown prefix returns ALDETOR_XML_FAIL here.
            if (uiRet != ALDETOR_SUCCESS)
            {
                return uiRet;
            }
            if (!File.Exists(strXmlPath))
            {
                return ALDETOR_XML_FAIL;
            }

            // The file is loaded from disk on every path, also right after it was generated, so
            // Current_bios_xml_detail holds exactly what the file holds. A malformed file logs the
            // exception and returns ALDETOR_XML_FAIL, with bInit already true.
            try
            {
                using (FileStream read_xml_stream = new FileStream(strXmlPath, FileMode.Open))
                {
                    XmlSerializer save_xml = new XmlSerializer(typeof(AldeTorXmlDetail));
                    Current_bios_xml_detail = (AldeTorXmlDetail)save_xml.Deserialize(read_xml_stream);
                }
            }
            catch (Exception ex)
            {
                dbgmsg.printlog("Init(" + strInputXmlPath + " Failed, read xml failed)");
                dbgmsg.printlog(ex.Message);
                dbgmsg.printlog(ex.StackTrace);
                return ALDETOR_XML_FAIL;
            }

            // Each read below issues its own SMI with the freshly loaded detail and reuses the one
            // mailbox window, so they run strictly one after another. A failing read stores null
            // in its Info field, or "Empty" where the reader maps an empty reply, instead of
            // failing Init.
            Info.BIOS_Version = ReadBIOSVersion();
            Info.EC_Version = ReadECVersion();
            Info.ME_Version = ReadMEVersion();
            Info.Product_Name = ReadProductName();
            Info.Serial_Number = ReadSerialNumber();
            Info.UUID = ReadUUID();
            Info.SKU_Number = ReadSKUNumber();

            // Every earlier error path has already returned, so this returns ALDETOR_SUCCESS.
            return uiRet;
        }

        /// <summary>
        /// The prefix is compared exactly and case-sensitively: "IZB" selects the first writer,
        /// while "izb" reaches the default branch.
        /// </summary>
        public static UInt32 InitXml(string strBIOSVersion3Digs, string strXmlPath)
        {
            // Each known prefix writes a model-specific default XML. The result codes of the
            // Create calls are not checked, so a write failure still returns ALDETOR_SUCCESS, and
            // the caller then relies on File.Exists.
            switch (strBIOSVersion3Digs)
            {
                // PX501C-X Series
                case "IZB":
                    uint pX501C_Result = CreatePX501CDetail(strXmlPath);

                    break;

                // PM521
                case "IUC":
                    uint pM521_Result = CreatePM521Detail(strXmlPath);

                    break;

                // PM311-B
                case "IUI":
                    uint pM311B_Result = CreatePM311BDetail(strXmlPath);
                    break;

                // Luna3
                case "JCA":
                    uint luna3_Result = CreateLUNA3Detail(strXmlPath);
                    break;

                // The default branch writes no file, so Init returns this same code right after
                // the call.
                default:
                    return ALDETOR_XML_FAIL;
            }
            return ALDETOR_SUCCESS;
        }

        #region create specific new bios_setup
        /// <summary>
        /// Builds the detail for the "JCA" prefix and serializes it to strXmlPath, replacing any
        /// file there. Its window starts at 0x40 + 0 = 64 with length 0x40 - 33 = 31, so it spans
        /// addresses 64 to 94, and its ten switches sit at 64 to 73, inside that window.
        /// </summary>
        static UInt32 CreateLUNA3Detail(string strXmlPath)
        {
            AldeTorXmlDetail bios_xml = new AldeTorXmlDetail
            {
                ModelName = "LUNA3",
                Trigger = 0x8d,
                METXE = "TXE",
                Read_Buffer_Start = 0x40 + 0,
                Read_Buffer_Length = 0x40 - 33,

                _SMI_Items = new List<SMI_Items>
                {
                    new SMI_Items{ ItemName = "BIOS Version", Command = 0xe0 },
                    new SMI_Items{ ItemName = "EC Firmware Version", Command = 0xe1 },
                    new SMI_Items { ItemName = "ME Firmware Version", Command = 0xe2 },
                    new SMI_Items{ ItemName = "DMI Product Name", Command = 0xe3 },
                    new SMI_Items{ ItemName = "DMI Serial Number", Command = 0xe4 },
                    new SMI_Items { ItemName = "DMI UUID", Command = 0xe5 },
                    new SMI_Items { ItemName = "DMI SKU Number", Command = 0xe6 },

                    new SMI_Items { ItemName = "Get BIOS setup variables", Command = 0xea },
                    new SMI_Items { ItemName = "Set BIOS setup variables", Command = 0xeb },
                    new SMI_Items { ItemName = "Password Check", Command = 0xec },
                    new SMI_Items { ItemName = "Password Verify", Command = 0xed },
                    new SMI_Items { ItemName = "Password Set", Command = 0xee },
                },

                _BIOS_Setups = new List<BIOS_Setup>
                {
                    new BIOS_Setup{ ItemName = "SATA Controller", Address =  0x40 + 0 },
                    new BIOS_Setup{ ItemName = "HD Audio", Address =  0x40 + 1 },
                    new BIOS_Setup{ ItemName = "ISH Controller", Address =  0x40 + 2 },
                    new BIOS_Setup{ ItemName = "Front Cam", Address =  0x40 + 3 },
                    new BIOS_Setup{ ItemName = "Back Cam", Address =  0x40 + 4},
                    new BIOS_Setup{ ItemName = "Touch", Address =  0x40 + 5 },
                    new BIOS_Setup{ ItemName = "Digitizer", Address = 0x40 + 6 },
                    new BIOS_Setup{ ItemName = "Wifi", Address = 0x40 + 7 },
                    new BIOS_Setup{ ItemName = "WWAN", Address =  0x40 + 8 },
                    new BIOS_Setup{ ItemName = "PowerOnAC", Address =  0x40 + 9 },
                }
            };
            // Any file or serialization exception is logged and turned into ALDETOR_XML_FAIL;
            // InitXml does not look at this code.
            try
            {
                using (FileStream write_xml_stream = new FileStream(strXmlPath, FileMode.Create))
                {
                    XmlSerializer save_xml = new XmlSerializer(typeof(AldeTorXmlDetail));

                    save_xml.Serialize(write_xml_stream, bios_xml);
                }
            }
            catch (Exception ex)
            {
                dbgmsg.printlog("CreateLUNA3Detail Failed");
                dbgmsg.printlog(ex.Message);
                dbgmsg.printlog(ex.StackTrace);
                return ALDETOR_XML_FAIL;
            }
            return ALDETOR_SUCCESS;
        }
        /// <summary>
        /// Builds the "IUC" detail with the same command codes, a different trigger and the
        /// 64-to-94 window. Its switches run from 64 to 85 and then, skipping 86 and 87, from 88 to
        /// 93, all inside the window.
        /// </summary>
        static UInt32 CreatePM521Detail(string strXmlPath)
        {
            AldeTorXmlDetail bios_xml = new AldeTorXmlDetail
            {
                ModelName = "PM521",
                Trigger = 0x85,
                METXE = "TXE",
                Read_Buffer_Start = 0x40 + 0,
                Read_Buffer_Length = 0x40 - 33,

                _SMI_Items = new List<SMI_Items>
                {
                    new SMI_Items{ ItemName = "BIOS Version", Command = 0xe0 },
                    new SMI_Items{ ItemName = "EC Firmware Version", Command = 0xe1 },
                    new SMI_Items { ItemName = "ME Firmware Version", Command = 0xe2 },
                    new SMI_Items{ ItemName = "DMI Product Name", Command = 0xe3 },
                    new SMI_Items{ ItemName = "DMI Serial Number", Command = 0xe4 },
                    new SMI_Items { ItemName = "DMI UUID", Command = 0xe5 },
                    new SMI_Items { ItemName = "DMI SKU Number", Command = 0xe6 },

                    new SMI_Items { ItemName = "Get BIOS setup variables", Command = 0xea },
                    new SMI_Items { ItemName = "Set BIOS setup variables", Command = 0xeb },
                    new SMI_Items { ItemName = "Password Check", Command = 0xec },
                    new SMI_Items { ItemName = "Password Verify", Command = 0xed },
                    new SMI_Items { ItemName = "Password Set", Command = 0xee },
                },

                _BIOS_Setups = new List<BIOS_Setup>
                {
                    new BIOS_Setup{ ItemName = "CSM Support", Address =  0x40 + 0 },
                    new BIOS_Setup{ ItemName = "Quick Boot", Address =  0x40 + 1 },
                    new BIOS_Setup{ ItemName = "Legacy Boot", Address =  0x40 + 2 },
                    new BIOS_Setup{ ItemName = "Network Stack", Address =  0x40 + 3 },
                    new BIOS_Setup{ ItemName = "Front Camera", Address =  0x40 + 4},
                    new BIOS_Setup{ ItemName = "Rear Camera", Address =  0x40 + 5 },
                    new BIOS_Setup{ ItemName = "WiFi", Address = 0x40 + 6 },
                    new BIOS_Setup{ ItemName = "BlueTooth", Address = 0x40 + 7 },
                    new BIOS_Setup{ ItemName = "WWAN", Address =  0x40 + 8 },
                    new BIOS_Setup{ ItemName = "LAN", Address =  0x40 + 9 },
                    new BIOS_Setup{ ItemName = "GPS", Address =  0x40 + 10 },
                    new BIOS_Setup{ ItemName = "Touch", Address = 0x40 + 11 },
                    new BIOS_Setup{ ItemName = "Sensor HUB", Address = 0x40 + 12 },
                    new BIOS_Setup{ ItemName = "USB2 Port", Address = 0x40 + 13 },
                    new BIOS_Setup{ ItemName = "USB3 Port", Address = 0x40 + 14 },
                    new BIOS_Setup{ ItemName = "USB Cradle", Address =  0x40 + 15 },
                    new BIOS_Setup{ ItemName = "SD Card", Address = 0x40 + 16 },
                    new BIOS_Setup{ ItemName = "DMIC", Address =  0x40 + 17 },
                    new BIOS_Setup{ ItemName = "MSR/CAC", Address = 0x40 + 18 },
                    new BIOS_Setup{ ItemName = "Barcode", Address = 0x40 + 19 },
                    new BIOS_Setup{ ItemName = "USB Controller Select", Address = 0x40 + 20 },
                    new BIOS_Setup{ ItemName = "Audio Controller", Address = 0x40 + 21 },

                    new BIOS_Setup{ ItemName = "ATA HDD0", Address = 0x40 + 24 },
                    new BIOS_Setup{ ItemName = "USB HDD", Address = 0x40 + 25 },
                    new BIOS_Setup{ ItemName = "USB CD", Address = 0x40 + 26 },
                    new BIOS_Setup{ ItemName = "USB FDD", Address = 0x40 + 27 },
                    new BIOS_Setup{ ItemName = "PCI LAN", Address =  0x40 + 28 },
                    new BIOS_Setup{ ItemName = "Internal Shell", Address = 0x40 + 29 },
                }
            };
            // The using block disposes the stream before the method returns, so the file is
            // complete by the time Init checks File.Exists.
            try
            {
                using (FileStream write_xml_stream = new FileStream(strXmlPath, FileMode.Create))
                {
                    XmlSerializer save_xml = new XmlSerializer(typeof(AldeTorXmlDetail));

                    save_xml.Serialize(write_xml_stream, bios_xml);
                }
            }
            catch (Exception ex)
            {
                dbgmsg.printlog("CreatePM521Detail Failed");
                dbgmsg.printlog(ex.Message);
                dbgmsg.printlog(ex.StackTrace);
                return ALDETOR_XML_FAIL;
            }
            return ALDETOR_SUCCESS;
        }
        /// <summary>
        /// Builds the "IZB" detail, whose window starts at 24 with length 110 - 68 = 42 and so
        /// spans addresses 24 to 65. Its 28 switches occupy addresses 24 to 51, one byte each.
        /// </summary>
        static UInt32 CreatePX501CDetail(string strXmlPath)
        {
            AldeTorXmlDetail bios_xml = new AldeTorXmlDetail
            {
                ModelName = "PX501C",
                Trigger = 0x88,
                METXE = "ME",
                Read_Buffer_Start = 24,
                Read_Buffer_Length = 110 - 68,

                _SMI_Items = new List<SMI_Items>
                {
                    new SMI_Items{ ItemName = "BIOS Version", Command = 0xe0 },
                    new SMI_Items{ ItemName = "EC Firmware Version", Command = 0xe1 },
                    new SMI_Items { ItemName = "ME Firmware Version", Command = 0xe2 },
                    new SMI_Items{ ItemName = "DMI Product Name", Command = 0xe3 },
                    new SMI_Items{ ItemName = "DMI Serial Number", Command = 0xe4 },
                    new SMI_Items { ItemName = "DMI UUID", Command = 0xe5 },
                    new SMI_Items { ItemName = "DMI SKU Number", Command = 0xe6 },

                    new SMI_Items { ItemName = "Get BIOS setup variables", Command = 0xea },
                    new SMI_Items { ItemName = "Set BIOS setup variables", Command = 0xeb },
                    new SMI_Items { ItemName = "Password Check", Command = 0xec },
                    new SMI_Items { ItemName = "Password Verify", Command = 0xed },
                    new SMI_Items { ItemName = "Password Set", Command = 0xee },
                },

                _BIOS_Setups = new List<BIOS_Setup>
                {
                    new BIOS_Setup{ ItemName = "CSM Support", Address =  24 },
                    new BIOS_Setup{ ItemName = "Quick Boot", Address =  25 },
                    new BIOS_Setup{ ItemName = "USB Legacy", Address =  26 },
                    new BIOS_Setup{ ItemName = "UEFI Boot", Address =  27 } ,
                    new BIOS_Setup{ ItemName = "Legacy Boot", Address =  28 },
                    new BIOS_Setup{ ItemName = "Boot Priority", Address =  29 },
                    new BIOS_Setup{ ItemName = "Network Stack", Address =  30},
                    new BIOS_Setup{ ItemName = "SATA Port0", Address =  31 },
                    new BIOS_Setup{ ItemName = "HD Audio", Address =  32 },
                    new BIOS_Setup{ ItemName = "Onboard LAN", Address =  33 },
                    new BIOS_Setup{ ItemName = "Front Camera", Address =  34 },
                    new BIOS_Setup{ ItemName = "Rear Camera", Address =  35 },
                    new BIOS_Setup{ ItemName = "Sensor HUB", Address =  36 },
                    new BIOS_Setup{ ItemName = "USB Type C", Address =  37 },
                    new BIOS_Setup{ ItemName = "USB Type A", Address =  38 },
                    new BIOS_Setup{ ItemName = "Bar-code scanner", Address =  39 },
                    new BIOS_Setup{ ItemName = "Digitizer", Address =  40 },
                    new BIOS_Setup{ ItemName = "Expansion Card", Address =  41 },
                    new BIOS_Setup{ ItemName = "WLAN", Address =  42 },
                    new BIOS_Setup{ ItemName = "Blue Tooth", Address =  43 },
                    new BIOS_Setup{ ItemName = "WWAN", Address =  44 },
                    new BIOS_Setup{ ItemName = "GPS", Address =  45 },
                    new BIOS_Setup{ ItemName = "Multi-Processing", Address =  46 },
                    new BIOS_Setup{ ItemName = "Hyper Threading", Address =  47 },
                    new BIOS_Setup{ ItemName = "Enable VT-d", Address =  48 },
                    new BIOS_Setup{ ItemName = "Intel Virtualization Technology", Address =  49 },
                    new BIOS_Setup{ ItemName = "Turbo Mode", Address =  50 },
                    new BIOS_Setup{ ItemName = "Password On Boot", Address =  51 },
                }
            };
            // Same write-and-log pattern as the other writers; a failure returns ALDETOR_XML_FAIL
            // and leaves Init to find no file.
            try
            {
                using (FileStream write_xml_stream = new FileStream(strXmlPath, FileMode.Create))
                {
                    XmlSerializer save_xml = new XmlSerializer(typeof(AldeTorXmlDetail));

                    save_xml.Serialize(write_xml_stream, bios_xml);
                }
            }
            catch (Exception ex)
            {
                dbgmsg.printlog("CreatePX501CDetail Failed");
                dbgmsg.printlog(ex.Message);
                dbgmsg.printlog(ex.StackTrace);
                return ALDETOR_XML_FAIL;
            }
            return ALDETOR_SUCCESS;
        }

        /// <summary>
        /// Builds the "IUI" detail with the 64-to-94 window. Its switches run from 64 to 82 and
        /// then from 88 to 93.
        /// </summary>
        static UInt32 CreatePM311BDetail(string strXmlPath)
        {
            AldeTorXmlDetail bios_xml = new AldeTorXmlDetail
            {
                ModelName = "PM311B",
                Trigger = 0x86,
                METXE = "TXE",
                Read_Buffer_Start = 0x40 + 0,
                Read_Buffer_Length = 0x40 - 33,

                _SMI_Items = new List<SMI_Items>
                {
                    new SMI_Items{ ItemName = "BIOS Version", Command = 0xe0 },
                    new SMI_Items{ ItemName = "EC Firmware Version", Command = 0xe1 },
                    new SMI_Items { ItemName = "ME Firmware Version", Command = 0xe2 },
                    new SMI_Items{ ItemName = "DMI Product Name", Command = 0xe3 },
                    new SMI_Items{ ItemName = "DMI Serial Number", Command = 0xe4 },
                    new SMI_Items { ItemName = "DMI UUID", Command = 0xe5 },
                    new SMI_Items { ItemName = "DMI SKU Number", Command = 0xe6 },

                    new SMI_Items { ItemName = "Get BIOS setup variables", Command = 0xea },
                    new SMI_Items { ItemName = "Set BIOS setup variables", Command = 0xeb },
                    new SMI_Items { ItemName = "Password Check", Command = 0xec },
                    new SMI_Items { ItemName = "Password Verify", Command = 0xed },
                    new SMI_Items { ItemName = "Password Set", Command = 0xee },
                },

                _BIOS_Setups = new List<BIOS_Setup>
                {
                    new BIOS_Setup{ ItemName = "CSM Support", Address =  0x40 + 0 },
                    new BIOS_Setup{ ItemName = "Quick Boot", Address =  0x40 + 1 },
                    new BIOS_Setup{ ItemName = "Legacy Boot", Address =  0x40 + 2 },
                    new BIOS_Setup{ ItemName = "Network Stack", Address =  0x40 + 3 },
                    new BIOS_Setup{ ItemName = "Front Camera", Address =  0x40 + 4},
                    new BIOS_Setup{ ItemName = "Rear Camera", Address =  0x40 + 5 },
                    new BIOS_Setup{ ItemName = "WiFi", Address = 0x40 + 6 },
                    new BIOS_Setup{ ItemName = "BlueTooth", Address = 0x40 + 7 },
                    new BIOS_Setup{ ItemName = "WWAN", Address =  0x40 + 8 },
                    new BIOS_Setup{ ItemName = "LAN", Address =  0x40 + 9 },
                    new BIOS_Setup{ ItemName = "GPS", Address =  0x40 + 10 },
                    new BIOS_Setup{ ItemName = "Touch", Address = 0x40 + 11 },
                    new BIOS_Setup{ ItemName = "Sensor HUB", Address = 0x40 + 12 },
                    new BIOS_Setup{ ItemName = "USB Port1", Address = 0x40 + 13 },
                    new BIOS_Setup{ ItemName = "USB Port2", Address = 0x40 + 14 },
                    new BIOS_Setup{ ItemName = "MSR", Address =  0x40 + 15 },
                    new BIOS_Setup{ ItemName = "Barcode", Address = 0x40 + 16 },
                    new BIOS_Setup{ ItemName = "Finger Printer", Address = 0x40 + 17},
                    new BIOS_Setup{ ItemName = "Audio Controller", Address = 0x40 + 18 },

                    new BIOS_Setup{ ItemName = "ATA HDD0", Address = 0x40 + 24 },
                    new BIOS_Setup{ ItemName = "USB HDD", Address = 0x40 + 25 },
                    new BIOS_Setup{ ItemName = "USB CD", Address = 0x40 + 26 },
                    new BIOS_Setup{ ItemName = "USB FDD", Address = 0x40 + 27 },
                    new BIOS_Setup{ ItemName = "PCI LAN", Address =  0x40 + 28 },
                    new BIOS_Setup{ ItemName = "Internal Shell", Address = 0x40 + 29 },
                }
            };
            // Same write-and-log pattern; the returned code is not examined by InitXml.
            try
            {
                using (FileStream write_xml_stream = new FileStream(strXmlPath, FileMode.Create))
                {
                    XmlSerializer save_xml = new XmlSerializer(typeof(AldeTorXmlDetail));

                    save_xml.Serialize(write_xml_stream, bios_xml);
                }
            }
            catch (Exception ex)
            {
                dbgmsg.printlog("CreatePM311BDetail Failed");
                dbgmsg.printlog(ex.Message);
                dbgmsg.printlog(ex.StackTrace);
                return ALDETOR_XML_FAIL;
            }
            return ALDETOR_SUCCESS;
        }
        #endregion

        /// <summary>
        /// Each parameterless reader delegates with Current_bios_xml_detail, so it reflects
        /// whatever Init last loaded.
        /// </summary>
        public static string ReadBIOSVersion()
        {
            return ReadBIOSVersion(Current_bios_xml_detail);
        }

        /// <summary>
        /// Returns null before Init or when the call status is nonzero. Like the other identity
        /// readers, it checks only the call status and not the value returned in uiReturnCmos.
        /// </summary>
        public static string ReadBIOSVersion(this AldeTorXmlDetail aldeTorXmlDetail)
        {
            if (!bInit)
            {
                return null;
            }
            UInt32 uiRetV = ALDETOR_SUCCESS;
            uint uiReturnCmos = 0;

            // bios version a : BIOS version (Legacy, Type 145: 1st)
            ClearCmos(0x00);

            // For a detail whose list lacks this exact item name, the .Command access throws; see
            // _SMI_Items.
            var nextStep = aldeTorXmlDetail._SMI_Items.Find(x => x.ItemName == "BIOS Version").Command;

            // The reply is taken from the window afterwards, so any byte the handler leaves
            // untouched still holds the zero fill written just above, and ReadCMOSasString trims
            // such zeros at either end.
            uiRetV = ReadSMI(
                uiMaj,
                nextStep,
                aldeTorXmlDetail.Trigger,
                ref uiReturnCmos
                );

            if (uiRetV != ALDETOR_SUCCESS)
            {
                return null;
            }

            // Reads the window of the detail passed in, while ReadProductName, ReadSerialNumber
            // and ReadSKUNumber call the parameterless form, which reads Current_bios_xml_detail's
            // window.
            return ReadCMOSasString(aldeTorXmlDetail);
        }


        public static string ReadECVersion()
        {
            return ReadECVersion(Current_bios_xml_detail);
        }

        /// <summary>
        /// The window is filled with 0xFF before the SMI. ReadCMOSasByteArray then drops every 0xFF
        /// byte, and ToByteArrayString prints the rest as hex. For example, a reply of 0x03, 0x10,
        /// 0x07 followed by untouched bytes gives "03.10.07", and a window left entirely 0xFF gives
        /// null.
        /// </summary>
        public static string ReadECVersion(this AldeTorXmlDetail aldeTorXmlDetail)
        {
            if (!bInit)
            {
                return null;
            }

            UInt32 uiRetV = ALDETOR_SUCCESS;
            uint uiReturnCmos = 0;

            ClearCmos();

            uiRetV = ReadSMI(
                uiMaj,
                aldeTorXmlDetail._SMI_Items.Find(x => x.ItemName == "EC Firmware Version").Command,
                aldeTorXmlDetail.Trigger,
                ref uiReturnCmos
                );

            if (uiRetV != ALDETOR_SUCCESS)
            {
                return null;
            }

            // ReadCMOSasByteArray() here reads Current_bios_xml_detail's window, not the window of
            // the detail passed in.
            string strRet = ReadCMOSasByteArray().ToByteArrayString();

            return strRet;
        }

        public static string ReadMEVersion()
        {
            return ReadMEVersion(Current_bios_xml_detail);
        }

        /// <summary>
        /// Returns null before Init or when the call status is nonzero; otherwise it always builds
        /// a four-part dotted string.
        /// </summary>
        public static string ReadMEVersion(this AldeTorXmlDetail aldeTorXmlDetail)
        {
            if (!bInit)
            {
                return null;
            }

            ClearCmos();

            UInt32 uiRet = ALDETOR_SUCCESS;
            uint uiReturnCmos = 0;

            // ME Version
            uiRet = ReadSMI(
                uiMaj,
                aldeTorXmlDetail._SMI_Items.Find(x => x.ItemName == "ME Firmware Version").Command,
                aldeTorXmlDetail.Trigger,
                ref uiReturnCmos
                );

            if (uiRet != ALDETOR_SUCCESS)
            {
                return null;
            }

            // The five bytes are read as they are, since a build byte may itself be 0xFF.
            byte[] ME_ver_buf = new byte[5];
            // The five bytes come from the first five addresses of Current_bios_xml_detail's
            // window, one ReadCMOS call each.
            for (uint i = 0; i < ME_ver_buf.Length; i++) ReadCMOS(Current_bios_xml_detail.Read_Buffer_Start + i, ref ME_ver_buf[i]);

            // Bytes 3 and 4 are swapped so that the pair is taken as high byte then low byte
            // below. For example, window bytes 12, 0, 1, 0xD2, 0x04 become 12, 0, 1, 0x04, 0xD2
            // and print as "12.0.1.1234".
            byte bySwap = 0;
            bySwap = ME_ver_buf[3];
            ME_ver_buf[3] = ME_ver_buf[4];
            ME_ver_buf[4] = bySwap;

            // The first three bytes print in decimal from 0 to 255, and the last part from 0 to
            // 65535.
            string strMEVersion = ME_ver_buf[0].ToString() + ".";
            strMEVersion += ME_ver_buf[1].ToString() + ".";
            strMEVersion += ME_ver_buf[2].ToString() + ".";
            strMEVersion += ((ME_ver_buf[3] << 8) + ME_ver_buf[4]).ToString();

            return strMEVersion;
        }

        public static string ReadProductName()
        {
            return ReadProductName(Current_bios_xml_detail);
        }

        /// <summary>
        /// Fills the window with 0xFF, issues the product-name command and decodes the window as
        /// ASCII. Untouched 0xFF bytes become zeros and are trimmed, so a reply "ABC" followed by
        /// untouched bytes returns "ABC".
        /// </summary>
        public static string ReadProductName(this AldeTorXmlDetail aldeTorXmlDetail)
        {
            if (!bInit)
            {
                return null;
            }

            UInt32 uiRet = ALDETOR_SUCCESS;
            uint uiReturnCmos = 0;

            ClearCmos();

            // product name
            uiRet = ReadSMI(uiMaj,
                              aldeTorXmlDetail._SMI_Items.Find(x => x.ItemName == "DMI Product Name").Command,
                              aldeTorXmlDetail.Trigger,
                              ref uiReturnCmos);
            if (uiRet != ALDETOR_SUCCESS)
            {
                return null;
            }

            // A window left entirely 0xFF decodes to an empty string, which is returned as is.
            // Unlike ReadSerialNumber and ReadSKUNumber, this reader does not replace it with
            // "Empty".
            string strProduct = ReadCMOSasString();

            return strProduct;
        }

        public static string ReadSerialNumber()
        {
            return ReadSerialNumber(Current_bios_xml_detail);
        }

        /// <summary>
        /// Same sequence as ReadProductName with the serial-number command code.
        /// </summary>
        public static string ReadSerialNumber(this AldeTorXmlDetail aldeTorXmlDetail)
        {
            if (!bInit)
            {
                return null;
            }

            UInt32 uiRet = ALDETOR_SUCCESS;
            uint uiReturnCmos = 0;

            ClearCmos();

            // Serial_Number 
            uiRet = ReadSMI(uiMaj,
                              aldeTorXmlDetail._SMI_Items.Find(x => x.ItemName == "DMI Serial Number").Command,
                              aldeTorXmlDetail.Trigger,
                              ref uiReturnCmos);

            if (uiRet != ALDETOR_SUCCESS)
            {
                return null;
            }

            string strSerialNumber = ReadCMOSasString();

            // An empty decode, such as a window left entirely 0xFF, is reported as the text
            // "Empty"; null still means not initialized or a failed call.
            return (strSerialNumber.Length == 0) ? "Empty" : strSerialNumber;
        }

        public static string ReadUUID()
        {
            return ReadUUID(Current_bios_xml_detail);
        }

        /// <summary>
        /// Fills the window with 0xFF, issues the UUID command and reads 16 bytes. It returns them
        /// as decimal numbers joined by dots, or "Empty" when all 16 bytes are still 0xFF.
        /// </summary>
        public static string ReadUUID(this AldeTorXmlDetail aldeTorXmlDetail)
        {
            if (!bInit)
            {
                return null;
            }
            ClearCmos();

            UInt32 uiRet = ALDETOR_SUCCESS;
            uint uiReturnCmos = 0;

            // UUID
            uiRet = ReadSMI(uiMaj,
                              aldeTorXmlDetail._SMI_Items.Find(x => x.ItemName == "DMI UUID").Command,
                              aldeTorXmlDetail.Trigger,
                              ref uiReturnCmos);
            if (uiRet != ALDETOR_SUCCESS)
            {
                return null;
            }

            // The 16 bytes are read as they are, 0xFF included; a window left all 0xFF holds no UUID.
            byte[] Uuid_buf = new byte[16];
            // Reads from Current_bios_xml_detail's window start; the generated windows of 31 and
            // 42 bytes both hold the 16 bytes.
            for (uint i = 0; i < Uuid_buf.Length; i++) ReadCMOS(Current_bios_xml_detail.Read_Buffer_Start + i, ref Uuid_buf[i]);
            if (Uuid_buf.All(by => by == 0xff)) Uuid_buf = new byte[0];

            // A filled UUID is its bytes in decimal, joined by dots. With no bytes at all, the
            // trailing-character trim below turns the prefix into "Empty".
            string strUUID = "Empty ";

            if (Uuid_buf.Length != 0)
            {
                strUUID = "";
                foreach (byte by in Uuid_buf)
                {
                    // For example, a UUID starting 0x12, 0xAB builds "18.171." and continues
                    // through all 16 bytes, each followed by a dot.
                    strUUID = strUUID + by.ToString() + ".";
                }
            }

            return strUUID.Substring(0, (strUUID.Length - 1));
        }

        public static string ReadSKUNumber()
        {
            return ReadSKUNumber(Current_bios_xml_detail);
        }

        /// <summary>
        /// Same sequence as ReadSerialNumber with the SKU command code, including the "Empty" text
        /// for an empty decode.
        /// </summary>
        public static string ReadSKUNumber(this AldeTorXmlDetail aldeTorXmlDetail)
        {
            if (!bInit)
            {
                return null;
            }

            UInt32 uiRet = ALDETOR_SUCCESS;
            uint uiReturnCmos = 0;

            ClearCmos();

            // SKU_Number 
            uiRet = ReadSMI(uiMaj,
                              aldeTorXmlDetail._SMI_Items.Find(x => x.ItemName == "DMI SKU Number").Command,
                              aldeTorXmlDetail.Trigger,
                              ref uiReturnCmos);
            if (uiRet != ALDETOR_SUCCESS)
            {
                return null;
            }

            string strSKUNumber = ReadCMOSasString();

            return (strSKUNumber.Length == 0) ? "Empty" : strSKUNumber;
        }

        //If CheckPasswordSet follow by ReadCMOSasString, it will get 0xFF value
        public static bool CheckPasswordSet()
        {
            return CheckPasswordSet(Current_bios_xml_detail);
        }

        /// <summary>
        /// Unlike the other commands, it neither fills nor reads the window; the answer comes only
        /// from the SMI status and return value.
        /// </summary>
        public static bool CheckPasswordSet(this AldeTorXmlDetail aldeTorXmlDetail)
        {
            if (!bInit)
            {
                return false;
            }
            UInt32 uiRet = ALDETOR_SUCCESS;
            uint uiReturnCmos = 0;

            uiRet = ReadSMI(uiMaj,
                             aldeTorXmlDetail._SMI_Items.Find(x => x.ItemName == "Password Check").Command,
                              aldeTorXmlDetail.Trigger,
                              ref uiReturnCmos);

            // Zero in uiReturnCmos means a password is set; a failed call or any other value is
            // reported as false.
            if (uiRet != ALDETOR_SUCCESS || uiReturnCmos != ALDETOR_SUCCESS)
            {
                return false;
            }

            return true;
        }

        //If CheckPasswordSet follow by ReadCMOSasString, it will get 0xFF value
        public static bool VerifyPassword(string strPassword)
        {
            return VerifyPassword(Current_bios_xml_detail, strPassword);
        }

        /// <summary>
        /// The window is zero-filled first, so after the password bytes are written every remaining
        /// window byte is zero. For "ab", the window starts 0x61, 0x00, 0x62, 0x00 and then holds
        /// zeros to its end.
        /// </summary>
        public static bool VerifyPassword(AldeTorXmlDetail aldeTorXmlDetail, string strPassword)
        {
            if (!bInit)
            {
                return false;
            }

            UInt32 uiRet = ALDETOR_SUCCESS;
            uint uiReturnCmos = 0;

            ClearCmos(0x00);

            // WriteCMOSasString writes into Current_bios_xml_detail's window whatever detail is
            // passed in, and a null password throws from Encoding.GetBytes.
            byte[] byWriteResult = WriteCMOSasString(strPassword);

            string readstring = Encoding.Unicode.GetString(byWriteResult);

            uiRet = ReadSMI(uiMaj,
                              aldeTorXmlDetail._SMI_Items.Find(x => x.ItemName == "Password Verify").Command,
                              aldeTorXmlDetail.Trigger,
                              ref uiReturnCmos);
            // Refilling the window with 0xFF after the SMI overwrites the password bytes whether
            // or not the check succeeded.
            ClearCmos();

            // Both the call status and the SMI return value must be zero.
            if (uiRet != ALDETOR_SUCCESS || uiReturnCmos != ALDETOR_SUCCESS)
            {
                return false;
            }

            return true;
        }

        public static bool ChangePassword(string strPassword)
        {
            return ChangePassword(Current_bios_xml_detail, strPassword);
        }

        /// <summary>
        /// Same sequence as VerifyPassword with the "Password Set" command: zero fill, write the
        /// new password, issue the SMI, then overwrite the window with 0xFF. It returns true only
        /// when the status and the return value are both zero.
        /// </summary>
        public static bool ChangePassword(AldeTorXmlDetail aldeTorXmlDetail, string strPassword)
        {
            if (!bInit)
            {
                return false;
            }

            UInt32 uiRet = ALDETOR_SUCCESS;
            uint uiReturnCmos = 0;

            ClearCmos(0x00);

            byte[] byWriteResult = WriteCMOSasString(strPassword);

            string readstring = Encoding.Unicode.GetString(byWriteResult);

            uiRet = ReadSMI(uiMaj,
                              aldeTorXmlDetail._SMI_Items.Find(x => x.ItemName == "Password Set").Command,
                              aldeTorXmlDetail.Trigger,
                              ref uiReturnCmos);
            ClearCmos();

            if (uiRet != ALDETOR_SUCCESS || uiReturnCmos != ALDETOR_SUCCESS)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Saves the shared detail to the path Init last used, so a later Init finds the file and
        /// skips generation.
        /// </summary>
        public static bool SaveXML()
        {
            return SaveXML(Current_bios_xml_detail, strXmlPath);
        }

        public static bool SaveXML(string strSavePath)
        {
            return SaveXML(Current_bios_xml_detail, strSavePath);
        }

        /// <summary>
        /// The extension form saves any detail to the current strXmlPath, replacing the file Init
        /// loads.
        /// </summary>
        public static bool SaveXML(this AldeTorXmlDetail aldeTorXmlDetail)
        {
            return SaveXML(aldeTorXmlDetail, strXmlPath);
        }

        /// <summary>
        /// An existing file is deleted first, and false is returned if it is still there
        /// afterwards. Exceptions from FileStream or Serialize are not caught and reach the caller,
        /// and a partly written file can remain.
        /// </summary>
        public static bool SaveXML(AldeTorXmlDetail aldeTorXmlDetail, string strSavePath)
        {
            if (File.Exists(strSavePath))
            {
                File.Delete(strSavePath);
            }

            if (File.Exists(strSavePath))
            {
                return false;
            }

            using (FileStream write_xml = new FileStream(strSavePath, FileMode.Create))
            {
                XmlSerializer save_xml = new XmlSerializer(typeof(AldeTorXmlDetail));

                save_xml.Serialize(write_xml, aldeTorXmlDetail);
            }

            return true;
        }

        public static List<BIOS_Setup> ReadBIOS_Setups()
        {
            return ReadBIOS_Setups(Current_bios_xml_detail);
        }

        /// <summary>
        /// Returns null before Init or when the Get command fails in either its status or its
        /// return value; otherwise it returns one entry per switch in list order.
        /// </summary>
        public static List<BIOS_Setup> ReadBIOS_Setups(AldeTorXmlDetail aldeTorXmlDetail)
        {
            if (!bInit)
            {
                return null;
            }

            UInt32 uiRet = ALDETOR_SUCCESS;
            uint uiReturnCmos = 0;

            ClearCmos();

            uiRet = ReadSMI(uiMaj,
                  aldeTorXmlDetail._SMI_Items.Find(x => x.ItemName == "Get BIOS setup variables").Command,
                  aldeTorXmlDetail.Trigger,
                  ref uiReturnCmos);

            // On failure the method returns null; Init then keeps the default switches.
            if (uiRet != ALDETOR_SUCCESS || uiReturnCmos != ALDETOR_SUCCESS)
            {
                return null;
            }

            // The result is a new list with copied names and addresses; the detail's own
            // _BIOS_Setups is left unchanged, so a caller must assign the list, as Init does, to
            // keep the read states.
            List<BIOS_Setup> result_bios_slots = new List<BIOS_Setup>();

            foreach (BIOS_Setup bios_slot in aldeTorXmlDetail._BIOS_Setups)
            {
                byte byGetResult = 0xff;

                ReadCMOS(bios_slot.Address, ref byGetResult);

                bool status = false;

                // Only a byte of 1 gives true; 0, an untouched 0xFF or any other value gives
                // false.
                if (byGetResult == 0)
                {
                    status = false;
                }

                if (byGetResult == 1)
                {
                    status = true;
                }

                result_bios_slots.Add(new BIOS_Setup
                {
                    ItemName = bios_slot.ItemName,
                    Address = bios_slot.Address,
                    Status = status
                });
            }

            return result_bios_slots;
        }

        public static List<BIOS_Setup> WriteBios_Setup()
        {
            return WriteBios_Setup(Current_bios_xml_detail);
        }

        /// <summary>
        /// Fills the window with 0xFF, writes each switch as 1 or 0 at its absolute address, then
        /// issues the Set command, so window bytes that belong to no switch stay 0xFF.
        /// </summary>
        public static List<BIOS_Setup> WriteBios_Setup(AldeTorXmlDetail aldeTorXmlDetail)
        {
            ClearCmos();
            foreach (BIOS_Setup bios_slot in aldeTorXmlDetail._BIOS_Setups)
            {
                // Writes follow list order, so when two entries share an Address the later entry's
                // value is the one left in CMOS.
                WriteCMOS(bios_slot.Address, (byte)((bios_slot.Status) ? 1 : 0));
            }

            UInt32 uiRet = ALDETOR_SUCCESS;
            uint uiReturnCmos = 0;

            uiRet = ReadSMI(uiMaj,
                                aldeTorXmlDetail._SMI_Items.Find(x => x.ItemName == "Set BIOS setup variables").Command,
                                aldeTorXmlDetail.Trigger,
                                ref uiReturnCmos);

            // A failed Set returns null without reading back. On success, the states are read
            // again through the parameterless ReadBIOS_Setups, which uses Current_bios_xml_detail,
            // and that fresh list is returned.
            if (uiRet != ALDETOR_SUCCESS || uiReturnCmos != ALDETOR_SUCCESS)
            {
                return null;
            }
            return ReadBIOS_Setups();
        }

        /// <summary>
        /// Returns the shared instance itself, not a copy, so changes a caller makes to its lists
        /// are what SaveXML and WriteBios_Setup later use.
        /// </summary>
        public static AldeTorXmlDetail GetAldeTorXmlDetail()
        {
            return Current_bios_xml_detail;
        }

        #endregion

        #region local command
        /// <summary>
        /// Read uiReadBuffer define from CMOS ranther than read from SMI.<para />
        /// <paramref name="aldeTorXmlDetail"/>.uiReadBuffer
        /// </summary>
        private static string ReadCMOSasString()
        {
            return ReadCMOSasString(Current_bios_xml_detail);
        }

        /// <summary>
        /// Each byte is read at Read_Buffer_Start + i into a zero-initialized buffer. Bytes of 0xFF
        /// are not copied, so they stay zero. Trim then removes zeros only at the two ends, and
        /// zeros between text characters stay in the string. For example, "V1.2" followed by 0xFF
        /// bytes returns "V1.2".
        /// </summary>
        private static string ReadCMOSasString(this AldeTorXmlDetail aldeTorXmlDetail)
        {
            if (!bInit)
            {
                // This text is returned instead of null when Init has not run; the public readers
                // check bInit first and so never receive it.
                return @"Fail, Please init sdk";
            }

            byte[] m_byBIOSversionResult = new byte[aldeTorXmlDetail.Read_Buffer_Length];
            for (uint i = 0; i < aldeTorXmlDetail.Read_Buffer_Length; i++)
            {
                byte byGetResult = 0;
                ReadCMOS(i + aldeTorXmlDetail.Read_Buffer_Start, ref byGetResult);

                if (byGetResult != 0xff)
                {
                    m_byBIOSversionResult[i] = byGetResult;
                }
            }

            // Igret 00 value
            string strResult = Encoding.ASCII.GetString(m_byBIOSversionResult).Trim(new char[] { '\0' });

            // Logs every decoded string through the shared logger.
            dbgmsg.printlog("ReadCMOSasString: strResult = " + strResult);

            return strResult;
        }

        private static byte[] ReadCMOSasByteArray()
        {
            return ReadCMOSasByteArray(Current_bios_xml_detail);
        }

        /// <summary>
        /// Read uiReadBuffer define from CMOS ranther than read from SMI.<para />
        /// paramref name="aldeTorXmlDetail"/>.uiReadBuffer
        /// </summary>
        private static byte[] ReadCMOSasByteArray(this AldeTorXmlDetail aldeTorXmlDetail)
        {
            // Unlike ReadCMOSasString, 0xFF bytes are removed rather than zeroed, wherever they
            // sit, and zero bytes are kept. The array is therefore shorter than the window by the
            // number of 0xFF bytes, and empty when all are 0xFF.
            if (!bInit)
            {
                return null;
            }

            byte[] m_byBIOSversionResult = new byte[aldeTorXmlDetail.Read_Buffer_Length];
            for (uint i = 0; i < aldeTorXmlDetail.Read_Buffer_Length; i++)
            {
                byte byGetResult = 0;
                ReadCMOS(i + aldeTorXmlDetail.Read_Buffer_Start, ref byGetResult);

                m_byBIOSversionResult[i] = byGetResult;
            }

            var listResult = new List<byte>();

            foreach (byte by in m_byBIOSversionResult)
            {
                if (by != 0xff)
                {
                    listResult.Add(by);
                }
            }

            return listResult.ToArray();
        }

        /// <summary>
        /// Each byte becomes two uppercase hex digits followed by a dot.
        /// </summary>
        private static string ToByteArrayString(this byte[] byarr)
        {
            string strResult = null;

            foreach (byte by in byarr)
            {
                strResult = strResult + by.ToString("X2") + ".";
            }

            // The trailing "." separator is dropped. For example, bytes 0x01,0x2A give "01.2A". An
            // empty array leaves strResult null, which is returned.
            return strResult?.Substring(0, strResult.Length - 1);
        }

        /// <summary>
        /// Encodes the input as UTF-16 little-endian and writes byte i at Read_Buffer_Start + i. It
        /// stops at the shorter of the encoded length and Read_Buffer_Length, so a 31-byte window
        /// takes 15 two-byte characters plus the first byte of a sixteenth. The full encoded array
        /// is returned even when fewer bytes were written.
        /// </summary>
        private static byte[] WriteCMOSasString(this string strInput)
        {
            var strlist = new List<byte>(Encoding.Unicode.GetBytes(strInput));
            for (int i = 0; (i < Current_bios_xml_detail.Read_Buffer_Length && i < strlist.Count && strlist.Count > 0); i++)
            {
                // The second plus is unary, so the address is Read_Buffer_Start + i.
                WriteCMOS((uint)(i + +Current_bios_xml_detail.Read_Buffer_Start), strlist[i]);
            }
            return strlist.ToArray();
        }

        /// <summary>
        /// Fills the window with 0xFF, reads it back, and maps each byte 0 to false and 1 to true.
        /// Any other byte, such as 0xFF, adds nothing, so the array can be shorter than the window.
        /// </summary>
        private static bool[] ReadCMOSasBool(this AldeTorXmlDetail aldeTorXmlDetail)
        {
            if (!bInit)
            {
                return null;
            }

            byte[] m_byBIOSversionResult = new byte[aldeTorXmlDetail.Read_Buffer_Length + 1];

            ClearCmos();
            for (uint i = aldeTorXmlDetail.Read_Buffer_Start; i < aldeTorXmlDetail.Read_Buffer_Start + aldeTorXmlDetail.Read_Buffer_Length; i++)
            {
                ReadCMOS(i, ref m_byBIOSversionResult[i - aldeTorXmlDetail.Read_Buffer_Start]);
            }

            var listResult = new List<bool>();

            foreach (byte by in m_byBIOSversionResult)
            {
                if (by == 0)
                {
                    listResult.Add(false);
                }

                if (by == 1)
                {
                    listResult.Add(true);
                }
            }

            return listResult.ToArray();
        }

        #endregion

        #region kratos command

        internal static void ClearCmos()
        {
            // The parameterless form fills the window with 0xFF, the value the readers treat as
            // "not written".
            ClearCmos(0xff);
        }

        /// <summary>
        /// Writes value at every address of Current_bios_xml_detail's window, from
        /// Read_Buffer_Start through Read_Buffer_Start + Read_Buffer_Length - 1. For the 64/31
        /// window that is 31 writes, to addresses 64 through 94; before Init it uses the default
        /// 24-to-66 window.
        /// </summary>
        internal static void ClearCmos(byte value)
        {
            for (uint i = Current_bios_xml_detail.Read_Buffer_Start; i < Current_bios_xml_detail.Read_Buffer_Start + Current_bios_xml_detail.Read_Buffer_Length; i++)
            {
                WriteCMOS(i, value);
            }
        }

        /// <summary>
        /// SMI Command Interpreter Read function < br>
        /// public_emb_ec_iwrite_R12 & public_emb_ec_ewrite_R12 Function Wrapper, for supporting R7.6 SMI structure < br>
        /// </summary>
        /// <param name="uiECPrj">Project Define. 0x00:ECPrjUnknown, 0x01:ECPrjVWIN8, 0x02:ECPrjVWIN10, 0x03:ECPrjBIOS, 0x04:ECPrjVWIN10M, 0x05:ECPrjM1/ECPrjM2, 0x06:ECPrjSWIN10M, 0x07:ECPrjBIOSX1, 0x08:ECPrjBIOSX2, 0x09:ECPrjBIOSX3, 0x0A:ECPrjWIN10PE, 0x0B:ECPrjBIOSX4, 0x0C:ECPrjHermos, 0x0D:ECPrjLuna, 0x0F:ECPrjPX160, 0x12:ECPrjPX501C, 0x14:ECPrjMJ4, 0x1A:ECPrjMJ3,</param>
        /// <param name="Command">SMI Command,</param>
        /// <param name="uiTrigger">SMI Port Trigger, Value [0~255]</param>
        /// <param name="byReturn">Return Value, return value [0~255]</param>
        /// <returns>Function status</returns>
        internal static UInt32 ReadSMI(UInt32 uiECPrj, UInt32 Command, UInt32 uiTrigger, ref UInt32 byReturn)
        {
            // Passes the arguments straight to suio_readSMI and returns its status. The handler's
            // value arrives in byReturn, and the password and setup commands require it to be
            // zero.
            UInt32 uiRetV = PELSAZO.IOControl.suio_readSMI(uiECPrj,
                                      Command,
                                      uiTrigger,
                                      ref byReturn);

            return (uiRetV);
        }

        /// <summary>
        /// SMI Command Interpreter Write function < br>
        /// Public_emb_ec_iwrite_R12 & public_emb_ec_ewrite_R12 Function Wrapper, for supporting R7.6 SMI structure < br>
        /// </summary>
        /// <param name="uiECPrj">Project Define. 0x00:ECPrjUnknown, 0x01:ECPrjVWIN8, 0x02:ECPrjVWIN10, 0x03:ECPrjBIOS, 0x04:ECPrjVWIN10M, 0x05:ECPrjM1/ECPrjM2, 0x06:ECPrjSWIN10M, 0x07:ECPrjBIOSX1, 0x08:ECPrjBIOSX2, 0x09:ECPrjBIOSX3, 0x0A:ECPrjWIN10PE, 0x0B:ECPrjBIOSX4, 0x0C:ECPrjHermos, 0x0D:ECPrjLuna, 0x0F:ECPrjPX160, 0x12:ECPrjPX501C, 0x14:ECPrjMJ4, 0x1A:ECPrjMJ3,</param>
        /// <param name="Command">SMI Command,</param>
        /// <param name="uiTrigger">SMI Port Trigger, Value [0~255]</param>
        /// <returns>Function status</returns>
        internal static UInt32 WriteSMI(UInt32 uiECPrj, UInt32 Command, UInt32 uiTrigger)
        {
            // Passes straight to suio_writeSMI; unlike ReadSMI, it has no return-value argument.
            UInt32 uiRetV = PELSAZO.IOControl.suio_writeSMI(uiECPrj,
                                        Command,
                                        uiTrigger);
            return uiRetV;
        }

        /// <summary>
        /// Read BIOS Region Data, BIOS VIEW <BR />
        /// </summary>
        /// <param name="uiAddr">CMOS address, Normal bios区间 [0 ~ 255]</param>
        /// <param name="uiReturn">Return Value 并于Return UInt32 返回值, Return Value [0~255]</param>
        /// <returns>Function status</returns>
        internal static UInt32 ReadCMOS(UInt32 uiAddr, ref byte uiReturn)
        {
            // Callers preset the byte to 0 or 0xFF and do not check the returned status.
            UInt32 uiRetV = PELSAZO.IOControl.suio_ReadCMOSBank2(uiAddr,
                                                        ref uiReturn);
            return uiRetV;
        }

        /// <summary>
        /// Write BIOS Region Data, BIOS VIEW <BR />
        /// </summary>
        /// <param name="uiAddr">CMOS address, Normal bios 区间 [0 ~ 255]</param>
        /// <param name="uiSetValue">Value to Set, Value [0~255]</param>
        /// <returns>Function status</returns>
        internal static UInt32 WriteCMOS(UInt32 uiAddr, byte uiSetValue)
        {
            // Callers in this class do not check the returned status.
            UInt32 uiRetV = PELSAZO.IOControl.suio_WriteCMOSBank2(uiAddr,
                                                                uiSetValue);
            return uiRetV;
        }

        internal static void GetECVersion(ref UInt32 uiMaj, ref UInt32 uiMin)
        {
            // Both reads go to the EC through suio_readEC with the addresses 254 and 255; the
            // first result becomes the project argument of every SMI call.
            uiMaj = PELSAZO.IOControl.suio_readEC(1, 254, 1);
            uiMin = PELSAZO.IOControl.suio_readEC(1, 255, 1);
        }
        #endregion

        #region DebugMessage

        /// <summary>
        /// One logger shared by every method in the class.
        /// </summary>
        private static DebugMessage dbgmsg = new DebugMessage("AldeTor3.common");

        #endregion

        #region runtime
        /// <summary>
        /// Set only after the driver starts in Init. The readers, the password methods and
        /// ReadBIOS_Setups return null or false while it is false.
        /// </summary>
        private static bool bInit = false;
        /// <summary>
        /// Filled by GetECVersion during Init and passed to every ReadSMI call; it stays 0 until
        /// then.
        /// </summary>
        private static UInt32 uiMaj = 0;
        private static UInt32 uiMin = 0;
        /// <summary>
        /// Used only to pick the model prefix when the XML file is absent.
        /// </summary>
        private static string strBIOSRegistry = null;
        /// <summary>
        /// Replaced by each Init(string) call; SaveXML() and SaveXML(detail) write to it.
        /// </summary>
        private static string strXmlPath = @".\AldeTor.xml";
        /// <summary>
        /// Starts as a default instance so that ClearCmos, and thus UnInit, has a window before
        /// Init; Init replaces it with the loaded file.
        /// </summary>
        private static AldeTorXmlDetail Current_bios_xml_detail = new AldeTorXmlDetail();
        /// <summary>
        /// Init returns these codes directly; any other nonzero result comes from the driver's
        /// Initialize.
        /// </summary>
        private const uint ALDETOR_XML_FAIL = 0x80050003;
        private const uint ALDETOR_VX2015TO2019_X64_FAIL = 0x80050001;
        private const uint ALDETOR_VX2015TO2019_X32_FAIL = 0x80050002;
        private const uint ALDETOR_SUCCESS = 0;

        /// <summary>
        /// Init's failure codes by name; AUTO_DETECT_PLATFORM_FAIL is the unknown-platform code.
        /// </summary>
        public enum DeviceDriverError : uint
        {
            /// <summary>
            /// Each member equals one of Init's return codes, so a caller can cast the returned
            /// uint to this enum.
            /// </summary>
            CAN_NOT_FIND_X64_VCRUNTIME_140DLL = ALDETOR_VX2015TO2019_X64_FAIL,
            CAN_NOT_FIND_X86_VCRUNTIME_140DLL = ALDETOR_VX2015TO2019_X32_FAIL,
            AUTO_DETECT_PLATFORM_FAIL = ALDETOR_XML_FAIL
        }
        #endregion
    }
}
