// Stand-in for the asset host (the web folder the asset bundles are put on; Dropbox in the original):
// serves the files of a folder to HTTP GET, on 127.0.0.1 only.
// Run: dotnet run --project stubs/AssetHost -- --folder DIR [--port N]   (without a port, a free one; prints the URL)
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public sealed class AssetHost : IDisposable
{
    readonly TcpListener listener;
    readonly string folder;

    public AssetHost(string folder, int port = 0)
    {
        this.folder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
        new Thread(Accept) { IsBackground = true }.Start();
    }

    public string Url { get; private set; }

    void Accept()
    {
        try
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }
        catch (SocketException) { }
        catch (InvalidOperationException) { }
    }

    // One request a connection: the file at the path, or 404.
    void Serve(TcpClient client)
    {
        try
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
                Answer(stream);
        }
        catch (IOException) { }
    }

    void Answer(NetworkStream stream)
    {
        StreamReader reader = new StreamReader(stream, Encoding.ASCII);
        string[] request = (reader.ReadLine() ?? "").Split(' ');
        while (!string.IsNullOrEmpty(reader.ReadLine())) { }
        string path = request.Length > 1 ? Uri.UnescapeDataString(request[1].Split('?')[0]) : "/";
        string file = Path.GetFullPath(Path.Combine(folder, path.TrimStart('/')));
        // Only GET is served in this stub, so HEAD or any other method gets 404, while a general
        // HTTP host answers HEAD for an existing file with its headers.
        bool found = request[0] == "GET" && file.StartsWith(folder + Path.DirectorySeparatorChar) && File.Exists(file);
        byte[] body = found ? File.ReadAllBytes(file) : new byte[0];
        Console.WriteLine("AssetHost: " + request[0] + " " + path + (found ? " 200" : " 404"));
        // Each connection answers one request and is then closed in this stub, whereas an HTTP/1.1
        // host keeps a connection open for more requests by default.
        byte[] head = Encoding.ASCII.GetBytes(string.Format("HTTP/1.1 {0}\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n",
            found ? "200 OK" : "404 Not Found", body.Length));
        stream.Write(head, 0, head.Length);
        stream.Write(body, 0, body.Length);
    }

    public void Dispose()
    {
        listener.Stop();
    }

    public static int Main(string[] args)
    {
        int folder = Array.IndexOf(args, "--folder");
        int port = Array.IndexOf(args, "--port");
        if (folder < 0 || folder + 1 >= args.Length)
        {
            Console.WriteLine("usage: AssetHost --folder DIR [--port N]");
            return 1;
        }
        AssetHost host = new AssetHost(args[folder + 1], port >= 0 && port + 1 < args.Length ? int.Parse(args[port + 1]) : 0);
        Console.WriteLine("Serving " + host.folder + " at " + host.Url);
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }
}
