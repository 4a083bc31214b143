/*
 * Serves one peer at a time on a local named pipe, doing the server side of what IpcClient does.
 * The constructor starts a long-running task that waits for a peer, opens a writer and reader, and
 * raises onMessage for each non-empty line until the peer leaves. SendMessage writes directly when
 * connected, or else calls Web.Start and waits again with the message pending.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

using DalraNor.Common;

namespace DalraNor.Utils
{
    public class IpcServer : NamedPipeIpc
    {
        NamedPipeServerStream server;
        StreamWriter write;
        StreamReader reader;
        Task task;
        CancellationTokenSource cancelTokenSource;

        string _pipeName;

        public string pipeName
        {
            get => _pipeName;
        }

        public bool IsConnected => server.IsConnected;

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

        public IpcServer()
        {
            _pipeName = Config.Constant.PipeName;
            // With a limit of one instance, creating a second server on the same name fails while
            // this one exists; message mode is set, but reading still splits on newlines.
            server = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous | PipeOptions.WriteThrough);
            WaitConnect();
        }

        private void WaitConnect(string data = null)
        {
            if (task != null) {
                cancelTokenSource.Cancel();
                // A task still waiting for the peer can't be disposed; once it has ended, the
                // peer that left is dropped so the pipe can wait for the next one.
                if (task.IsCompleted)
                {
                    task.Dispose();
                    server.Disconnect();
                }
            }

            cancelTokenSource = new CancellationTokenSource();
            task = Task.Factory.StartNew((e) => {
                // Blocks this task's thread until a client connects; until then the writer and
                // reader stay null for the other members.
                server.WaitForConnection();
                write = new StreamWriter(server);
                reader = new StreamReader(server);
                write.AutoFlush = true;
                if (!string.IsNullOrEmpty(data))
                {
                    SendMessage(data, false);
                }

                while (server.IsConnected)
                {
                    // ReadLine yields null at end of stream, and the empty check skips it rather
                    // than raising onMessage.
                    string msg = reader.ReadLine();

                    if (!string.IsNullOrEmpty(msg)) _onMessage?.Invoke(msg);
                }
            }, cancelTokenSource, TaskCreationOptions.LongRunning);
        }

        public bool SendMessage(string data, bool isReConnect = true)
        {
            if (server.IsConnected && server.CanWrite)
            {
                write.WriteLine(data);
                return true;
            }

            // A null writer means no peer has ever connected, so there is nothing to resume and
            // false is returned.
            if (write != null && isReConnect)
            {
                Web.Start();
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
