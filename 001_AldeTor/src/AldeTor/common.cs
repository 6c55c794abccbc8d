/*
 * Gives callers access to firmware data and setup switches by way of PELSAZO.IOControl. Each
 * public method issues a numbered request through suio_readSMI and exchanges bytes with a CMOS
 * bank-2 window that starts at uiCMOSOffset. AldeTor_Init must run first: it checks for the Visual
 * C++ runtimes, initializes IOControl, picks the trigger and window base from the EC major value,
 * creates the INI file with defaults when it is absent, and then takes the trigger from that file.
 * Getters issue a request and then read and decode the window, while the setting and password
 * setters write bytes into the window before their request. Most paths end by filling the window
 * with 0xFF through cmosClear, and the INI methods copy a Setting object and the trigger to and
 * from the file without touching CMOS.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Globalization;
using Ini;
using Microsoft.Win32;

namespace AldeTor
{
    /// <summary>
    /// Every member is static, so the class acts as one shared device session. uiMaj and
    /// uiCMOSOffset start at zero and are set only by AldeTor_Init, and both are passed to every
    /// request and CMOS call. Init must therefore succeed before any other public method is used.
    /// </summary>
    public class common
    {
        #region <<  Attribute  >>

        /// <summary>
        /// These statics are shared by all calls and are not synchronized. uiTrigger and
        /// uiCMOSOffset are set in AldeTor_Init and decide the SMI trigger and CMOS window for every
        /// later request.
        /// </summary>
        private static uint uiTrigger = 0x0, uiCMOSOffset = 0x0, uiError = 0x0, uiMaj = 0x0, uiMin = 0x0, uiSMIret = 0x0;
        /// <summary>
        /// OFFSET is subtracted from the Address_ constants to turn them into indexes into the byte
        /// window read at uiCMOSOffset. For example, Address_WIFI 0x46 minus 0x40 gives index 6. It
        /// applies only to the Address_ values, never to uiCMOSOffset itself.
        /// </summary>
        static int OFFSET = 0x40;
        /// <summary>
        /// This is the default folder for the INI file used by the parameterless AldeTor_Init.
        /// strAldeTor and strPath are built from it once, at type initialization, so changing it at
        /// run time does not move strPath.
        /// </summary>
        static String strAldeTorDir = @"C:\Users\Public\Desktop\AldeTor\source\";
        static String strAldeTorFile = "AldeTor.ini";
        static String strAldeTor = strAldeTorDir + strAldeTorFile;
        static String strPath = strAldeTor;
        /// <summary>
        /// This is the section name for the INI keys written in AldeTor_Init. MappingSettingToIni
        /// and MappingIniToSetting use the literal "AldeTor", which is the same text, so all of
        /// them must change together.
        /// </summary>
        static String strSec = "AldeTor";

        /// <summary>
        /// A plain holder of on/off switches that are exchanged with the firmware window and the
        /// INI file. A new instance has every field false. AldeTor_GetBIOSSetting overwrites only
        /// the fields its layout maps, so the caller's values survive in the others.
        /// </summary>
        public class Setting
        {
            public Boolean CSMSUPPORT = false;
            public Boolean QUICKBOOT = false;
            public Boolean LEGACYBOOT = false;
            public Boolean NETWORKSTACK = false;
            public Boolean FRONTCAMERA = false;
            public Boolean REARCAMERA = false;
            public Boolean WIFI = false;
            public Boolean BLUETOOTH = false;
            public Boolean WWAN = false;
            public Boolean LAN = false;
            public Boolean GPS = false;
            public Boolean TOUCH = false;
            public Boolean SENSORHUB = false;
            public Boolean USBPORT1 = false;
            public Boolean USBPORT2 = false;
            public Boolean MSR = false;
            public Boolean BARCODE = false;
            public Boolean FINGERPRINTER = false;
            public Boolean AUDIOCONTROLLER = false;
        }

        /// <summary>
        /// These are absolute slot numbers for the 0x40-based window, each used as Address_X -
        /// OFFSET. So Address_CSMSUPPORT maps to index 0 and Address_AUDIOCONTROLLER_PM521 0x55
        /// maps to index 21. Any value used this way must stay between 0x40 and 0x40 + MAXBYTES - 1
        /// (0x5E), or the index falls outside the 31-byte buffer.
        /// </summary>
        const int Address_CSMSUPPORT                            = 0x40; // 64
        const int Address_QUICKBOOT                             = 0x41; // 65
        const int Address_LEGACYBOOT                            = 0x42; // 66
        const int Address_NETWORKSTACK                          = 0x43; // 67
        const int Address_FRONTCAMERA                           = 0x44; // 68
        const int Address_REARCAMERA                            = 0x45; // 69
        /// <summary>
        /// The _LUNA3 and _LUNA entries reuse slot numbers that the other models assign to
        /// different items. For example, 0x43 is NETWORKSTACK elsewhere but the front camera here.
        /// They are read and written only inside the uiMaj == 54 branch, so the overlap never mixes
        /// the two layouts.
        /// </summary>
        const int Address_FRONTCAMERA_LUNA3                     = 0x43; // 67
        const int Address_REARCAMERA_LUNA3                      = 0x44; // 68
        const int Address_WIFI                                  = 0x46; // 70
        const int Address_WIFI_LUNA3                            = 0x47; // 71
        const int Address_BLUETOOTH                             = 0x47; // 71
        const int Address_WWAN                                  = 0x48; // 72
        const int Address_LAN                                   = 0x49; // 73
        const int Address_GPS                                   = 0x4a; // 74
        const int Address_TOUCH                                 = 0x4b; // 75
        const int Address_TOUCH_LUNA3                           = 0x45; // 69
        const int Address_SENSORHUB                             = 0x4c; // 76
        const int Address_USBPORT1                              = 0x4d; // 77
        const int Address_USBPORT2                              = 0x4e; // 78
        /// <summary>
        /// uiTrigger picks between the _PM311B variants (0x86) and the _PM521 variants (0x85). Slot
        /// 0x52 is both the PM521 MSR slot and the PM311B audio slot. The trigger switch ensures
        /// only one of those meanings is used at a time.
        /// </summary>
        const int Address_MSR_PM311B                            = 0x4f; // 79
        const int Address_MSR_PM521                             = 0x52; // 82
        const int Address_BARCODE_PM311B                        = 0x50; // 80
        const int Address_BARCODE_PM521                         = 0x53; // 83
        const int Address_BARCODE_PX501C                        = 0x27; // 39
        const int Address_FINGERPRINTER                         = 0x51; // 81
        const int Address_AUDIOCONTROLLER_PM311B                = 0x52; // 82
        const int Address_AUDIOCONTROLLER_PM521                 = 0x55; // 85
        const int Address_AUDIOCONTROLLER_LUNA                  = 0x41; // 65
        const int Address_PowerOnAC_LUNA3                  = 0x49; // 73
        const int Address_SATA_LUNA3                  = 0x40; // 64
        const int Address_ISH_LUNA3                  = 0x42; // 66
        const int Address_Digitizer_LUNA3                  = 0x46; // 70

        const int ATAHDD0 = 0x58;  // 88
        const int USBHDD = 0x59;  // 89
        const int USBCD = 0x5A;  // 90
        const int USBFDD = 0x5B;  // 91
        const int PCILAN = 0x5C;  // 92

        const int INTERNALSHELL = 0x5D; // 93

        /// <summary>
        /// These values equal the literal request codes the methods below pass to suio_readSMI.
        /// Examples are 0xEA before reading the setup switches, 0xEB after writing them back, 0xED
        /// to compare a staged password and 0xEE to set one.
        /// </summary>
        const int BIOSVERSION            = 0xE0; // 224
        const int ECFIRMWAREVERSION      = 0xE1; // 225
        const int MEFIRMWAREVERSION      = 0xE2; // 226
        const int DMIPRODUCTNAME         = 0xE3; // 227
        const int DMISERIALNUMBER        = 0xE4; // 228
        const int DMIUUID                = 0xE5; // 229
        const int DMISKUNUMBER           = 0xE6; // 230
        const int GETBIOSSETUPVARIABLES  = 0xEA; // 234
        const int SETBIOSSETUPVARIABLES  = 0xEB; // 235
        const int PASSWORDCHECK          = 0xEC; // 236
        const int PASSWORDVERIFY         = 0xED; // 237
        const int PASSWORDSET            = 0xEE; // 238

        /// <summary>
        /// Every general read, write and clear loops over a window of this size, offsets
        /// uiCMOSOffset + 0 through + 30. It also caps a staged password at 29 bytes plus its
        /// two-byte terminator.
        /// </summary>
        const int MAXBYTES = 0x1f; // 31
        /// <summary>
        /// The serial number and UUID reads use this shorter window length, covering only offsets
        /// +0 to +15.
        /// </summary>
        const int UUIDBYTES = 0x10; // 16

        /// <summary>
        /// This is set by AldeTor_Init. The INI mapping methods need it to be non-null, so Init must
        /// be called first.
        /// </summary>
        public static Ini.IniFile pathAldeTor;

    #endregion

        #region <<  External function  >>
        #region <<  Initialize  >>
        /// <summary>
        /// Uses the compiled-in path in strPath, so the INI file is expected in the fixed folder
        /// named by strAldeTorDir.
        /// </summary>
        public static UInt32 AldeTor_Init()
        {
            return AldeTor_Init(strPath);
        }
        /// <summary>
        /// Returns 0 on success. It returns one of the two runtime codes when a C++ redistributable
        /// check fails, the nonzero status of IOControl.Initialize if that fails, or 0xFFFFFFFF
        /// when the INI TRIGGER value cannot be parsed as hex. On success it leaves uiMaj, uiMin,
        /// uiCMOSOffset and uiTrigger set for all later calls.
        /// </summary>
        public static UInt32 AldeTor_Init(String targetBioONini)
        {
            // The IniFile object is created before the runtime checks, so pathAldeTor is non-null
            // even when Init returns one of the runtime codes. Nothing is written to the file
            // until Initialize has returned 0.
            pathAldeTor = new Ini.IniFile(targetBioONini);

            // Check Visual Studio C++ Redistributable
            if (!VSCheck.RedistributableChecker.RedistributablePackage.IsInstalled(VSCheck.RedistributableChecker.RedistributablePackageVersion.VC2015to2019x86))
            {
                // These codes are returned when the C++ runtime for the given architecture is
                // missing (0x80050002 x86, 0x80050001 x64, as common2 and Command return them).
                // In that case IOControl is not initialized.
                return 0x80050002;
            }
            else if (!VSCheck.RedistributableChecker.RedistributablePackage.IsInstalled(VSCheck.RedistributableChecker.RedistributablePackageVersion.VC2015to2019x64))
            {
                // The x86 package is checked first, so a machine missing both packages gets
                // 0x80050002.
                return 0x80050001;
            }
            // Model detection runs only when this returns 0. A nonzero status leaves uiMaj,
            // uiTrigger and uiCMOSOffset at their previous values, which are zero on a first call,
            // and that status is returned unchanged.
            uiError = PELSAZO.IOControl.Initialize();
            if (uiError == 0)
            {
                // suio_readEC is called with 0xFE and then with 0xFF. Only the first result,
                // uiMaj, drives the selection below. uiMaj is also passed as the first argument of
                // every later suio_readSMI call.
                uiMaj = PELSAZO.IOControl.suio_readEC(1, 0xFE, 1);
                uiMin = PELSAZO.IOControl.suio_readEC(1, 0xFF, 1);
                // Each known major value selects the request trigger and the CMOS window base. For
                // example, a major of 45 gives trigger 0x88 and window 0x18, which sends the
                // setting methods to their fixed-index branch. Majors 32, 39 and 54 all use window
                // 0x40.
                switch (uiMaj)
                {
                    case 32: // PM521
                        uiTrigger = 0x85;
                        uiCMOSOffset = 0x40;
                        break;
                    case 39: // PM311B
                        uiTrigger = 0x86;
                        uiCMOSOffset = 0x40;
                        break;
                    case 45: // PX501
                        uiTrigger = 0x88;
                        uiCMOSOffset = 0x18;
                        break;
                    case 54: // Luna3
                        uiTrigger = 0x8D;
                        uiCMOSOffset = 0x40;
                        break;
                    // Any other major value sets both to 0xEE. With that window base neither
                    // layout branch in the setting methods matches, so they read and write the
                    // window without mapping any field.
                    default:
                        uiTrigger = 0xEE;
                        uiCMOSOffset = 0xEE;
                        break;
                }
                // Defaults are written only when the file does not exist yet: every switch as
                // "True" and TRIGGER as the detected trigger in two hex digits. An existing file
                // is left untouched, so its TRIGGER keeps whatever value it already holds.
                if (!System.IO.File.Exists(targetBioONini))
                {
                    pathAldeTor.IniWriteValue(strSec, "TRIGGER", uiTrigger.ToString("X2"));
                    pathAldeTor.IniWriteValue(strSec, "CSMSUPPORT", "True");
                    pathAldeTor.IniWriteValue(strSec, "QUICKBOOT", "True");
                    pathAldeTor.IniWriteValue(strSec, "LEGACYBOOT", "True");
                    pathAldeTor.IniWriteValue(strSec, "NETWORKSTACK", "True");
                    pathAldeTor.IniWriteValue(strSec, "FRONTCAMERA", "True");
                    pathAldeTor.IniWriteValue(strSec, "REARCAMERA", "True");
                    pathAldeTor.IniWriteValue(strSec, "WIFI", "True");
                    pathAldeTor.IniWriteValue(strSec, "BLUETOOTH", "True");
                    pathAldeTor.IniWriteValue(strSec, "WWAN", "True");
                    pathAldeTor.IniWriteValue(strSec, "LAN", "True");
                    pathAldeTor.IniWriteValue(strSec, "GPS", "True");
                    pathAldeTor.IniWriteValue(strSec, "TOUCH", "True");
                    pathAldeTor.IniWriteValue(strSec, "SENSORHUB", "True");
                    pathAldeTor.IniWriteValue(strSec, "USBPORT1", "True");
                    pathAldeTor.IniWriteValue(strSec, "USBPORT2", "True");
                    pathAldeTor.IniWriteValue(strSec, "MSR", "True");
                    pathAldeTor.IniWriteValue(strSec, "BARCODE", "True");
                    pathAldeTor.IniWriteValue(strSec, "FINGERPRINTER", "True");
                    pathAldeTor.IniWriteValue(strSec, "AUDIOCONTROLLER", "True");
                }
                System.Threading.Thread.Sleep(1000);
                // From here on the trigger comes from the INI, not from detection, so an edited or
                // older file overrides the model switch above. For example, "88" parses as hex to
                // 0x88. An empty or non-hex value makes TryParse set uiTrigger to 0, and Init then
                // returns 0xFFFFFFFF.
                if (!UInt32.TryParse(pathAldeTor.IniReadValue(strSec, "TRIGGER"), System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uiTrigger)) { printlog("Read trigger failed"); uiError = 0xFFFFFFFF; }
            }
            // After Initialize, whether or not it succeeded, the window at the current
            // uiCMOSOffset is filled with 0xFF before the status is returned.
            cmosClear();
            return uiError;
        }
        public static void AldeTor_Uninit()
        {
            // This pairs with IOControl.Initialize in AldeTor_Init. None of the statics are reset,
            // so a later Init call repeats detection and the INI read.
            PELSAZO.IOControl.Uninitialize();
        }
        #endregion
        #region <<  EC - Version  >>
        /// <summary>
        /// Issues request 0xE1, then reads the first two window bytes as major and minor. Each read
        /// overwrites uiError, so the returned status is that of the second CMOS read, not of the
        /// request.
        /// </summary>
        public static UInt32 AldeTor_GetECVersion(ref byte byMajor, ref byte byMinor)
        {
            uiError = PELSAZO.IOControl.suio_readSMI(uiMaj, 0xE1, uiTrigger, ref uiSMIret);
            /*  Read EC firmware major version from CMOS.  */
            uiError = PELSAZO.IOControl.suio_ReadCMOSBank2(uiCMOSOffset + 0, ref byMajor);
            /*  Read EC firmware minor version from CMOS.  */
            uiError = PELSAZO.IOControl.suio_ReadCMOSBank2(uiCMOSOffset + 1, ref byMinor);

            cmosClear();
            return uiError;
        }
        /// <summary>
        /// Issues the same 0xE1 request as AldeTor_GetECVersion, but takes its two bytes from
        /// offsets +2 and +3 of the window.
        /// </summary>
        public static UInt32 AldeTor_GetECSubVersion(ref byte byMajor, ref byte byMinor)
        {
            uiError = PELSAZO.IOControl.suio_readSMI(uiMaj, 0xE1, uiTrigger, ref uiSMIret);
            /*  Read EC firmware major version from CMOS.  */
            uiError = PELSAZO.IOControl.suio_ReadCMOSBank2(uiCMOSOffset + 2, ref byMajor);
            /*  Read EC firmware minor version from CMOS.  */
            uiError = PELSAZO.IOControl.suio_ReadCMOSBank2(uiCMOSOffset + 3, ref byMinor);

            cmosClear();
            return uiError;
        }
        #endregion
        #region <<  BIOS   - Version  >>
        public static UInt32 AldeTor_GetBIOSVersion(ref string strBIOSver)
        {
            // This uiError is what the method returns, because the read calls in the loop below do
            // not store their status.
            uiError = PELSAZO.IOControl.suio_readSMI(uiMaj, 0xE0, uiTrigger, ref uiSMIret);

            /*  Read BIOS firmware version from CMOS.  */
            List<byte> list = new List<byte>();
            byte[] byVersion = new byte[MAXBYTES];
            for (UInt32 idx = 0; idx < MAXBYTES; ++idx)
            {
                PELSAZO.IOControl.suio_ReadCMOSBank2(uiCMOSOffset + idx, ref byVersion[idx]);
                // Bytes 0x00 and 0xFF are dropped wherever they occur, not only at the end, and
                // the remaining bytes are joined. For example, 'R', '1', 0x00, '0', 0xFF gives
                // "R10", and a fully cleared window gives an empty string.
                if (byVersion[idx] != 0x00 && byVersion[idx] != 0xff)
                {
                    list.Add(byVersion[idx]);
                }
            }
            // Encoding.ASCII turns any kept byte above 0x7F into '?'.
            strBIOSver = Encoding.ASCII.GetString(list.ToArray());

            cmosClear();
            return uiError;
        }
        #endregion
        #region <<  Common function  >>
        /// <summary>
        /// Issues request 0xEA, reads the window and turns each mapped byte into a bool. The layout
        /// is chosen first by uiCMOSOffset and then, inside the 0x40 window, by uiMaj and
        /// uiTrigger. The Setting object passed in is changed in place, and the 0xEA status is what
        /// the method returns.
        /// </summary>
        public static UInt32 AldeTor_GetBIOSSetting(ref Setting setting)
        {
            uiError = PELSAZO.IOControl.suio_readSMI(uiMaj, 0xEA, uiTrigger, ref uiSMIret);
            Byte[] byClassSetting = new Byte[MAXBYTES];
            for (UInt32 idx = 0; idx < MAXBYTES; ++idx)
            {
                PELSAZO.IOControl.suio_ReadCMOSBank2(uiCMOSOffset + idx, ref byClassSetting[idx]);
            }
            // Address_CSMSUPPORT is 0x40, so this branch covers every model whose window starts at
            // 0x40. The 0x18 window takes the next branch. The 0xEE fallback matches neither, so
            // setting is left unchanged.
            if (uiCMOSOffset == Address_CSMSUPPORT)
            {
                if (uiMaj == 54)
                {
                    // Luna3 (major 54) keeps its switches at different CMOS slots, so several
                    // Setting fields are reused for other items here. CSMSUPPORT reflects the SATA
                    // slot, QUICKBOOT the ISH slot, SENSORHUB the digitizer slot and LEGACYBOOT the
                    // power-on-AC slot.
                    // Fields with no Luna3 slot keep whatever value the caller passed in.
                    setting.CSMSUPPORT      = ((byClassSetting[Address_CSMSUPPORT - OFFSET].ToString() == "1") ? true : false);
                    // Comparing ToString() with "1" means only a byte of exactly 1 reads as true.
                    // The values 0 and 2, and the cleared value 0xFF (whose text is "255"), all
                    // read as false.
                    setting.AUDIOCONTROLLER = ((byClassSetting[Address_AUDIOCONTROLLER_LUNA - OFFSET].ToString() == "1") ? true : false);
                    setting.QUICKBOOT       = ((byClassSetting[Address_ISH_LUNA3 - OFFSET].ToString() == "1") ? true : false);
                    setting.FRONTCAMERA     = ((byClassSetting[Address_FRONTCAMERA_LUNA3 - OFFSET].ToString() == "1") ? true : false);
                    setting.REARCAMERA      = ((byClassSetting[Address_REARCAMERA_LUNA3 - OFFSET].ToString() == "1") ? true : false);
                    setting.TOUCH           = ((byClassSetting[Address_TOUCH_LUNA3 - OFFSET].ToString() == "1") ? true : false);
                    setting.SENSORHUB       = ((byClassSetting[Address_Digitizer_LUNA3 - OFFSET].ToString() == "1") ? true : false);
                    setting.WIFI            = ((byClassSetting[Address_WIFI_LUNA3 - OFFSET].ToString() == "1") ? true : false);
                    setting.WWAN            = ((byClassSetting[Address_WWAN - OFFSET].ToString() == "1") ? true : false);
                    setting.LEGACYBOOT      = ((byClassSetting[Address_PowerOnAC_LUNA3 - OFFSET].ToString() == "1") ? true : false);
                }
                else
                {
                    // For the other 0x40-window models the index is the slot minus OFFSET. For
                    // example, Address_USBPORT2 0x4E gives index 14 and Address_FINGERPRINTER 0x51
                    // gives index 17.
                    setting.CSMSUPPORT      = ((byClassSetting[Address_CSMSUPPORT - OFFSET].ToString() == "1") ? true : false);
                    setting.QUICKBOOT       = ((byClassSetting[Address_QUICKBOOT - OFFSET].ToString() == "1") ? true : false);
                    setting.LEGACYBOOT      = ((byClassSetting[Address_LEGACYBOOT - OFFSET].ToString() == "1") ? true : false);
                    setting.NETWORKSTACK    = ((byClassSetting[Address_NETWORKSTACK - OFFSET].ToString() == "1") ? true : false);
                    setting.FRONTCAMERA     = ((byClassSetting[Address_FRONTCAMERA - OFFSET].ToString() == "1") ? true : false);
                    setting.REARCAMERA      = ((byClassSetting[Address_REARCAMERA - OFFSET].ToString() == "1") ? true : false);
                    setting.WIFI            = ((byClassSetting[Address_WIFI - OFFSET].ToString() == "1") ? true : false);
                    setting.BLUETOOTH       = ((byClassSetting[Address_BLUETOOTH - OFFSET].ToString() == "1") ? true : false);
                    setting.WWAN            = ((byClassSetting[Address_WWAN - OFFSET].ToString() == "1") ? true : false);
                    setting.LAN             = ((byClassSetting[Address_LAN - OFFSET].ToString() == "1") ? true : false);
                    setting.GPS             = ((byClassSetting[Address_GPS - OFFSET].ToString() == "1") ? true : false);
                    setting.TOUCH           = ((byClassSetting[Address_TOUCH - OFFSET].ToString() == "1") ? true : false);
                    setting.SENSORHUB       = ((byClassSetting[Address_SENSORHUB - OFFSET].ToString() == "1") ? true : false);
                    setting.USBPORT1        = ((byClassSetting[Address_USBPORT1 - OFFSET].ToString() == "1") ? true : false);
                    setting.USBPORT2        = ((byClassSetting[Address_USBPORT2 - OFFSET].ToString() == "1") ? true : false);
                    // MSR, BARCODE and AUDIOCONTROLLER sit at model-specific slots chosen by
                    // uiTrigger. Any other trigger, such as one changed in the INI, leaves these
                    // three fields as the caller passed them.
                    switch (uiTrigger)
                    {
                        case 0x85:
                            setting.MSR         = ((byClassSetting[Address_MSR_PM521 - OFFSET].ToString() == "1") ? true : false);
                            break;
                        case 0x86:
                            setting.MSR         = ((byClassSetting[Address_MSR_PM311B - OFFSET].ToString() == "1") ? true : false);
                            break;
                    }
                    switch (uiTrigger)
                    {
                        case 0x85:
                            setting.BARCODE     = ((byClassSetting[Address_BARCODE_PM521 - OFFSET].ToString() == "1") ? true : false);
                            break;
                        case 0x86:
                            setting.BARCODE     = ((byClassSetting[Address_BARCODE_PM311B - OFFSET].ToString() == "1") ? true : false);
                            break;
                    }
                    setting.FINGERPRINTER       = ((byClassSetting[Address_FINGERPRINTER - OFFSET].ToString() == "1") ? true : false);
                    switch (uiTrigger)
                    {
                        case 0x85:
                            setting.AUDIOCONTROLLER    = ((byClassSetting[Address_AUDIOCONTROLLER_PM521 - OFFSET].ToString() == "1") ? true : false);
                            break;
                        case 0x86:
                            setting.AUDIOCONTROLLER    = ((byClassSetting[Address_AUDIOCONTROLLER_PM311B - OFFSET].ToString() == "1") ? true : false);
                            break;
                    }
                }
            }
            else if (uiCMOSOffset == 0x18)
            {
                // The 0x18 window uses fixed indexes rather than Address_ constants. For example,
                // WIFI comes from byte 18, which is CMOS offset 0x18 + 18 = 0x2A.
                setting.CSMSUPPORT = ((byClassSetting[0].ToString() == "1") ? true : false);
                setting.QUICKBOOT = ((byClassSetting[1].ToString() == "1") ? true : false);
                setting.LEGACYBOOT = ((byClassSetting[4].ToString() == "1") ? true : false);
                setting.NETWORKSTACK = ((byClassSetting[6].ToString() == "1") ? true : false);
                setting.FRONTCAMERA = ((byClassSetting[10].ToString() == "1") ? true : false);
                setting.REARCAMERA = ((byClassSetting[11].ToString() == "1") ? true : false);
                setting.WIFI = ((byClassSetting[18].ToString() == "1") ? true : false);
                setting.BLUETOOTH = ((byClassSetting[19].ToString() == "1") ? true : false);
                setting.WWAN = ((byClassSetting[20].ToString() == "1") ? true : false);
                setting.LAN = ((byClassSetting[9].ToString() == "1") ? true : false);
                setting.GPS = ((byClassSetting[21].ToString() == "1") ? true : false);
                // In this layout no window byte is read for TOUCH, MSR or FINGERPRINTER, and all
                // three are always reported as false.
                setting.TOUCH = false;
                setting.SENSORHUB = ((byClassSetting[12].ToString() == "1") ? true : false);
                setting.USBPORT1 = ((byClassSetting[13].ToString() == "1") ? true : false);
                setting.USBPORT2 = ((byClassSetting[14].ToString() == "1") ? true : false);
                setting.MSR = false;
                setting.BARCODE = ((byClassSetting[15].ToString() == "1") ? true : false);
                setting.FINGERPRINTER = false;
                setting.AUDIOCONTROLLER = ((byClassSetting[8].ToString() == "1") ? true : false);
            }
            cmosClear();
            // The status of the 0xEA request is returned.
            return uiError;
        }
        /// <summary>
        /// Works as a read-modify-write. Request 0xEA and the full read come first, so every byte
        /// this method does not map is written back with the value the firmware supplied. Then all
        /// 31 bytes are written and request 0xEB is issued. The Setting object is only read.
        /// </summary>
        public static UInt32 AldeTor_SetBIOSSetting(Setting setting)
        {
            uiError = PELSAZO.IOControl.suio_readSMI(uiMaj, 0xEA, uiTrigger, ref uiSMIret);
            Byte[] byClassSetting = new Byte[MAXBYTES];
            for (UInt32 idx = 0; idx < MAXBYTES; ++idx)
            {
                PELSAZO.IOControl.suio_ReadCMOSBank2(uiCMOSOffset + idx, ref byClassSetting[idx]);
            }
            // The branch structure mirrors AldeTor_GetBIOSSetting index for index. A slot changed
            // in one method must be changed in the other, or a get followed by a set would move a
            // switch to a different byte.
            if (uiCMOSOffset == Address_CSMSUPPORT)
            {
                if (uiMaj == 54)
                {
                    // Luna3 layout: each Setting field is written to the same reused slot that
                    // AldeTor_GetBIOSSetting reads it from, so a get followed by a set round-trips.
                    // Bytes for fields without a Luna3 slot are written back exactly as they were
                    // read.
                    byClassSetting[Address_CSMSUPPORT - OFFSET]         = (setting.CSMSUPPORT)      ? (byte)1 : (byte)0;
                    byClassSetting[Address_AUDIOCONTROLLER_LUNA - OFFSET] = (setting.AUDIOCONTROLLER) ? (byte)1 : (byte)0;
                    byClassSetting[Address_ISH_LUNA3 - OFFSET]          = (setting.QUICKBOOT)       ? (byte)1 : (byte)0;
                    byClassSetting[Address_FRONTCAMERA_LUNA3 - OFFSET]  = (setting.FRONTCAMERA)     ? (byte)1 : (byte)0;
                    byClassSetting[Address_REARCAMERA_LUNA3 - OFFSET]   = (setting.REARCAMERA)      ? (byte)1 : (byte)0;
                    byClassSetting[Address_TOUCH_LUNA3 - OFFSET]        = (setting.TOUCH)           ? (byte)1 : (byte)0;
                    byClassSetting[Address_Digitizer_LUNA3 - OFFSET]    = (setting.SENSORHUB)       ? (byte)1 : (byte)0;
                    byClassSetting[Address_WIFI_LUNA3 - OFFSET]         = (setting.WIFI)            ? (byte)1 : (byte)0;
                    byClassSetting[Address_WWAN - OFFSET]               = (setting.WWAN)            ? (byte)1 : (byte)0;
                    byClassSetting[Address_PowerOnAC_LUNA3 - OFFSET]    = (setting.LEGACYBOOT)      ? (byte)1 : (byte)0;
                }
                else
                {
                    // Each bool is stored as exactly 1 or 0, the two values the getter tests for.
                    // For example, setting.LAN true puts 1 at index 0x49 - 0x40 = 9.
                    byClassSetting[Address_CSMSUPPORT - OFFSET]         = (setting.CSMSUPPORT)      ? (byte)1 : (byte)0;
                    byClassSetting[Address_QUICKBOOT - OFFSET]          = (setting.QUICKBOOT)       ? (byte)1 : (byte)0;
                    byClassSetting[Address_LEGACYBOOT - OFFSET]         = (setting.LEGACYBOOT)      ? (byte)1 : (byte)0;
                    byClassSetting[Address_NETWORKSTACK - OFFSET]       = (setting.NETWORKSTACK)    ? (byte)1 : (byte)0;
                    byClassSetting[Address_FRONTCAMERA - OFFSET]        = (setting.FRONTCAMERA)     ? (byte)1 : (byte)0;
                    byClassSetting[Address_REARCAMERA - OFFSET]         = (setting.REARCAMERA)      ? (byte)1 : (byte)0;
                    byClassSetting[Address_WIFI - OFFSET]               = (setting.WIFI)            ? (byte)1 : (byte)0;
                    byClassSetting[Address_BLUETOOTH - OFFSET]          = (setting.BLUETOOTH)       ? (byte)1 : (byte)0;
                    byClassSetting[Address_WWAN - OFFSET]               = (setting.WWAN)            ? (byte)1 : (byte)0;
                    byClassSetting[Address_LAN - OFFSET]                = (setting.LAN)             ? (byte)1 : (byte)0;
                    byClassSetting[Address_GPS - OFFSET]                = (setting.GPS)             ? (byte)1 : (byte)0;
                    byClassSetting[Address_TOUCH - OFFSET]              = (setting.TOUCH)           ? (byte)1 : (byte)0;
                    byClassSetting[Address_SENSORHUB - OFFSET]          = (setting.SENSORHUB)       ? (byte)1 : (byte)0;
                    byClassSetting[Address_USBPORT1 - OFFSET]           = (setting.USBPORT1)        ? (byte)1 : (byte)0;
                    byClassSetting[Address_USBPORT2 - OFFSET]           = (setting.USBPORT2)        ? (byte)1 : (byte)0;
                    // With a trigger other than 0x85 or 0x86, the MSR, BARCODE and AUDIOCONTROLLER
                    // bytes keep their fetched values.
                    switch (uiTrigger)
                    {
                        case 0x85:
                            byClassSetting[Address_MSR_PM521 - OFFSET]      = (setting.MSR)             ? (byte)1 : (byte)0;
                            break;
                        case 0x86:
                            byClassSetting[Address_MSR_PM311B - OFFSET]     = (setting.MSR)             ? (byte)1 : (byte)0;
                            break;
                    }
                    switch (uiTrigger)
                    {
                        case 0x85:
                            byClassSetting[Address_BARCODE_PM521 - OFFSET]  = (setting.BARCODE)         ? (byte)1 : (byte)0;
                            break;
                        case 0x86:
                            byClassSetting[Address_BARCODE_PM311B - OFFSET] = (setting.BARCODE)         ? (byte)1 : (byte)0;
                            break;
                    }
                    byClassSetting[Address_FINGERPRINTER - OFFSET]      = (setting.FINGERPRINTER)   ? (byte)1 : (byte)0;
                    switch (uiTrigger)
                    {
                        case 0x85:
                            byClassSetting[Address_AUDIOCONTROLLER_PM521 - OFFSET] = (setting.AUDIOCONTROLLER) ? (byte)1 : (byte)0;
                            break;
                        case 0x86:
                            byClassSetting[Address_AUDIOCONTROLLER_PM311B - OFFSET] = (setting.AUDIOCONTROLLER) ? (byte)1 : (byte)0;
                            break;
                    }
                }
            }
            else if (uiCMOSOffset == 0x18)
            {
                // In the 0x18 layout TOUCH, MSR and FINGERPRINTER are not written. Indexes with no
                // mapping, such as 2, 3, 5, 7, 16 and 17, go back exactly as they were read.
                byClassSetting[0] = (setting.CSMSUPPORT) ? (byte)1 : (byte)0;
                byClassSetting[1] = (setting.QUICKBOOT) ? (byte)1 : (byte)0;
                byClassSetting[4] = (setting.LEGACYBOOT) ? (byte)1 : (byte)0;
                byClassSetting[6] = (setting.NETWORKSTACK) ? (byte)1 : (byte)0;
                byClassSetting[10] = (setting.FRONTCAMERA) ? (byte)1 : (byte)0;
                byClassSetting[11] = (setting.REARCAMERA) ? (byte)1 : (byte)0;
                byClassSetting[18] = (setting.WIFI) ? (byte)1 : (byte)0;
                byClassSetting[19] = (setting.BLUETOOTH) ? (byte)1 : (byte)0;
                byClassSetting[20] = (setting.WWAN) ? (byte)1 : (byte)0;
                byClassSetting[9] = (setting.LAN) ? (byte)1 : (byte)0;
                byClassSetting[21] = (setting.GPS) ? (byte)1 : (byte)0;
                byClassSetting[12] = (setting.SENSORHUB) ? (byte)1 : (byte)0;
                byClassSetting[13] = (setting.USBPORT1) ? (byte)1 : (byte)0;
                byClassSetting[14] = (setting.USBPORT2) ? (byte)1 : (byte)0;
                byClassSetting[15] = (setting.BARCODE) ? (byte)1 : (byte)0;
                byClassSetting[8] = (setting.AUDIOCONTROLLER) ? (byte)1 : (byte)0;
            }
            // The whole window is written even when no branch matched, as with the 0xEE fallback.
            // In that case 0xEB is issued with the fetched bytes unchanged.
            for (UInt32 idx = 0; idx < MAXBYTES; ++idx)
            {
                PELSAZO.IOControl.suio_WriteCMOSBank2(uiCMOSOffset + idx, byClassSetting[idx]);
            }

            // This status replaces the one from the 0xEA request.
            uiError = PELSAZO.IOControl.suio_readSMI(uiMaj, 0xEB, uiTrigger, ref uiSMIret);

            cmosClear();
            // The status of the 0xEB request is returned.
            return uiError;
        }
        #endregion
        #region <<  ME - Version  >>
        /// <summary>
        /// Builds a dotted version of four numbers from five window bytes. The first three are
        /// single bytes, and the last is a 16-bit build number assembled from two bytes.
        /// </summary>
        public static UInt32 AldeTor_GetMEVersion(ref string strMEver)
        {
            Byte byMVM = 0;
            Byte byMVm = 0;
            Byte byMRmj = 0;
            Byte byFVmj = 0;
            Byte byFVmn = 0;
            // uiVMVM is reused as scratch for each converted byte, while uiVMVm accumulates the
            // build number starting from 0.
            UInt32 uiVMVM = 0;
            UInt32 uiVMVm = 0;
            // strVersion starts as null. Concatenating null with a string yields just the string,
            // so the first part needs no special case.
            string strVersion = null;

            uiError = PELSAZO.IOControl.suio_readSMI(uiMaj, 0xE2, uiTrigger, ref uiSMIret);

            if (uiSMIret == 0)
            {
                /*  Read ME major version(high) from CMOS.  */
                uiError = PELSAZO.IOControl.suio_ReadCMOSBank2(uiCMOSOffset + 0, ref byMVM);
                /*  Read ME minor version(low) from CMOS.  */
                uiError = PELSAZO.IOControl.suio_ReadCMOSBank2(uiCMOSOffset + 1, ref byMVm);

                /*  Read ME major Recovery version(high) from CMOS.  */
                uiError = PELSAZO.IOControl.suio_ReadCMOSBank2(uiCMOSOffset + 2, ref byMRmj);
                /*  Read ME firmware build version(low byte) from CMOS.  */
                uiError = PELSAZO.IOControl.suio_ReadCMOSBank2(uiCMOSOffset + 3, ref byFVmj);
                /*  Read ME firmware build version(high byte) from CMOS.  */
                uiError = PELSAZO.IOControl.suio_ReadCMOSBank2(uiCMOSOffset + 4, ref byFVmn);
            }

            // Each byte is converted to its decimal value through its text form. The first three
            // values are joined with a dot after each one.
            if (!UInt32.TryParse(byMVM.ToString(), out uiVMVM)) { return 0xFFFFFFFF; }
            strVersion = strVersion + uiVMVM.ToString() + ".";

            if (!UInt32.TryParse(byMVm.ToString(), out uiVMVM)) { return 0xFFFFFFFF; }
            strVersion = strVersion + uiVMVM.ToString() + ".";

            if (!UInt32.TryParse(byMRmj.ToString(), out uiVMVM)) { return 0xFFFFFFFF; }
            strVersion = strVersion + uiVMVM.ToString() + ".";

            // The build number is little-endian: the byte at +3 is the low part and the byte at +4
            // is multiplied by 256. For example, bytes 11, 8, 0, 0x2C and 0x05 give 44 + 5 * 256 =
            // 1324, and the string "11.8.0.1324".
            if (!UInt32.TryParse(byFVmj.ToString(), out uiVMVM)) { return 0xFFFFFFFF; }
            uiVMVm = uiVMVm + uiVMVM;

            if (!UInt32.TryParse(byFVmn.ToString(), out uiVMVM)) { return 0xFFFFFFFF; }
            uiVMVm = uiVMVm + uiVMVM * 256;

            strVersion = strVersion + uiVMVm.ToString();

            strMEver = strVersion;
            // When the bytes were read, this is the status of the last CMOS read, at +4. Otherwise
            // it is the status of the 0xE2 request.
            return uiError;
        }
        #endregion
        #region <<  SMBIOS - DMI  >>
        /// <summary>
        /// Follows the same pattern as the BIOS version: request 0xE3, a 31-byte read, then 0x00
        /// and 0xFF bytes removed before ASCII decoding.
        /// </summary>
        public static UInt32 AldeTor_GetDMIProductName(ref string strProductName)
        {
            uiError = PELSAZO.IOControl.suio_readSMI(uiMaj, 0xE3, uiTrigger, ref uiSMIret);

            List<byte> list = new List<byte>();
            byte[] byMemory = new byte[MAXBYTES];
            for (UInt32 idx = 0; idx < MAXBYTES; ++idx)
            {
                PELSAZO.IOControl.suio_ReadCMOSBank2(uiCMOSOffset + idx, ref byMemory[idx]);
                if (byMemory[idx] != 0x00 && byMemory[idx] != 0xff)
                {
                    list.Add(byMemory[idx]);
                }
            }
            strProductName = Encoding.ASCII.GetString(list.ToArray());

            cmosClear();
            return uiError;
        }
        /// <summary>
        /// Issues request 0xE4 but reads only UUIDBYTES (16) bytes, so the result has at most 16
        /// characters. 0x00 and 0xFF are filtered out as in the other string getters.
        /// </summary>
        public static UInt32 AldeTor_GetDMISerialNumber(ref string strSerialNumber)
        {
            uiError = PELSAZO.IOControl.suio_readSMI(uiMaj, 0xE4, uiTrigger, ref uiSMIret);
            List<byte> list = new List<byte>();
            byte[] byMemory = new byte[UUIDBYTES];
            for (UInt32 idx = 0; idx < UUIDBYTES; ++idx)
            {
                PELSAZO.IOControl.suio_ReadCMOSBank2(uiCMOSOffset + idx, ref byMemory[idx]);
                if (byMemory[idx] != 0x00 && byMemory[idx] != 0xff)
                {
                    list.Add(byMemory[idx]);
                }
            }
            strSerialNumber = Encoding.ASCII.GetString(list.ToArray());

            cmosClear();
            return uiError;
        }
        /// <summary>
        /// Issues request 0xE5. Unlike the string getters, no byte is filtered out, so the count
        /// and positions of all 16 bytes are kept.
        /// </summary>
        public static UInt32 AldeTor_GetDMIUUID(ref string strUUID)
        {
            uiError = PELSAZO.IOControl.suio_readSMI(uiMaj, 0xE5, uiTrigger, ref uiSMIret);

            List<byte> list = new List<byte>();
            byte[] byMemory = new byte[UUIDBYTES];
            for (UInt32 idx = 0; idx < UUIDBYTES; ++idx)
            {
                PELSAZO.IOControl.suio_ReadCMOSBank2(uiCMOSOffset + idx, ref byMemory[idx]);
                list.Add(byMemory[idx]);
            }
            // Each of the 16 bytes, 0x00 and 0xFF included, becomes two uppercase hex digits, so
            // the result replaces the value the caller passed in with 32 characters.
            strUUID = "";
            // Bytes are written out in window order, with no dashes and no GUID byte reordering.
            // For example, bytes 0x01, 0xAB, ... begin the text "01AB".
            for (int i = 0; i < list.Count; i++)
            {
                strUUID = strUUID + list[i].ToString("X2");
            }

            cmosClear();
            return uiError;
        }
        /// <summary>
        /// Request 0xE6 and the 31-byte read always happen, even when the registry value ends up
        /// being used. The request's status is returned in every case.
        /// </summary>
        public static UInt32 AldeTor_GetDMISKUNumber(ref string strSKUNumber)
        {
            uiError = PELSAZO.IOControl.suio_readSMI(uiMaj, 0xE6, uiTrigger, ref uiSMIret);

            List<byte> list = new List<byte>();
            byte[] byMemory = new byte[MAXBYTES];
            for (UInt32 idx = 0; idx < MAXBYTES; ++idx)
            {
                PELSAZO.IOControl.suio_ReadCMOSBank2(uiCMOSOffset + idx, ref byMemory[idx]);
                if (byMemory[idx] != 0x00 && byMemory[idx] != 0xff)
                {
                    list.Add(byMemory[idx]);
                }
            }
            string strByOnSKU = Encoding.ASCII.GetString(list.ToArray());
            // The registry SKU takes priority. If the value is missing or empty, the CMOS string is
            // used, and "None" only when both are empty.
            string strRegSKU = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS", "SystemSKU", "");
            // For example, an empty registry value and window bytes spelling "ABC" give "ABC". A
            // cleared window of 0xFF bytes filters to an empty string, which gives "None" when the
            // registry value is also empty.
            if (strRegSKU.Length > 0)
            {
                strSKUNumber = strRegSKU;
            }
            else if (strByOnSKU.Length > 0)
            {
                strSKUNumber = strByOnSKU;
            }
            else
            {
                strSKUNumber = "None";
            }
            cmosClear();
            return uiError;
        }
        #endregion
        #region <<  Password  >>
        /// <summary>
        /// Issues request 0xEC only, with no CMOS access and no clearing. status is true exactly
        /// when uiSMIret is 0 after the request.
        /// </summary>
        public static UInt32 AldeTor_GetBIOSPasswordEnable(ref Boolean status)
        {
            // This local hides the static uiSMIret, so this request's result is not stored in
            // shared state. Because it starts at 0xFF, status is true only if the value is 0 after
            // the call.
            UInt32 uiSMIret = 0xFF;

            uiError = PELSAZO.IOControl.suio_readSMI(uiMaj, 0xEC, uiTrigger, ref uiSMIret);
            if (uiSMIret == 0x0)
            {
                status = true;
            }
            else
            {
                status = false;
            }
            return uiError;
        }
        /// <summary>
        /// Stages the password in the window, issues request 0xED and clears the window again.
        /// blResult reports the match. The return value is the status of the 0xED request, or
        /// 0xFFFFFFFF with blResult false when the password is too long.
        /// </summary>
        public static UInt32 AldeTor_VerifyBIOSPassword(string strPassword, ref bool blResult)
        {
            UInt32 uiSMIret = 0xFF;
            Byte[] byValue = new byte[MAXBYTES];

            // Encoding.Unicode produces UTF-16 little-endian, two bytes per character. For
            // example, "ab" becomes 61 00 62 00, taking offsets +0 to +3. The terminator then goes
            // at +4 and +5. A password whose bytes and terminator do not fit in the MAXBYTES
            // window is refused before anything is written.
            byValue = Encoding.Unicode.GetBytes(strPassword);
            // The limit works out to 14 UTF-16 code units: 14 characters give 28 + 2 = 30 bytes,
            // which fits, while 15 give 32 and are refused. An empty password passes and leaves
            // only the terminator, at +0 and +1.
            if (byValue.Length + 2 > MAXBYTES)
            {
                blResult = false;
                return 0xFFFFFFFF;
            }
            /*  [Important] Clean CMOS data.  */
            cmosClear();
            /*  [Important] Write password as the string of UTF-16 to CMOS data.  */
            for (UInt32 idx = 0; idx < byValue.Length; ++idx)
            {
                // Bytes go to uiCMOSOffset + idx in order. Each write replaces uiError, so only
                // the status of the last write is kept.
                uiError = PELSAZO.IOControl.suio_WriteCMOSBank2(uiCMOSOffset + idx, byValue[idx]);
            }
            /*  [Important] Write two '\0' to CMOS data for setup read it.  */
            uiError = PELSAZO.IOControl.suio_WriteCMOSBank2((uint)(uiCMOSOffset + byValue.Length), 0);
            // The (uint) cast is needed because uint plus int is promoted to long in C#, and long
            // does not convert implicitly to the uint offset parameter.
            uiError = PELSAZO.IOControl.suio_WriteCMOSBank2((uint)(uiCMOSOffset + byValue.Length + 1), 0);

            // Request 0xED compares the staged password. A returned status of 0 means the password
            // matched. The staged password is cleared from CMOS right after the check.
            uiError = PELSAZO.IOControl.suio_readSMI(uiMaj, 0xED, uiTrigger, ref uiSMIret);
            cmosClear();
            // A nonzero uiSMIret, including the untouched starting value 0xFF, reads as no match.
            if (uiSMIret == 0x0)
            {
                blResult = true;
            }
            else
            {
                blResult = false;
            }
            return uiError;
        }
        /// <summary>
        /// Stages the new password exactly as verify does and issues request 0xEE. blResult is true
        /// when uiSMIret is 0 afterwards. A password that is too long returns 0xFFFFFFFF without
        /// touching CMOS.
        /// </summary>
        public static UInt32 AldeTor_SetBIOSPassword(string strPassword, ref bool blResult)
        {
            UInt32 uiSMIret = 0xFF;
            Byte[] byValue = new byte[MAXBYTES];

            // The same staging as in verify: refuse what does not fit, clear, write the UTF-16
            // bytes, then add two zero bytes. Only the request code (0xEE) differs.
            byValue = Encoding.Unicode.GetBytes(strPassword);
            if (byValue.Length + 2 > MAXBYTES)
            {
                blResult = false;
                return 0xFFFFFFFF;
            }
            /*  [Important] Clean CMOS data.  */
            cmosClear();
            /*  [Important] Write password as the string of UTF-16 to CMOS data.  */
            for (UInt32 idx = 0; idx < byValue.Length; ++idx)
            {
                uiError = PELSAZO.IOControl.suio_WriteCMOSBank2(uiCMOSOffset + idx, byValue[idx]);
            }
            /*  [Important] Write two '\0' to CMOS data for setup read it.  */
            uiError = PELSAZO.IOControl.suio_WriteCMOSBank2((uint)(uiCMOSOffset + byValue.Length), 0);
            uiError = PELSAZO.IOControl.suio_WriteCMOSBank2((uint)(uiCMOSOffset + byValue.Length + 1), 0);

            // The window is cleared right after the request, so the new password bytes do not stay
            // in CMOS.
            uiError = PELSAZO.IOControl.suio_readSMI(uiMaj, 0xEE, uiTrigger, ref uiSMIret);
            cmosClear();
            if (uiSMIret == 0x0)
            {
                blResult = true;
            }
            else
            {
                blResult = false;
            }
            return uiError;
        }
        #endregion
        #region <<  ini file function  >>
        /// <summary>
        /// Writes one key per Setting field plus TRIGGER. bool.ToString gives "True" or "False",
        /// and MappingIniToSetting reads these back with bool.TryParse, which accepts them in any
        /// letter case.
        /// </summary>
        public static void MappingSettingToIni(Setting setting)
        {
            // TRIGGER is saved in two-digit hex, the format that AldeTor_Init and
            // MappingIniToSetting parse.
            pathAldeTor.IniWriteValue("AldeTor", "TRIGGER", uiTrigger.ToString("X2"));
            pathAldeTor.IniWriteValue("AldeTor", "CSMSUPPORT", setting.CSMSUPPORT.ToString());
            pathAldeTor.IniWriteValue("AldeTor", "QUICKBOOT", setting.QUICKBOOT.ToString());
            pathAldeTor.IniWriteValue("AldeTor", "LEGACYBOOT", setting.LEGACYBOOT.ToString());
            pathAldeTor.IniWriteValue("AldeTor", "NETWORKSTACK", setting.NETWORKSTACK.ToString());
            pathAldeTor.IniWriteValue("AldeTor", "FRONTCAMERA", setting.FRONTCAMERA.ToString());
            pathAldeTor.IniWriteValue("AldeTor", "REARCAMERA", setting.REARCAMERA.ToString());
            pathAldeTor.IniWriteValue("AldeTor", "WIFI", setting.WIFI.ToString());
            pathAldeTor.IniWriteValue("AldeTor", "BLUETOOTH", setting.BLUETOOTH.ToString());
            pathAldeTor.IniWriteValue("AldeTor", "WWAN", setting.WWAN.ToString());
            pathAldeTor.IniWriteValue("AldeTor", "LAN", setting.LAN.ToString());
            pathAldeTor.IniWriteValue("AldeTor", "GPS", setting.GPS.ToString());
            pathAldeTor.IniWriteValue("AldeTor", "TOUCH", setting.TOUCH.ToString());
            pathAldeTor.IniWriteValue("AldeTor", "SENSORHUB", setting.SENSORHUB.ToString());
            pathAldeTor.IniWriteValue("AldeTor", "USBPORT1", setting.USBPORT1.ToString());
            pathAldeTor.IniWriteValue("AldeTor", "USBPORT2", setting.USBPORT2.ToString());
            pathAldeTor.IniWriteValue("AldeTor", "MSR", setting.MSR.ToString());
            pathAldeTor.IniWriteValue("AldeTor", "BARCODE", setting.BARCODE.ToString());
            pathAldeTor.IniWriteValue("AldeTor", "FINGERPRINTER", setting.FINGERPRINTER.ToString());
            pathAldeTor.IniWriteValue("AldeTor", "AUDIOCONTROLLER", setting.AUDIOCONTROLLER.ToString());
        }
        /// <summary>
        /// Loads the INI into setting and also replaces the shared uiTrigger, so every later
        /// request uses the file's trigger. Parse failures are not reported. A missing or invalid
        /// TRIGGER sets uiTrigger to 0, and a missing or invalid switch key sets its field to
        /// false, because TryParse assigns the default to its out argument on failure.
        /// </summary>
        public static void MappingIniToSetting(ref Setting setting)
        {
            UInt32.TryParse(pathAldeTor.IniReadValue("AldeTor", "TRIGGER"), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uiTrigger);
            bool.TryParse(pathAldeTor.IniReadValue("AldeTor", "CSMSUPPORT"), out setting.CSMSUPPORT);
            bool.TryParse(pathAldeTor.IniReadValue("AldeTor", "QUICKBOOT"), out setting.QUICKBOOT);
            bool.TryParse(pathAldeTor.IniReadValue("AldeTor", "LEGACYBOOT"), out setting.LEGACYBOOT);
            bool.TryParse(pathAldeTor.IniReadValue("AldeTor", "NETWORKSTACK"), out setting.NETWORKSTACK);
            bool.TryParse(pathAldeTor.IniReadValue("AldeTor", "FRONTCAMERA"), out setting.FRONTCAMERA);
            bool.TryParse(pathAldeTor.IniReadValue("AldeTor", "REARCAMERA"), out setting.REARCAMERA);
            bool.TryParse(pathAldeTor.IniReadValue("AldeTor", "WIFI"), out setting.WIFI);
            bool.TryParse(pathAldeTor.IniReadValue("AldeTor", "BLUETOOTH"), out setting.BLUETOOTH);
            bool.TryParse(pathAldeTor.IniReadValue("AldeTor", "WWAN"), out setting.WWAN);
            bool.TryParse(pathAldeTor.IniReadValue("AldeTor", "LAN"), out setting.LAN);
            bool.TryParse(pathAldeTor.IniReadValue("AldeTor", "GPS"), out setting.GPS);
            bool.TryParse(pathAldeTor.IniReadValue("AldeTor", "TOUCH"), out setting.TOUCH);
            bool.TryParse(pathAldeTor.IniReadValue("AldeTor", "SENSORHUB"), out setting.SENSORHUB);
            bool.TryParse(pathAldeTor.IniReadValue("AldeTor", "USBPORT1"), out setting.USBPORT1);
            bool.TryParse(pathAldeTor.IniReadValue("AldeTor", "USBPORT2"), out setting.USBPORT2);
            bool.TryParse(pathAldeTor.IniReadValue("AldeTor", "MSR"), out setting.MSR);
            bool.TryParse(pathAldeTor.IniReadValue("AldeTor", "BARCODE"), out setting.BARCODE);
            bool.TryParse(pathAldeTor.IniReadValue("AldeTor", "FINGERPRINTER"), out setting.FINGERPRINTER);
            bool.TryParse(pathAldeTor.IniReadValue("AldeTor", "AUDIOCONTROLLER"), out setting.AUDIOCONTROLLER);
        }
        #endregion

        #endregion

        #region <<  Internal function  >>
        /// <summary>
        /// The body is empty, so messages passed here are discarded. The Init trigger failure shows
        /// only through its 0xFFFFFFFF return value.
        /// </summary>
        static void printlog(string input)
        {
        }
        /// <summary>
        /// Fills the 31-byte window at uiCMOSOffset with 0xFF and ignores the write statuses. The
        /// string getters skip 0xFF, so a cleared window reads as an empty string, and the setting
        /// getters read 0xFF as false. The password methods call this before staging, so bytes
        /// after the terminator are 0xFF rather than leftovers from an earlier request.
        /// </summary>
        static void cmosClear()
        {
            for (UInt32 idx = 0; idx < MAXBYTES; ++idx)
            {
                PELSAZO.IOControl.suio_WriteCMOSBank2(uiCMOSOffset + idx, 0xFF);
            }
        }
        #endregion
    }
}
