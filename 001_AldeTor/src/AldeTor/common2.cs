/*
 * Reads and writes firmware values through a shared byte window. AldeTor_Init checks two runtime
 * packages, initializes IOControl, reads two values through GetECVersion and picks a model profile
 * from the first three characters of the registry BIOS version. InitXml writes that profile to
 * <ModelName>.xml only when the file is missing, then loads the file into
 * current_AldeTorXmlDetail, which every later call reads. A read sends an item's Command with
 * ReadSMI and then decodes the bytes read back from the window at Read_Buffer_Start. A write fills
 * the window first and then sends the command. The item, setup and password calls return early
 * while bInit is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Microsoft.Win32;
using System.Text;
using PELSAZO;
using System.Windows;
using System.Runtime.ExceptionServices;
using VSCheck.RedistributableChecker;
using static PELSAZO.IOControl;


namespace AldeTor
{
    /// <summary>
    /// Static class, so every field below is process-wide state shared by all callers and extension
    /// methods.
    /// </summary>
    public static class common2
    {

        #region Private Members
        private static DebugMessage dbgmsg = new DebugMessage("AldeTor.common2");
        /// <summary>
        /// Live profile that every read, write and setup call uses; InitXml replaces it with
        /// whatever the XML file holds. Before a successful init it has the PX501C-style defaults
        /// and empty item and setup lists.
        /// </summary>
        public static AldeTorXmlDetail current_AldeTorXmlDetail = new AldeTorXmlDetail();
        /// <summary>
        /// Built-in profile chosen by InitXml; only its ModelName is used afterwards, to name the
        /// XML file in both InitXml and SaveCurrentBIOSSetupStatus.
        /// </summary>
        private static AldeTorXmlDetail aldeTorXmlDetail = new AldeTorXmlDetail();

        #region Classs define
        /// <summary>
        /// Model profile written to and read from XML with XmlSerializer. The item and setup lists
        /// are public fields, so they serialize as elements alongside the properties.
        /// </summary>
        [Serializable]
        public class AldeTorXmlDetail
        {
            /// <summary>
            /// The property initializers are the values a loaded XML file falls back to when it
            /// omits an element, because XmlSerializer constructs the object before filling it.
            /// </summary>
            public string ModelName { get; set; } = "PX501C";
            public byte Trigger { get; set; } = 0x2D;
            public string METXE { get; set; } = "ME";
            /// <summary>
            /// Read_Buffer_Start and Read_Buffer_Length bound the window. Every CMOS read, write
            /// and clear in this class is offset from Start, and ClearCmos covers exactly Length
            /// bytes.
            /// </summary>
            public uint Read_Buffer_Start { get; set; } = 0x18;
            public uint Read_Buffer_Length { get; set; } = 0x2B;
            public List<SMI_Items> _SMI_Items = new List<SMI_Items>();
            public List<BIOS_Setup> _BIOS_Setups = new List<BIOS_Setup>();
        }
        /// <summary>
        /// One firmware value. Command is what ReadSMI sends, DataType picks the decoding branch in
        /// RequireItemValue, Length and Pairs shape that decoding, and RWtype set to true makes
        /// RequireItemValue refuse the item.
        /// </summary>
        public class SMI_Items
        {
            [System.Xml.Serialization.XmlAttribute("ItemName")]
            public string ItemName { get; set; } = "BIOS Version";

            [System.Xml.Serialization.XmlAttribute("Command")]
            public UInt32 Command { get; set; } = 0xE0;

            [System.Xml.Serialization.XmlAttribute("DataType")]
            public string DataType { get; set; } = "string";

            [System.Xml.Serialization.XmlAttribute("Length")]
            public UInt32 Length { get; set; } = 0;

            /// <summary>
            /// For List&lt;uint&gt; items, each entry is the byte width of one dotted field, and
            /// its sign does not change the result. For List&lt;bool&gt; items, only the number of
            /// entries matters, as the number of bytes read.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute("Pairs")]
            public List<int> Pairs = new List<int>();

            [System.Xml.Serialization.XmlAttribute("RWtype")]
            public bool RWtype { get; set; } = false;
        }



        /// <summary>
        /// One on/off switch. SetBIOSSetupStatus writes 1 or 0 to Address. Status is filled by
        /// position from the comma list that GetCurrentBIOSSetupStatus parses.
        /// </summary>
        public class BIOS_Setup
        {


            [System.Xml.Serialization.XmlAttribute("ItemName")]
            public string ItemName { get; set; } = "CSM Support";

            [System.Xml.Serialization.XmlAttribute("Address")]
            public UInt32 Address { get; set; } = 0x18;

            [System.Xml.Serialization.XmlAttribute("Status")]
            public bool Status { get; set; } = false;


        }
        #endregion

        /// <summary>
        /// Init and profile loading return these codes. AldeTor_Init also passes driver codes and
        /// its own package codes through unchanged.
        /// </summary>
        const UInt32 ALDETOR_SUCCESS = 0x00000000;
        const UInt32 ALDETOR_FAIL = 0x80050003;
        #endregion

        #region Public Members
        /// <summary>
        /// Read NOXmlDetailToLoad
        /// </summary>
        public static UInt32 InitXml(string strBIOSVersion3Digs)
        {

            // The key is the first three characters of the BIOS version string. Any unknown prefix
            // fails before any file is touched.
            switch (strBIOSVersion3Digs)
            {
                case "IZB":
                    aldeTorXmlDetail = SetupPX501CDetail();
                    break;
                case "IUC":
                    aldeTorXmlDetail = SetupPM521Detail();
                    break;
                case "IUI":
                    aldeTorXmlDetail = SetupPM311BDetail();
                    break;
                default:
                    return ALDETOR_FAIL;
            }
            // The built-in profile is written only when no file exists. An existing file, possibly
            // edited or saved by SaveCurrentBIOSSetupStatus, therefore overrides the code
            // defaults.
            if (!File.Exists(aldeTorXmlDetail.ModelName + ".xml"))
            {
                try
                {
                    // The path is relative, so the file lands in the process's current working
                    // directory.
                    using (FileStream fs = new FileStream(aldeTorXmlDetail.ModelName + ".xml", FileMode.Create))
                    {
                        System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(AldeTorXmlDetail));
                        serializer.Serialize(fs, aldeTorXmlDetail);
                    }
                }
                catch (Exception ex)
                {
                    // A failed write is only logged. If no file exists afterwards, the load below
                    // is skipped and success is returned with current_AldeTorXmlDetail unchanged.
                    dbgmsg.printlog(ex.Message);
                    dbgmsg.printlog(ex.StackTrace);
                }



            }
            // A file that cannot be read back is logged and fails the init.
            if (File.Exists(aldeTorXmlDetail.ModelName + ".xml"))
            {
                try
                {
                    using (FileStream fs = new FileStream(aldeTorXmlDetail.ModelName + ".xml", FileMode.Open))
                    {
                        System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(AldeTorXmlDetail));
                        // Deserialization builds a fresh object, so the lists from any earlier
                        // init are replaced rather than merged.
                        current_AldeTorXmlDetail = (AldeTorXmlDetail)serializer.Deserialize(fs);
                    }
                }
                catch (Exception ex)
                {
                    dbgmsg.printlog(ex.Message);
                    dbgmsg.printlog(ex.StackTrace);
                    return ALDETOR_FAIL;
                }

            }
            return ALDETOR_SUCCESS;
        }
        /// <summary>
        /// Sends the named item's command, then decodes the window according to DataType. It
        /// returns decoded text or a text beginning with "FAIL". Successful decodes end by filling
        /// the window with 0xFF so the next command starts from a known state.
        /// </summary>
        public static string RequireItemValue(string ItemName)
        {
            string strOutput = null;
            UInt32 uiReturn = 0x00000000;
            UInt32 uiScanCount = 0;
            string strResult = null;
            List<UInt32> mLength = new List<UInt32>();

            // The guard returns text rather than a code, so callers must inspect the string.
            if (bInit != true) return @"FAIL, SDK NEED TO INIT";

            // The name must match exactly. Find returns null when nothing matches, and the
            // dereference on the next line then throws.
            SMI_Items item = current_AldeTorXmlDetail._SMI_Items.Find(x => x.ItemName == ItemName);
            // The ReadSMI status and uiReturn are not consulted. The result comes only from the
            // window bytes read afterwards.
            ReadSMI(uiMaj, item.Command, current_AldeTorXmlDetail.Trigger, ref uiReturn);
            switch (item.DataType)
            {
                case "string":
                    List<byte> uis = new List<byte>();
                    // The array has Length+1 slots but only indexes 0..Length-1 are filled by the
                    // loop.
                    byte[] szValue = new byte[current_AldeTorXmlDetail.Read_Buffer_Length + 1];
                    if (item.RWtype == true)
                    {
                        // Items flagged RWtype (the password verify and set entries in the
                        // profiles) are handled by SetString instead.
                        return "FAIL, CANNOT READ WROTE FUNCTION";
                    }
                    else
                    {
                        // The loop scans the whole window. With Start 0x40 and Length 31, it reads
                        // addresses 0x40 through 0x5E into szValue[0..30].
                        for (UInt32 index = current_AldeTorXmlDetail.Read_Buffer_Start; index < (current_AldeTorXmlDetail.Read_Buffer_Start + current_AldeTorXmlDetail.Read_Buffer_Length); index++)
                        {
                            uiScanCount = index - current_AldeTorXmlDetail.Read_Buffer_Start;

                            ReadCMOS(index, ref szValue[uiScanCount]);
                            // Bytes 0x00 and 0xFF are dropped wherever they occur, not just at the
                            // end. Cleared slots (0xFF) and padding therefore never reach the
                            // string, and the remaining bytes are joined without gaps.
                            if (szValue[uiScanCount] == 0 || szValue[uiScanCount] == 0xFF) ;
                            else
                                uis.Add(szValue[uiScanCount]);
                        }

                        // ASCII decoding maps any byte above 0x7F to '?'.
                        strOutput = Encoding.ASCII.GetString(uis.ToArray());

                        ClearCmos();
                        return strOutput.Trim(new char[] { '\0' });
                    }
                case "List<uint>":

                    // Only the first item.Length bytes are read, so Length must not exceed
                    // Read_Buffer_Length. The profiles use 4, 5 and 16.
                    byte[] bytes = new byte[current_AldeTorXmlDetail.Read_Buffer_Length];
                    for (UInt32 index = 0; index < item.Length; index++)
                    {
                        ReadCMOS(index+ current_AldeTorXmlDetail.Read_Buffer_Start, ref bytes[index]);
                    }

                    int i = 0;
                    List<byte> reverse_bytes = new List<byte>();
                    // i is both the field counter and the starting byte of that field. This lines
                    // up only when every field before the last is one byte wide, as in {1,1,1,-2},
                    // where the last field starts at byte 3.
                    foreach (int p in item.Pairs)
                    {
                        int value = 0;
                        int local_i = 0;
  
                        if (p > 0 )
                        {
                            for (int j = i; j < (p + i); j++)
                            {

                                // Bytes are assembled little-endian. With bytes 0B 00 05 34 12 and
                                // Pairs {1,1,1,-2}, the fields are 11, 0, 5 and 0x34 + (0x12 << 8)
                                // = 4660, so the output is "11.0.5.4660".
                                value = value + (bytes[j] << (8 * (local_i)));
                                local_i++;
                            }
                        }
                        else
                        {
                            for (int j = i; j < (Math.Abs (p) + i); j++)
                            {

                                value = value + (bytes[j] << (8 * (local_i)));
                                local_i++;
                            }

                        }

                        strOutput = strOutput + value.ToString();
                        // A dot follows every field except the last. A single-entry Pairs list
                        // gives a bare number with no dot.
                        if (i < ( item.Pairs.Count -1)) strOutput = strOutput + ".";
                        i++;
                    }


                    ClearCmos();
                    return strOutput;
                case "List<bool>":
                    List<bool> result = new List<bool>();
                    List<byte> result2 = new List<byte>();
                    byte[] ucResult = new byte[item.Pairs.Count];
                    // One byte is read per Pairs entry: 30 for the setup variable items and 1 for
                    // the password check.
                    for (UInt32 index = 0; index <= (item.Pairs.Count - 1); index++)
                    {
                        ReadCMOS(index + current_AldeTorXmlDetail.Read_Buffer_Start, ref ucResult[index]);

                    }


                    for (int j = 0; j < ucResult.Length; j++)
                    {
                        // Only a byte equal to 1 maps to True. Bytes 0, 0xFF or any other value
                        // map to False. The output looks like "True,False,True" and bool.Parse can
                        // read it back.
                        strOutput = strOutput + ((ucResult[j] == 1) ? true : false).ToString();
                        if (j < ucResult.Length - 1) strOutput = strOutput + ",";
                    }
                    ClearCmos();
                    return strOutput;

                default:
                    // An unrecognized DataType returns before ClearCmos, so the window keeps
                    // whatever the command left in it.
                    return "FAIL, CANNOT FOUND RETURNTYEP";
            }


        }



        static internal SMI_Items mid_items = new SMI_Items();
        /// <summary>
        /// Extension on the item name. It returns the matching item for use with SetString or
        /// VerifyPassword, null when the SDK is not initialized, and also null when no item has
        /// that name.
        /// </summary>
        public static SMI_Items SetItemValue (this string ItemName)
        {

            if (bInit != true) return null;
            SMI_Items item = new SMI_Items();

                item = current_AldeTorXmlDetail._SMI_Items.Find(x => x.ItemName == ItemName);
                // The flag is set whenever init holds, even when Find returned null.
                bNeedToProcess = true;

           return  item;
        }

        #region internal Members
        /// <summary>
        /// internal Members
        /// </summary>
        static internal bool bInit = false;

        #endregion
        /// <summary>
        /// Writes the text into the window as UTF-16 with a trailing NUL, then sends the item's
        /// command and clears the window; returns the firmware's reply value, not the driver status.
        /// </summary>
        public static UInt32 SetString(this SMI_Items sMI_Items , string strPassword)
        {
            // This code differs from ALDETOR_FAIL; callers comparing against one code will miss the
            // other.
            if (bInit != true) return 0x80005004;


            // The window is filled with 0xFF before writing, so any bytes beyond the written text
            // read back as 0xFF rather than leftovers from a previous call.
            ClearCmos();
            // Encoding.Unicode is little-endian UTF-16. For example, "ab" becomes 61 00 62 00 00
            // 00, six bytes including the two-byte terminator.
            byte[] passwd = Encoding.Unicode.GetBytes(strPassword + '\0');

            UInt32 offset = 0;
            UInt32 scanCount = 0;
            do
            {

                // Text longer than the window is cut off at Read_Buffer_Length bytes. With a
                // 31-byte window, that is at most 15 full characters plus one byte.
                WriteCMOS(current_AldeTorXmlDetail.Read_Buffer_Start + offset, passwd[offset]);

                // scanCount counts consecutive zero bytes just written. The loop stops once more
                // than two have been written in a row, or earlier when the array or the window
                // ends.
                if (passwd[offset] == 0) scanCount++;
                else scanCount = 0;
                offset++;
            } while (offset < current_AldeTorXmlDetail.Read_Buffer_Length && offset < passwd.Length && scanCount <= 2);


            UInt32 uiReturn = 0;
            // ReadSMI's own status goes into result. The method returns uiReturn, the value the
            // call reports back, which ErrorUINTCastToString treats as 0 for success.
            UInt32 result = ReadSMI(uiMaj, sMI_Items.Command, current_AldeTorXmlDetail.Trigger, ref uiReturn);
            ClearCmos();

            return uiReturn;

          	
        }
        #region Satisfy for next function
        static internal bool bNeedToProcess = false;
        #endregion
        #region Extension Method
        public static string ErrorUINTCastToString(this UInt32 uiInput)
        {
            // Only zero counts as success. For example, 5 gives "FAIL, RETURNCODE = 0x00000005".
            // The success text uses an upper-case "0X" prefix.
            if (uiInput == 0) return "SUCCESS, RETURNCODE = 0X" + uiInput.ToString("X8");
            else return "FAIL, RETURNCODE = 0x" + uiInput.ToString("X8");
        }
        /// <summary>
        /// 0xFF is the fill value that RequireItemValue's string branch skips, so a cleared window
        /// decodes to an empty string.
        /// </summary>
        static internal void ClearCmos() { ClearCmos(0xFF); }
        static internal void ClearCmos(byte value)
        {
            // The range covers the setup switch addresses in the profiles that have them
            // (0x40..0x5D within 0x40..0x5E). Any clear therefore also overwrites switch values
            // written there.
            for (UInt32 index = current_AldeTorXmlDetail.Read_Buffer_Start; index < current_AldeTorXmlDetail.Read_Buffer_Start + current_AldeTorXmlDetail.Read_Buffer_Length; index++)
                WriteCMOS(index, value);

        }
        static string strBIOSRegistry = null;
        /// <summary>
        /// uiMaj is filled once by AldeTor_Init and passed as the first argument of every ReadSMI
        /// call. uiMin is filled alongside it.
        /// </summary>
        static UInt32 uiMaj = 0;
        static UInt32 uiMin = 0;
        #endregion
        /// <summary>
        /// Parses the "True,False,..." text from the List&lt;bool&gt; read into the current setup
        /// list, by position. The input needs at least as many entries as the list has, or the
        /// indexing throws. It returns the shared list itself, so callers edit live state.
        /// </summary>
        public static List<BIOS_Setup> GetCurrentBIOSSetupStatus(this string strInput)
        {
            List<string> strList = new List<string>(strInput.Split(new char[] { ',' }));
            for (int i = 0; i < current_AldeTorXmlDetail._BIOS_Setups.Count; i++)
            {
                // bool.Parse accepts "True" and "False" in any case. Any other entry throws.
                current_AldeTorXmlDetail._BIOS_Setups[i].Status = bool.Parse(strList[i]);
            }

            return current_AldeTorXmlDetail._BIOS_Setups;
        }
        /// <summary>
        /// Copies the given statuses onto the current list by position, then rewrites the model's
        /// XML file so they persist; returns null when the file cannot be written. An empty list
        /// makes Substring throw.
        /// </summary>
        public static List<BIOS_Setup> SaveCurrentBIOSSetupStatus(this List<common2.BIOS_Setup> bIOS_Setups)
        {
            string strOutput = null;
            foreach (common2.BIOS_Setup bios_Setup  in bIOS_Setups)
            {
                strOutput += bios_Setup.Status.ToString() + ",";
            }
            // The trailing comma is removed before the split.
            strOutput = strOutput.Substring(0, strOutput.Length - 1);

            string[] strValue = strOutput.Split(new char[] { ',' });
            for (int i = 0; i < strValue.Length ; i++)
            {
                // Statuses are copied by position, not by ItemName. An input list longer than the
                // current one makes the indexing throw.
                current_AldeTorXmlDetail._BIOS_Setups[i].Status = bool.Parse(strValue[i]);
            }

            // The file is rewritten only if it already exists. Otherwise the new statuses stay in
            // memory and the input list is still returned. Once saved, the next InitXml loads
            // them, because it writes the built-in profile only when the file is missing.
            if (File.Exists(aldeTorXmlDetail.ModelName + ".xml"))
            {
                try
                {
                    // The file is named by the built-in profile's ModelName, but the live profile
                    // is what gets serialized.
                    File.Delete(aldeTorXmlDetail.ModelName + ".xml");
                    using (FileStream fs = new FileStream(aldeTorXmlDetail.ModelName + ".xml", FileMode.Create))
                    {
                        System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(AldeTorXmlDetail));
                        serializer.Serialize(fs, current_AldeTorXmlDetail);
                    }
                }
                catch (Exception ex)
                {
                    dbgmsg.printlog(ex.Message);
                    dbgmsg.printlog(ex.StackTrace);
                    return null;
                }
            }
            return bIOS_Setups;
            
        }
        /// <summary>
        /// Each switch byte is written at its Address before the command is sent, because
        /// RequireItemValue ends with ClearCmos, which overwrites the same window range.
        /// </summary>
        public static string SetBIOSSetupStatus(this List<common2.BIOS_Setup> bIOS_Setup_target)
        {
            if (bInit != true) return "FAIL, SDK NEED TO INIT";
            List<byte> bytes = new List<byte>();
            foreach( BIOS_Setup item in bIOS_Setup_target)
            {
                // Every status is written as exactly 1 or 0.
                WriteCMOS(item.Address, (item.Status == true) ? (byte)1 : (byte)0);
            }
            // The decoded text from this call is discarded. After init, the method returns the
            // success text whatever the firmware reports.
            common2.RequireItemValue("Set BIOS setup variables");


            return @"Set BIOS Setup Variable Success.";

        }


        /// <summary>
        /// Writes the text into the window as UTF-16 through SetString, which sends the given item's
        /// command, and reports the firmware's answer as SUCCESS or FAIL text.
        /// </summary>
        public static string  VerifyPassword(SMI_Items sMI_Items,string strInput)
        {
            // The item passed in decides which command is sent. SetString runs its own init check
            // as well.
            if (bInit != true) return "FAIL, SDK NEED TO INIT";

            return sMI_Items.SetString(strInput).ErrorUINTCastToString();
        }

        /// <summary>
        /// This throws FormatException for anything other than "true" or "false" (any case, with
        /// surrounding spaces allowed) and ArgumentNullException for null.
        /// </summary>
        public static bool StringCastToBool(this string strInput)
        {
            return bool.Parse(strInput);
        }

        /// <summary>
        /// Converts dotted decimal text such as "11.0.5.4660" to "0B.00.05.1234". Each field gets
        /// at least two hex digits, and larger values keep all their digits.
        /// </summary>
        public static string DECCastToHEX(this string strInput)
        {
            string strOutput = null;
            string[] tmp = strInput.Split(new char[] { '.' });
            int index = 0;
            foreach (string str in tmp)
            {
                strOutput += int.Parse( str).ToString("X2");
                if (index < tmp.Length - 1) strOutput += ".";
                index++;
            }
            return strOutput;
        }
        /// <summary>
        /// Both getters return the live lists from the loaded profile, not copies, and neither
        /// checks bInit.
        /// </summary>
        public static List<BIOS_Setup> GetAvailableBIOSSetups()
        {
            return current_AldeTorXmlDetail._BIOS_Setups;
        }
        public static List<SMI_Items> GetAvailableBIOSItems()
        {
            return current_AldeTorXmlDetail._SMI_Items;
        }

        /// <summary>
        /// In this profile, the 30-entry Pairs lists of the setup get/set items match the 30 setup
        /// switches, and GetCurrentBIOSSetupStatus relies on that count. Length 25 on those items
        /// is not read by the List&lt;bool&gt; branch. The password verify and set items are
        /// RWtype, so RequireItemValue refuses them.
        /// </summary>
        static AldeTorXmlDetail SetupPM521Detail()
        {
            AldeTorXmlDetail aldeTorXmlDetail = new AldeTorXmlDetail()
            {
                ModelName = "PM521",
                Trigger = 0x85,
                METXE = "TXE",
                Read_Buffer_Start = 0x40,
                Read_Buffer_Length = 31,
                _SMI_Items = new List<SMI_Items>(){
                    new SMI_Items(){Pairs = new List<int>(){ 0 } ,ItemName = @"BIOS Version",Command=0xE0,DataType="string"}
                                ,new SMI_Items(){Pairs = new List<int>(){1 , 1, 1, 1 } ,ItemName = @"EC Firmware Version",Command=0xE1,DataType="List<uint>",Length=0x04}
                                ,new SMI_Items(){Pairs = new List<int>(){ 1, 1, 1, -2} ,ItemName = @"ME Firmware Version",Command=0xE2,DataType="List<uint>",Length=0x05}
                                ,new SMI_Items(){Pairs = new List<int>(){ 0 } ,ItemName = @"DMI Product Name",Command=0xE3,DataType="string"}
                                ,new SMI_Items(){Pairs = new List<int>(){ 0 } ,ItemName = @"DMI Serial Number",Command=0xE4,DataType="string"}
                                ,new SMI_Items(){Pairs = new List<int>(){ 1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1} ,ItemName = @"DMI UUID",Command=0xE5,DataType="List<uint>",Length=16}
                                ,new SMI_Items(){Pairs = new List<int>(){ 0 } ,ItemName = @"DMI SKU Number",Command=0xE6,DataType="string"}
                                ,new SMI_Items(){Pairs = new List<int>(){ 1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1} ,ItemName = @"Get BIOS setup variables",Command=0xEA,DataType="List<bool>",Length = 25}
                                ,new SMI_Items(){Pairs = new List<int>(){ 1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1} ,ItemName = @"Set BIOS setup variables",Command=0xEB,DataType="List<bool>",Length = 25}
                                ,new SMI_Items(){Pairs = new List<int>(){ 1} ,ItemName = @"Password Check",Command=0xEC,DataType="List<bool>",Length = 1,RWtype = false}
                                ,new SMI_Items(){Pairs = new List<int>(){ 0} ,ItemName = @"Password Verify",Command=0xED,DataType="string",RWtype = true}
                                ,new SMI_Items(){Pairs = new List<int>(){ 0} ,ItemName = @"Password Set",Command=0xEE,DataType="string",RWtype = true}

                        }
                ,
                _BIOS_Setups = new List<BIOS_Setup>(){
                                                      new BIOS_Setup(){ItemName = "CSM Support",Address = 0x40  }
                                                    , new BIOS_Setup(){ItemName = "Quick Boot",Address = 0x41  }
                                                    , new BIOS_Setup(){ItemName = "Legacy Boot",Address = 0x42  }
                                                    , new BIOS_Setup(){ItemName = "Network Stack",Address = 0x43  }
                                                    , new BIOS_Setup(){ItemName = "Front Camera",Address = 0x44  }
                                                    , new BIOS_Setup(){ItemName = "Rear Camera",Address = 0x45  }
                                                    , new BIOS_Setup(){ItemName = "WiFi",Address = 0x46  }
                                                    , new BIOS_Setup(){ItemName = "BlueTooth",Address = 0x47  }
                                                    , new BIOS_Setup(){ItemName = "WWAN",Address = 0x48  }
                                                    , new BIOS_Setup(){ItemName = "LAN",Address = 0x49  }
                                                    , new BIOS_Setup(){ItemName = "GPS",Address = 0x4a  }
                                                    , new BIOS_Setup(){ItemName = "Touch",Address = 0x4B  }
                                                    , new BIOS_Setup(){ItemName = "Sensor HUB",Address = 0x4C  }
                                                    , new BIOS_Setup(){ItemName = "USB2 Port",Address = 0x4D  }
                                                    , new BIOS_Setup(){ItemName = "USB3 Port",Address = 0x4E  }
                                                    , new BIOS_Setup(){ItemName = "USB Cradle",Address = 0x4F  }
                                                    , new BIOS_Setup(){ItemName = "SD Card",Address = 0x50  }
                                                    , new BIOS_Setup(){ItemName = "DMIC",Address = 0x51  }
                                                    , new BIOS_Setup(){ItemName = "MSR/CAC",Address = 0x52  }
                                                    , new BIOS_Setup(){ItemName = "Barcode",Address = 0x53  }
                                                    , new BIOS_Setup(){ItemName = "USB Controller Select",Address = 0x54  }
                                                    , new BIOS_Setup(){ItemName = "Audio Controller",Address = 0x55  }
                                                    , new BIOS_Setup(){ItemName = "Not Support",Address = 0x56  }
                                                    , new BIOS_Setup(){ItemName = "Not Support",Address = 0x57  }
                                                    , new BIOS_Setup(){ItemName = "ATA HDD0",Address = 0x58  }
                                                    , new BIOS_Setup(){ItemName = "USB HDD",Address = 0x59  }
                                                    , new BIOS_Setup(){ItemName = "USB CD",Address = 0x5A  }
                                                    , new BIOS_Setup(){ItemName = "USB FDD",Address = 0x5B  }
                                                    , new BIOS_Setup(){ItemName = "PCI LAN",Address = 0x5C  }
                                                    , new BIOS_Setup(){ItemName = "Internal Shell",Address = 0x5D  }
                                                    ,
                }
            };

            return aldeTorXmlDetail;
        }
        
        /// <summary>
        /// Same layout, window and item commands as the other 31-byte profile. It differs in model
        /// name, Trigger and the names of the 30 switches at 0x40..0x5D.
        /// </summary>
        static AldeTorXmlDetail SetupPM311BDetail()
        {
            AldeTorXmlDetail aldeTorXmlDetail = new AldeTorXmlDetail()
            {
                ModelName = "PM311B",
                Trigger = 0x86,
                METXE = "TXE",
                Read_Buffer_Start = 0x40,
                Read_Buffer_Length = 31,
                _SMI_Items = new List<SMI_Items>(){
                    new SMI_Items(){Pairs = new List<int>(){ 0 } ,ItemName = @"BIOS Version",Command=0xE0,DataType="string"}
                                ,new SMI_Items(){Pairs = new List<int>(){1 , 1, 1, 1 } ,ItemName = @"EC Firmware Version",Command=0xE1,DataType="List<uint>",Length=0x04}
                                ,new SMI_Items(){Pairs = new List<int>(){ 1, 1, 1, -2} ,ItemName = @"ME Firmware Version",Command=0xE2,DataType="List<uint>",Length=0x05}
                                ,new SMI_Items(){Pairs = new List<int>(){ 0 } ,ItemName = @"DMI Product Name",Command=0xE3,DataType="string"}
                                ,new SMI_Items(){Pairs = new List<int>(){ 0 } ,ItemName = @"DMI Serial Number",Command=0xE4,DataType="string"}
                                ,new SMI_Items(){Pairs = new List<int>(){ 1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1} ,ItemName = @"DMI UUID",Command=0xE5,DataType="List<uint>",Length=16}
                                ,new SMI_Items(){Pairs = new List<int>(){ 0 } ,ItemName = @"DMI SKU Number",Command=0xE6,DataType="string"}
                                ,new SMI_Items(){Pairs = new List<int>(){ 1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1} ,ItemName = @"Get BIOS setup variables",Command=0xEA,DataType="List<bool>",Length = 25}
                                ,new SMI_Items(){Pairs = new List<int>(){ 1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1} ,ItemName = @"Set BIOS setup variables",Command=0xEB,DataType="List<bool>",Length = 25}
                                ,new SMI_Items(){Pairs = new List<int>(){ 1} ,ItemName = @"Password Check",Command=0xEC,DataType="List<bool>",Length = 1,RWtype = false}
                                ,new SMI_Items(){Pairs = new List<int>(){ 0} ,ItemName = @"Password Verify",Command=0xED,DataType="string",RWtype = true}
                                ,new SMI_Items(){Pairs = new List<int>(){ 0} ,ItemName = @"Password Set",Command=0xEE,DataType="string",RWtype = true}

                        }
                ,
                _BIOS_Setups = new List<BIOS_Setup>(){
                                                      new BIOS_Setup(){ItemName = "CSM Support",Address = 0x40  }
                                                    , new BIOS_Setup(){ItemName = "Quick Boot",Address = 0x41  }
                                                    , new BIOS_Setup(){ItemName = "Legacy Boot",Address = 0x42  }
                                                    , new BIOS_Setup(){ItemName = "Network Stack",Address = 0x43  }
                                                    , new BIOS_Setup(){ItemName = "Front Camera",Address = 0x44  }
                                                    , new BIOS_Setup(){ItemName = "Rear Camera",Address = 0x45  }
                                                    , new BIOS_Setup(){ItemName = "WiFi",Address = 0x46  }
                                                    , new BIOS_Setup(){ItemName = "BlueTooth",Address = 0x47  }
                                                    , new BIOS_Setup(){ItemName = "WWAN",Address = 0x48  }
                                                    , new BIOS_Setup(){ItemName = "LAN",Address = 0x49  }
                                                    , new BIOS_Setup(){ItemName = "GPS",Address = 0x4a  }
                                                    , new BIOS_Setup(){ItemName = "Touch",Address = 0x4B  }
                                                    , new BIOS_Setup(){ItemName = "Sensor HUB",Address = 0x4C  }
                                                    , new BIOS_Setup(){ItemName = "USB Port1",Address = 0x4D  }
                                                    , new BIOS_Setup(){ItemName = "USB Port2",Address = 0x4E  }
                                                    , new BIOS_Setup(){ItemName = "MSR",Address = 0x4F  }
                                                    , new BIOS_Setup(){ItemName = "Barcode",Address = 0x50  }
                                                    , new BIOS_Setup(){ItemName = "Finger Printer",Address = 0x51  }
                                                    , new BIOS_Setup(){ItemName = "Audio Controlle",Address = 0x52  }
                                                    , new BIOS_Setup(){ItemName = "Not Support",Address = 0x53  }
                                                    , new BIOS_Setup(){ItemName = "Not Support",Address = 0x54  }
                                                    , new BIOS_Setup(){ItemName = "Not Support",Address = 0x55  }
                                                    , new BIOS_Setup(){ItemName = "Not Support",Address = 0x56  }
                                                    , new BIOS_Setup(){ItemName = "Not Support",Address = 0x57  }
                                                    , new BIOS_Setup(){ItemName = "ATA HDD0",Address = 0x58  }
                                                    , new BIOS_Setup(){ItemName = "USB HDD",Address = 0x59  }
                                                    , new BIOS_Setup(){ItemName = "USB CD",Address = 0x5A  }
                                                    , new BIOS_Setup(){ItemName = "USB FDD",Address = 0x5B  }
                                                    , new BIOS_Setup(){ItemName = "PCI LAN",Address = 0x5C  }
                                                    , new BIOS_Setup(){ItemName = "Internal Shell",Address = 0x5D  }
                                                    ,
                }
            };

            return aldeTorXmlDetail;
        }
        /// <summary>
        /// PX501C has a 42-byte window at 0x18, no setup switches and no password items.
        /// </summary>
        static AldeTorXmlDetail SetupPX501CDetail()
        {
            // With an empty setup list, GetCurrentBIOSSetupStatus accepts any input, and
            // SaveCurrentBIOSSetupStatus receives only empty lists, where its Substring throws.
            AldeTorXmlDetail aldeTorXmlDetail = new AldeTorXmlDetail()
            {
                ModelName = "PX501C",
                Trigger = 0x88,
                METXE = "ME",
                Read_Buffer_Start = 0x18,
                Read_Buffer_Length = 42,
                _SMI_Items = new List<SMI_Items>(){
                    new SMI_Items(){Pairs = new List<int>(){ 0 } ,ItemName = @"BIOS Version",Command=0xE0  ,DataType="string"}
                                ,new SMI_Items(){Pairs = new List<int>(){1 , 1, 1, 1 } ,ItemName = @"EC Firmware Version",Command=0xE1 ,DataType="List<uint>",Length=0x04}
                                ,new SMI_Items(){Pairs = new List<int>(){ 1, 1, 1, -2} ,ItemName = @"ME Firmware Version",Command=0xE2 ,DataType="List<uint>",Length=0x05}
                                ,new SMI_Items(){Pairs = new List<int>(){ 0 } ,ItemName = @"DMI Product Name",Command=0xE3,DataType="string"}
                                ,new SMI_Items(){Pairs = new List<int>(){ 0 } ,ItemName = @"DMI Serial Number",Command=0xE4 ,DataType="string"}
                                ,new SMI_Items(){Pairs = new List<int>(){ 1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1} ,ItemName = @"DMI UUID",Command=0xE5  ,DataType="List<uint>",Length=16}
                                ,new SMI_Items(){Pairs = new List<int>(){ 0 } ,ItemName = @"DMI SKU Number",Command=0xE6  ,DataType="string"}
                        },
                _BIOS_Setups = new List<BIOS_Setup>(){
                                                    }
            };





            return aldeTorXmlDetail;
        }
        #endregion

        /// <summary>
        /// Checks the runtime packages, starts the driver, reads the EC version and loads the model
        /// settings. bInit is set only when every step succeeds.
        /// </summary>
        public static UInt32 AldeTor_Init()
        {
            // bInit is cleared first, so a failed re-init leaves every guarded call refusing work
            // until a later init succeeds.
            bInit = false;
            UInt32 uiReturn = ALDETOR_SUCCESS;
            // Each missing runtime package returns its own code before the driver is touched.
            if (!RedistributablePackage.IsInstalled(RedistributablePackageVersion.VC2015to2019x64))
            {
                return 0x80050001;
            }
            if (!RedistributablePackage.IsInstalled(RedistributablePackageVersion.VC2015to2019x86))
            {
                return 0x80050002;
            }

            uiReturn = PELSAZO.IOControl.Initialize();
            // A nonzero driver status is returned unchanged as the init result.
            if (uiReturn != ALDETOR_SUCCESS) return uiReturn;
            GetECVersion(ref uiMaj, ref uiMin);
            // When the value is absent, "Test" is returned, whose prefix "Tes" matches no profile
            // and makes InitXml fail. A missing key returns null instead, and the Substring call
            // below then throws.
            strBIOSRegistry = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS", @"BIOSVersion", @"Test");

            // Substring(0, 3) throws if the version string is shorter than three characters.
            uiReturn =  common2.InitXml(strBIOSRegistry.Substring(0, 3));
            bInit = uiReturn == ALDETOR_SUCCESS;

            return uiReturn;
        }
        public static void AldeTor_Uninit()
        { 
            // bInit is cleared after IOControl is released, so later guarded calls return their
            // not-initialized results.
            PELSAZO.IOControl.Uninitialize();
            bInit = false;
        }

        #region Assistance
        /// <summary>
        /// These wrappers pass their arguments straight to IOControl, so all hardware access in
        /// this class goes through these four methods.
        /// </summary>
        internal static UInt32 ReadSMI(UInt32 uiECPrj, UInt32 Command, UInt32 uiTrigger, ref UInt32 byReturn)
        {
            return PELSAZO.IOControl.suio_readSMI(uiECPrj, Command, uiTrigger, ref byReturn);
        }
        internal static UInt32 WriteSMI(UInt32 uiECPrj, UInt32 Command, UInt32 uiTrigger)
        {
            return PELSAZO.IOControl.suio_writeSMI(uiECPrj, Command, uiTrigger);
        }
        internal static UInt32 ReadCMOS(UInt32 uiAddr, ref byte uiReturn)
        {
            return PELSAZO.IOControl.suio_ReadCMOSBank2(uiAddr, ref uiReturn);
        }
        internal static UInt32 WriteCMOS(UInt32 uiAddr, byte uiSetValue)
        {
            return PELSAZO.IOControl.suio_WriteCMOSBank2(uiAddr, uiSetValue);
        }
        internal static void GetECVersion(ref UInt32 uiMaj, ref UInt32 uiMin)
        {
            // The same read is made at offsets 0xFE and 0xFF. Its results are stored in the shared
            // uiMaj and uiMin fields through the ref parameters.
            uiMaj = PELSAZO.IOControl.suio_readEC(1, 0xFE, 1);
            uiMin = PELSAZO.IOControl.suio_readEC(1, 0xFF, 1);
        }
        #endregion





    }
}
