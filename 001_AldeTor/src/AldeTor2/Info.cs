/*
 * Holds seven static strings for version, product, serial, UUID and SKU values; nothing in this
 * class sets them.
 */
namespace AldeTor2
{
    public class Info
    {
        public static string BIOS_Version;
        public static string EC_Version;
        public static string ME_Version;
        public static string Product_Name;
        public static string Serial_Number;
        public static string UUID;
        public static string SKU_Number;
    }
   
}
