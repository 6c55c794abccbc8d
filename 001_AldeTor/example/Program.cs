/*
 * Drives the device from the command line through two APIs, AldeTor2.Command and AldeTor.common2,
 * and turns each outcome into an exit code of 0 or -1. Main checks the arguments, then calls one
 * of six helpers, or the two Print helpers when there are no arguments. Each helper opens its API
 * with Init, does its work and closes the API before returning; the one exception is a failed
 * Init, which returns at once. The Command helpers work on a static XML detail that
 * ReadBIOS_Setups fills and that SaveXML and WriteBios_Setup send out. The common2 helpers address
 * firmware values by item names such as "Get BIOS setup variables" and "Password Verify".
 */
using System;
using AldeTor;
using AldeTor2;

namespace AldeTor_Example
{
    /// <summary>
    /// Shows the two XML APIs at work: with no arguments it prints what AldeTor2.Command and
    /// AldeTor.common2 read; "command|common2 setup NAME on|off" switches one setup and
    /// "command|common2 password OLD NEW" changes the password through the named API.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                // The two listings run in order; if PrintCommand fails, && skips PrintCommon2 and
                // the exit code is -1.
                return PrintCommand() && PrintCommon2() ? 0 : -1;
            }
            // A setup change needs exactly four words with on or off last, e.g. "common2 setup
            // BlueTooth off"; any other fourth word leads to the usage text.
            bool setup = args.Length == 4 && args[1] == "setup" && (args[3] == "on" || args[3] == "off");
            // A password change is any four words with "password" second; the old and new
            // passwords are taken verbatim from args[2] and args[3].
            bool password = args.Length == 4 && args[1] == "password";
            if (!(setup || password) || (args[0] != "command" && args[0] != "common2"))
            {
                Console.WriteLine("Usage: AldeTor_Example.exe [command|common2 setup NAME on|off] [command|common2 password OLD NEW]");
                return -1;
            }
            // args[3] == "on" turns the already-checked on/off word into the Status value; for a
            // password call args[2] and args[3] are the old and new passwords.
            bool ok = args[0] == "command"
                ? (setup ? CommandSetup(args[2], args[3] == "on") : CommandPassword(args[2], args[3]))
                : (setup ? Common2Setup(args[2], args[3] == "on") : Common2Password(args[2], args[3]));
            Console.WriteLine(ok ? "Done." : "Failed.");
            return ok ? 0 : -1;
        }

        static bool PrintCommand()
        {
            // Init returns 0 on success; the code is printed as eight hex digits so a failure can
            // be read, and on failure the method returns before UnInit.
            uint init = Command.Init();
            Console.WriteLine("AldeTor2.Command Init: 0x" + init.ToString("X8"));
            if (init != 0) return false;
            // Init fills Info's properties; EC_Version is null when the EC bytes are all 0xFF,
            // which prints as an empty value.
            Console.WriteLine("BIOS Version: " + Info.BIOS_Version);
            Console.WriteLine("EC Version: " + Info.EC_Version);
            Console.WriteLine("ME Version: " + Info.ME_Version);
            Console.WriteLine("Product Name: " + Info.Product_Name);
            Console.WriteLine("Serial Number: " + Info.Serial_Number);
            Console.WriteLine("UUID: " + Info.UUID);
            Console.WriteLine("SKU Number: " + Info.SKU_Number);
            Console.WriteLine("Password set: " + Command.CheckPasswordSet());
            // ReadBIOS_Setups returns null when the firmware call fails, so an empty list is used
            // instead and no switches are printed.
            foreach (Command.BIOS_Setup item in Command.ReadBIOS_Setups() ?? new System.Collections.Generic.List<Command.BIOS_Setup>())
            {
                Console.WriteLine("  " + item.ItemName + " = " + item.Status);
            }
            Command.UnInit();
            return true;
        }

        static bool PrintCommon2()
        {
            uint init = common2.AldeTor_Init();
            // ErrorUINTCastToString turns the code into text for the console; any non-zero code
            // stops the listing here.
            Console.WriteLine("AldeTor.common2 Init: " + init.ErrorUINTCastToString());
            if (init != 0) return false;
            // RequireItemValue sends an item's command before it looks at RWtype, so the write-style
            // items are left out: they would change the password or the setup switches from whatever
            // is in the window, and what they leave there is not a reading.
            foreach (common2.SMI_Items item in common2.GetAvailableBIOSItems().FindAll(x => !x.RWtype && x.ItemName != "Set BIOS setup variables"))
            {
                // Each read-style item's value comes back as a string, e.g. "IUC0103A" for BIOS
                // Version.
                Console.WriteLine(item.ItemName + ": " + common2.RequireItemValue(item.ItemName));
            }
            common2.AldeTor_Uninit();
            return true;
        }

        static bool CommandSetup(string name, bool on)
        {
            if (Command.Init() != 0) return false;
            // As the GUI does: take the switches from the firmware, change one, save and write.
            Command.AldeTorXmlDetail detail = Command.GetAldeTorXmlDetail();
            detail._BIOS_Setups = Command.ReadBIOS_Setups();
            // Names must match an ItemName exactly, e.g. "BlueTooth"; an unknown name leaves ok
            // false and nothing is written.
            Command.BIOS_Setup item = detail._BIOS_Setups.Find(x => x.ItemName == name);
            bool ok = item != null;
            if (ok)
            {
                item.Status = on;
                // Because of && the XML is saved first and the firmware is written only if the
                // save succeeded; WriteBios_Setup signals failure with null.
                ok = Command.SaveXML() && Command.WriteBios_Setup() != null;
            }
            Command.UnInit();
            return ok;
        }

        static bool CommandPassword(string oldPassword, string newPassword)
        {
            if (Command.Init() != 0) return false;
            // ChangePassword runs only after VerifyPassword accepts the old password; if either
            // returns false, the result is false.
            bool ok = Command.VerifyPassword(oldPassword) && Command.ChangePassword(newPassword);
            Command.UnInit();
            return ok;
        }

        static bool Common2Setup(string name, bool on)
        {
            if (common2.AldeTor_Init() != 0) return false;
            // The firmware's setup string is parsed into a list of BIOS_Setup items; the Status
            // values in that list are what SetBIOSSetupStatus later sends.
            var setups = common2.RequireItemValue("Get BIOS setup variables").GetCurrentBIOSSetupStatus();
            common2.BIOS_Setup item = setups.Find(x => x.ItemName == name);
            bool ok = item != null;
            if (ok)
            {
                item.Status = on;
                // SetBIOSSetupStatus reports in text, e.g. "Set BIOS Setup Variable Success."; the
                // method's result tells only whether the name was found.
                Console.WriteLine(setups.SetBIOSSetupStatus());
            }
            common2.AldeTor_Uninit();
            return ok;
        }

        static bool Common2Password(string oldPassword, string newPassword)
        {
            if (common2.AldeTor_Init() != 0) return false;
            // SetItemValue looks up the item by name, and SetString returns 0 on success; the new
            // password is sent only after verification returns 0.
            bool ok = "Password Verify".SetItemValue().SetString(oldPassword) == 0
                && "Password Set".SetItemValue().SetString(newPassword) == 0;
            common2.AldeTor_Uninit();
            return ok;
        }
    }
}
