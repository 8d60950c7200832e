namespace EvsaNia.Settings
{
    public class AppVersionBean
    {
        /// <summary>
        /// 操作系统类型
        /// </summary>
        public string os_type { get; set; }

        /// <summary>
        /// 应用类型
        /// </summary>
        public string app_type { get; set; }

        /// <summary>
        /// 基线版本信息
        /// </summary>
        public string app_version { get; set; }

        /// <summary>
        /// 备注信息
        /// </summary>
        public string version { get; set; }

        /// <summary>
        /// 修订版本信息
        /// </summary>
        public string app_build_ver { get; set; }

        /// <summary>
        /// 下载地址
        /// </summary>
        public string download_url { get; set; }

        /// <summary>
        /// 备份下载地址
        /// </summary>
        public string backup_download_url { get; set; }

    }
}
