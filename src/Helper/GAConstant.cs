namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// Web pages the register and purchase windows link to. Their addresses are not known here, so
    /// each is empty and opens nothing (WebSiteHelper logs the failure).
    /// </summary>
    public static class GAConstant
    {
        /// <summary>
        /// 用户中心
        /// </summary>
        public const string CustomerCenter = "";

        /// <summary>
        /// 客服支持
        /// </summary>
        public const string CustomerSupport = "";

        /// <summary>
        /// 常见问题
        /// </summary>
        public const string CommonQuestion = "";

        /// <summary>
        /// 找回注册码
        /// </summary>
        public const string RegisterQuery = "";

        /// <summary>
        /// 注册成功后领取优惠券
        /// </summary>
        public const string GetCouponEntrance = "";
    }
}
