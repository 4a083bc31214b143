namespace DalraNor.Model
{
    /// <summary>
    /// Update time is a plain string, so sorting by it compares text rather than dates.
    /// </summary>
    public class SlideFileModel
    {
        /// <summary>
        /// 文件名字
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public string UpdateTime { get; set; }

        /// <summary>
        /// 插件文件夹路径
        /// </summary>
        public string SlidePath { get; set; }

        /// <summary>
        /// 插件路径
        /// </summary>
        public string FilePath { get; set; }
    }
}
