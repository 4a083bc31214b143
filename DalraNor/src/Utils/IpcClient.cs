/*
 * Connects to a local named pipe and exchanges newline-delimited text with the process at the
 * other end. The constructor starts a long-running background task. That task connects, sets up
 * the writer and reader, and raises onMessage for each non-empty line until the pipe disconnects.
 * SendMessage writes on the caller's thread while connected; otherwise it calls Web.Start and
 * restarts the connect task with the message held back.
 */
using System;
using System.Threading;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;

using DalraNor.Common;

namespace DalraNor.Utils
{
    public class IpcClient : NamedPipeIpc
    {
        private NamedPipeClientStream client;
        /// <summary>
        /// Stays null until the first connection, so SendMessage can tell a link that never came up
        /// (returns false) from one that dropped (reconnects).
        /// </summary>
        private StreamWriter write;
        private StreamReader reader;

        private Task task;
        private CancellationTokenSource cancelTokenSource;

        private string _pipeName;
        public string pipeName
        {
            get => _pipeName;
        }

        public bool IsConnected => client.IsConnected;

        /// <summary>
        /// Raised on the background task's thread; the null-conditional invoke drops lines that
        /// arrive before anyone subscribes.
        /// </summary>
        Action<string> _onMessage;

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

        public IpcClient()
        {
            _pipeName = Config.Constant.PipeName;
            client = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous | PipeOptions.WriteThrough);
            WaitConnect();
        }

        private void WaitConnect(string data = null)
        {
            if (task != null) {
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
            task = Task.Factory.StartNew((e) => {
                client.Connect();
                write = new StreamWriter(client);
                reader = new StreamReader(client);
                // AutoFlush pushes each WriteLine through at once, so the peer's ReadLine sees it
                // without waiting for a buffer to fill.
                write.AutoFlush = true;
                if (!string.IsNullOrEmpty(data))
                {
                    // Passing false keeps a failed send here from starting yet another reconnect
                    // from inside the connect task.
                    SendMessage(data, false);
                }

                while (client.IsConnected)
                {
                    string msg = reader.ReadLine();

                    if(!string.IsNullOrEmpty(msg)) _onMessage?.Invoke(msg);
                };
            }, cancelTokenSource, TaskCreationOptions.LongRunning);
        }

        public bool SendMessage(string data, bool isReConnect = true)
        {
            if (client.IsConnected && client.CanWrite)
            {
                write.WriteLine(data);
                return true;
            }

            if (write != null && isReConnect)
            {
                Web.Start();
                WaitConnect(data);
                // True here only means the message is queued for the new connection, not that it
                // was delivered.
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
