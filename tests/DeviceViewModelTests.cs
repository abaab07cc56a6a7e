/*
 * Checks that DeviceViewModel filters by type, keeps one entry per port, and removes entries by
 * field match.
 */
using System.Collections.Generic;
using System.Linq;
using PirnterUtility.Models;
using Xunit;

namespace PirnterUtility.Tests
{
    public class DeviceViewModelTests
    {
        [Fact]
        public void ListsTheChosenTypeHoldsEachDeviceOnceAndDropsRemovedPorts()
        {
            DeviceViewModel viewmodel = new DeviceViewModel();
            Device com1 = new Device { DeviceType = "rs232", RS232PortName = "COM1" };
            viewmodel.addDevice(com1);
            // A second COM1 replaces the first, so COM1 is listed only once.
            viewmodel.addDevice(new Device { DeviceType = "rs232", RS232PortName = "COM1" });
            viewmodel.addDevice(new Device { DeviceType = "rs232", RS232PortName = "COM2" });
            viewmodel.addDevice(new Device { DeviceType = "ethernet", EthernetIP = "127.0.0.1", EthernetPort = "9100" });

            viewmodel.getDeviceObserve("rs232");
            // Sorting makes the check independent of list order, which changes when an entry is
            // replaced.
            Assert.Equal(new[] { "COM1", "COM2" }, viewmodel.Device.Select(device => device.ToString()).OrderBy(name => name));

            // The com1 object was already replaced; it still removes the held entry because
            // matching compares fields, not references.
            viewmodel.removePort(new List<Device> { com1 });
            viewmodel.getDeviceObserve("rs232");
            Assert.Equal("COM2", Assert.Single(viewmodel.Device).ToString());

            viewmodel.getDeviceObserve("ethernet");
            // An Ethernet entry shows only its IP; the port is not part of the name.
            Assert.Equal("127.0.0.1", Assert.Single(viewmodel.Device).ToString());
        }
    }
}
