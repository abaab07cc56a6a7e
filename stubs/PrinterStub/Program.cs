// Stand-in for the label printer (a device, not rebuilt): it serves the printer's wire format
// over TCP on 127.0.0.1 so that the utility can be run without one. Values are held in memory
// from factory values while it runs. Usage: dotnet run --project stubs/PrinterStub -- [port]
using System.Net;
using System.Net.Sockets;
using System.Text;
using Link.Touch.Framework.Printer;

int port = args.Length > 0 ? int.Parse(args[0]) : 9100;
var heads = new Dictionary<string, string> { ["PI"] = "PI:", ["GN"] = "GN:", ["SENSOR"] = "SN:" };
var factory = new Dictionary<string, string>
{
    ["PI"] = "StandIn,1.0," + Config.EVENT_NONE + "," + (Config.SET_OPTION_DEVICE_BT | Config.SET_OPTION_DEVICE_WIFI | Config.SET_OPTION_DEVICE_ETH),
    ["GN"] = "4,8,0,100",
    ["SENSOR"] = "0,5",
    ["ETH"] = "0,127.0.0.1,255.0.0.0,127.0.0.1",
    ["WIFI"] = "PrinterAP,12345678",
    ["BT"] = "Printer,0000",
    ["RS232"] = "0",
    ["BTMAC"] = "00:11:22:33:44:55",
};
var values = new Dictionary<string, string>(factory);
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"printer stand-in listening on 127.0.0.1:{port}");
while (true)
{
    using TcpClient client = listener.AcceptTcpClient();
    Serve(client.GetStream());
}

// Commands end in "\r\n"; bytes that start with no command are a file, counted until the connection closes.
void Serve(NetworkStream stream)
{
    string[] commands = { "SIZE ", "READ ", "SET ", "DEFAULT " };
    var buffer = new byte[4096];
    string pending = "";
    long fileBytes = -1;
    int read;
    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
    {
        if (fileBytes >= 0)
        {
            fileBytes += read;
            continue;
        }
        pending += Encoding.Latin1.GetString(buffer, 0, read);
        if (!commands.Any(c => pending.StartsWith(c) || c.StartsWith(pending)))
        {
            fileBytes = Encoding.Latin1.GetByteCount(pending);
            continue;
        }
        int end;
        while ((end = pending.IndexOf("\r\n")) >= 0)
        {
            string line = pending[..end];
            pending = pending[(end + 2)..];
            if (!Answer(line, stream))
                return;
        }
    }
    if (fileBytes >= 0)
        Console.WriteLine($"file: took {fileBytes} bytes");
}

// Answers one command; false when the connection is to be closed without an answer.
bool Answer(string line, NetworkStream stream)
{
    Console.WriteLine(line);
    string[] part = line.Split(' ', 3);
    string key = part.Length > 1 ? part[1] : "";
    string? reply = null;
    switch (part[0])
    {
        case "SIZE":
            reply = Data(key) is string data ? Encoding.Latin1.GetByteCount(data).ToString() : null;
            break;
        case "READ":
            reply = Data(key);
            break;
        case "SET":
            values[key] = part.Length > 2 ? part[2] : "";
            if (key == "WIFI")
                return false;
            reply = "OK";
            break;
        case "DEFAULT":
            if (factory.TryGetValue(key, out string? value))
                values[key] = value;
            break;
    }
    if (reply != null)
        stream.Write(Encoding.Latin1.GetBytes(reply));
    return true;
}

string? Data(string key)
{
    if (key == "IP")
        return values["ETH"].Split(',')[1];
    return values.TryGetValue(key, out string? value) ? heads.GetValueOrDefault(key, "") + value : null;
}
