// Stand-in for the third-party VSCheck.RedistributableChecker library, which no registry serves.
// It answers from the registry keys that the Visual C++ 2015-2019 runtime installer writes:
// HKLM\SOFTWARE\Microsoft\VisualStudio\14.0\VC\Runtimes\<arch>, value Installed = 1.
using Microsoft.Win32;

namespace VSCheck.RedistributableChecker
{
    public enum RedistributablePackageVersion
    {
        VC2015to2019x86,
        VC2015to2019x64
    }

    public static class RedistributablePackage
    {
        public static bool IsInstalled(RedistributablePackageVersion version)
        {
            string arch = version == RedistributablePackageVersion.VC2015to2019x64 ? "x64" : "x86";
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\14.0\VC\Runtimes\" + arch))
            {
                object installed = key?.GetValue("Installed");
                return installed != null && System.Convert.ToInt32(installed) == 1;
            }
        }
    }
}
