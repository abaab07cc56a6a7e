/*
 * Lets the user pick a scanned IP address and type a port, then builds a new Device of the type
 * passed in. It leaves that Device in the application-wide property bag, for the caller to read
 * after the dialog closes. Invalid port text keeps the dialog open and stores nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PirnterUtility.Models;

namespace PirnterUtility
{
    /// <summary>
    /// 從內網找到的位址選擇印表機並設定連接埠, 存入 Application.Current.Properties["Device"]
    /// </summary>
    public partial class ScanDeviceDialog : Window
    {
        private List<Device> foundList;
        private string deviceType;

        public ScanDeviceDialog(List<Device> foundList, string deviceType)
        {
            InitializeComponent();
            this.foundList = foundList;
            this.deviceType = deviceType;
            // The list shows only the EthernetIP of each found device, in wifi mode too.
            IPSelect.ItemsSource = foundList.Select(device => device.EthernetIP);
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            int port;
            if (!Int32.TryParse(PortTxt.Text, out port))
            {
                MessageBox.Show(this.FindResource("PortNotNumber") as String);
                return;
            }
            if (deviceType == "ethernet")
            {
                // If the typed IP is not in the list, found is null and the MAC stays null.
                Device found = foundList.Find(device => device.EthernetIP == IPSelect.Text);
                // The Ethernet port is stored as text and the Wi-Fi port as an int, matching the
                // Device field types.
                Application.Current.Properties["Device"] = new Device { DeviceType = "ethernet", EthernetIP = IPSelect.Text, EthernetPort = port.ToString(), EthernetMac = found?.EthernetMac };
            }
            else
                Application.Current.Properties["Device"] = new Device { DeviceType = "wifi", WIFIIP = IPSelect.Text, WIFIPort = port };
            Close();
        }
    }
}
