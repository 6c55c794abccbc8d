/*
 * Checks the item API AldeTor.common2 against a Tablet fixture. Here Init takes no path and writes
 * a model XML such as PM521.xml into the working folder that Attach sets. Values are read by item
 * name with RequireItemValue and written through the SMI_Items that SetItemValue returns. Failures
 * come back either as codes from Init or as text such as "FAIL, SDK NEED TO INIT".
 */
using System.IO;
using System.Linq;
using Xunit;

namespace AldeTor.Tests
{
    /// <summary>AldeTor.common2, the XML item API, in this process on a tablet of the device stand-in.</summary>
    public class Common2Tests
    {
        [Fact]
        public void Init_WritesTheModelXmlAndReadsItemsOfEachType()
        {
            var tablet = new Tablet().Attach();

            Assert.Equal(0u, common2.AldeTor_Init());

            Assert.True(File.Exists(Path.Combine(tablet.Dir, "PM521.xml")));
            // PM521's XML lists 12 items and 30 setups; 30 is also the length of the machine
            // file's switch string.
            Assert.Equal(12, common2.GetAvailableBIOSItems().Count);
            Assert.Equal(30, common2.GetAvailableBIOSSetups().Count);
            Assert.Equal("IUC0103A", common2.RequireItemValue("BIOS Version"));
            Assert.Equal("3.1.50.4660", common2.RequireItemValue("ME Firmware Version"));
            // The setup variables come back as comma-separated True/False text; the first three
            // match the preset's leading 1, 0, 1.
            Assert.Equal("True,False,True", string.Join(",", common2.RequireItemValue("Get BIOS setup variables").Split(',').Take(3)));
            Assert.Equal("True", common2.RequireItemValue("Password Check"));
            Assert.Equal("20.01.00.05", common2.RequireItemValue("EC Firmware Version").DECCastToHEX());
        }

        [Fact]
        public void Init_KeepsAnEditedModelXml()
        {
            var tablet = new Tablet().Attach();
            Assert.Equal(0u, common2.AldeTor_Init());
            string xml = Path.Combine(tablet.Dir, "PM521.xml");
            // Renaming an item in the written XML and then calling Init again shows that Init
            // reads an existing file instead of rewriting it.
            File.WriteAllText(xml, File.ReadAllText(xml).Replace("ItemName=\"BIOS Version\"", "ItemName=\"Firmware\""));

            Assert.Equal(0u, common2.AldeTor_Init());

            Assert.Equal("IUC0103A", common2.RequireItemValue("Firmware"));
        }

        [Fact]
        public void Init_PX501CXmlIsReadBackAndServesItsItems()
        {
            var tablet = new Tablet("PX501C").Attach();
            // The EC bytes 2D 02 01 07 read back in decimal as 45.2.1.7.
            tablet["ec"] = "2D 02 01 07";
            Assert.Equal(0u, common2.AldeTor_Init());

            // This second Init reads the PX501C.xml that the first one wrote.
            Assert.Equal(0u, common2.AldeTor_Init());

            Assert.True(File.Exists(Path.Combine(tablet.Dir, "PX501C.xml")));
            Assert.Equal("IZB0103A", common2.RequireItemValue("BIOS Version"));
            Assert.Equal("45.2.1.7", common2.RequireItemValue("EC Firmware Version"));
        }

        [Fact]
        public void Init_FailsOnAModelXmlThatCannotBeRead()
        {
            var tablet = new Tablet().Attach();
            // A lone opening tag makes the existing XML unreadable; Init reports this as
            // 0x80050003, the same code an unsupported LUNA3 model gets.
            File.WriteAllText(Path.Combine(tablet.Dir, "PM521.xml"), "<AldeTorXmlDetail>");

            Assert.Equal(0x80050003u, common2.AldeTor_Init());
        }

        [Theory]
        [InlineData("PM521", "x64", 0x80050001u)]
        [InlineData("PM521", "x86", 0x80050002u)]
        [InlineData("LUNA3", null, 0x80050003u)]
        public void Init_FailureCodes(string model, string missingRuntime, uint expected)
        {
            new Tablet(model) { MissingRuntime = missingRuntime }.Attach();

            Assert.Equal(expected, common2.AldeTor_Init());
        }

        [Fact]
        public void BeforeInit_CallsAnswerWithFailTexts()
        {
            new Tablet().Attach();
            // Init followed by Uninit leaves the API closed, so each call answers that it must be
            // initialised, and SetItemValue returns null instead of an item.
            common2.AldeTor_Init();
            common2.AldeTor_Uninit();

            Assert.Equal("FAIL, SDK NEED TO INIT", common2.RequireItemValue("BIOS Version"));
            Assert.Equal("FAIL, SDK NEED TO INIT", common2.GetAvailableBIOSSetups().SetBIOSSetupStatus());
            // Index 10 only supplies some item for the call; the closed API answers with the fail
            // text whatever the item.
            Assert.Equal("FAIL, SDK NEED TO INIT", common2.VerifyPassword(common2.GetAvailableBIOSItems()[10], "abc123"));
            Assert.Null("Password Set".SetItemValue());
        }

        [Fact]
        public void SetupStatus_ParsedSavedAndWrittenToTheFirmware()
        {
            var tablet = new Tablet().Attach();
            Assert.Equal(0u, common2.AldeTor_Init());
            var setups = common2.RequireItemValue("Get BIOS setup variables").GetCurrentBIOSSetupStatus();
            setups.Find(x => x.ItemName == "BlueTooth").Status = false;

            // The list is saved to PM521.xml before it is written to the firmware.
            setups.SaveCurrentBIOSSetupStatus();
            Assert.Equal("Set BIOS Setup Variable Success.", setups.SetBIOSSetupStatus());

            // Only BlueTooth's slot 7 changes, from 1 to 0.
            Assert.Equal("101101100101101011011001101011", tablet["switches"]);
            Assert.Contains("ItemName=\"BlueTooth\" Address=\"71\" Status=\"false\"", File.ReadAllText(Path.Combine(tablet.Dir, "PM521.xml")));
        }

        [Fact]
        public void Password_VerifyReportsTheFirmwareAndSetStringChangesIt()
        {
            var tablet = new Tablet().Attach();
            Assert.Equal(0u, common2.AldeTor_Init());
            common2.SMI_Items verify = "Password Verify".SetItemValue();

            // VerifyPassword reports the firmware's return code as text; the success text writes
            // "0X" in uppercase, while the failure text uses "0x".
            Assert.Equal("FAIL, RETURNCODE = 0x00000001", common2.VerifyPassword(verify, "wrong"));
            Assert.Equal("SUCCESS, RETURNCODE = 0X00000000", common2.VerifyPassword(verify, "abc123"));
            Assert.Equal(0xFF, Tablet.Cmos(0x40));

            // SetString returns 0, and the machine file then holds the new password.
            Assert.Equal(0u, "Password Set".SetItemValue().SetString("new1"));
            Assert.Equal("new1", tablet["password"]);
        }
    }
}
