/*
 * Launches the Electron front end and routes the JSON lines it sends back over the pipe. Start
 * lazily builds one shared pipe client and IpcEvent. It starts the executable only when no process
 * with the configured name is running, passing the pipe name and channel as arguments. Incoming
 * lines go to Server_onMessage, which acts only on render-targeted messages and dispatches by type
 * and name.
 */
using DalraNor.Common;
using DalraNor.Ipc;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace DalraNor.Utils
{
    public class Web
    {
        public static NamedPipeIpc namedPipeIpc;
        public static IpcEvent ipcEvent;

        public static Process electronProcess;

        public static void Start()
        {
            string electronPath = Env.getElectronPath();
            if (File.Exists(electronPath))
            {
                // The null checks keep repeat calls, including the ones SendMessage makes to
                // reconnect, from adding a second client or a second handler.
                if(namedPipeIpc == null)
                {
                    namedPipeIpc = new IpcClient();
                    namedPipeIpc.onMessage += Server_onMessage;
                }
                if(ipcEvent == null)
                {
                    ipcEvent = new IpcEvent(namedPipeIpc);
                }

                if(Helper.FindProcess(Config.Constant.WebName).Length == 0)
                {
                    electronProcess = new Process();
                    electronProcess.StartInfo.FileName = electronPath;
                    // The arguments are joined with a space, so the pipe name and the channel must
                    // each be free of spaces to arrive as separate arguments.
                    electronProcess.StartInfo.Arguments = namedPipeIpc.pipeName + " " + Env.channel;
                    electronProcess.Start();
                }
            }
        }

        private static void Server_onMessage(string line)
        {
            JObject json = (JObject)JsonConvert.DeserializeObject(line);

            string target = json["target"].ToString();
            string type = json["type"].ToString();

            if (target == Utils.Message.Target.render.ToString())
            {
                string key = json["key"]?.ToString();
                // Event messages dispatch on name and pass the key through; any other type is
                // treated as a window command.
                if (type == "event")
                {
                    string name = json["name"]?.ToString();
                    if (name == "login")
                    {
                        ipcEvent.login(key);
                    }
                    else if(name == "download")
                    {
                        ipcEvent.download(key);
                    }
                    else if(name == "abort")
                    {
                        ipcEvent.abort(key);
                    }
                    else if(name == "activate")
                    {
                        AddInInfo.app.Activate();
                    }
                }
                else
                {
                    string command = json["type"]?.ToString();
                    if (command == "setOwner")
                    {
                        // A key that is not a number leaves pid at 0, which is still passed on;
                        // for example, key "1234" with type setOwner calls setOwner(1234).
                        int.TryParse(key, out int pid);
                        DalraNor.Utils.WindowManager.setOwner(pid);
                    }
                    else if (command == "removeOwner")
                    {
                        int.TryParse(key, out int pid);
                        DalraNor.Utils.WindowManager.remove(pid);
                    }
                    else if(command == "activate")
                    {
                        AddInInfo.app.Activate();
                    }
                }
            }
        }
    }
}
