// Stand-in for the companion desktop app (the product's own other program, which can't be had here).
// The add-in's IpcApp.Start launches it as `<exe> <pipeName> <channel>`. It serves that named pipe
// (the add-in is the client; one JSON message per line, UTF-8), appends every line it receives to
// received.txt beside itself, and sends to the add-in every line that is appended to send.txt beside
// itself (polled every 100 ms). It ends when the add-in closes the pipe, or when none connects within 60 s.
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace Companion
{
    static class Program
    {
        static readonly Encoding Utf8 = new UTF8Encoding(false);

        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: <exe> <pipeName> [channel]");
                return 2;
            }
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string receivedPath = Path.Combine(dir, "received.txt");
            string sendPath = Path.Combine(dir, "send.txt");
            // Only lines appended after the start are sent.
            long sent = File.Exists(sendPath) ? new FileInfo(sendPath).Length : 0;
            Console.Error.WriteLine("companion stand-in: serving pipe " + args[0] + " (channel " + (args.Length > 1 ? args[1] : "") + ")");
            try
            {
                using (var server = new NamedPipeServerStream(args[0], PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                {
                    // The add-in connects as soon as it has launched this; a launch nobody connects to ends.
                    if (!server.WaitForConnectionAsync().Wait(TimeSpan.FromSeconds(60)))
                    {
                        Console.Error.WriteLine("companion stand-in: no add-in connected within 60 s");
                        return 1;
                    }
                    var writer = new StreamWriter(server, Utf8) { AutoFlush = true };
                    var reader = new Thread(() =>
                    {
                        try
                        {
                            var r = new StreamReader(server, Utf8);
                            string line;
                            while ((line = r.ReadLine()) != null)
                                File.AppendAllText(receivedPath, line + "\n", Utf8);
                        }
                        catch (IOException) { }
                    }) { IsBackground = true };
                    reader.Start();
                    while (reader.IsAlive)
                    {
                        sent = SendAppended(sendPath, sent, writer);
                        Thread.Sleep(100);
                    }
                }
            }
            catch (IOException e)
            {
                Console.Error.WriteLine("companion stand-in: " + e.Message);
                return 1;
            }
            return 0;
        }

        // Sends the whole lines written to the file past offset; returns the new offset.
        static long SendAppended(string path, long offset, StreamWriter writer)
        {
            if (!File.Exists(path))
                return 0;
            byte[] bytes;
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                // A file cut shorter or written anew is read from its start.
                if (fs.Length < offset)
                    offset = 0;
                fs.Position = offset;
                bytes = new byte[fs.Length - offset];
                int n = 0;
                while (n < bytes.Length)
                    n += fs.Read(bytes, n, bytes.Length - n);
            }
            int end = Array.LastIndexOf(bytes, (byte)'\n');
            if (end < 0)
                return offset;
            foreach (var line in Utf8.GetString(bytes, 0, end).Split('\n'))
            {
                var text = line.Trim('\r', '\uFEFF');
                if (text.Length > 0)
                    writer.WriteLine(text);
            }
            return offset + end + 1;
        }
    }
}
