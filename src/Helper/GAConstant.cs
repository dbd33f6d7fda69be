namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// Web pages the register and purchase windows link to. The addresses carry the GA source of
    /// the visit.
    /// </summary>
    public static class GAConstant
    {
        /// <summary>
        /// 用户中心
        /// </summary>
        public const string CustomerCenter = "https://www.service.example/account/?utm_source=partition_manager&utm_medium=register";

        /// <summary>
        /// 客服支持
        /// </summary>
        public const string CustomerSupport = "https://www.service.example/support/?utm_source=partition_manager&utm_medium=register";

        /// <summary>
        /// 常见问题
        /// </summary>
        public const string CommonQuestion = "https://www.service.example/faq/?utm_source=partition_manager&utm_medium=register";

        /// <summary>
        /// 找回注册码
        /// </summary>
        public const string RegisterQuery = "https://www.service.example/retrieve-license/?utm_source=partition_manager&utm_medium=register";

        /// <summary>
        /// 注册成功后领取优惠券
        /// </summary>
        public const string GetCouponEntrance = "https://www.service.example/coupon/?utm_source=partition_manager&utm_medium=register";
    }
}
