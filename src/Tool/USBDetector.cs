/*
 * Asks Windows to send WM_DEVICECHANGE to a given window when a device of the USB device interface
 * class arrives or is removed. The filter struct is copied to unmanaged memory because
 * RegisterDeviceNotification takes a pointer to it.
 */
using System;
using System.Runtime.InteropServices;

namespace PirnterUtility.Tool
{
    /// <summary>
    /// 註冊視窗接收 USB 裝置插入與移除的通知 (WM_DEVICECHANGE)
    /// </summary>
    public static class USBDetector
    {
        /// <summary>
        /// Public so that a window message hook can compare incoming message ids with it.
        /// </summary>
        public const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;
        private static readonly Guid GUID_DEVINTERFACE_USB_DEVICE = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");

        /// <summary>
        /// Sequential layout keeps the fields in the order of the native broadcast header. Name as
        /// a short holds the first character of the native name field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int Size;
            public int DeviceType;
            public int Reserved;
            public Guid ClassGuid;
            public short Name;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr notificationFilter, int flags);

        public static void RegisterUsbDeviceNotification(IntPtr windowHandle)
        {
            DEV_BROADCAST_DEVICEINTERFACE filter = new DEV_BROADCAST_DEVICEINTERFACE { DeviceType = DBT_DEVTYP_DEVICEINTERFACE, ClassGuid = GUID_DEVINTERFACE_USB_DEVICE };
            // Size can only be measured on the finished struct, so it is set after construction
            // and before the struct is copied to unmanaged memory.
            filter.Size = Marshal.SizeOf(filter);
            IntPtr buffer = Marshal.AllocHGlobal(filter.Size);
            Marshal.StructureToPtr(filter, buffer, false);
            // DEVICE_NOTIFY_WINDOW_HANDLE tells Windows that the recipient is a window handle, so
            // notices arrive as window messages.
            RegisterDeviceNotification(windowHandle, buffer, DEVICE_NOTIFY_WINDOW_HANDLE);
            Marshal.FreeHGlobal(buffer);
        }
    }
}
