/*
 * Runs AldeTor_RW as a separate Mono process on a fresh Tablet and checks its exit code, its
 * output and the tablet's files afterwards. Exit codes arrive as a byte, so -1 shows as 255 and -2
 * as 254. The read operation writes the firmware switches into the named INI, and the write
 * operation carries an edited INI back. Several tests therefore chain a read, an edit and a write.
 */
using System.IO;
using Xunit;

namespace AldeTor.Tests
{
    /// <summary>AldeTor_RW started as a user starts it, on a tablet of the device stand-in.</summary>
    public class RwTests
    {
        [Theory]
        [InlineData(new string[0], "Usage:")]
        [InlineData(new[] { "-o" }, "Missing required value for option '-o'")]
        [InlineData(new[] { "-o", "read", "-s", "" }, "value of parameters are wrong")]
        public void RefusedArguments_ExitMinusOne(string[] args, string message)
        {
            // RunRW writes the registry files for the child process and waits for it to exit
            // before returning.
            var (code, output) = new Tablet().RunRW(args);

            Assert.Equal(255, code);
            Assert.Contains(message, output);
        }

        [Fact]
        public void ReadThenWrite_CarriesAnIniEditIntoTheFirmware()
        {
            var tablet = new Tablet();

            // A read writes the INI, including TRIGGER=85 and each switch as True or False.
            Assert.Equal(0, tablet.RunRW("-o", "read", "-s", "true", "-i", "AldeTor.ini").code);
            string ini = File.ReadAllText(Path.Combine(tablet.Dir, "AldeTor.ini"));
            Assert.Contains("TRIGGER=85", ini);
            Assert.Contains("GPS=False", ini);
            Assert.Contains("BLUETOOTH=True", ini);
            Assert.Contains("MSR=False", ini);
            Assert.Contains("BARCODE=True", ini);

            File.WriteAllText(Path.Combine(tablet.Dir, "AldeTor.ini"), ini.Replace("GPS=False", "GPS=True"));
            // GPS is PM521's slot 10, so only that digit changes, from 0 to 1.
            Assert.Equal(0, tablet.RunRW("-o", "write", "-s", "true", "-i", "AldeTor.ini").code);

            Assert.Equal("101101110111101011011001101011", tablet["switches"]);
        }

        [Fact]
        public void Bluetooth_ChangesThatSwitchAlone()
        {
            var tablet = new Tablet();

            // Turning Bluetooth off changes slot 7 alone, the same result the API tests get.
            Assert.Equal(0, tablet.RunRW("-o", "bluetooth", "-s", "false", "-i", "AldeTor.ini").code);

            Assert.Equal("101101100101101011011001101011", tablet["switches"]);
        }

        [Fact]
        public void FailedInitReadOrWrite_EndsWithANonZeroCode()
        {
            var tablet = new Tablet();
            // An INI path in a folder that does not exist makes init fail with 255.
            Assert.Equal(255, tablet.RunRW("-o", "me", "-i", "missing/AldeTor.ini").code);

            Assert.Equal(0, tablet.RunRW("-o", "read", "-s", "true", "-i", "AldeTor.ini").code);
            string ini = Path.Combine(tablet.Dir, "AldeTor.ini");
            // TRIGGER=86 in the INI makes both the read and the write fail, and the failed read
            // leaves the INI unchanged.
            string wrongTrigger = File.ReadAllText(ini).Replace("TRIGGER=85", "TRIGGER=86");
            File.WriteAllText(ini, wrongTrigger);
            Assert.NotEqual(0, tablet.RunRW("-o", "read", "-s", "true", "-i", "AldeTor.ini").code);
            Assert.Equal(wrongTrigger, File.ReadAllText(ini));
            Assert.NotEqual(0, tablet.RunRW("-o", "write", "-s", "true", "-i", "AldeTor.ini").code);
        }

        [Fact]
        public void Me_PrintsTheVersionWithTheBuildFromTwoBytes()
        {
            var (code, output) = new Tablet().RunRW("-o", "me", "-i", "AldeTor.ini");

            Assert.Equal(0, code);
            // The build 4660 is 0x1234, formed from the last two ME bytes 34 12.
            Assert.Contains("ME Version: 3.1.50.4660", output);
        }

        [Fact]
        public void Pwset_ExitCodeTellsWhichStepStopped()
        {
            // With no password set, pwset stops at its first step with 255.
            Assert.Equal(255, new Tablet(password: "").RunRW("-o", "pwset", "--po", "x", "--pn", "y", "-i", "AldeTor.ini").code);

            var tablet = new Tablet();
            // A wrong old password stops pwset with 254 and leaves the password unchanged.
            Assert.Equal(254, tablet.RunRW("-o", "pwset", "--po", "wrong", "--pn", "new1", "-i", "AldeTor.ini").code);
            Assert.Equal("abc123", tablet["password"]);

            Assert.Equal(0, tablet.RunRW("-o", "pwset", "--po", "abc123", "--pn", "new1", "-i", "AldeTor.ini").code);
            Assert.Equal("new1", tablet["password"]);
            // After the change abc123 is no longer the password, so the same step fails again with
            // 254.
            Assert.Equal(254, tablet.RunRW("-o", "pwset", "--po", "abc123", "--pn", "new2", "-i", "AldeTor.ini").code);
        }
    }
}
