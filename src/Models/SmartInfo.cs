using System;
using System.Collections.Generic;

namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// Smartctl返回的Smart信息
    /// </summary>
    public class SmartInfo
    {
        /// <summary>
        /// 索引
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// 当前的版本，根据硬件支持的动态支持
        /// </summary>
        public List<string> Json_format_version { get; set; }
        /// <summary>
        /// smartctl 工具返回的基础信息
        /// </summary>
        public SmartctlInfo Smartctl { get; set; }
        /// <summary>
        /// 本地时间
        /// </summary>
        public LocalTime Local_time { get; set; }
        /// <summary>
        /// 硬盘设备信息
        /// </summary>
        public SmartDeviceInfo Device { get; set; }
        /// <summary>
        /// 型号家族
        /// </summary>
        public string Model_family { get; set; }
        /// <summary>
        /// 型号名称
        /// </summary>
        public string Model_name { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial_number { get; set; }
        /// <summary>
        /// 全球唯一名称
        /// </summary>
        public WorldWideName Wwn { get; set; }
        /// <summary>
        /// 硬件固件版本
        /// </summary>
        public string Firmware_version { get; set; }
        /// <summary>
        /// 用户容量 byte 大小
        /// </summary>
        public UserCapacity User_capacity { get; set; }
        /// <summary>
        /// 逻辑块大小
        /// </summary>
        public long Logical_block_size { get; set; }
        /// <summary>
        /// 物理块大小
        /// </summary>
        public long Physical_block_size { get; set; }
        /// <summary>
        /// 硬盘转速
        /// <para>0-代表固态</para>
        /// <para>其它为机械硬盘的转速</para>
        /// </summary>
        public long Rotation_rate { get; set; }
        /// <summary>
        /// 通电时间
        /// </summary>
        public PowerOnTime Power_on_time { get; set; }
        /// <summary>
        /// 通电总次数
        /// </summary>
        public long Power_cycle_count { get; set; }
        /// <summary>
        /// 温度
        /// </summary>
        public Temperature Temperature { get; set; }

        /// <summary>
        /// SSD 硬盘独有的支持
        /// </summary>
        public Dictionary<string,object> Nvme_smart_health_information_log { get; set; }
        /// <summary>
        /// 机械硬盘属性
        /// </summary>
        public AtaSmartAttributes Ata_smart_attributes { get; set; }
    }

    /// <summary>
    /// smartctl 信息状态
    /// </summary>
    public class SmartctlInfo
    {
        /// <summary>
        /// 版本
        /// </summary>
        public List<string> Version { get; set; }

        /// <summary>
        /// 平台信息
        /// </summary>
        public string Platform_info { get; set; }
        /// <summary>
        /// 请求参数
        /// </summary>
        public List<string> Argv { get; set; }
        /// <summary>
        /// 退出状态
        /// </summary>
        public int Exit_status { get; set; }
    }

    /// <summary>
    /// 当前本地时间
    /// </summary>
    public class LocalTime
    {
        /// <summary>
        /// UNIX 时间戳
        /// </summary>
        public long time_t { get; set; }
        /// <summary>
        /// 当前时间表示字符串
        /// </summary>
        public string asctime { get; set; }
    }

    /// <summary>
    /// 硬盘设备信息
    /// </summary>
    public class SmartDeviceInfo
    {
        /// <summary>
        /// 设置名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 信息名称
        /// </summary>
        public string Info_name { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 支持协议
        /// </summary>
        public string Protocol { get; set; }
    }

    /// <summary>
    /// 硬盘唯一名称
    /// </summary>
    public class WorldWideName
    {
        /// <summary>
        /// Together the three fields form the drive's World Wide Name; compare all three, not Id
        /// alone, when telling drives apart.
        /// </summary>
        public long Naa { get; set; }
        public long Oui { get; set; }
        public long Id { get; set; }
    }

    /// <summary>
    /// 硬盘用户容量
    /// </summary>
    public class UserCapacity
    {
        /// <summary>
        /// 块大小
        /// </summary>
        public long Blocks { get; set; }
        /// <summary>
        /// byte 大小
        /// </summary>
        public long Bytes { get; set; }
    }

    /// <summary>
    /// 硬盘通电时间
    /// </summary>
    public class PowerOnTime
    {
        /// <summary>
        /// 多少小时
        /// </summary>
        public long Hours { get; set; }
    }

    /// <summary>
    /// 硬盘温度
    /// </summary>
    public class Temperature
    {
        /// <summary>
        /// 当前温度
        /// </summary>
        public int Current { get; set; }
    }

    /// <summary>
    /// Ata 格式的smart分析信息
    /// </summary>
    public class AtaSmartAttributes
    {
        /// <summary>
        /// 修订版
        /// </summary>
        public int Revision { get; set; }
        /// <summary>  
        /// 参数表格
        /// </summary>
        public List<Table> Table { get; set; }
    }

    /// <summary>
    /// Ata格式的 smart属性
    /// </summary>
    public class Table
    {
        /// <summary>
        /// 编号(1-255)
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 属性名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 当前值
        /// </summary>
        public int Value { get; set; }
        /// <summary>
        /// 最差寿命值
        /// </summary>
        public int Worst { get; set; }
        /// <summary>
        /// 失败阈值
        /// </summary>
        public int Thresh { get; set; }
        /// <summary>
        /// 失败时间值
        /// </summary>
        public string When_failed { get; set; }
        /// <summary>
        /// 属性标志
        /// </summary>
        public Flags Flags { get; set; }
        /// <summary>
        /// 原始读取寿命值
        /// </summary>
        public Raw Raw { get; set; }
    }

    /// <summary>
    /// Ata格式的：属性标志
    /// </summary>
    public class Flags
    {
        /// <summary>
        /// 属性标志值
        /// </summary>
        public int Value { get; set; }
        /// <summary>
        /// 属性标志字符串表示
        /// </summary>
        public string String { get; set; }
        /// <summary>
        /// 属性是否用于磁盘故障即将到来的诊断
        /// </summary>
        public bool Prefailure { get; set; }
        /// <summary>
        /// 指示属性是否在常见的负载下被更新
        /// </summary>
        public bool Updated_online { get; set; }
        /// <summary>
        /// 属性是否用于磁盘的整体性能
        /// </summary>
        public bool Performance { get; set; }
        /// <summary>
        /// 属性是否用于磁盘的整体错误率
        /// </summary>
        public bool Error_rate { get; set; }
        /// <summary>
        /// 属性是否用于在线事件记数
        /// </summary>
        public bool Event_count { get; set; }
        /// <summary>
        /// 指示属性是否应该永久保留（旨在由内部SMART测试使用）
        /// </summary>
        public bool Auto_keep { get; set; }
    }

    /// <summary>
    /// 原始数据
    /// </summary>
    public class Raw
    {
        /// <summary>
        /// 原始值
        /// </summary>
        public long Value { get; set; }
        /// <summary>
        /// 原始值的字符串表示
        /// </summary>
        public string String { get; set; }
    }
}
