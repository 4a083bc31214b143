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
    /// Client end of the pipe; connects to the local server by the shared pipe name and reads
    /// messages on a background task.
    /// </summary>
    public class IpcClient : NamedPipeIpc
    {
        public NamedPipeClientStream client;
        private StreamWriter write;
        private StreamReader reader;
        private Task task;
        private CancellationTokenSource cancelTokenSource;

        private string _pipeName;
        public string pipeName { get { return _pipeName; } }

        public bool IsConnected { get { return client.IsConnected; } }

        public IpcClient()
        {
            _pipeName = Constant.PipeName;
            client = new NamedPipeClientStream(
                ".",
                pipeName,
                PipeDirection.InOut,
                PipeOptions.Asynchronous | PipeOptions.WriteThrough
            );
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

        private void WaitConnect(string data = null)
        {
            if (task != null)
            {
                cancelTokenSource.Cancel();
                // A task still connecting can't be disposed; one that ended leaves a pipe stream
                // that was connected once and can't connect again, so a new one takes its place.
                if (task.IsCompleted)
                {
                    task.Dispose();
                    client = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous | PipeOptions.WriteThrough);
                }
            }
            cancelTokenSource = new CancellationTokenSource();

            task = Task.Factory.StartNew(
                (object e) =>
                {
                    // Blocks until the server pipe exists and accepts this client.
                    client.Connect();
                    write = new StreamWriter(client);
                    reader = new StreamReader(client);

                    // Each WriteLine must reach the pipe immediately, since the peer reads line by
                    // line.
                    write.AutoFlush = true;

                    // Sent without reconnect so a failure here does not start another helper and
                    // wait.
                    if (!string.IsNullOrEmpty(data))
                        SendMessage(data, false);

                    while (client.IsConnected)
                    {
                        var str = reader.ReadLine();

                        // Empty lines are skipped and never raised to listeners.
                        if (string.IsNullOrEmpty(str))
                            continue;

                        // A message its handler fails on is logged, and reading goes on.
                        try
                        {
                            _onMessage?.Invoke(str);
                        }
                        catch (Exception ex)
                        {
                            DalraNor.Common.Log.WriteLog(ex.Message, "onMessage", DalraNor.Common.Log.LEVEL_ERROR);
                        }
                    }
                }, cancelTokenSource, TaskCreationOptions.LongRunning
            );
        }
        /// <summary>
        /// True means sent or pending resend after reconnect; false only when never connected or
        /// reconnect is off.
        /// </summary>
        public bool SendMessage(string data, bool isReConnect = true)
        {
            // The writer is made just after the connection, on the reader task.
            if (client.IsConnected && client.CanWrite && write != null)
            {
                write.WriteLine(data);
                return true;
            }
            else if (write != null && isReConnect)
            {
                // Starts the helper again, then resends data once reconnected.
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

            client.Close();
            client.Dispose();
        }

    }
}
