/*
 * Provides the main window of a printer settings tool: it lists printers found over USB, RS-232,
 * Ethernet or Wi-Fi, and reads or writes printer settings over a socket. Choosing a connection
 * type fills deviceList and the view model, and picking a device stores its address in fields.
 * Each button passes a command to SocketConnectAndSendCmd with a channel from getChannel; that
 * method connects, sends the command and passes any reply to a Set...ColumnData method. Those
 * methods fill the text boxes and set the loaded flags that decide which write buttons are
 * enabled. A background thread pings the local subnet and collects hosts for the scan dialog, and
 * a window hook refreshes the USB or serial list when devices change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.IO.Ports;
using System.Net.Sockets;

using Link.Touch.Framework.Printer;
using PirnterUtility.Tool;
using System.IO;
using PirnterUtility.Models;
using System.ComponentModel;
using System.Threading;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.Windows.Interop;
using System.Timers;
using System.Resources;
using System.Net;
using System.Runtime.InteropServices;

namespace PirnterUtility
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Connection targets and UI state shared between handlers. deviceSetAndRead must be set to
        /// "ethernet", "wifi", "bluetooth" or "rs232" before a "DV" read or a "SetDevice" write,
        /// because it chooses which panel a reply fills and which SET command is built. Resourecs
        /// holds the culture name of the loaded language dictionary, and gateway holds the last
        /// IPv4 gateway found.
        /// </summary>
        private string EthernetIP, EthernetPort, WIFIIPAddress, deviceSetAndRead, OSVersion, DeviceType, USBpath, RS232PortName, Resourecs, gateway;
        // timeoutSetting: 寫入 Wi-Fi 後按鈕停用的秒數
        private int WifiProtNo, timerCount, countTimer, timeoutSetting = 30, unitType;
        /// <summary>
        /// Raw bytes of the file chosen in SendFileBtn_Click, sent as-is by the "File" command.
        /// </summary>
        private byte[] binData;
        /// <summary>
        /// Created by startTimer after a Wi-Fi write and disposed by stopTimer once timerCount
        /// reaches timeoutSetting.
        /// </summary>
        private System.Timers.Timer timer;
        /// <summary>
        /// isReadGNData gates WriteGNBtn, and the other three flags gate the write and query
        /// buttons of their panels; each flag is set only after a successful read fills that panel.
        /// </summary>
        private bool isReadGNData, isWIFILoaded, isBTLoaded, isEthernetLoaded;
        private RegistryKey rkLocalMachine = Registry.LocalMachine;
        /// <summary>
        /// Devices found for the current connection type. It is cleared and refilled on every type
        /// change or device-change message, and is kept separate from the view model collection
        /// bound to DeviceSelect.
        /// </summary>
        private List<Device> deviceList = new List<Device>();
        // ping 找到的內網 IP 與 Mac 位址, 存取時鎖定
        private List<Device> pingDeviceList = new List<Device>();
        private Thread ThreadPingIP;
        private DeviceViewModel viewmodel = new DeviceViewModel();

        /// <summary>
        /// The ping thread is started here so its subnet scan runs in the background while the user
        /// works; the scan dialog later reads whatever it has found so far.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // Kept as "major.minor", so Windows XP shows up as "5.1", which the USB code tests
            // for.
            OSVersion = Environment.OSVersion.Version.Major + "." + Environment.OSVersion.Version.Minor;
            DeviceSelect.ItemsSource = viewmodel.Device;
            setDefaultLanguage();
            USBRadio.IsChecked = true;
            startPingThread();
        }

        /// <summary>
        /// The USB hook is registered here and not in the constructor, because it needs the process
        /// main window handle and that handle exists only once the window has been shown.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            registerUSBdetect();
        }

        /// <summary>
        /// Central send routine for every button. channel "E" uses EthernetIP and EthernetPort, "W"
        /// uses WIFIIPAddress and WifiProtNo; for any other channel, such as the empty string from
        /// getChannel, connectStatus stays 0 and the connect-failure message is shown. dataType
        /// picks one of several paths: a SET write built from the form, a raw "Default" command, a
        /// file send, a single-string reply, or a SIZE/READ pair whose reply is routed to a column
        /// parser. All socket work runs on the calling UI thread.
        /// </summary>
        private void SocketConnectAndSendCmd(string channel, string dataType, string sizeCmd, string dataCmd, bool isSetWIFI)
        {
            
            int connectStatus = 0;
            if (channel == "E")
            {
                // Int32.Parse throws if the stored port text is not a number.
                if (EthernetIP != null && EthernetPort != null)
                    connectStatus = SocketConnect.SocketConnectStatus(EthernetIP, Int32.Parse(EthernetPort));
                else
                   MessageBox.Show(this.FindResource("NotSettingEthernet") as String);
            }
            else if (channel == "W")
            {
                if (WIFIIPAddress != null)
                {
                    connectStatus = SocketConnect.SocketConnectStatus(WIFIIPAddress, WifiProtNo);
                    Console.WriteLine("wifi connect:" + connectStatus);
                }
                else
                    MessageBox.Show(this.FindResource("NotSettingEthernet") as String);
            }
            // SocketConnectStatus results as handled here: 1 continues to send, 0 reports a failed
            // connection, and 2 reports a timeout.
            switch (connectStatus)
            {
                case 0:
                    MessageBox.Show(this.FindResource("ConnectEhternetFail") as String);
                    break;
                case 1:
                    byte[] sendbyte;
                    if (dataType == "SetGN")
                    {
                        sendbyte = ConvertGNColumntoArray(channel);
                        // Completion and failure texts are looked up in the current language
                        // dictionary and passed in, so SocketSendCmd can show them itself.
                        SocketConnect.SocketSendCmd("Set", sendbyte, null, this.FindResource("SettingComplete") as String, this.FindResource("SetFail") as String);
                        System.Threading.Thread.Sleep(1000);

                    }
                    else if (dataType == "SetSensor")
                    {
                        sendbyte = ConvertSensorColumntoArray(channel);
                        SocketConnect.SocketSendCmd("Set", sendbyte, null, this.FindResource("SettingComplete") as String, this.FindResource("SetFail") as String);
                        System.Threading.Thread.Sleep(500);
                    }
                    else if (dataType == "SetDevice")
                    {

                        sendbyte = ConvertDeviceColumntoArray(channel);
                        // Device writes use the GN completion text; the return value is read
                        // further down to decide whether the buttons are locked or re-enabled.
                        bool returnSignal = SocketConnect.SocketSendCmd("Set", sendbyte, null, this.FindResource("GNSettingComplete") as String, this.FindResource("SetFail") as String);
                        
                        // A Wi-Fi write pauses 4.5 seconds before the result is checked; other
                        // device writes pause 1 second.
                        if (isSetWIFI)
                        {
                            System.Threading.Thread.Sleep(4500);
                            

                        }
                        else
                            System.Threading.Thread.Sleep(1000);
                   
                        // Runs once when the send has not reported success: a sent Wi-Fi write
                        // starts the countdown, any other sent write enables the buttons again.
                        if (!returnSignal)
                        {

                            // Uses the non-short-circuit &, so both operands are evaluated; the
                            // result is the same as with &&. On a successful Wi-Fi write the
                            // buttons stay disabled until the timer re-enables them after
                            // timeoutSetting seconds, and the modal dialog is shown meanwhile.
                            if (SocketConnect.isSettingOK & isSetWIFI)
                            {
                                startTimer();
                                EnableOrDisableBtn(false);
                                AlernDialog myDialog = new AlernDialog();
                                widowInitial(myDialog);
                            }
                            else if (SocketConnect.isSettingOK && !isSetWIFI)
                                EnableOrDisableBtn(true);
                        }
                    }
                    else if (dataType == "Default")
                    {
                        // For "Default", sizeCmd carries the whole command text, such as "DEFAULT
                        // ETH\r\n", and no reply is parsed.
                        sendbyte = System.Text.Encoding.Default.GetBytes(sizeCmd);
                        SocketConnect.SocketSendCmd("Default", sendbyte, null, null, null);
                    }
                    else if (dataType == "File")
                    {
                        // The file is sent byte-for-byte with no framing; binData must already be
                        // loaded by SendFileBtn_Click.
                        SocketConnect.SocketSendCmd("Default", binData, null, null, null);
                    }
                    else if (dataType == "ReceiveString")
                    {
                        sendbyte = System.Text.Encoding.Default.GetBytes(sizeCmd);
                        SocketConnect.SocketSendCmd("ReceiveString", sendbyte, null, null, null);
                        // Busy-waits on the UI thread until mRecevieData is filled, then shows it
                        // once. The loop also ends if isReceiveData becomes true with no data, in
                        // which case nothing is shown.
                        while (!SocketConnect.isReceiveData)
                        {
                            if (SocketConnect.mRecevieData != null)
                            {
                                setEquiryBTMacWindow(SocketConnect.mRecevieData);
                                break;
                            }
                        }
                    }
                    else
                    {
                        sendbyte = System.Text.Encoding.Default.GetBytes(sizeCmd);
                        // Read path: the SIZE command is sent as bytes and the READ command is
                        // passed as a string. The reply in mRecevieData is then routed by
                        // dataType.
                        SocketConnect.SocketSendCmd("Size", sendbyte, dataCmd, null, null);
                        while (!SocketConnect.isReceiveData)
                        {
                            if (SocketConnect.mRecevieData != null)
                            {
                                Console.WriteLine("result:" + System.Text.Encoding.Default.GetString(SocketConnect.mRecevieData));
                                switch (dataType)
                                {
                                    case "PI":

                                        // PI, GN and SENSOR replies are parsed from byte 3 onward,
                                        // skipping a three-byte header. DV replies are parsed from
                                        // byte 0, and IP replies are shown whole.
                                        SetPIColumnData(SocketConnect.mRecevieData, 3);
                                        break;
                                    case "GN":

                                        SetGNColumnData(SocketConnect.mRecevieData, 3);
                                        break;
                                    case "SENSOR":
                                        SetSensorColumnData(SocketConnect.mRecevieData, 3);

                                        break;
                                    case "DV":
                                        // The same "DV" reply is routed by deviceSetAndRead, which
                                        // the calling button set just before this call.
                                        if (deviceSetAndRead == "ethernet")
                                            SetEhternetColumnData(SocketConnect.mRecevieData);
                                        else if (deviceSetAndRead == "wifi")
                                            SetWifiColumnData(SocketConnect.mRecevieData);
                                        else if (deviceSetAndRead == "bluetooth")
                                            SetBluetoothColumnData(SocketConnect.mRecevieData);
                                        else if (deviceSetAndRead == "rs232")
                                            SetRS232ColumnData(SocketConnect.mRecevieData);

                                        break;
                                    case "IP":
                                        setEquiryIPWindow(SocketConnect.mRecevieData);
                                        break;
                                }


                                break;
                            }
                        }
                    }

                    // Checks the socket status again after the exchange, because a transfer can
                    // fail or time out after the connection itself succeeded; the socket is then
                    // closed whatever the outcome.
                    switch (SocketConnect.connectStatus)
                    {
                        case 0:
                            MessageBox.Show(this.FindResource("ConnectEhternetFail") as String);
                            break;
                        case 2:
                            MessageBox.Show(this.FindResource("ConnectTimeout") as String);
                            break;
                    }
                    SocketConnect.disconnect();
                    break;
                case 2:
                    MessageBox.Show(this.FindResource("ConnectTimeout") as String);
                    break;
            }


        }

        /// <summary>
        /// Counts whole seconds from zero; each call creates a new timer and overwrites the field.
        /// </summary>
        public void startTimer()
        {
            timer = new System.Timers.Timer();
            timerCount = 0;
            timer.Interval = 1000;
            timer.Elapsed += new ElapsedEventHandler(timerTick);
            timer.Start();
        }

        /// <summary>
        /// Runs on a thread-pool thread because System.Timers.Timer raises Elapsed there. With
        /// timeoutSetting 30, the thirtieth tick, about 30 seconds after start, stops the timer and
        /// re-enables the buttons.
        /// </summary>
        private void timerTick(object sender, EventArgs e)
        {
            timerCount++;
            countTimer--;
            Console.WriteLine("timer:" + timerCount);
            if (timerCount >= timeoutSetting)
            {
                stopTimer();
                // Button state must be changed on the UI thread, so the update is posted through
                // the Dispatcher.
                this.Dispatcher.BeginInvoke(new Action(() => {
                    EnableOrDisableBtn(true);
                }));
            }
        }

        private void stopTimer()
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
            }
        }

        private void ReceiveMessageUIUpdate(TextBox txtName, String msg)
        {
            txtName.Text = msg;
        }

        private void ReceiveComboboxUIUpdate(ComboBox comboboxName, int index)
        {
            comboboxName.SelectedIndex = index;
        }

        private void MessageBoxUIUpdate(String msg)
        {
            MessageBox.Show(msg);
        }

        /// <summary>
        /// Locks or unlocks every action button as a group. The write and query buttons of a panel
        /// follow isEnable only if that panel was read earlier; WriteGNBtn is forced off until GN
        /// data has been read.
        /// </summary>
        private void EnableOrDisableBtn(bool isEnable)
        {

            UpdatePIBtn.IsEnabled = isEnable;
            
            ReadGNBtn.IsEnabled = isEnable;
            UpdatePI_W.IsEnabled  = isEnable;
            UpdatePI_B.IsEnabled = isEnable;
            UpdatePI_E.IsEnabled = isEnable;
           
            if (isReadGNData)
                WriteGNBtn.IsEnabled = isEnable;
            else
                WriteGNBtn.IsEnabled = false;
            ReadSensorBtn.IsEnabled = isEnable;
            SetSensorBtn.IsEnabled = isEnable;
            if (isWIFILoaded)
                LoadWIFIBtn.IsEnabled = isEnable;
            if (isBTLoaded)
            {
                QueryBTMacBtn.IsEnabled = isEnable;
                LoadBlueBtn.IsEnabled = isEnable;
            }
            if (isEthernetLoaded)
            {
                SearchDHCPIPBtn.IsEnabled = isEnable;
                ReadNetBtn.IsEnabled = isEnable;
            }

            ReadRS232Btn.IsEnabled = isEnable;
        }



        /// <summary>
        /// Status bits are tested in a fixed priority order and only the first set bit is shown, so
        /// an open head with labels out shows just the head-open text. If no listed bit matches and
        /// the final EVENT_NONE test fails, the status text is left unchanged.
        /// </summary>
        public void getPrinterSatus(int error)
        {
            if ((error & Config.EVENT_HEADOPEN) != 0)
                PirnterStatusTxt.Text = this.FindResource("EVENT_HEADOPEN") as String;
            else if ((error & Config.EVENT_LABELERROR) != 0)
                PirnterStatusTxt.Text = this.FindResource("EVENT_LABELERROR") as String;
            else if ((error & Config.EVENT_LABELOUT) != 0)
                PirnterStatusTxt.Text = this.FindResource("EVENT_LABELOUT") as String;
            else if ((error & Config.EVENT_RIBBONERROR) != 0)
                PirnterStatusTxt.Text = this.FindResource("EVENT_RIBBONERROR") as String;
            else if ((error & Config.EVENT_RIBBONOUT) != 0)
                PirnterStatusTxt.Text = this.FindResource("EVENT_RIBBONOUT") as String;
            else if ((error & Config.EVENT_GAPOUT) != 0)
                PirnterStatusTxt.Text = this.FindResource("EVENT_GAPOUT") as String;
            else if ((error & Config.EVENT_BATLOW) != 0)
                PirnterStatusTxt.Text = this.FindResource("EVENT_BATLOW") as String;
            else if ((error & Config.EVENT_POWERERROR) != 0)
                PirnterStatusTxt.Text = this.FindResource("EVENT_POWERERROR") as String;
            else if ((error & Config.EVENT_MEM_NOCAPACITY) != 0)
                PirnterStatusTxt.Text = this.FindResource("EVENT_MEM_NOCAPACITY") as String;
            else if ((error & Config.EVENT_SDLOCK) != 0)
                PirnterStatusTxt.Text = this.FindResource("EVENT_SDLOCK") as String;
            else if ((error & Config.EVENT_CUTTERJAM) != 0)
                PirnterStatusTxt.Text = this.FindResource("EVENT_CUTTERJAM") as String;
            else if ((error & Config.EVENT_SDNO) != 0)
                PirnterStatusTxt.Text = this.FindResource("EVENT_SDNO") as String;
            else if ((error & Config.EVENT_NOPEELER) != 0)
                PirnterStatusTxt.Text = this.FindResource("EVENT_NOPEELER") as String;
            else if ((error & Config.EVENT_NOCUTTER) != 0)
                PirnterStatusTxt.Text = this.FindResource("EVENT_NOCUTTER") as String;
            else if ((error & Config.EVENT_NOTPH) != 0)
                PirnterStatusTxt.Text = this.FindResource("EVENT_NOTPH") as String;
            else if ((error & Config.EVENT_DEMAND) != 0)
                PirnterStatusTxt.Text = this.FindResource("EVENT_DEMAND") as String;
            else if ((error & Config.EVENT_PAUSE) != 0)
                PirnterStatusTxt.Text = this.FindResource("EVENT_PAUSE") as String;
            else if ((error & Config.EVENT_NONE) == 0)
                PirnterStatusTxt.Text = this.FindResource("EVENT_NONE") as String;
     

        }


        /*網路面板相關參數設定*/
        public void getOptionDevice(int deviceCode)
        {
            // Each option-module bit turns its indicator green and shows the no-event text, or
            // turns it grey with the not-ready text. The three results then enable or disable that
            // module's buttons.
            bool isBlueEnabled = false;
            bool isWifiEnabled=false;
            bool isEthernetEnabled=false;
            if ((deviceCode & Config.SET_OPTION_DEVICE_BT) != 0)
            {
                BlueDeviceImg.Source = new BitmapImage(new Uri("Images/green_circle.png", UriKind.Relative));
                BluetoothStatusLabel.Content = this.FindResource("EVENT_NONE") as String;
                isBlueEnabled = true;
            }
            else
            {
                BlueDeviceImg.Source = new BitmapImage(new Uri("Images/grey_circle.png", UriKind.Relative));
                BluetoothStatusLabel.Content = this.FindResource("NotReady") as String;
                isBlueEnabled = false;
            }


            if ((deviceCode & Config.SET_OPTION_DEVICE_WIFI) != 0)
            {
                WifiDeviceImg.Source = new BitmapImage(new Uri("Images/green_circle.png", UriKind.Relative));
                WifiStatusLabel.Content = this.FindResource("EVENT_NONE") as String;
                isWifiEnabled = true;
            }
            else
            {
                WifiDeviceImg.Source = new BitmapImage(new Uri("Images/grey_circle.png", UriKind.Relative));
                WifiStatusLabel.Content = this.FindResource("NotReady") as String;
                isWifiEnabled = false;
            }


            if ((deviceCode & Config.SET_OPTION_DEVICE_ETH) != 0)
            {
                EtherDeviceImg.Source = new BitmapImage(new Uri("Images/green_circle.png", UriKind.Relative));
                EthernetStatusLabel.Content = this.FindResource("EVENT_NONE") as String;
                isEthernetEnabled = true;
            }
            else
            {
                EtherDeviceImg.Source = new BitmapImage(new Uri("Images/grey_circle.png", UriKind.Relative));
                EthernetStatusLabel.Content = this.FindResource("NotReady") as String;
                isEthernetEnabled = false;
            }

            isOptionDeviceBtnEnabled(isBlueEnabled, isWifiEnabled, isEthernetEnabled);

        }

        /// <summary>
        /// Default, load and query buttons follow module presence directly; write buttons change
        /// only after their panel has been loaded, so a write stays disabled until a read fills the
        /// form.
        /// </summary>
        private void isOptionDeviceBtnEnabled(bool isBlueEnabled,bool isWifiEnabled,bool isEthernetEnabled)
        {
            DefaultBlueBtn.IsEnabled = isBlueEnabled;

            QueryBTMacBtn.IsEnabled = isBlueEnabled;
            LoadBlueBtn.IsEnabled = isBlueEnabled;
            if(isBTLoaded)
                WriteBlueBtn.IsEnabled = isBlueEnabled;

            DefaultWIFIBtn.IsEnabled = isWifiEnabled;
            LoadWIFIBtn.IsEnabled = isWifiEnabled;
            if (isWIFILoaded)
                WriteWIFIBtn.IsEnabled = isWifiEnabled;

            SearchDHCPIPBtn.IsEnabled = isEthernetEnabled;
            DefaultNetSettingBtn.IsEnabled = isEthernetEnabled;
            ReadNetBtn.IsEnabled = isEthernetEnabled;
            if(isEthernetLoaded)
                WriteNetBtn.IsEnabled = isEthernetEnabled;
        }

        /*USB相關參數設定*/


        private void registerUSBdetect()
        {
            // Uses the process main window handle, so it hooks this window only when it is the
            // main window.
            HwndSource hWndSource = HwndSource.FromHwnd(Process.GetCurrentProcess().MainWindowHandle);
            if (hWndSource != null)
            {
                IntPtr handle = hWndSource.Handle;
                hWndSource.AddHook(new HwndSourceHook(UsbNotificationHandler));
                USBDetector.RegisterUsbDeviceNotification(handle);
            }
        }

        /// <summary>
        /// Window procedure hook. On any device-change message it rebuilds the list for the active
        /// USB or RS-232 mode and selects the last entry; an empty list gives index -1, meaning no
        /// selection. handled stays false so other handlers still receive the message.
        /// </summary>
        private IntPtr UsbNotificationHandler(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
        {
            if (msg == USBDetector.WM_DEVICECHANGE)
            {
                if (USBRadio.IsChecked == true)
                {
                    viewmodel.removePort(deviceList);
                    deviceList.Clear();
                    getUSBInfoandUpdateView();
                    viewmodel.getDeviceObserve("usb");
                    DeviceSelect.SelectedIndex = viewmodel.Device.Count - 1;
                }
                else if (RS232Radio.IsChecked == true)
                {
                    viewmodel.removePort(deviceList);
                    deviceList.Clear();
                    getSerialPort();
                    viewmodel.getDeviceObserve("rs232");
                    DeviceSelect.SelectedIndex = viewmodel.Device.Count - 1;

                }
            }
            handled = false;
            return IntPtr.Zero;
        }


        /// <summary>
        /// Builds USB devices from the device-interface registry keys. Each DeviceInstance string
        /// has the form prefix\\vid-pid\\serial, split on backslashes into the vid/pid part [1] and
        /// the serial [2]. The "Port Number" value becomes the port name, for example 1 becomes
        /// "USB001".
        /// </summary>
        public void getUSBSNandDescription()
        {

            RegistryKey rk = rkLocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\DeviceClasses\{28d78fad-5a12-11d1-ae5b-0000f803a8c2}");

            if (rk != null)
            {
                String[] sNames = rk.GetSubKeyNames();

                foreach (String s in sNames)
                {

                    RegistryKey entryKey = rk.OpenSubKey(s);
                    // Split indexes [1] and [2] assume at least two backslashes in the value.
                    String deviceInstance = (String)entryKey.GetValue("DeviceInstance");
                    entryKey.Close();
                    String vidpid = deviceInstance.Split(new char[] { '\\' })[1];
                    String sn = deviceInstance.Split(new char[] { '\\' })[2];
                    RegistryKey deviceKey = rk.OpenSubKey(s + "\\#\\Device Parameters");
                    String descrition = null;
                    int port = 0;
                    if (deviceKey.GetValue("Port Number") != null)
                        port = (int)deviceKey.GetValue("Port Number");
                    bool isLinked = false;
                    // On Windows XP ("5.1") the link state comes from the key's Control\\Linked
                    // value, and only devices with a Control key are listed. On other versions,
                    // isLinked starts false and getUSBConnectStatus sets it later.
                    if (OSVersion == "5.1")
                    {
                        RegistryKey controlKey = rk.OpenSubKey(s + "\\#\\Control");
                        if (controlKey != null)
                        {
                            if (controlKey.GetValue("Linked").ToString() == "1")
                            {
                                isLinked = true;
                                
                            }
                            else
                            {
                                isLinked = false;
                               
                            }
                            descrition = (String)deviceKey.GetValue("Port Description");
                            Device device = new Device { DeviceType = "usb", USBSN = sn, USBPortDescritption = descrition, USBDeviceInstance = deviceInstance, USBVIDPID = vidpid, USBisLinked = isLinked, USBPortName = "USB" + port.ToString("D3") };
                            deviceList.Add(device);
                            controlKey.Close();
                        }
                    }
                    else if ((deviceKey.GetValue("Port Description")?.ToString() ?? "") == "")
                    {



                        Device device = new Device { DeviceType = "usb", USBSN = sn, USBDeviceInstance = deviceInstance, USBVIDPID = vidpid, USBPortName = "USB" + port.ToString("D3") };
                        deviceList.Add(device);


                    }
                    else
                    {
                        descrition = (String)deviceKey.GetValue("Port Description");
                        Device device = new Device { DeviceType = "usb", USBSN = sn, USBPortDescritption = descrition, USBDeviceInstance = deviceInstance, USBVIDPID = vidpid, USBPortName = "USB" + port.ToString("D3") };
                        deviceList.Add(device);
                    }
                    deviceKey.Close();
                }
                rk.Close();
            }

        }
        //轉換port號碼
        public void getUSBPortName()
        {

            // Replaces the port name of each device whose description, with spaces turned into
            // underscores, contains a USBPRINT subkey name, using that subkey's "PortName" value.
            RegistryKey rk2 = rkLocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USBPRINT");
            //show all printer
            String[] sNames = rk2.GetSubKeyNames();
            foreach (String s in sNames)
            {
                RegistryKey rk3 = rk2.OpenSubKey(s);

                String[] sNames2 = rk3.GetSubKeyNames();
                foreach (String k in sNames2)
                {
                    RegistryKey deviceKey = rk3.OpenSubKey(k + "\\Device Parameters");
                    foreach (Device device in deviceList)
                    {
                        // Devices with no description (USBPortDescritption left null) are skipped.
                        if (device.USBPortDescritption != null && device.USBPortDescritption.Replace(" ", "_").Contains(s))
                        {
                            device.USBPortName = (String)deviceKey.GetValue("PortName");
                        }
                    }
                }
            }
          }

        /*win7可使用此方法判斷是否連結成功*/
        public void getUSBConnectStatus()
        {
            // The usbprint service's Enum key holds a "Count" value and entries named "0", "1" and
            // so on; any device whose instance string equals one of those entries is marked as
            // linked.
            RegistryKey rk = rkLocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\usbprint\Enum");
            if (rk!=null)
            {
                int count = (int)rk.GetValue("Count");
                if (count != 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        Console.WriteLine(rk.GetValue(i.ToString()));
                        foreach (Device device in deviceList)
                        {

                            if (device.USBDeviceInstance == (String)rk.GetValue(i.ToString()))
                                device.USBisLinked = true;
                        }

                    }
                }
                rk.Close();
            }
        }
        /*更新view的USB訊息*/
        public void getUSBInfoandUpdateView()
        {
            // Only linked devices reach the view model, so a printer that is known but unplugged
            // is not offered. Errors from addDevice are swallowed so one bad entry does not stop
            // the rest.
            getUSBSNandDescription();

            if (OSVersion != "5.1")
                getUSBConnectStatus();
            foreach (Device device in deviceList)
            {
               
                if(device.USBisLinked)
                {
                    try
                    {
                        viewmodel.addDevice(device);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }



        /*序列通訊埠相關設定*/
        private void getSerialPort()
        {
            // Removes repeated port names while keeping first occurrences. For
            // ["COM1","COM3","COM1"], i=0 finds the match at k=2, removes it and steps k back,
            // giving ["COM1","COM3"].
            var ports = SerialPort.GetPortNames().ToList();
            for (var i = 0; i < ports.Count; i++)
            {
                for (var k = i + 1; k < ports.Count; k++)
                    if (ports[i] == ports[k])
                    {
                        //duplicate
                        ports.RemoveAt(k--);
                    }
            }

            for (int i = 0; i < ports.Count; i++)
            {
                Device device = new Device { DeviceType = "rs232", RS232PortName = ports[i] };
                deviceList.Add(device);
                viewmodel.addDevice(device);

            }


        }

        /*乙太網路相關參數設定*/

        private void getEthernetInfo()
        {

            //從Global中取得Device
            if (Application.Current.Properties["Device"] != null)
            {
                Device device = (Device)Application.Current.Properties["Device"];
                viewmodel.addDevice(device);
            }




        }

        private void getWifiInfo()
        {
            if (Application.Current.Properties["Device"] != null)
            {
                Device device = (Device)Application.Current.Properties["Device"];
                viewmodel.addDevice(device);
            }



        }

        /// <summary>
        /// Each connection type clears deviceList, fills it from its own source, filters the view
        /// model by type, and selects the last entry. ChangeUI_AfterChangePort runs first so the
        /// combo width and scan buttons match the new type.
        /// </summary>
        private void ConnectType_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (USBRadio.IsChecked == true)
            {
                DeviceType = "USB";
                ChangeUI_AfterChangePort();
                deviceList.Clear();
                getUSBInfoandUpdateView();
                viewmodel.getDeviceObserve("usb");
                DeviceSelect.SelectedIndex = viewmodel.Device.Count - 1;
            }
            else if (WIFIRadio.IsChecked == true)
            {
                DeviceType = "WIFI";
                ChangeUI_AfterChangePort();
                deviceList.Clear();
                getWifiInfo();
                viewmodel.getDeviceObserve("wifi");
                DeviceSelect.SelectedIndex = viewmodel.Device.Count - 1;
            }
            else if (RS232Radio.IsChecked == true)
            {
                DeviceType = "RS232";
                ChangeUI_AfterChangePort();
                deviceList.Clear();
                getSerialPort();
                viewmodel.getDeviceObserve("rs232");
                DeviceSelect.SelectedIndex = viewmodel.Device.Count - 1;
            }
            else if (EthernetRadio.IsChecked == true)
            {
                DeviceType = "Ethernet";
                ChangeUI_AfterChangePort();
                deviceList.Clear();
                getEthernetInfo();
                viewmodel.getDeviceObserve("ethernet");
                DeviceSelect.SelectedIndex = viewmodel.Device.Count - 1;
            }
        }

        /// <summary>
        /// Only USB mode hides every side button and widens the combo to 243. Wi-Fi shows the
        /// device scan button, RS-232 the connection settings button, and Ethernet the Ethernet
        /// scan button.
        /// </summary>
        public void ChangeUI_AfterChangePort()
        {
            if (USBRadio.IsChecked == true)
            {
             
                DeviceSelect.Width = 243d;
                ScanDeviceBtn.Visibility = Visibility.Hidden;
                ConnectSettingBtn.Visibility = Visibility.Hidden;
                ScanEthernetBtn.Visibility = Visibility.Hidden;
            }
            else if (WIFIRadio.IsChecked == true)
            {
              
                DeviceSelect.Width = 153d;
                ScanDeviceBtn.Visibility = Visibility.Visible;
                ConnectSettingBtn.Visibility = Visibility.Hidden;
                ScanEthernetBtn.Visibility = Visibility.Hidden;
            }
            else if (RS232Radio.IsChecked == true)
            {
              
                DeviceSelect.Width = 153d;
                ConnectSettingBtn.Visibility = Visibility.Visible;
                DeviceSelect.Visibility = Visibility.Visible;
                ScanEthernetBtn.Visibility = Visibility.Hidden;

            }
            else if (EthernetRadio.IsChecked == true)
            {
               
                DeviceSelect.Width = 193d;
                ScanDeviceBtn.Visibility = Visibility.Hidden;
                ConnectSettingBtn.Visibility = Visibility.Hidden;
                ScanEthernetBtn.Visibility = Visibility.Visible;
            }
        }


        /// <summary>
        /// Copies the chosen device's address into the fields that SocketConnectAndSendCmd and the
        /// other handlers read. In USB mode it builds a device path by finding the interface subkey
        /// whose name contains the device's vid/pid, dropping the subkey's first four characters
        /// and adding the \\\\?\\ prefix.
        /// </summary>
        private void Device_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (USBRadio.IsChecked == true)
            {

                //comoboBox讀取資料
                Device selectedDevice = DeviceSelect.SelectedItem as Device;
                String path = null;
                RegistryKey rk = rkLocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\DeviceClasses\{28d78fad-5a12-11d1-ae5b-0000f803a8c2}");
                if (rk != null)
                {
                    String[] sNames = rk.GetSubKeyNames();

                    foreach (String s in sNames)
                    {
                        if (selectedDevice != null && s.Contains(selectedDevice.USBVIDPID))
                        {

                            path = @"\\?\" + s.ToLower().Substring(4);
                            break;
                        }
                    }
                    if (path != null)
                    {
                        /*XP和win7都是小寫,但是有些XP和win7的sn是大寫，因此需要將小寫轉大寫*/
                        USBpath = path.Replace(selectedDevice.USBSN.ToLower(), selectedDevice.USBSN);
                        Console.WriteLine(USBpath);

                    }
                    rk.Close();
                }


            }
            else if (WIFIRadio.IsChecked == true)
            {
                if (DeviceSelect.SelectedIndex != -1)
                {
                    Device device = DeviceSelect.SelectedItem as Device;
                    WIFIIPAddress = device.WIFIIP;
                    WifiProtNo = device.WIFIPort;
                }

            }
            else if (RS232Radio.IsChecked == true)
            {
                if (DeviceSelect.SelectedIndex != -1)
                {
                    Device device = DeviceSelect.SelectedItem as Device;
                    RS232PortName = device.RS232PortName;
                }
            }
            else if (EthernetRadio.IsChecked == true)
            {
                if (DeviceSelect.SelectedIndex != -1)
                {
                    Device device = DeviceSelect.SelectedItem as Device;
                    EthernetIP = device.EthernetIP;
                    EthernetPort = device.EthernetPort;
                    NetMacAddLabel.Content = device.EthernetMac;
                }
            }
        }


        /// <summary>
        /// The unit label is set in code and not bound to a resource, so it is set again after each
        /// language switch.
        /// </summary>
        private void Language_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (language.SelectedIndex)
            {
                case 0:
                    
                    LoadLanguage("zh-TW");
                    Resourecs = "zh-TW";
                    setLableUnitType(unitType);
                    break;
                case 1:
                 
                    LoadLanguage("zh-CN");
                    Resourecs = "zh-CN";
                    setLableUnitType(unitType);
                    break;
                case 2:


                    LoadLanguage("en-US");
                    Resourecs = "en-US";
                    setLableUnitType(unitType);
                    break;

            }
        }
        /// <summary>
        /// Dictionaries are merged into the window's resources, and FindResource searches later
        /// merged dictionaries first, so the newly added language wins. A load failure is swallowed
        /// and the current language stays.
        /// </summary>
        private void LoadLanguage(string name)
        {
            //add the Selected Language into current Resource

            ResourceDictionary dict = null;
            try
            {
                dict = Application.LoadComponent(new Uri("Language\\" + name + ".xaml ", UriKind.Relative)) as ResourceDictionary;
            }
            catch
            {
            }
            if (dict != null)
            {
                int Count = this.Resources.MergedDictionaries.Count;


                if (Count > 0)
                {
                    for (int i = 1; i < Count; i++)
                    {
                        this.Resources.MergedDictionaries.RemoveAt(i);
                    }
                }

                this.Resources.MergedDictionaries.Add(dict);
            }
        }

        /// <summary>
        /// The culture is fixed to "en-US", so only that branch runs.
        /// </summary>
        private void setDefaultLanguage()
        {
            String culture = "en-US";
            Console.WriteLine(culture);
            switch (culture)
            {
                case "zh-TW":
                    language.SelectedIndex = 0;
                    Resourecs = culture;
                    break;
                case "zh-CN":
                    language.SelectedIndex = 1;
                    Resourecs = culture;
                    break;
                case "en-US":
                    language.SelectedIndex = 2;
                    Resourecs = culture;
                    break;

            }



        }

        //啟動Thread找出本機gateway 並ping 出內網的IP&Mac 位址
        public void startPingThread()
        {
            // Without an IPv4 gateway no ping thread is started, and the scan dialog finds
            // nothing.
            DisplayGatewayAddresses();
            if (gateway!=null)
            {
                // A background thread does not keep the process alive when the window closes.
                ThreadPingIP = new Thread(new ThreadStart(ping))
                {
                    IsBackground = true
                };
                ThreadPingIP.Start();
            }
    
        }

        //取得Gateway
        public void DisplayGatewayAddresses()
        {
           
            // Every adapter is checked and each IPv4 ("InterNetwork") gateway overwrites the last,
            // so the last one found is used.
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                GatewayIPAddressInformationCollection addresses
                    = adapter.GetIPProperties().GatewayAddresses;
                if (addresses.Count > 0)
                {
                    Console.WriteLine(adapter.Description);
                    foreach (GatewayIPAddressInformation address in addresses)
                    {
                        if (address.Address.AddressFamily.ToString().Equals("InterNetwork"))
                            gateway = address.Address.ToString();
                        
                    }

                }

         
            }
          
        }

        //ping 內網 x.y.z.1~254, 有回應的位址再以 ARP 取得 Mac 位址
        public void ping()
        {
            string prefix = gateway.Substring(0, gateway.LastIndexOf('.') + 1);
            using (Ping pinger = new Ping())
            {
                for (int i = 1; i < 255; i++)
                {
                    string address = prefix + i;
                    try
                    {
                        // 100 ms per probe, so 254 silent hosts take about 25 seconds; hosts that
                        // do not answer or throw PingException are skipped.
                        if (pinger.Send(address, 100).Status != IPStatus.Success)
                            continue;
                    }
                    catch (PingException)
                    {
                        continue;
                    }
                    byte[] mac = new byte[6];
                    int macLength = mac.Length;
                    // Packs the four address bytes, in network order, into the int that SendARP
                    // takes.
                    int ip = BitConverter.ToInt32(IPAddress.Parse(address).GetAddressBytes(), 0);
                    Device device = new Device { DeviceType = "ethernet", EthernetIP = address };
                    // SendARP returns 0 on success. The MAC is then formatted with hyphens, for
                    // example "00-11-22-33-44-55"; on failure the device is still added, with no
                    // MAC.
                    if (SendARP(ip, 0, mac, ref macLength) == 0)
                        device.EthernetMac = BitConverter.ToString(mac, 0, macLength);
                    // The list is shared with the UI thread, which copies it under the same lock.
                    lock (pingDeviceList)
                        pingDeviceList.Add(device);
                }
            }
        }

        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        private static extern int SendARP(int destIP, int srcIP, byte[] macAddr, ref int macAddrLength);

        /*選擇網路印表機: 乙太網路與 Wi-Fi 的掃描按鈕*/
        private void ScanDeviceBtn_Click(object sender, RoutedEventArgs e)
        {
            // Takes a copy under the lock so the ping thread can keep adding while the dialog uses
            // a stable list.
            List<Device> foundList;
            lock (pingDeviceList)
                foundList = pingDeviceList.ToList();
            // The same handler serves both scan buttons; the sender chooses the "ethernet" or
            // "wifi" mode passed to the dialog.
            widowInitial(new ScanDeviceDialog(foundList, sender == ScanEthernetBtn ? "ethernet" : "wifi"));
            // Re-runs the connection type handler after the modal dialog closes so the device list
            // picks up any Device it stored.
            ConnectType_SelectionChanged(sender, e);
        }

        //以目前語言的字典顯示對話框, 主視窗為其擁有者
        private void widowInitial(Window window)
        {
            // Owner ties the dialog to this window, and the current language dictionary is merged
            // so its texts match. ShowDialog blocks until the dialog closes.
            window.Owner = this;
            window.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("Language\\" + Resourecs + ".xaml", UriKind.Relative)) as ResourceDictionary);
            window.ShowDialog();
        }

        private void setLableUnitType(int type)
        {
            if (type == 1)
                LabelWidthUnitLabel.Content = this.FindResource("Inch") as String;
            else
                LabelWidthUnitLabel.Content = this.FindResource("MM") as String;
        }

        /*印表機回覆資料: 以逗號分隔, start 為資料標頭的長度*/
        private string[] SplitColumnData(byte[] data, int start)
        {
            // Decodes everything after the header and splits on commas. With a 10-byte reply and
            // start 3, bytes 3 through 9 are decoded; empty fields stay as empty strings.
            return System.Text.Encoding.Default.GetString(data, start, data.Length - start).Split(',');
        }

        private void SetPIColumnData(byte[] data, int start)
        {
            string[] column = SplitColumnData(data, start);
            ReceiveMessageUIUpdate(ModelTxt, column[0]);
            ReceiveMessageUIUpdate(FirmwareTxt, column[1]);
            // Field 2 is the status bit mask and field 3 the option-module bit mask. Int32.Parse
            // throws on text that is not a number.
            getPrinterSatus(Int32.Parse(column[2]));
            getOptionDevice(Int32.Parse(column[3]));
        }

        private void SetGNColumnData(byte[] data, int start)
        {
            string[] column = SplitColumnData(data, start);
            ReceiveMessageUIUpdate(SpeedTxt, column[0]);
            ReceiveMessageUIUpdate(DensityTxt, column[1]);
            // The unit index sets both the combo selection and the unit label. Reading GN sets
            // isReadGNData and enables WriteGNBtn.
            unitType = Int32.Parse(column[2]);
            ReceiveComboboxUIUpdate(UnitCombo, unitType);
            ReceiveMessageUIUpdate(LabelWidthTxt, column[3]);
            setLableUnitType(unitType);
            isReadGNData = true;
            WriteGNBtn.IsEnabled = true;
        }

        private void SetSensorColumnData(byte[] data, int start)
        {
            string[] column = SplitColumnData(data, start);
            ReceiveComboboxUIUpdate(SensorTypeCombo, Int32.Parse(column[0]));
            ReceiveMessageUIUpdate(SensitivityTxt, column[1]);
        }

        private void SetEhternetColumnData(byte[] data)
        {
            string[] column = SplitColumnData(data, 0);
            // Field 0 is an index for the DHCP combo, followed by IP, mask and gateway. A
            // successful read sets the Ethernet loaded flag so the write button can be used.
            ReceiveComboboxUIUpdate(DHCPCombo, Int32.Parse(column[0]));
            ReceiveMessageUIUpdate(NetIPTxt, column[1]);
            ReceiveMessageUIUpdate(NetMaskTxt, column[2]);
            ReceiveMessageUIUpdate(NetGatewayTxt, column[3]);
            isEthernetLoaded = true;
            WriteNetBtn.IsEnabled = true;
        }

        private void SetWifiColumnData(byte[] data)
        {
            string[] column = SplitColumnData(data, 0);
            ReceiveMessageUIUpdate(SSIDTxt, column[0]);
            ReceiveMessageUIUpdate(WifiPasswordTxt, column[1]);
            isWIFILoaded = true;
            WriteWIFIBtn.IsEnabled = true;
        }

        private void SetBluetoothColumnData(byte[] data)
        {
            string[] column = SplitColumnData(data, 0);
            ReceiveMessageUIUpdate(BlueNameTxt, column[0]);
            ReceiveMessageUIUpdate(BluePinTxt, column[1]);
            isBTLoaded = true;
            WriteBlueBtn.IsEnabled = true;
        }

        private void SetRS232ColumnData(byte[] data)
        {
            // Only the first field is used, as a combo index, not as a baud value; no loaded flag
            // is set.
            ReceiveComboboxUIUpdate(BaudRateCombo, Int32.Parse(SplitColumnData(data, 0)[0]));
        }

        /*寫入印表機的 SET 指令*/
        private byte[] ConvertGNColumntoArray(string channel)
        {
            // Builds "SET GN speed,density,unitIndex,width\r\n" from the form, sending the unit as
            // the combo index.
            return System.Text.Encoding.Default.GetBytes("SET GN " + SpeedTxt.Text + "," + DensityTxt.Text + "," + UnitCombo.SelectedIndex + "," + LabelWidthTxt.Text + "\r\n");
        }

        private byte[] ConvertSensorColumntoArray(string channel)
        {
            return System.Text.Encoding.Default.GetBytes("SET SENSOR " + SensorTypeCombo.SelectedIndex + "," + SensitivityTxt.Text + "\r\n");
        }

        /// <summary>
        /// Any deviceSetAndRead other than "ethernet" or "wifi", including "rs232", builds the
        /// Bluetooth SET command.
        /// </summary>
        private byte[] ConvertDeviceColumntoArray(string channel)
        {
            String cmd;
            if (deviceSetAndRead == "ethernet")
                cmd = "SET ETH " + DHCPCombo.SelectedIndex + "," + NetIPTxt.Text + "," + NetMaskTxt.Text + "," + NetGatewayTxt.Text;
            else if (deviceSetAndRead == "wifi")
                cmd = "SET WIFI " + SSIDTxt.Text + "," + WifiPasswordTxt.Text;
            else
                cmd = "SET BT " + BlueNameTxt.Text + "," + BluePinTxt.Text;
            return System.Text.Encoding.Default.GetBytes(cmd + "\r\n");
        }

        private void setEquiryIPWindow(byte[] data)
        {
            MessageBoxUIUpdate(this.FindResource("PrinterIP") as String + " " + System.Text.Encoding.Default.GetString(data));
        }

        private void setEquiryBTMacWindow(byte[] data)
        {
            MessageBoxUIUpdate(this.FindResource("BTMacAddress") as String + " " + System.Text.Encoding.Default.GetString(data));
        }

        /*按鈕: 乙太網路以 E 連線, Wi-Fi 以 W 連線*/
        private string getChannel()
        {
            // USB and RS-232 return an empty channel.
            if (EthernetRadio.IsChecked == true)
                return "E";
            else if (WIFIRadio.IsChecked == true)
                return "W";
            return "";
        }

        private void UpdatePIBtn_Click(object sender, RoutedEventArgs e)
        {
            // Read buttons send a SIZE command and pass the matching READ command; dataType then
            // picks the parser for the reply.
            SocketConnectAndSendCmd(getChannel(), "PI", "SIZE PI\r\n", "READ PI\r\n", false);
        }

        private void ReadGNBtn_Click(object sender, RoutedEventArgs e)
        {
            SocketConnectAndSendCmd(getChannel(), "GN", "SIZE GN\r\n", "READ GN\r\n", false);
        }

        private void WriteGNBtn_Click(object sender, RoutedEventArgs e)
        {
            SocketConnectAndSendCmd(getChannel(), "SetGN", null, null, false);
        }

        private void ReadSensorBtn_Click(object sender, RoutedEventArgs e)
        {
            SocketConnectAndSendCmd(getChannel(), "SENSOR", "SIZE SENSOR\r\n", "READ SENSOR\r\n", false);
        }

        private void SetSensorBtn_Click(object sender, RoutedEventArgs e)
        {
            SocketConnectAndSendCmd(getChannel(), "SetSensor", null, null, false);
        }

        private void ReadNetBtn_Click(object sender, RoutedEventArgs e)
        {
            deviceSetAndRead = "ethernet";
            SocketConnectAndSendCmd(getChannel(), "DV", "SIZE ETH\r\n", "READ ETH\r\n", false);
        }

        private void WriteNetBtn_Click(object sender, RoutedEventArgs e)
        {
            deviceSetAndRead = "ethernet";
            SocketConnectAndSendCmd(getChannel(), "SetDevice", null, null, false);
        }

        private void DefaultNetSettingBtn_Click(object sender, RoutedEventArgs e)
        {
            SocketConnectAndSendCmd(getChannel(), "Default", "DEFAULT ETH\r\n", null, false);
        }

        private void SearchDHCPIPBtn_Click(object sender, RoutedEventArgs e)
        {
            SocketConnectAndSendCmd(getChannel(), "IP", "SIZE IP\r\n", "READ IP\r\n", false);
        }

        private void LoadWIFIBtn_Click(object sender, RoutedEventArgs e)
        {
            deviceSetAndRead = "wifi";
            SocketConnectAndSendCmd(getChannel(), "DV", "SIZE WIFI\r\n", "READ WIFI\r\n", false);
        }

        private void WriteWIFIBtn_Click(object sender, RoutedEventArgs e)
        {
            deviceSetAndRead = "wifi";
            // The only call that passes isSetWIFI as true, which starts the lockout timer after a
            // successful write.
            SocketConnectAndSendCmd(getChannel(), "SetDevice", null, null, true);
        }

        private void DefaultWIFIBtn_Click(object sender, RoutedEventArgs e)
        {
            SocketConnectAndSendCmd(getChannel(), "Default", "DEFAULT WIFI\r\n", null, false);
        }

        private void LoadBlueBtn_Click(object sender, RoutedEventArgs e)
        {
            deviceSetAndRead = "bluetooth";
            SocketConnectAndSendCmd(getChannel(), "DV", "SIZE BT\r\n", "READ BT\r\n", false);
        }

        private void WriteBlueBtn_Click(object sender, RoutedEventArgs e)
        {
            deviceSetAndRead = "bluetooth";
            SocketConnectAndSendCmd(getChannel(), "SetDevice", null, null, false);
        }

        private void DefaultBlueBtn_Click(object sender, RoutedEventArgs e)
        {
            SocketConnectAndSendCmd(getChannel(), "Default", "DEFAULT BT\r\n", null, false);
        }

        private void QueryBTMacBtn_Click(object sender, RoutedEventArgs e)
        {
            // Uses the single-string path; the reply is shown raw after the Bluetooth MAC label.
            SocketConnectAndSendCmd(getChannel(), "ReceiveString", "READ BTMAC\r\n", null, false);
        }

        private void ReadRS232Btn_Click(object sender, RoutedEventArgs e)
        {
            deviceSetAndRead = "rs232";
            SocketConnectAndSendCmd(getChannel(), "DV", "SIZE RS232\r\n", "READ RS232\r\n", false);
        }

        private void SendFileBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            if (dialog.ShowDialog() == true)
            {
                // The whole file is read into memory before sending; cancelling the dialog sends
                // nothing.
                binData = File.ReadAllBytes(dialog.FileName);
                SocketConnectAndSendCmd(getChannel(), "File", null, null, false);
            }
        }


    }

}
