using System;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 主要是用来发送GA 判断用户注册成功后 是如何开始的。
    /// </summary>
    public static class GAUserOperation
    {
        /// <summary>
        /// 用户启动应用程序的时间 
        /// </summary>
        public static DateTime StartTime { get; set; }

        /// <summary>
        /// 用户加载界面完成 购买页面的时间
        /// </summary>
        public static DateTime? BuyTime { get; set; }
 
        /// <summary>
        /// 用户在购买页面成功购买的时间
        /// </summary>
        public static DateTime BuySuccessTime { get; set; }

        /// <summary>
        /// Holds where a registration success came from; nothing in this class assigns it, so it
        /// stays null until set elsewhere.
        /// </summary>
        public static string RegisterSuccFrom { get; set; }
    }
}
