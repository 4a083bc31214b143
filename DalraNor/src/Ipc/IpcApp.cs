/*
 * Starts an external executable and routes the JSON lines it sends back over a named pipe. Start
 * creates the shared static pipe client and its IpcEvent once, and, when the pipe is not
 * connected, launches the executable with the pipe name so it can connect. Each incoming line
 * reaches Server_onMessage, which acts only on PING actions and dispatches by method name either
 * to ipcEvent or to WindowManager.
 */
using DalraNor.Common;
using Config;
using Microsoft.Office.Interop.PowerPoint;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Collections.Generic;
using System.Windows.Interop;
using SortedList = System.Collections.SortedList;
using Microsoft.Win32;
using Microsoft.Office.Core;
using DalraNor.Utils;

namespace DalraNor.Ipc
{
    public class IpcApp
    {

        public static NamedPipeIpc namedPipeIpc;
        public static IpcEvent ipcEvent;

        public static System.Diagnostics.Process electronProcess;
        /// <summary>
        /// Can be called repeatedly: the client, its handler and ipcEvent are created only while
        /// null, so onMessage is subscribed once, and a new process starts only when the pipe is
        /// not connected. Nothing happens if the executable path does not exist.
        /// </summary>
        public static void Start(){
            string EXEPath = DalraNor.Common.Env.getElectronPath();
            if (File.Exists(EXEPath))
            {

                if (namedPipeIpc == null)
                {
                    namedPipeIpc = new IpcClient();
                    namedPipeIpc.onMessage += Server_onMessage;
                }
                if (ipcEvent == null)
                {
                    ipcEvent = new IpcEvent(namedPipeIpc);
                }
                if (!namedPipeIpc.IsConnected)
                {
                    // Before relaunching, processes matching Config.Constant.WebName are passed to
                    // killProcess and the previous Process object is disposed, since the single
                    // electronProcess field tracks only the latest launch.
                    DalraNor.Common.Helper.killProcess(Config.Constant.WebName);
                    electronProcess?.Dispose();
                    electronProcess = new System.Diagnostics.Process();
                    electronProcess.StartInfo.FileName = EXEPath;
                    // The pipe name and Env.channel go as two space-separated arguments.
                    electronProcess.StartInfo.Arguments = namedPipeIpc.pipeName + " " + Env.channel;
                    electronProcess.Start();
                }
            }

        }
        static void Server_onMessage(string line)
        {
            JObject requestObj = (JObject)JsonConvert.DeserializeObject(line);
            string action = requestObj[Common.Constants.ACTION].ToString();
            string data = requestObj[Common.Constants.DATA].ToString();

            // Lines with any action other than PING are ignored.
            if (action == Common.Constants.PING)
            {
                // The payload is read from the PING key. When data equals MESSAGE, the METHOD key
                // selects an ipcEvent handler, and a method with no match does nothing.
                string message = requestObj[Common.Constants.PING]?.ToString();
                if (data == Common.Constants.MESSAGE)
                {
                    string tag= requestObj[Common.Constants.METHOD]?.ToString();
                    if (tag== Common.Constants.LOGIN)
                    {
                        ipcEvent.login(message);
                    }else if (tag == Common.Constants.DOWNLOAD)
                    {
                        ipcEvent.download(message);
                    }
                    else if (tag == Common.Constants.ABORT)
                    {
                        ipcEvent.abort(message);
                    }                   
                    else if (tag == Common.Constants.ACTIVITY)
                    {
                        AddInInfo.app.Activate();
                    }
                    else if (tag == Config.IpcEvent.MUSTANG_KOUTU_IMAGE_REPLACE)
                    {
                        ipcEvent.kouTuReplaceImg(message);
                    }
                    
                }
                else
                {
                    string method= requestObj[Constant.METHOD]?.ToString();
                    if (method == Constant.ADDOWNER)
                    {
                        // A payload that is not an integer leaves handle at 0, which setOwner and
                        // remove both ignore.
                        int handle;
                        int.TryParse(message,out handle);
                        WindowManager.setOwner(handle);
                    }
                    else if (method == Constant.REMOVE)
                    {
                        int handle;
                        int.TryParse(message, out handle);
                        WindowManager.remove(handle);
                    }else if (method == Config.Constant.ACTIVATE)
                    {
                        AddInInfo.app.Activate();
                    }

                }

            }

        }

    }
}
