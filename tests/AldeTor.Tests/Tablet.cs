using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

// The library's APIs are static and share one device, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AldeTor.Tests
{
    /// <summary>
    /// One tablet for a test, played by the device stand-in: its machine file and registry data in
    /// a fresh folder. Attach() points this process at it; RunRW() starts AldeTor_RW on it.
    /// </summary>
    public class Tablet
    {
        const string BiosKey = @"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS";
        const string RuntimeKey = @"SOFTWARE\Microsoft\VisualStudio\14.0\VC\Runtimes\";
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

        static Tablet()
        {
            // Mono reads the registry folder once a process, so in-process tests share one.
            string store = Path.Combine(Path.GetTempPath(), "aldetor-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", store);
        }

        public readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "aldetor-" + Guid.NewGuid().ToString("N"))).FullName;
        public string MachineFile => Path.Combine(Dir, "tablet.machine");
        public string RegistrySku = "REG-SKU";
        public string MissingRuntime;
        readonly Dictionary<string, string> machine = new Dictionary<string, string>();

        /// <summary>Model presets: EC major, SMI trigger, window start and BIOSVersion prefix.</summary>
        public Tablet(string model = "PM521", string switches = "101101110101101011011001101011", string password = "abc123")
        {
            string[] preset = new Dictionary<string, string[]>
            {
                { "PM521", new[] { "20", "85", "40", "IUC" } },
                { "PM311B", new[] { "27", "86", "40", "IUI" } },
                { "PX501C", new[] { "2D", "88", "18", "IZB" } },
                { "LUNA3", new[] { "36", "8D", "40", "JCA" } },
            }[model];
            this["ec"] = preset[0] + " 01 00 05";
            this["trigger"] = preset[1];
            this["window"] = preset[2];
            this["bios"] = preset[3] + "0103A";
            this["me"] = "03 01 32 34 12";
            this["product"] = "TAB-" + model;
            this["serial"] = "SN" + model;
            this["uuid"] = "12 34 00 56 FF 78 9A BC DE F0 01 02 03 04 05 06";
            this["sku"] = "CMOS-SKU";
            this["switches"] = switches;
            this["password"] = password;
        }

        /// <summary>A value of the machine file as the stand-in last wrote it.</summary>
        public string this[string key]
        {
            get
            {
                string line = File.ReadAllLines(MachineFile).First(l => l.StartsWith(key + "="));
                return line.Substring(key.Length + 1);
            }
            set
            {
                machine[key] = value;
                File.WriteAllLines(MachineFile, machine.Select(kv => kv.Key + "=" + kv.Value));
            }
        }

        /// <summary>
        /// Points this process's device and registry at the tablet and works in its folder. CMOS
        /// bank 2 starts zeroed, as in a new process, so no test reads what another left there.
        /// </summary>
        public Tablet Attach()
        {
            for (uint index = 0; index < 256; index++) PELSAZO.IOControl.suio_WriteCMOSBank2(index, 0);
            Environment.SetEnvironmentVariable("HMAPI_MACHINE_FILE", MachineFile);
            Environment.CurrentDirectory = Dir;
            Registry.SetValue(BiosKey, "BIOSVersion", this["bios"]);
            using (RegistryKey bios = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\BIOS", true))
            {
                if (RegistrySku == null) bios.DeleteValue("SystemSKU", false);
                else bios.SetValue("SystemSKU", RegistrySku);
            }
            foreach (string arch in new[] { "x64", "x86" })
            {
                using (RegistryKey runtime = Registry.LocalMachine.CreateSubKey(RuntimeKey + arch))
                {
                    if (arch == MissingRuntime) runtime.DeleteValue("Installed", false);
                    else runtime.SetValue("Installed", 1, RegistryValueKind.DWord);
                }
            }
            return this;
        }

        /// <summary>A byte of CMOS bank 2 as the device holds it now.</summary>
        public static byte Cmos(uint index)
        {
            byte value = 0;
            PELSAZO.IOControl.suio_ReadCMOSBank2(index, ref value);
            return value;
        }

        /// <summary>Starts AldeTor_RW under Mono on the tablet; returns its exit code and output.</summary>
        public (int code, string output) RunRW(params string[] args)
        {
            string store = Path.Combine(Dir, "registry", "LocalMachine");
            WriteValues(Path.Combine(store, "hardware", "description", "system", "bios"),
                "<value name=\"BIOSVersion\" type=\"string\">" + this["bios"] + "</value>");
            foreach (string arch in new[] { "x64", "x86" })
            {
                WriteValues(Path.Combine(store, "software", "microsoft", "visualstudio", "14.0", "vc", "runtimes", arch),
                    "<value name=\"Installed\" type=\"int\">1</value>");
            }
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "AldeTor_RW.exe") + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                WorkingDirectory = Dir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Dir, "registry");
            start.EnvironmentVariables["HMAPI_MACHINE_FILE"] = MachineFile;
            start.EnvironmentVariables["MONO_TRACE_LISTENER"] = "Console.Out";
            using (Process rw = Process.Start(start))
            {
                string output = rw.StandardOutput.ReadToEnd();
                rw.WaitForExit();
                return (rw.ExitCode, output);
            }
        }

        static void WriteValues(string dir, string values)
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "values.xml"), "<values>" + values + "</values>");
        }
    }
}
