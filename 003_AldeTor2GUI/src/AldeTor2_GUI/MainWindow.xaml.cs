/*
 * Runs the main WPF window of a tool that reads and writes BIOS setup items behind a password,
 * calling the static Command API for all device work. Window_Loaded must finish first: it starts
 * Command, loads the setting detail and fills the bound view model, and it ends the process if any
 * of these steps fails. A correct login loads the setup items into the view model's Setups list
 * and enables the setting and password tabs. Checkbox clicks copy states into
 * current_aldetor_xml_detail, Apply saves and writes that detail and then rereads it, and closing
 * the window calls Command.UnInit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics;
using AldeTor2;

namespace AldeTor2_GUI
{
    /// <summary>
    /// Interaction logic for AldeTor2_GUI.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Logger shared by every handler here; each step and error is written through it.
        /// </summary>
        PELSAZO.DebugMessage dbgmsg = new PELSAZO.DebugMessage("AldeTor_GUI3");

        /// <summary>
        /// Set once in Window_Loaded and used by later handlers without a null check, so none of
        /// them may run before startup succeeds.
        /// </summary>
        Command.AldeTorXmlDetail current_aldetor_xml_detail;
        AldeTor2_GUI_UI m_AldeTor2_GUI_UI;
        /// <summary>
        /// Counts failed logins for the whole life of the window; no code here resets it.
        /// </summary>
        int iErrorCounter = 0;
        /// <summary>
        /// Counts old-password failures in the change-password form apart from iErrorCounter, so
        /// the two limits add up separately.
        /// </summary>
        int iChangePassword_VerifyFail = 0;

        private void InitGUI()
        {
            // The view model is created only on the first call and becomes the DataContext, so the
            // XAML bindings attach to one instance. A later call only refreshes its fields.
            if (m_AldeTor2_GUI_UI == null)
            {
                this.DataContext = m_AldeTor2_GUI_UI = new AldeTor2_GUI_UI();
            }
            // Each version and identity field is copied from Info into a view model property for
            // display.
            m_AldeTor2_GUI_UI.strBIOSVersion = Info.BIOS_Version;
            m_AldeTor2_GUI_UI.strECVersion = Info.EC_Version;
            m_AldeTor2_GUI_UI.strMEVersion = Info.ME_Version;
            m_AldeTor2_GUI_UI.strProductName = Info.Product_Name;
            m_AldeTor2_GUI_UI.strSerialNumber = Info.Serial_Number;
            m_AldeTor2_GUI_UI.strUUID = Info.UUID;
            m_AldeTor2_GUI_UI.strSKUNumber = Info.SKU_Number;

            dbgmsg.printlog($"m_AldeTor_GUI3_UI.strBIOSVersion = {m_AldeTor2_GUI_UI.strBIOSVersion}");
            dbgmsg.printlog($"m_AldeTor_GUI3_UI.strECVersion = {m_AldeTor2_GUI_UI.strECVersion}");
            dbgmsg.printlog($"m_AldeTor_GUI3_UI.strMEVersion = {m_AldeTor2_GUI_UI.strMEVersion}");
            dbgmsg.printlog($"m_AldeTor_GUI3_UI.strProductName = {m_AldeTor2_GUI_UI.strProductName}");
            dbgmsg.printlog($"m_AldeTor_GUI3_UI.strSerialNumber = {m_AldeTor2_GUI_UI.strSerialNumber}");
            dbgmsg.printlog($"m_AldeTor_GUI3_UI.strUUID = {m_AldeTor2_GUI_UI.strUUID}");
            dbgmsg.printlog($"m_AldeTor_GUI3_UI.strSKUNumber = {m_AldeTor2_GUI_UI.strSKUNumber}");
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Any non-zero status ends the program: the three listed codes with their own message,
            // any other with its code.
            uint status = Command.Init();

            if (0 != status)
            {
                // Each branch calls Environment.Exit, which ends the process, so the break lines
                // are never reached.
                switch ((Command.DeviceDriverError)status)
                {
                    case Command.DeviceDriverError.CAN_NOT_FIND_X64_VCRUNTIME_140DLL:
                        {
                            MessageBox.Show("Need to install the Visual C++ 2015-2019 x64 package");
                            Environment.Exit(1);
                        }
                        break;
                    case Command.DeviceDriverError.CAN_NOT_FIND_X86_VCRUNTIME_140DLL:
                        {
                            MessageBox.Show("Need to install the Visual C++ 2015-2019 x86 package");
                            Environment.Exit(1);
                        }
                        break;
                    case Command.DeviceDriverError.AUTO_DETECT_PLATFORM_FAIL:
                        {
                            MessageBox.Show("Platform is not support, please contact with your  manufacturer.");
                            Environment.Exit(1);
                        }
                        break;
                    default:
                        {
                            MessageBox.Show($"Init failed(0x{status:X8})");
                            Environment.Exit(1);
                        }
                        break;
                }
            }
            else
            {
                // From here, the process goes on only if the setting detail loads and a BIOS
                // password is already set.
                current_aldetor_xml_detail = Command.GetAldeTorXmlDetail();

                // Later handlers use current_aldetor_xml_detail without a null check, so startup
                // stops here if it could not be read.
                if (current_aldetor_xml_detail == null)
                {
                    MessageBox.Show("Cannot load AldeTor setting file");
                    Environment.Exit(1);
                }

                bool isPasswordSet = Command.CheckPasswordSet();
                dbgmsg.printlog("BIOS Password is " + (isPasswordSet? "seted" : "empty"));

                if (!isPasswordSet)
                {
                    MessageBox.Show("Please setup password first.");
                    Environment.Exit(1);
                }
            }

            // Reached only when Command.Init returned 0 and both checks passed, because every
            // failure path exits first.
            InitGUI();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Command.UnInit();
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Failures are logged and shown by the catch below, so the failed-login counter
                // only counts results that came back false.
                bool blPassowrdOK = Command.VerifyPassword(pwdLogin.Password);
                dbgmsg.printlog($"blPassowrdOK = {blPassowrdOK}");
                if (blPassowrdOK)
                {
                    // The reload handler ignores its sender and args, so null for both is enough.
                    // It fills the setup list before the tabs are enabled.
                    btnSettingReload_Click(null, null);
                    // The login box and button are disabled after success, so the same window
                    // cannot log in twice.
                    pwdLogin.IsEnabled = false;
                    btnLogin.IsEnabled = false;
                    m_AldeTor2_GUI_UI.blSettingTab = true;
                    m_AldeTor2_GUI_UI.blPasswordTab = true;
                }
                else
                {
                    // The counter goes up on each failed verification. From the third failure on,
                    // a message box is shown.
                    iErrorCounter++;
                    if (iErrorCounter >= 3)
                    {
                        string strMessage = $"Password Failed({iErrorCounter}/3), retype again.";
                        // Both tests check for three, so from the third failure on the text that
                        // asks for a reboot is the one shown.
                        if (iErrorCounter >= 3)
                        {
                            strMessage = $"Password Failed({iErrorCounter}/3), please reboot system to restart BIOS command";
                        }

                        MessageBox.Show(strMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                dbgmsg.printlog("btnLogin_Click");
                dbgmsg.printlog(ex.Message);
                dbgmsg.printlog(ex.StackTrace);
                MessageBox.Show(ex.Message);
            }
        }

        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnTestUnlock_Click(object sender, RoutedEventArgs e)
        {
            pwdLogin.Password = "test123";
            btnLogin_Click(null, null);
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The clicked CheckBox's DataContext must be a Command.BIOS_Setup; any other sender or
            // context makes these casts null and the lines below throw.
            CheckBox cb         = sender as CheckBox;
            Command.BIOS_Setup setup = cb.DataContext as Command.BIOS_Setup;

            dbgmsg.printlog($"{setup.ItemName} turn {(setup.Status ? "on" : "off")}");

            // The item is matched by ItemName in the detail list, and its Status is set from the
            // clicked item. If no name matches, Find returns null and the assignment throws.
            current_aldetor_xml_detail._BIOS_Setups.Find(x => (x.ItemName == setup.ItemName)).Status = setup.Status;

            dbgmsg.printlog($"{current_aldetor_xml_detail._BIOS_Setups.Find(x => (x.ItemName == setup.ItemName)).ItemName}: {current_aldetor_xml_detail._BIOS_Setups.Find(x => (x.ItemName == setup.ItemName)).Status}");
        }

        private void btnSettingApply_Click(object sender, RoutedEventArgs e)
        {
            dbgmsg.printlog("btnSettingApply_Click");
            // The XML is saved before the write, and the list returned by WriteBios_Setup takes
            // the place of the detail's list. The reload then replaces it again with what is read
            // back.
            Command.SaveXML(current_aldetor_xml_detail);
            current_aldetor_xml_detail._BIOS_Setups = Command.WriteBios_Setup(current_aldetor_xml_detail);
            btnSettingReload_Click(null, null);
        }

        private void btnSettingReload_Click(object sender, RoutedEventArgs e)
        {
            dbgmsg.printlog("btnSettingReload_Click");
            // The fresh list replaces the detail's list, so later checkbox clicks and Apply act on
            // these items.
            current_aldetor_xml_detail._BIOS_Setups = Command.ReadBIOS_Setups();
            // Clearing first makes the bound Setups list mirror the list just read instead of
            // adding to the old items.
            m_AldeTor2_GUI_UI.Setups.Clear();
            foreach (Command.BIOS_Setup setup in current_aldetor_xml_detail._BIOS_Setups)
            {
                m_AldeTor2_GUI_UI.Setups.Add(setup);
            }
        }

        private void btnChangePassword_Click(object sender, RoutedEventArgs e)
        {
            dbgmsg.printlog("btnChangePassword_Click");
            bool errorOccured = false;
            // One chained assignment clears all three status texts, so messages from the last
            // attempt disappear.
            m_AldeTor2_GUI_UI.strOldPassword_status = m_AldeTor2_GUI_UI.strPassword_new_status = m_AldeTor2_GUI_UI.strPassword_verify_status = "";

            // The status texts are cleared first. All empty checks run before returning, so every
            // empty field gets its own message at once.
            if (pwdPassword_old.Password == string.Empty)
            {
                m_AldeTor2_GUI_UI.strOldPassword_status    = "Cannot be empty!";
                errorOccured = true;
            }

            if (pwdPassword_new.Password == string.Empty)
            {
                m_AldeTor2_GUI_UI.strPassword_new_status = "Cannot be empty!";
                errorOccured = true;
            }

            if (pwdPassword_verify.Password == string.Empty)
            {
                m_AldeTor2_GUI_UI.strPassword_verify_status = "Cannot be empty!";
                errorOccured = true;
            }

            // A mismatch blocks the change but only logs; it sets no status text.
            if (pwdPassword_new.Password != pwdPassword_verify.Password)
            {
                dbgmsg.printlog("New password and confirm new password are different.");
                errorOccured = true;
            }

            if (errorOccured)
            {
                dbgmsg.printlog("Something failed");
                return;
            }

            // The old password is checked only after every field check passes, so empty or
            // mismatched input never adds to the failure counter. For example, the third wrong old
            // password sets "Old password verify failed(3/3)" and adds the reboot line.
            if (!Command.VerifyPassword(pwdPassword_old.Password))
            {
                iChangePassword_VerifyFail++;
                m_AldeTor2_GUI_UI.strOldPassword_status = $"Old password verify failed({iChangePassword_VerifyFail}/3)";
                if (iChangePassword_VerifyFail >= 3)
                {
                    m_AldeTor2_GUI_UI.strOldPassword_status += "\nPlease reboot system to restart BIOS command";
                }
                return;
            }

            // The confirmed value equals the new one at this point, because a mismatch already
            // returned above.
            if (!Command.ChangePassword(pwdPassword_verify.Password))
            {
                dbgmsg.printlog("Set password failed");
                return;
            }
        }
    }
}
