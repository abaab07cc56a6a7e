/*
 * Keeps every found printer in a private list and copies the printers of one connection type into
 * the observable Device collection. Device changes only when getDeviceObserve runs, so after
 * addDevice or removePort that method must be called again to refresh it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PirnterUtility.Models
{
    /// <summary>
    /// 保存找到的印表機, Device 為下拉選單顯示的目前連線類型的印表機
    /// </summary>
    public class DeviceViewModel
    {
        private readonly List<Device> devices = new List<Device>();

        public ObservableCollection<Device> Device { get; } = new ObservableCollection<Device>();

        //同類型且同連接埠或位址的印表機只保存一次, 以新的資料取代舊的
        public void addDevice(Device device)
        {
            // Removing before adding keeps at most one entry per key. The newer object goes to the
            // end of the list.
            devices.RemoveAll(held => isSameDevice(held, device));
            devices.Add(device);
        }

        public void getDeviceObserve(string type)
        {
            // Clearing and refilling replaces the whole collection. An unknown type leaves it
            // empty.
            Device.Clear();
            foreach (Device device in devices.FindAll(held => held.DeviceType == type))
                Device.Add(device);
        }

        public void removePort(List<Device> removeList)
        {
            // Entries are matched by field values, not by reference, so a newly built Device with
            // the same port removes the held one.
            devices.RemoveAll(held => removeList.Exists(device => isSameDevice(held, device)));
        }

        private static bool isSameDevice(Device a, Device b)
        {
            // The key leaves out serial number, MAC and descriptions. Two USB entries with the
            // same port name count as one.
            return a.DeviceType == b.DeviceType && a.USBPortName == b.USBPortName && a.RS232PortName == b.RS232PortName
                && a.EthernetIP == b.EthernetIP && a.EthernetPort == b.EthernetPort && a.WIFIIP == b.WIFIIP && a.WIFIPort == b.WIFIPort;
        }
    }
}
