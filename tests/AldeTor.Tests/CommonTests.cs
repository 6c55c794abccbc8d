/*
 * Checks the INI API AldeTor.common against a Tablet fixture, with Init pointed at an AldeTor.ini
 * in the tablet folder. Identity values come back through ref parameters in common's own formats:
 * the UUID as unbroken hex and the SKU from the registry first. The layout theory sets each switch
 * of a model on its own and checks both the machine file and the value read back, one field at a
 * time.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace AldeTor.Tests
{
    /// <summary>AldeTor.common, the INI API, in this process on a tablet of the device stand-in.</summary>
    public class CommonTests
    {
        /// <summary>
        /// All tests open common through this INI path in the tablet folder.
        /// </summary>
        static uint Init(Tablet tablet) => common.AldeTor_Init(System.IO.Path.Combine(tablet.Dir, "AldeTor.ini"));

        [Theory]
        [InlineData("x64", 0x80050001u)]
        [InlineData("x86", 0x80050002u)]
        public void Init_MissingRuntime_ReturnsTheCodeTheOtherApisUse(string arch, uint expected)
        {
            // These are the same codes that common2 returns for a missing runtime.
            Assert.Equal(expected, Init(new Tablet { MissingRuntime = arch }.Attach()));
        }

        [Fact]
        public void IdentityReads_ComeFromTheFirmware()
        {
            Assert.Equal(0u, Init(new Tablet().Attach()));
            byte major = 0, minor = 0, subMajor = 0, subMinor = 0;
            string bios = null, me = null, name = null, serial = null, uuid = null, sku = null;

            common.AldeTor_GetECVersion(ref major, ref minor);
            common.AldeTor_GetECSubVersion(ref subMajor, ref subMinor);
            common.AldeTor_GetBIOSVersion(ref bios);
            common.AldeTor_GetMEVersion(ref me);
            common.AldeTor_GetDMIProductName(ref name);
            common.AldeTor_GetDMISerialNumber(ref serial);
            common.AldeTor_GetDMIUUID(ref uuid);
            common.AldeTor_GetDMISKUNumber(ref sku);

            Assert.Equal(new byte[] { 0x20, 0x01, 0x00, 0x05 }, new[] { major, minor, subMajor, subMinor });
            Assert.Equal("IUC0103A", bios);
            Assert.Equal("3.1.50.4660", me);
            Assert.Equal("TAB-PM521", name);
            Assert.Equal("SNPM521", serial);
            // Unlike Command's dotted decimals, the UUID here is the sixteen bytes in uppercase
            // hex with no separators.
            Assert.Equal("12340056FF789ABCDEF0010203040506", uuid);
            // With RegistrySku at its default, the SKU comes from the registry rather than from
            // CMOS.
            Assert.Equal("REG-SKU", sku);
        }

        [Fact]
        public void Password_LeavesNoTextInCmosAndOneTooLongForTheWindowIsRefused()
        {
            var tablet = new Tablet().Attach();
            Assert.Equal(0u, Init(tablet));
            bool result = false;

            common.AldeTor_VerifyBIOSPassword("abc123", ref result);
            Assert.True(result);
            // Attach zeroes bank 2, so this 0xFF was written during verification and no password
            // text is left there.
            Assert.Equal(0xFF, Tablet.Cmos(0x40));

            // Fifteen characters are refused: result turns false and the stored password stays
            // abc123.
            common.AldeTor_SetBIOSPassword(new string('x', 15), ref result);
            Assert.False(result);
            Assert.Equal("abc123", tablet["password"]);
        }

        [Theory]
        [InlineData(null, "CMOS-SKU", "CMOS-SKU")]
        [InlineData(null, "", "None")]
        public void Sku_WithoutRegistryValue_FallsBackToCmosThenNone(string registrySku, string cmosSku, string expected)
        {
            // A null RegistrySku makes Attach delete SystemSKU, so common falls back to the CMOS
            // SKU and, when that is empty, to "None".
            var tablet = new Tablet { RegistrySku = registrySku };
            tablet["sku"] = cmosSku;
            Assert.Equal(0u, Init(tablet.Attach()));
            string sku = null;

            common.AldeTor_GetDMISKUNumber(ref sku);

            Assert.Equal(expected, sku);
        }

        /// <summary>
        /// Each switch a layout maps, set alone, must land at its own slot and read back alone.
        /// The slots are window offsets, in the order "FIELD=slot".
        /// </summary>
        [Theory]
        [InlineData("PM521", "CSMSUPPORT=0 QUICKBOOT=1 LEGACYBOOT=2 NETWORKSTACK=3 FRONTCAMERA=4 REARCAMERA=5 WIFI=6 BLUETOOTH=7 WWAN=8 LAN=9 GPS=10 TOUCH=11 SENSORHUB=12 USBPORT1=13 USBPORT2=14 FINGERPRINTER=17 MSR=18 BARCODE=19 AUDIOCONTROLLER=21")]
        [InlineData("PM311B", "CSMSUPPORT=0 QUICKBOOT=1 LEGACYBOOT=2 NETWORKSTACK=3 FRONTCAMERA=4 REARCAMERA=5 WIFI=6 BLUETOOTH=7 WWAN=8 LAN=9 GPS=10 TOUCH=11 SENSORHUB=12 USBPORT1=13 USBPORT2=14 MSR=15 BARCODE=16 FINGERPRINTER=17 AUDIOCONTROLLER=18")]
        [InlineData("PX501C", "CSMSUPPORT=0 QUICKBOOT=1 LEGACYBOOT=4 NETWORKSTACK=6 AUDIOCONTROLLER=8 LAN=9 FRONTCAMERA=10 REARCAMERA=11 SENSORHUB=12 USBPORT1=13 USBPORT2=14 BARCODE=15 WIFI=18 BLUETOOTH=19 WWAN=20 GPS=21")]
        [InlineData("LUNA3", "CSMSUPPORT=0 AUDIOCONTROLLER=1 QUICKBOOT=2 FRONTCAMERA=3 REARCAMERA=4 TOUCH=5 SENSORHUB=6 WIFI=7 WWAN=8 LEGACYBOOT=9")]
        public void Settings_EachSwitchLandsAtItsLayoutSlot(string model, string layout)
        {
            // All 30 switches start at 0, so a single set bit can be checked against the whole
            // string.
            var tablet = new Tablet(model, switches: new string('0', 30));
            Assert.Equal(0u, Init(tablet.Attach()));
            // Parses the "FIELD=slot" pairs, e.g. "BLUETOOTH=7", into a map from field name to
            // slot.
            var slots = layout.Split(' ').Select(s => s.Split('=')).ToDictionary(s => s[0], s => int.Parse(s[1]));

            foreach (KeyValuePair<string, int> slot in slots)
            {
                // A fresh Setting has every field false, so only the one named field is set.
                var set = new common.Setting();
                // The field is set by reflection, so each layout name must match a field of
                // common.Setting exactly.
                typeof(common.Setting).GetField(slot.Key).SetValue(set, true);
                common.AldeTor_SetBIOSSetting(set);
                var read = new common.Setting();
                common.AldeTor_GetBIOSSetting(ref read);

                // For slot 7 the expected string is seven zeros, then a 1, then 22 zeros.
                Assert.Equal(new string('0', slot.Value) + "1" + new string('0', 29 - slot.Value), tablet["switches"]);
                // The read-back must show exactly this field true among the layout's fields;
                // fields missing from the layout are not checked.
                Assert.Equal(new[] { slot.Key }, slots.Keys.Where(f => (bool)typeof(common.Setting).GetField(f).GetValue(read)));
            }
        }
    }
}
