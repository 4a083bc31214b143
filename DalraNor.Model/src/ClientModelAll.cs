using System.Collections.Generic;

namespace DalraNor.Model
{
    /// <summary>
    /// Holds the banner list as received; an absent or null resources list is kept as null, not
    /// replaced with an empty list.
    /// </summary>
    public class ClientBannerModel
    {
        /// <summary>
        /// banner资源
        /// </summary>
        public List<ResourcesItems> resources { get; set; }
    }

    /// <summary>
    /// Start and end times are kept as raw strings, so any parsing or range checks on them happen
    /// outside this class.
    /// </summary>
    public class ResourcesItems
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 跳转链接
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string start_at { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public string end_at { get; set; }

        /// <summary>
        /// 图片信息
        /// </summary>
        public PreviewInfo preview { get; set; }
    }

    public class PreviewInfo
    {
        /// <summary>
        /// 图片地址
        /// </summary>
        public string url { get; set; }
    }

    /// <summary>
    /// Pairs a banner link with image bytes already loaded, so binding needs no further image
    /// lookup.
    /// </summary>
    public class ClientBannerBindingModel
    {
        /// <summary>
        /// banner资源
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// 图片文件
        /// </summary>
        public byte[] image { get; set; }
    }

    /// <summary>
    /// The head image is kept as raw bytes; it may be null when no picture is set.
    /// </summary>
    public class ClientLoginModel
    {
        public string UserName { get; set; }   //用户名

        public byte[] UserHeadImage { get; set; }    //用户头像
    }
}
