/*
 * Shows an information window with the OS name and bitness, the Office path from OfficeInfo, and
 * today's log text. The log folder comes from logCache, which the constructor sets. Both the Load
 * handler and the button that opens the folder read it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using DalraNor.Common;
using Config;

namespace DalraNor
{
    public partial class logForm : Form
    {
        private Common.Cache logCache;
        public logForm()
        {
            logCache = Cache.CacheId.Log;
            InitializeComponent();
        }

        private void logForm_Load(object sender, EventArgs e)
        {
            // 程序启动的时候从最新从的日志文件中读出日志并粘贴到标logbox中
            DateTime now = DateTime.Now;
            // Only today's log is shown, named yyyy_MM_dd.log in the log cache folder.
            string logFile = Path.Combine(logCache.path,$"{now:yyyy_MM_dd}.log");
            if (Environment.Is64BitOperatingSystem)
            {
                textBox1.Text = new Microsoft.VisualBasic.Devices.ComputerInfo().OSFullName + "64位";
            }
            else
            {
                textBox1.Text = new Microsoft.VisualBasic.Devices.ComputerInfo().OSFullName + "32位";
            }
            textBox2.Text = OfficeInfo.Path;
            // Lines are rejoined with CRLF before filling the box. A missing file raises an
            // IOException, which is shown in a message box, and the box stays empty.
            try
            {
                string text = "";
                StreamReader sr = new StreamReader(logFile, System.Text.Encoding.UTF8);
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    text = text + line + "\r\n";
                }
                sr.Close();
                richTextBox1.Text = text;
            }
            catch (IOException ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void openLogFloder_Click(object sender, EventArgs e)
        {
            // 打开日志文件夹
            var dir = logCache.path;
            // Nothing happens when the folder does not exist; otherwise the shell opens it.
            if (Directory.Exists(dir))
            {
                System.Diagnostics.Process.Start(dir);
            }
        }
    }
}
