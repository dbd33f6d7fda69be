/*
 * Wraps the registration and purchase helpers: it shows the registration window, reports whether
 * the product is registered, and opens a purchase path. When MainAssemblyHelper.IsNXZ is true,
 * ShowBuy closes the registration window so the two windows don't stack, sets the minimum PID and
 * opens an embedded purchase dialog. Otherwise it passes the label to
 * ExternalJumpHelper.OpenOrder. Errors from the registration window are dropped silently, while
 * errors from the dialog are logged.
 */
using System;
using System.Windows;
using TSCommon;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Helper
{
    public static class BuyHeper
    {
        public static void ShowReigster()
        { 
            try
            {
                CommonRegister.Helpers.NewRegisterBuyHelper.ShowRegister();
            }
            catch { }
        }


        public static bool IsRegistered()
        {
            return CommonRegister.Helpers.NewRegisterBuyHelper.IsRegisted;
        }

        public static void ShowBuy(string label = "Title")
        {
            if (MainAssemblyHelper.IsNXZ)
            {
                try
                {
                    //关闭注册窗口，防止出现渠道一键购买会出现层级叠加
                    CommonRegister.Helpers.NewRegisterBuyHelper.CloseRegisterWin();

                    // 添加渠道，一键购买功能
                    TSEmbeddedPurchase.Helpers.TSResourceResetHelper.SetProductMinPid(TSCommon.AppSetting.Instance().GetPID());

                    TSEmbeddedPurchase.Helpers.TSChinesePurchaseBaseHelper.ShowPurchaseDialog();
                    //为防止在选择功能项后，购买PID不同，这里再取一个PID写入日志
                    LoggerHelper.Log.Info($"当前PID为：{AppSetting.Instance().GetPID()}");
                }
                catch (Exception ex)
                {
                    LoggerHelper.Log.Error(ex, $"ChinesePurchase Dialog: ");
                }
            }
            else
            {
                ExternalJumpHelper.OpenOrder(label);
            }
        }


    }
}
