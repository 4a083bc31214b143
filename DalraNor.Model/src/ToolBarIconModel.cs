/*
 * Keeps a toolbar icon's id and derives its icon file path from it. The constructor sets the icon
 * folder under the application base directory, and each later Id assignment rebuilds IcoPath from
 * that folder, the id and the configured extension.
 */
using System;
using System.IO;

namespace DalraNor.Model
{
    public class ToolBarIconModel
    {
        /// <summary>
        /// 插件Id
        /// </summary>
        private string _id;
        /// <summary>
        /// 插件Id
        /// </summary>
        public string Id
        {
            get { return _id; }
            set
            {
                _id = value;
                // IcoPath is recomputed only when Id is set, so changing IcoDirPath later leaves
                // IcoPath unchanged until Id is assigned again.
                if (!string.IsNullOrWhiteSpace(IcoDirPath))
                    this.IcoPath = Path.Combine(this.IcoDirPath, _id + DalraNorConfig.IconExtension); 
            }
        }

        /// <summary>
        /// 图标文件夹路径
        /// </summary>
        public string IcoDirPath { get; set; }

        /// <summary>
        /// 图标路径
        /// </summary>
        public string IcoPath { get; set; }

        public ToolBarIconModel()
        {
            this.IcoDirPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DalraNorConfig.ContentFolderName, DalraNorConfig.IconFolderName);
        }
    }
}
