namespace EvsaNia.Settings
{
    class AppFooterInfo
    {
        /// <summary>
        /// 公司名称
        /// </summary>
        public string company { get; set; }

        /// <summary>
        /// 公司官网
        /// </summary>
        public string website { get; set; }

        /// <summary>
        /// 公司邮箱
        /// </summary>
        public string email { get; set; }

        /// <summary>
        /// 版本信息
        /// </summary>
        public string copyright { get; set; }

    }
}
