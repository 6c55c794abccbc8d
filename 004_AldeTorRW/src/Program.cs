/*
 * Runs a command-line tool that reads its options with Mono.Options, starts the AldeTor library
 * and carries out one action picked by -o. The actions move firmware settings to or from an ini
 * file, switch Bluetooth, query the ME and DMI strings, or check and change the BIOS password.
 * Each library call returns a uint status where 0 means success. After a successful init the order
 * is always AldeTor_Init, then AldeTor_GetBIOSVersion, then the chosen action, then AldeTor_Uninit
 * before the process returns.
 */
using System;
using System.IO;
using Mono.Options;

namespace AldeTor_RW
{
    class Program
    {
        static int Main(string[] args)
        {
            // These stay null when their flag is absent; the lambdas below fill them in only while
            // Parse runs.
            string strOption = null;
            string strStatus = null;
            string strPWD_orig = null;
            string strPWD_new  = null;
            // Starts as an empty string rather than null, so an empty path later means that no -i
            // value was given.
            string strIniFilePath = "";

            // Stays false unless -s parses as a boolean, so "read" and "write" do nothing without
            // a valid true.
            bool blStatus = false;

            // In each prototype the names are separated by '|' and the trailing '=' makes the
            // value required, so Parse throws OptionException when such a flag has no value.
            OptionSet p = new OptionSet()
                .Add("o|option=", "option", v => strOption = v)
                .Add("s|status=", "status", v => strStatus = v)
                .Add("po|pwd orig=", "Password orig", v => strPWD_orig = v)
                .Add("pn|pwd new=", "Password new", v => strPWD_new = v)
                .Add("i|IniFile=", "Ini File", v => strIniFilePath = v)
                ;

            // With no arguments at all the help text is printed and the tool exits with -1 before
            // any parsing.
            if (args.Length < 1)
            {
                ShowHelp(p);
                return -1;
            }

            try
            {
                // Arguments that match no option are returned by Parse and ignored here.
                p.Parse(args);
            }
            catch (OptionException e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine("Try --help for more information.");
                ShowHelp(p);
                return -1;
            }

            System.Diagnostics.Debug.WriteLine("RW: " + strOption + "::" + strStatus);

            // The -o value must be present and non-empty, while -s is refused only as an empty
            // string; a missing -s stays null and passes through.
            if (string.IsNullOrEmpty(strOption) || strStatus == string.Empty)
            {
                Console.WriteLine("value of parameters are wrong");
                Console.WriteLine("strOption=" + strOption);
                Console.WriteLine("strStatus=" + strStatus);
                return -1;
            }

            // TryParse accepts "true" or "false" in any letter case; null or any other text leaves
            // blStatus false.
            Boolean.TryParse(strStatus, out blStatus);

            uint ret = 0;

            // With no -i value the library is initialised without an ini path. Otherwise the given
            // file is used by the later ini mapping in "read" and "write". A failed init ends the
            // tool with its code.
            if (strIniFilePath == string.Empty || strIniFilePath == "")
            {
                ret = AldeTor.common.AldeTor_Init();
            }
            else
            {
                ret = AldeTor.common.AldeTor_Init(strIniFilePath);
            }
            // A nonzero init status becomes the exit code through a cast from uint to int, so very
            // large codes come out negative.
            if (ret != 0)
            {
                return (int)ret;
            }

            // setting_orig receives values read from the firmware, and setting_new receives values
            // mapped from the ini file.
            AldeTor.common.Setting setting_orig = new AldeTor.common.Setting();
            AldeTor.common.Setting setting_new  = new AldeTor.common.Setting();
            string biosVersion = null;
            int nRet = 0;

            // The BIOS version is read for every option, and the library must already be
            // initialised by AldeTor_Init at this point.
            ret = AldeTor.common.AldeTor_GetBIOSVersion(ref biosVersion);

            // The option is matched case-insensitively. An unrecognised option is refused with
            // exit code -1. Otherwise the exit code is the status of the option's last library call.
            switch (strOption.ToLower())
            {
                // The firmware settings are copied into the ini file only when -s is true and the
                // read returned 0.
                case "read":
                    if (blStatus)
                    {
                        ret = AldeTor.common.AldeTor_GetBIOSSetting(ref setting_orig);
                        if (ret == 0)
                        {
                            AldeTor.common.MappingSettingToIni(setting_orig);
                        }
                    }
                    break;
                // When -s is true, the ini values are mapped into setting_new and the whole set is
                // written; the write status becomes the exit code.
                case "write":
                    if (blStatus)
                    {
                        AldeTor.common.MappingIniToSetting(ref setting_new);
                        ret = AldeTor.common.AldeTor_SetBIOSSetting(setting_new);
                    }
                    break;

                // The -s value is used directly as the new state, so "-s false" turns Bluetooth
                // off and "-s true" turns it on.
                case "bluetooth":
                    bool bl_bluetooth_status = blStatus;
                    Boolean.TryParse(strStatus, out bl_bluetooth_status);

                    // The current settings are read first and only BLUETOOTH is changed, so
                    // writing the whole Setting back keeps every other firmware value as it was.
                    // Nothing is written when they could not be read.
                    ret = AldeTor.common.AldeTor_GetBIOSSetting(ref setting_orig);
                    setting_orig.BLUETOOTH = bl_bluetooth_status;
                    if (ret == 0)
                    {
                        ret = AldeTor.common.AldeTor_SetBIOSSetting(setting_orig);
                    }
                    break;

                // This query and the ones after it each return a string through ref and send it to
                // Trace listeners, not to the console; the exit code is the status of that one
                // call.
                case "me":
                    string ME_Version = null;
                    ret = AldeTor.common.AldeTor_GetMEVersion(ref ME_Version);
                    System.Diagnostics.Trace.WriteLine("ME Version: " + ME_Version);
                    break;
                case "productname":
                    string DMI_ProductName = null;
                    ret = AldeTor.common.AldeTor_GetDMIProductName(ref DMI_ProductName);
                    System.Diagnostics.Trace.WriteLine("DMI Product Name: " + DMI_ProductName);
                    break;
                case "serialnumber":
                    string DMI_SerialNumber = null;
                    ret = AldeTor.common.AldeTor_GetDMISerialNumber(ref DMI_SerialNumber);
                    System.Diagnostics.Trace.WriteLine("DMI Serial Number: " + DMI_SerialNumber);
                    break;
                case "uuid":
                    string DMI_UUID = null;
                    ret = AldeTor.common.AldeTor_GetDMIUUID(ref DMI_UUID);
                    System.Diagnostics.Trace.WriteLine("DMI UUID: " + DMI_UUID);
                    break;
                case "skunumber":
                    string DMI_SKUNumber = null;
                    ret = AldeTor.common.AldeTor_GetDMISKUNumber(ref DMI_SKUNumber);
                    System.Diagnostics.Trace.WriteLine("DMI SKU Number: " + DMI_SKUNumber);
                    break;

                // Reports through Trace whether a BIOS password is enabled; the exit code is the
                // query status.
                case "pwread":
                    bool blPasswordEnable = false;
                    ret = AldeTor.common.AldeTor_GetBIOSPasswordEnable(ref blPasswordEnable);
                    System.Diagnostics.Trace.WriteLine("blPasswordEnable: " + blPasswordEnable.ToString());
                    break;

                // Checks the password literal held in the code against the firmware, not the -po
                // value; the exit code is the status of the verify call.
                case "pwverify":
                    bool blPasswordEnable_verify = false;
                    ret = AldeTor.common.AldeTor_GetBIOSPasswordEnable(ref blPasswordEnable_verify);
                    System.Diagnostics.Trace.WriteLine("blPasswordEnable: " + blPasswordEnable_verify.ToString());

                    string testPwd = "abc123";
                    bool blPass = false;
                    ret = AldeTor.common.AldeTor_VerifyBIOSPassword(testPwd, ref blPass);
                    System.Diagnostics.Trace.WriteLine("blPass: " + blPass.ToString());
                    break;

                // Needs a password that is already enabled; the exit codes are -1 when none is
                // enabled, -2 when -po does not verify and -3 when the new one is not set. Each
                // early return calls AldeTor_Uninit itself because it skips the shared call at the
                // end.
                case "pwset":
                    bool blPasswordEnable_set = false;
                    ret = AldeTor.common.AldeTor_GetBIOSPasswordEnable(ref blPasswordEnable_set);
                    System.Diagnostics.Debug.WriteLine("blPasswordEnable: " + blPasswordEnable_set.ToString());
                    if(! blPasswordEnable_set)
                    {
                        AldeTor.common.AldeTor_Uninit();
                        return nRet = -1;
                    }

                    // The new password is only set after the original one verifies, so a wrong -po
                    // never reaches AldeTor_SetBIOSPassword.
                    bool blPass_org = false;
                    ret = AldeTor.common.AldeTor_VerifyBIOSPassword(strPWD_orig, ref blPass_org);
                    System.Diagnostics.Debug.WriteLine("blPass: " + blPass_org.ToString());
                    if (!blPass_org)
                    {
                        AldeTor.common.AldeTor_Uninit();
                        return nRet = -2;
                    }

                    // Success is judged by blPass_new, not by the status; when it is true, the
                    // status of AldeTor_SetBIOSPassword becomes the exit code.
                    bool blPass_new = false;
                    ret = AldeTor.common.AldeTor_SetBIOSPassword(strPWD_new, ref blPass_new);
                    System.Diagnostics.Debug.WriteLine("blWrote: " + blPass_new.ToString());
                    if (!blPass_new)
                    {
                        AldeTor.common.AldeTor_Uninit();
                        return nRet = -3;
                    }

                    break;

                default:
                    Console.WriteLine("value of parameters are wrong");
                    ret = 0xFFFFFFFF;
                    break;
            }
            // Every path that gets here, unknown options included, releases the library before
            // returning.
            AldeTor.common.AldeTor_Uninit();

            return nRet = (int)ret;
        }

        /// <summary>
        /// Prints a usage header and then the option descriptions that Mono.Options formats into a
        /// StringWriter, so the listing follows the prototypes given to the OptionSet.
        /// </summary>
        static void ShowHelp(OptionSet p)
        {
            Console.WriteLine("C_SHARP_Communication Usage:");
            Console.WriteLine("Options:");
            StringWriter sw = new StringWriter();
            p.WriteOptionDescriptions(sw);
            Console.WriteLine(sw.ToString());
        }
    }
}
