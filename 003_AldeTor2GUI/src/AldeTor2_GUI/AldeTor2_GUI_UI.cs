/*
 * Holds the strings and flags that the window's bindings show and raises PropertyChanged on each
 * assignment, so the view refreshes whenever the window sets a property. All the properties share
 * one Set helper. The Setups collection is created once and never replaced, so the view's binding
 * to it stays valid.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using AldeTor2;

namespace AldeTor2_GUI
{
    /// <summary>
    /// The window's DataContext: the values its bindings show, each change raised to the view.
    /// </summary>
    public class AldeTor2_GUI_UI : INotifyPropertyChanged
    {
        /// <summary>
        /// Set raises this with the name of the property that changed; it is null until the view
        /// subscribes, which Set allows for.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        string _strBIOSVersion, _strECVersion, _strMEVersion, _strProductName, _strSerialNumber, _strUUID, _strSKUNumber;
        string _strOldPassword_status, _strPassword_new_status, _strPassword_verify_status;
        /// <summary>
        /// Both tab flags start false, as bool fields do, until the window assigns them.
        /// </summary>
        bool _blSettingTab, _blPasswordTab;

        public string strBIOSVersion { get { return _strBIOSVersion; } set { Set(ref _strBIOSVersion, value); } }
        public string strECVersion { get { return _strECVersion; } set { Set(ref _strECVersion, value); } }
        public string strMEVersion { get { return _strMEVersion; } set { Set(ref _strMEVersion, value); } }
        public string strProductName { get { return _strProductName; } set { Set(ref _strProductName, value); } }
        public string strSerialNumber { get { return _strSerialNumber; } set { Set(ref _strSerialNumber, value); } }
        public string strUUID { get { return _strUUID; } set { Set(ref _strUUID, value); } }
        public string strSKUNumber { get { return _strSKUNumber; } set { Set(ref _strSKUNumber, value); } }

        public bool blSettingTab { get { return _blSettingTab; } set { Set(ref _blSettingTab, value); } }
        public bool blPasswordTab { get { return _blPasswordTab; } set { Set(ref _blPasswordTab, value); } }

        /// <summary>
        /// Cleared and refilled in place by the window, so the Setting tab's list stays bound to it.
        /// </summary>
        public ObservableCollection<Command.BIOS_Setup> Setups { get; } = new ObservableCollection<Command.BIOS_Setup>();

        public string strOldPassword_status { get { return _strOldPassword_status; } set { Set(ref _strOldPassword_status, value); } }
        public string strPassword_new_status { get { return _strPassword_new_status; } set { Set(ref _strPassword_new_status, value); } }
        public string strPassword_verify_status { get { return _strPassword_verify_status; } set { Set(ref _strPassword_verify_status, value); } }

        /// <summary>
        /// Assigns the value and raises the event on every call, even when the value is unchanged;
        /// CallerMemberName fills name with the calling property's name, e.g. "strUUID", so the
        /// setters pass nothing.
        /// </summary>
        void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
