/*
 * Reads product metadata once from the entry assembly in a static constructor and exposes it as
 * readonly static fields. In design mode the constructor returns early. The strings then stay
 * empty, ReleaseTime keeps the moment the type was initialized, and both flags stay false.
 */
using System;
using System.IO;
using System.Reflection;
using TS.MvvmLight;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// 程序主程序集
    /// </summary>
    public static class MainAssemblyHelper
    {
        /// <summary>
        /// 产品名称
        /// </summary>
        public static readonly string Title = string.Empty;

        /// <summary>
        /// 产品系列
        /// </summary>
        public static readonly string Trademark = string.Empty;

        /// <summary>
        /// 版权说明
        /// </summary>
        public static readonly string Copyright = string.Empty;

        /// <summary>
        /// 主程序版本
        /// </summary>
        public static readonly string Version = string.Empty;
        /// <summary>
        /// 主程序版本3
        /// </summary>
        public static readonly string Version3 = string.Empty;

        /// <summary>
        /// 发布时间
        /// </summary>
        public static readonly DateTime ReleaseTime = DateTime.Now;

        /// <summary>
        /// 是否是NXZ产品
        /// </summary>
        public static readonly bool IsNXZ = false;
        /// <summary>
        /// 是否是PPC产品
        /// </summary>
        public static readonly bool IsPPCBing = false;

        /// <summary>
        /// 构造函数
        /// </summary>
        static MainAssemblyHelper()
        {
            // Returning here keeps the field-initializer defaults, so designer views do not depend
            // on the entry assembly.
            if (ViewModelBase.IsInDesignModeStatic)
            {
                return;
            }

            var assembly = Assembly.GetEntryAssembly();
            Version = assembly.GetName().Version.ToString(4);
            Version3 = assembly.GetName().Version.ToString(3);
            // The release time is the local last-write time of the program file on disk, not a
            // value stored in the assembly.
            ReleaseTime = File.GetLastWriteTime(Assembly.GetEntryAssembly().Location);
            Title = assembly.GetCustomAttribute<AssemblyTitleAttribute>().Title;
            Trademark = assembly.GetCustomAttribute<AssemblyTrademarkAttribute>().Trademark;
            Copyright = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>().Copyright;
            // Each flag is an exact, case-insensitive match on Trademark, so at most one of the
            // two can be true.
            IsNXZ = Trademark.Equals("NXZ", StringComparison.OrdinalIgnoreCase);
            IsPPCBing= Trademark.Equals("PPCBing", StringComparison.OrdinalIgnoreCase);
        }
    }
}
