/*
 * Common contract for the pipe client and server, so callers such as Web can hold either one
 * behind one field.
 */
using System;
using Newtonsoft.Json;

namespace DalraNor.Utils
{
    public interface NamedPipeIpc
    {
        string pipeName { get; }

        bool IsConnected { get; }

        event Action<string> onMessage;

        bool SendMessage(string data, bool isReConnect = true);

        void Dispose();
    }
}
