using System;
using System.Threading.Tasks;
using System.IO.Pipes;
using System.Security.Principal;
using System.IO;
using Config;
using System.Threading;
using DalraNor.Utils;

namespace DalraNor.Ipc
{
    /// <summary>
    /// Server end of the pipe; accepts one helper connection and keeps it open, reading messages
    /// line by line on a background task.
    /// </summary>
    public class IpcServer : NamedPipeIpc
    {
        public NamedPipeServerStream server;
        private StreamWriter write;
        private StreamReader reader;
        private Task task;
        private CancellationTokenSource cancelTokenSource;

        private string _pipeName;
        public string pipeName { get { return _pipeName; } }

        public bool IsConnected { get { return server.IsConnected; } }

        public IpcServer()
        {
            _pipeName = Constant.PipeName;
            // Max instances is 1, so only one client can be attached to this pipe name at a time.
            server = new NamedPipeServerStream(
                pipeName,
                PipeDirection.InOut,
                1,
                PipeTransmissionMode.Message,
                PipeOptions.WriteThrough | PipeOptions.Asynchronous
            );
            // Starts waiting at construction, so the reader task exists before any SendMessage
            // call.
            WaitConnect();
        }

        private event Action<string> _onMessage;
        public event Action<string> onMessage
        {
            add
            {
                _onMessage += value;
            }
            remove
            {
                _onMessage -= value;
            }
        }

        /// <summary>
        /// Replaces any previous wait task; data, when given, is sent as soon as a client connects.
        /// </summary>
        private void WaitConnect(string data = null)
        {
            if (task != null)
            {
                cancelTokenSource.Cancel();
                // A task still waiting for the helper can't be disposed; once it has ended, the
                // helper that left is dropped so the pipe can wait for the next one.
                if (task.IsCompleted)
                {
                    task.Dispose();
                    server.Disconnect();
                }
            }
            cancelTokenSource = new CancellationTokenSource();

            task = Task.Factory.StartNew(
                (object e) =>
                {
                    // Blocks the task until the helper connects; the token is not checked here.
                    server.WaitForConnection();

                    write = new StreamWriter(server);
                    reader = new StreamReader(server);

                    // Without AutoFlush, lines would sit in the writer buffer and the peer's
                    // ReadLine would not return.
                    write.AutoFlush = true;

                    // Passes false so a send that fails here cannot restart the helper again and
                    // recurse into another wait.
                    if (!string.IsNullOrEmpty(data))
                        SendMessage(data, false);

                    while (server.IsConnected)
                    {
                        var str = reader.ReadLine();

                        // Blank lines are skipped, so listeners never receive an empty message.
                        if (string.IsNullOrEmpty(str))
                            continue;

                        _onMessage?.Invoke(str);
                    }
                }, cancelTokenSource, TaskCreationOptions.LongRunning
            );
        }

        /// <summary>
        /// Returns true also when the message is only queued for after reconnecting. Reconnect
        /// needs write to be set, so a server that never connected just returns false.
        /// </summary>
        public bool SendMessage(string data, bool isReConnect = true)
        {
            // The writer is made just after the connection, on the reader task.
            if (server.IsConnected && server.CanWrite && write != null)
            {
                write.WriteLine(data);
                return true;
            }
            else if (write != null && isReConnect)
            {
                // Restarts the helper before waiting, so there is a client to accept.
                IpcApp.Start();

                WaitConnect(data);
                return true;
            }

            return false;
        }

        public void Dispose()
        {
            write?.Close();
            reader?.Close();

            cancelTokenSource?.Cancel();
            
            server.Close();
            server.Dispose();
        }

    }
}
