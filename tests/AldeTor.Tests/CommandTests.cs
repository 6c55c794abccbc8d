/*
 * Checks AldeTor2.Command against a Tablet fixture whose machine file supplies the firmware
 * values. Each test attaches a fresh tablet before calling the static Init with an AldeTor.xml
 * path in the tablet folder. The tests then read Info, the switch list, the password calls and the
 * XML text. The expected strings are the Tablet presets as Command formats them; for example, the
 * UUID bytes 12 34 00 56 become the dotted decimals 18.52.0.86.
 */
using System.IO;
using System.Linq;
using AldeTor2;
using Xunit;

namespace AldeTor.Tests
{
    /// <summary>AldeTor2.Command, the XML API, in this process on a tablet of the device stand-in.</summary>
    public class CommandTests
    {
        /// <summary>
        /// Every test passes this path in the tablet folder, so Init writes and reads the XML
        /// there.
        /// </summary>
        static uint Init(Tablet tablet) => Command.Init(Path.Combine(tablet.Dir, "AldeTor.xml"));

        /// <summary>
        /// Renders the switch list as one digit per item in list order, for comparison with the
        /// machine file's switches.
        /// </summary>
        static string Switches() => string.Concat(Command.ReadBIOS_Setups().Select(s => s.Status ? "1" : "0"));

        [Fact]
        public void Init_FillsInfoFromTheFirmware()
        {
            Assert.Equal(0u, Init(new Tablet().Attach()));

            Assert.Equal("IUC0103A", Info.BIOS_Version);
            Assert.Equal("20.01.00.05", Info.EC_Version);
            Assert.Equal("3.1.50.4660", Info.ME_Version);
            Assert.Equal("TAB-PM521", Info.Product_Name);
            Assert.Equal("SNPM521", Info.Serial_Number);
            Assert.Equal("18.52.0.86.255.120.154.188.222.240.1.2.3.4.5.6", Info.UUID);
            // Command reads the SKU as "CMOS-SKU" from the machine file, even though Attach also
            // puts "REG-SKU" into the registry.
            Assert.Equal("CMOS-SKU", Info.SKU_Number);
        }

        [Fact]
        public void Init_VersionBytesOf0xFFNeitherThrowNorGoMissing()
        {
            var tablet = new Tablet().Attach();
            // EC bytes that are all 0xFF make EC_Version null, while Init still returns 0.
            tablet["ec"] = "FF FF FF FF";
            // The ME build comes from two bytes, low byte first: FF 12 gives 0x12FF = 4863, just
            // as the preset's 34 12 gives 4660.
            tablet["me"] = "03 01 32 FF 12";

            Assert.Equal(0u, Init(tablet));

            Assert.Null(Info.EC_Version);
            Assert.Equal("3.1.50.4863", Info.ME_Version);
        }

        [Fact]
        public void FailedSmiCalls_AreNotReportedAsSuccess()
        {
            var tablet = new Tablet().Attach();
            // PM521's preset trigger is 85, so 86 makes the later firmware calls fail while Init
            // still succeeds and writes the XML.
            tablet["trigger"] = "86";

            Assert.Equal(0u, Init(tablet));

            // Address 71 is 0x47, which is the PM521 window start 0x40 plus BlueTooth's slot 7.
            Assert.Contains("ItemName=\"BlueTooth\" Address=\"71\"", File.ReadAllText(Path.Combine(tablet.Dir, "AldeTor.xml")));
            Assert.Null(Command.ReadBIOS_Setups());
            Assert.False(Command.VerifyPassword("wrong"));
            Assert.False(Command.ChangePassword("new1"));
        }

        [Theory]
        [InlineData("IUC0103A", "x64", "CAN_NOT_FIND_X64_VCRUNTIME_140DLL")]
        [InlineData("IUC0103A", "x86", "CAN_NOT_FIND_X86_VCRUNTIME_140DLL")]
        [InlineData("ABC0103A", null, "AUTO_DETECT_PLATFORM_FAIL")]
        public void Init_FailuresAreTheNamedDriverErrors(string bios, string missingRuntime, string expected)
        {
            // MissingRuntime removes that architecture's Installed value in Attach; "ABC" is a
            // BIOS prefix with no preset, so platform detection fails.
            var tablet = new Tablet { MissingRuntime = missingRuntime };
            tablet["bios"] = bios;

            Assert.Equal(expected, ((Command.DeviceDriverError)Init(tablet.Attach())).ToString());
        }

        [Fact]
        public void Init_WritesTheXmlWithTheCurrentSwitchesOnceAndKeepsIt()
        {
            // With LUNA3's ten switches, ISH Controller at 66 reads slot 2, which is 1, and Back
            // Cam at 68 reads slot 4, which is 0.
            var tablet = new Tablet("LUNA3", switches: "1011001110").Attach();
            string xml = Path.Combine(tablet.Dir, "AldeTor.xml");

            Assert.Equal(0u, Init(tablet));
            string written = File.ReadAllText(xml);
            Assert.Contains("ItemName=\"ISH Controller\" Address=\"66\" Status=\"true\"", written);
            Assert.Contains("ItemName=\"Back Cam\" Address=\"68\" Status=\"false\"", written);

            // Zeroing the switches and calling Init again must leave the file exactly as it was
            // first written.
            tablet["switches"] = "0000000000";
            Assert.Equal(0u, Init(tablet));
            Assert.Equal(written, File.ReadAllText(xml));
        }

        [Fact]
        public void Password_CheckVerifyAndChange()
        {
            var tablet = new Tablet().Attach();
            Assert.Equal(0u, Init(tablet));

            Assert.True(Command.CheckPasswordSet());
            Assert.False(Command.VerifyPassword("wrong"));
            Assert.True(Command.VerifyPassword("abc123"));
            // Attach zeroes CMOS bank 2, so the 0xFF at 0x40 after verification was written by the
            // call, and no password text is left there.
            Assert.Equal(0xFF, Tablet.Cmos(0x40));
            Assert.True(Command.ChangePassword("new1"));
            Assert.Equal("new1", tablet["password"]);

            // An empty password in the machine file reads as no password set after a new Init.
            tablet["password"] = "";
            Assert.Equal(0u, Init(tablet));
            Assert.False(Command.CheckPasswordSet());
        }

        [Fact]
        public void Setups_ReadWrittenAndSaved()
        {
            var tablet = new Tablet().Attach();
            Assert.Equal(0u, Init(tablet));
            Command.AldeTorXmlDetail detail = Command.GetAldeTorXmlDetail();
            // The machine's switches less the two "Not Support" slots (22 and 23) the list skips.
            Assert.Equal("1011011101011010110110101011", Switches());

            // Editing this list is enough, because WriteBios_Setup and SaveXML both work from the
            // detail.
            detail._BIOS_Setups.Find(s => s.ItemName == "BlueTooth").Status = false;
            Assert.NotNull(Command.WriteBios_Setup());
            Assert.True(Command.SaveXML());

            // Only slot 7 changes, from 1 to 0, in the 30-switch string; the skipped slots 22 and
            // 23 keep their values.
            Assert.Equal("101101100101101011011001101011", tablet["switches"]);
            Assert.Contains("ItemName=\"BlueTooth\" Address=\"71\" Status=\"false\"", File.ReadAllText(Path.Combine(tablet.Dir, "AldeTor.xml")));
        }
    }
}
