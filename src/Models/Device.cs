/*
 * Holds the connection fields of one printer. Only the fields that belong to its DeviceType are
 * filled, and ToString chooses which of them to show.
 */
namespace PirnterUtility.Models
{
    /// <summary>
    /// 一台印表機的連線資料, DeviceType 為 usb、rs232、ethernet 或 wifi
    /// </summary>
    public class Device
    {
        public string DeviceType { get; set; }
        public string USBSN { get; set; }
        public string USBPortDescritption { get; set; }
        public string USBDeviceInstance { get; set; }
        public string USBVIDPID { get; set; }
        public bool USBisLinked { get; set; }
        public string USBPortName { get; set; }
        public string RS232PortName { get; set; }
        public string WIFIIP { get; set; }
        public int WIFIPort { get; set; }
        public string EthernetIP { get; set; }
        /// <summary>
        /// Kept as a string, while WIFIPort is an int; ScanDeviceDialog stores the parsed Ethernet
        /// port back with ToString.
        /// </summary>
        public string EthernetPort { get; set; }
        public string EthernetMac { get; set; }

        //下拉選單顯示的名稱: 連接埠名稱或 IP 位址
        public override string ToString()
        {
            // The match is exact and case-sensitive. Any other value, null included, falls to
            // WIFIIP.
            switch (DeviceType)
            {
                case "usb":
                    // Example: port COM3 with the description "USB Serial" shows "COM3 (USB
                    // Serial)"; with a null description it shows just "COM3".
                    return USBPortDescritption == null ? USBPortName : USBPortName + " (" + USBPortDescritption + ")";
                case "rs232":
                    return RS232PortName;
                case "ethernet":
                    return EthernetIP;
                default:
                    return WIFIIP;
            }
        }
    }
}
