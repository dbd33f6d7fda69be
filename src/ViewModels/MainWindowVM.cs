  /*
   * Drives the main window: chooses which functional page is shown through OperateType, routes
   * Messenger messages into page switches and into the centre (TipsType) and top (TopTipsType) tip
   * panels, and hooks registration and purchase callbacks. Startup comes from the window-loaded
   * command. OnWindowLoaded builds the language list, then runs InitMessenger, InitRegister and
   * InitData in that order. InitData's asynchronous disk refresh finally selects the
   * partition-manager page and runs UserAccountLoaded. Disk refreshes from hot-plug, messages,
   * restore and decryption share IsRefreshing, TopTipsType and NamedPipeClient.Instance.IsExcuting
   * as guards against overlapping work. OnWindowClosing picks a warning from the pages' states and
   * may cancel the close.
   */
  using CommonRegister.Helpers;
using CommonRegister.Models;
using CommonRegister.ViewModels;
using DllWrapper.Register;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using TS.Common;
using TS.Common.Helper;
using TS.Downloader;
using TS.MvvmLight;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using WindowsPartitionManager.Converters;
using WindowsPartitionManager.Dialogs;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Managers;
using WindowsPartitionManager.Models;
using TS.Common.RenewBuy;
using TS.Base;
using TSEmbeddedPurchase.Helpers;
using TSCommon;
using TS.Language;

namespace WindowsPartitionManager.ViewModels
{
    public class MainWindowVM : VMBase
    {
        #region 字段

        /// <summary>
        /// Starting page value. InitData replaces it with PartitionManager once the first disk
        /// refresh completes. Because the setter ignores equal values, assigning DiskClone while it
        /// is still the current value does nothing and sends no BackToMain.
        /// </summary>
        private OperateType _operateType = OperateType.DiskClone;
        /// <summary>
        /// UTC time captured in OnWindowLoaded. InitData subtracts it from the moment its first
        /// disk refresh completes to report the startup duration.
        /// </summary>
        private DateTime _loadTime;
        /// <summary>
        /// Re-entry guard for OnRepairAutoMount. It is set when the repair starts and cleared by
        /// the background task when mounting ends, so repeated RepairAutoMount messages in between
        /// are dropped.
        /// </summary>
        private bool _isRepairAutoMount;
        /// <summary>
        /// Same kind of guard for OnDiskOnline. It is set before the notice dialog and cleared
        /// after the online request returns.
        /// </summary>
        private bool _isDiskOnline;
        private List<LanguageItem> _languageItems;
        private bool _isPEEnvironment;
        private bool _isRegistered;
        private bool _isMenuChecked;
        private bool _isBackGray;
        private bool _isTabEnable = true;
        private TipsType _tipsType;
        private object _tipObject;
        /// <summary>
        /// Starts as Start and is reset to None at the beginning of InitMessenger.
        /// </summary>
        private TopTipsType _topTipsType = TopTipsType.Start;
        private object _topTipsObject;
        /// <summary>
        /// Partition taken from an OpenBitLock message. OnDecryptParttion reads its Mount_point, so
        /// it must be set before the decrypt command runs.
        /// </summary>
        private PartitionInfo _lockPartition;
        private string _lockPassword;
        private bool _isDecryptFailed;
        /// <summary>
        /// Enables the decrypt button. It is false only while an unlock attempt, and after success
        /// the follow-up disk refresh, are in progress.
        /// </summary>
        private bool _enableDecrypt = true;
        private string _progressDecrypt;
        private bool _isWindows11;
        /// <summary>
        /// Stored as a long holding 0 or 1 so IsRefreshing can use Interlocked. It is set from UI
        /// code and cleared from task continuations.
        /// </summary>
        private long _isRefreshing = 0;

        #endregion

        #region 命令

        /// <summary>
        /// 窗体加载完毕
        /// </summary>
        public DelegateCommand ExecuteWindowLoaded
        {
            // A new command object is built on every read. The can-execute check below lets it run
            // only while LanguageItems is null, so once OnWindowLoaded has built a list, further
            // load events are ignored.
            get
            {
                return new DelegateCommand(OnWindowLoaded, () =>
                {
                    return LanguageItems == null;
                });
            }
        }

        /// <summary>
        /// 窗体关闭
        /// </summary>
        public DelegateCommand<CancelEventArgs> ExecuteWindowClosing
        {
            get
            {
                return new DelegateCommand<CancelEventArgs>(OnWindowClosing);
            }
        }

        /// <summary>
        /// 语言修改
        /// </summary>
        public DelegateCommand<object> ExecuteLanguageChanged
        {
            get
            {
                // Menu commands pair their action with OnMenuCanExecute. Besides always enabling
                // the command, it clears IsMenuChecked each time it is queried.
                return new DelegateCommand<object>(OnLanguageChanged, OnMenuCanExecute);
            }
        }

        /// <summary>
        /// 购买
        /// </summary>
        public DelegateCommand<object> ExecuteBuy
        {
            get
            {
                return new DelegateCommand<object>(OnBuy, OnMenuCanExecute);
            }
        }

        /// <summary>
        /// 购买
        /// </summary>
        public DelegateCommand<object> ExecuteUpgrade
        {
            get
            {
                // No can-execute callback is passed here, so this command never clears
                // IsMenuChecked.
                return new DelegateCommand<object>(OnUpgrade);
            }
        }

        /// <summary>
        /// 激活
        /// </summary>
        public DelegateCommand<object> ExecuteRegister
        {
            get
            {
                return new DelegateCommand<object>(OnRegister, OnMenuCanExecute);
            }
        }

        /// <summary>
        /// 帮助中心
        /// </summary>
        public DelegateCommand ExecuteHelp
        {
            get
            {
                return new DelegateCommand(OnHelp, OnMenuCanExecute);
            }
        }

        /// <summary>
        /// 帮助中心
        /// </summary>
        public DelegateCommand ExecuteHelpCenter
        {
            get
            {
                return new DelegateCommand(OnHelpCenter, OnMenuCanExecute);
            }
        }

        /// <summary>
        /// 反馈
        /// </summary>
        public DelegateCommand ExecuteFaceback
        {
            get
            {
                return new DelegateCommand(OnFaceback, OnMenuCanExecute);
            }
        }

        /// <summary>
        /// 查看日志
        /// </summary>
        public DelegateCommand ExecuteLookLog
        {
            get
            {
                return new DelegateCommand(OnLookLog, OnMenuCanExecute);
            }
        }

        /// <summary>
        /// 检测更新
        /// </summary>
        public DelegateCommand ExecuteCheckUpdate
        {
            get
            {
                return new DelegateCommand(OnCheckUpdate, OnMenuCanExecute);
            }
        }

        /// <summary>
        /// 关于产品
        /// </summary>
        public DelegateCommand ExecuteAbout
        {
            get
            {
                return new DelegateCommand(OnAbout, OnMenuCanExecute);
            }
        }

        /// <summary>
        /// 取消提示
        /// </summary>
        public DelegateCommand ExecuteCancelTips
        {
            get
            {
                // The cancel, decrypt, update-check and login commands have no can-execute check
                // and are always enabled.
                return new DelegateCommand(OnCancelTips);
            }
        }

        /// <summary>
        /// 取消提示
        /// </summary>
        public DelegateCommand ExecuteCancelTopTips
        {
            get
            {
                return new DelegateCommand(OnCancelTopTips);
            }
        }

        /// <summary>
        /// 解密分区
        /// </summary>
        public DelegateCommand ExecuteDecryptParttion
        {
            get
            {
                return new DelegateCommand(OnDecryptParttion);
            }
        }

        /// <summary>
        /// 取消解密
        /// </summary>
        public DelegateCommand ExecuteCancelDecrypt
        {
            get
            {
                return new DelegateCommand(OnCancelDecrypt);
            }
        }

        /// <summary>
        /// 检测更新
        /// </summary>
        public DelegateCommand ExecuteUpdateCheck
        {
            get
            {
                return new DelegateCommand(OnUpdateCheck);
            }
        }

        /// <summary>
        /// 登录
        /// </summary>
        public DelegateCommand ExecuteLogin
        {
            get
            {
                // Login reuses UserAccountLoaded, which re-reads registration state and reruns
                // both disk prompts.
                return new DelegateCommand(UserAccountLoaded);
            }
        }

        #endregion

        #region 属性

        /// <summary>
        /// 语言集合
        /// </summary>
        public List<LanguageItem> LanguageItems
        {
            get
            {
                return _languageItems;
            }
            set
            {
                // Like the other notifying properties here, the setter raises PropertyChanged only
                // when the new value differs (by reference for objects), so assigning the same
                // list again sends no notification.
                if (_languageItems != value)
                {
                    _languageItems = value;
                    RaisePropertyChanged(() => LanguageItems);
                }
            }
        }

        /// <summary>
        /// 是否PE下运行
        /// </summary>
        public bool IsPEEnvironment
        {
            get
            {
                return _isPEEnvironment;
            }
            set
            {
                if (_isPEEnvironment != value)
                {
                    _isPEEnvironment = value;
                    RaisePropertyChanged(() => IsPEEnvironment);
                }
            }
        }

        /// <summary>
        /// 已经注册
        /// </summary>
        public bool IsRegistered
        {
            get
            {
                return _isRegistered;
            }
            set
            {
                if (_isRegistered != value)
                {
                    _isRegistered = value;
                    RaisePropertyChanged(() => IsRegistered);
                }
            }
        }

        /// <summary>
        /// 操作类型
        /// </summary>
        public OperateType OperateType
        {
            get
            {
                return _operateType;
            }
            // Switching pages runs in a fixed order. Leaving the backup page may refuse or bounce
            // the change. Entering it prepares the backup side. Then the value is stored,
            // partition-manager entry is reported, and BackToMain broadcasts the new page.
            set
            {
                if (_operateType != value)
                {
                    // Leaving the backup page clears the pipe busy flag first, even when the
                    // change is refused further down.
                    if (_operateType == OperateType.DataBackup)
                    {
                        // 备份页面 提示
                        NamedPipeClient.Instance.IsExcuting = false;

                        // The locator comes from application resources and may be null. In PE mode
                        // a null locator only sends PERestorePageNotGetViewType, and the change
                        // then continues.
                        ViewModelLocator vml = Application.Current.Resources["Locator"] as ViewModelLocator;

                        if (IsPEEnvironment)
                        {
                            if (vml == null)
                            {
                                Messenger.Default.Send(MsgType.PERestorePageNotGetViewType, MsgType.PERestorePageNotGetViewType);
                            }
                            else
                            {
                                // While a PE backup file is still being parsed, a warning is shown
                                // without waiting for it and the setter returns, leaving the
                                // current page unchanged.
                                if (vml != null && vml.LastBackupRestorePE != null && vml.LastBackupRestorePE.PEPreviewViewType == PEBackupRestorePreviewViewType.BackupFileParsing)
                                {
                                    DialogHelper.ShowDialogAsync(LanguageHelper.GetString("Backup_Analyzing_CloseSuggest_DialogText"), LanguageHelper.GetString("Backup_Ok_Btn"), null, MessageIcon.Warn);
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // 检查 备份页有配置任务未配置完毕
                            if (BackupTaskManager.Instance.HasNotConfigureBackupTaskData())
                            {
                                // Declining keeps the user on the backup page in two steps. First
                                // the new value is stored and announced. Then, after 50 ms, the UI
                                // thread sets DataBackup again. That second assignment starts from
                                // the new value, so it skips the leaving checks, goes through the
                                // entering branch and sets IsExcuting back to true.
                                if (!DialogHelper.ShowDialog(LanguageHelper.GetString("Backup_NotComplateConfiduraLeave_DialogContetText"), LanguageHelper.GetString("Btn_Sure"), LanguageHelper.GetString("Btn_Cancel"), MessageIcon.Question))
                                {
                                    // 不离开，稍后切回备份页面
                                    _operateType = value;
                                    RaisePropertyChanged(() => OperateType);
                                    Task.Factory.StartNew(() =>
                                    {
                                        // The delay runs on a worker thread, so the bounce-back
                                        // assignment happens only after this setter call has
                                        // returned.
                                        System.Threading.Thread.Sleep(50);
                                        DispatcherHelper.SyncRunOnUI(() =>
                                        {
                                            OperateType = OperateType.DataBackup;
                                        });
                                    });
                                    return;
                                }
                            }
                        }
                    }

                    // 来到备份页面
                    if (value == OperateType.DataBackup)
                    {
                        // Entering the backup page in PE mode asks the restore page to load its
                        // data only if it has never loaded. Outside PE it marks the pipe client
                        // busy, which OnRefreshDiskInfo, the Alt+R handler and OnWindowClosing
                        // check.
                        ViewModelLocator vml = Application.Current.Resources["Locator"] as ViewModelLocator;
                        if (IsPEEnvironment)
                        {
                            if (vml != null && vml.LastBackupRestorePE != null)
                            {
                                // 未加载过至少一次 PE 备份/还有界面
                                if (!vml.LastBackupRestorePE.PageIsOnceLoaded)
                                {
                                    Messenger.Default.Send(MsgType.PERestorePageInitData, MsgType.PERestorePageInitData);
                                }
                            }
                        }
                        else
                        {
                            NamedPipeClient.Instance.IsExcuting = true;
                        }
                    }

                    _operateType = value;
                    RaisePropertyChanged(() => OperateType);

                    // Partition-manager entry is reported with disk counts. Label1 is the number
                    // of disks. Label2 counts the system disk's partitions that are not
                    // unallocated. Label3 counts the same over all other disks. For example, two
                    // disks, with C:, D: and free space on the system disk and one partition on
                    // the other, give 2, 2 and 1. A null DiskInfos formats as an empty string.
                    if (_operateType == OperateType.PartitionManager)
                    {
                        GAHelper.SendGAReport(GACategory.PartInfo, GAction.ClickPartitionManager, "Null");
                        GAHelper.SendGAReport(WindowsPartitionManager.Helper.GACategory.Pmanager, WindowsPartitionManager.Helper.GAction.EnterPManager, "Null");
                        GAHelper.SendMultiGAReport(GACategory.MainPage, GAction.SelectPartition, new Dictionary<string, string>()
                        {
                            ["Label1"] = string.Format("{0}", NamedPipeClient.Instance.DiskInfos?.Count()),
                            ["Label2"] = string.Format("{0}", NamedPipeClient.Instance.DiskInfos?.FirstOrDefault(s => s.Is_system_disk)?.Partitions?.Count(t => t.Partition_type != PartitionType.Unallocated)),
                            ["Label3"] = string.Format("{0}", NamedPipeClient.Instance.DiskInfos?.Where(s => !s.Is_system_disk)?.SelectMany(s => s.Partitions)?.Count(t => t.Partition_type != PartitionType.Unallocated))
                        });
                        GABizHelper.GASystemTypeSend(NamedPipeClient.Instance.DiskInfos);

                    }

                    // Broadcast after the field is set, so BackToMain receivers see the new page
                    // both in the payload and through OperateType.
                    Messenger.Default.Send(OperateType, MsgType.BackToMain);
                }
            }
        }

        /// <summary>
        /// 菜单点击
        /// </summary>
        public bool IsMenuChecked
        {
            get
            {
                return _isMenuChecked;
            }
            set
            {
                if (_isMenuChecked != value)
                {
                    _isMenuChecked = value;
                    RaisePropertyChanged(() => IsMenuChecked);
                }
            }
        }

        /// <summary>
        /// 是否显示背景灰色
        /// </summary>
        public bool IsBackGray
        {
            get
            {
                return _isBackGray;
            }
            set
            {
                if (_isBackGray != value)
                {
                    _isBackGray = value;
                    RaisePropertyChanged(() => IsBackGray);
                }
            }
        }

        /// <summary>
        /// tab 是否可用
        /// </summary>
        public bool IsTabEnable
        {
            get
            {
                return _isTabEnable;
            }
            set
            {
                if (_isTabEnable != value)
                {
                    _isTabEnable = value;
                    RaisePropertyChanged(() => IsTabEnable);
                }
            }
        }

        /// <summary>
        /// 提示类型
        /// </summary>
        public TipsType TipsType
        {
            get
            {
                return _tipsType;
            }
            set
            {
                if (_tipsType != value)
                {
                    _tipsType = value;
                    RaisePropertyChanged(() => TipsType);
                }
            }
        }

        /// <summary>
        /// 提示数据
        /// </summary>
        public object TipObject
        {
            get
            {
                return _tipObject;
            }
            set
            {
                if (_tipObject != value)
                {
                    _tipObject = value;
                    RaisePropertyChanged(() => TipObject);
                }
            }
        }

        /// <summary>
        /// 顶部提示类型
        /// </summary>
        public TopTipsType TopTipsType
        {
            get
            {
                return _topTipsType;
            }
            set
            {
                if (_topTipsType != value)
                {
                    _topTipsType = value;
                    RaisePropertyChanged(() => TopTipsType);
                }
            }
        }

        /// <summary>
        /// 顶部提示数据
        /// </summary>
        public object TopTipsObject
        {
            get
            {
                return _topTipsObject;
            }
            set
            {
                if (_topTipsObject != value)
                {
                    _topTipsObject = value;
                    RaisePropertyChanged(() => TopTipsObject);
                }
            }
        }

        /// <summary>
        /// 解密分区
        /// </summary>
        public PartitionInfo LockPartition
        {
            get
            {
                return _lockPartition;
            }
            set
            {
                if (_lockPartition != value)
                {
                    _lockPartition = value;
                    RaisePropertyChanged(() => LockPartition);
                }
            }
        }

        /// <summary>
        /// 解锁的密码
        /// </summary>
        public string LockPassword
        {
            get
            {
                return _lockPassword;
            }
            set
            {
                if (_lockPassword != value)
                {
                    _lockPassword = value;
                    RaisePropertyChanged(() => LockPassword);
                }
            }
        }

        /// <summary>
        /// 是否解密失败
        /// </summary>
        public bool IsDecryptFailed
        {
            get
            {
                return _isDecryptFailed;
            }
            set
            {
                if (_isDecryptFailed != value)
                {
                    _isDecryptFailed = value;
                    RaisePropertyChanged(() => IsDecryptFailed);
                }
            }
        }

        /// <summary>
        /// 是否可以解密
        /// </summary>
        public bool EnableDecrypt
        {
            get
            {
                return _enableDecrypt;
            }
            set
            {
                if (_enableDecrypt != value)
                {
                    _enableDecrypt = value;
                    RaisePropertyChanged(() => EnableDecrypt);
                }
            }
        }

        /// <summary>
        /// 解密进度
        /// </summary>
        public string ProgressDecrypt
        {
            get
            {
                return _progressDecrypt;
            }
            set
            {
                if (_progressDecrypt != value)
                {
                    _progressDecrypt = value;
                    RaisePropertyChanged(() => ProgressDecrypt);
                }
            }
        }

        /// <summary>
        /// 是否WIN11
        /// </summary>
        public bool IsWindows11
        {
            get
            {
                return _isWindows11;
            }
            set
            {
                if (_isWindows11 != value)
                {
                    _isWindows11 = value;
                    RaisePropertyChanged(() => IsWindows11);
                }
            }
        }

        /// <summary>
        /// 正在刷新
        /// </summary>
        public bool IsRefreshing
        {
            get
            {
                // Reads and writes go through Interlocked because the flag is cleared in task
                // continuations. Setting it raises no PropertyChanged, so bindings are not updated
                // when it changes.
                return Interlocked.Read(ref _isRefreshing) == 1;
            }
            set
            {
                Interlocked.Exchange(ref _isRefreshing, value ? 1 : 0);
            }
        }

        #endregion

        #region 命令回调方法

        /// <summary>
        /// 窗体加载完毕
        /// </summary>
        private void OnWindowLoaded()
        {
            // Captured first so the reported startup time covers the whole initialisation,
            // including the first disk refresh.
            _loadTime = DateTime.UtcNow;
            // Builds one LanguageItem per available language. If Languages is null the list stays
            // null and the window-loaded command remains executable.
            LanguageItems = LanguageService.Instance.Languages?.Select(p => new LanguageItem() { Info = p })?.ToList();
            if (MainAssemblyHelper.IsPPCBing)
            {
                // Builds flagged by IsPPCBing drop the cs-CZ and zh-CN entries.
                LanguageItems = LanguageItems?.Where(s => s.Info.Name != "cs-CZ" && s.Info.Name != "zh-CN").ToList();
            }
            // The current language is matched with == on the language info and marked selected.
            // Nothing is selected if that language was filtered out above.
            LanguageItem currentItem = LanguageItems?.FirstOrDefault(p => p.Info == LanguageService.Instance.CurrentLanguage);
            if (currentItem != null)
            {
                currentItem.IsSelected = true;
            }
            // Message handlers are registered before InitData starts the disk refresh, whose
            // completion switches pages. InitRegister also runs before InitData, so the
            // registration hooks exist before UserAccountLoaded runs at the end of that refresh.
            InitMessenger();
            InitRegister();
            FeedBackCommonHeplers.FeedBackInitTheme();
            InitData();
            IsWindows11 = NativeHelper.GetSystemVersion() == WindowsVersionType.Win11;

            GABizHelper.GASystemReport();
        }

        /// <summary>
        /// Called after the first disk refresh and by the login command. Both disk checks return at
        /// once for registered users, so a registered account sees neither prompt. The uninstaller
        /// record gets 3 when registered and 2 otherwise.
        /// </summary>
        public void UserAccountLoaded()
        {
            IsRegistered = NewRegisterBuyHelper.IsRegisted;
            DiskEmptyCheck();
            DiskRiskCheck();
            UninstallerHelper.UpdateUserRegistryStatus(IsRegistered ? 3 : 2);
        }

        /// <summary>
        /// 设置相关
        /// </summary>
        private void InitRegister()
        {
            // IsNXZ builds use the CN account domain. All other builds use the outside domain.
            if (MainAssemblyHelper.IsNXZ)
            {
                NewRegisterBuyHelper.AccountDomain = NewRegisterBuyHelper.CnDomain;
            }
            else
            {
                NewRegisterBuyHelper.AccountDomain = NewRegisterBuyHelper.OutsideDomain;
            }

            // Product info is loaded from register.json before the themed resources are set. This
            // call sits outside the try below, so an exception here propagates out of
            // InitRegister.
            ResourceDictionaryHelper.InitProductInfo(ObjSerializer.JsonFileToObject<ProductInfo>("register.json"));
            // Theme and image setup for the register UI. Any failure is logged, and the event
            // subscriptions after the catch still run.
            try
            {
                _logger.Info($"register email:{GAHelper.Mail}");

                _logger.Info("SetSuccessImagePath");
                ResourceDictionaryHelper.SetSuccessImagePath("pack://application:,,,/Themes/Images/Tips/ok.png");

                _logger.Info("SetErrorImagePath");
                ResourceDictionaryHelper.SetErrorImagePath("pack://application:,,,/Themes/Images/Tips/error.png");

                _logger.Info("SetFocusBorderBrush");
                ResourceDictionaryHelper.SetFocusBorderBrush(Application.Current.FindResource("ProductBrush") as Brush);

                _logger.Info("SetLinkBrush");
                ResourceDictionaryHelper.SetLinkBrush(Application.Current.FindResource("ProductBrush") as Brush);

                ResourceDictionaryHelper.InitLogger(new LogHelper());

                _logger.Info("SetLogonBanner");
                string picUri = "pack://application:,,,/Themes/Images/Common/register_left_back.png";
                // The logon banner is a stretched grid holding an image 570 units high. The image
                // uses UniformToFill, which fills the area and crops any overflow instead of
                // letterboxing.
                ResourceDictionaryHelper.SetLogonBanner(new Grid()
                {
                    SnapsToDevicePixels = true,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    Children =
                    {
                        new Image
                        {
                            Stretch = Stretch.UniformToFill,
                            Height = 570,
                            HorizontalAlignment = HorizontalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center,
                            Source = new BitmapImage(new System.Uri(picUri, System.UriKind.RelativeOrAbsolute))
                        }
                    }
                }
                );
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            _logger.Info("BuyProductAction");
            // The handlers below are added to static CommonUrlAction events with +=, so each call
            // of InitRegister adds another set; it is called from OnWindowLoaded. Purchase
            // requests from the register UI are moved to the UI thread before the buy window
            // opens.
            CommonUrlAction.BuyProductAction += (o) =>
            {
                DispatcherHelper.SyncRunOnUI(() =>
                {
                    BuyHeper.ShowBuy("Register");
                });
            };
            _logger.Info("CustomerCenterAction");
            CommonUrlAction.CustomerCenterAction += () =>
            {
                WebSiteHelper.OpenWebSite(GAConstant.CustomerCenter);
            };
            _logger.Info("SupportAction");
            CommonUrlAction.SupportAction += () =>
            {
                WebSiteHelper.OpenWebSite(GAConstant.CustomerSupport);
            };
            _logger.Info("OrderFAQAction");
            CommonUrlAction.OrderFAQAction += () =>
            {
                WebSiteHelper.OpenWebSite(GAConstant.CommonQuestion);
            };
            _logger.Info("RegisterQueryAction");
            CommonUrlAction.RegisterQueryAction += () =>
            {
                WebSiteHelper.OpenWebSite(GAConstant.RegisterQuery);
            };
            _logger.Info("ThanksRegisterAction");
            CommonUrlAction.ThanksRegisterAction += () =>
            {
                WebSiteHelper.OpenWebSite(GAConstant.GetCouponEntrance);
            };
            _logger.Info("UnRegisterSuccessAction");
            CommonUrlAction.UnRegisterSuccessAction += () =>
            {
                // Unregistering is applied on the UI thread because IsRegistered feeds bound UI.
                DispatcherHelper.SyncRunOnUI(() =>
                {
                    IsRegistered = false;
                });
            };
            _logger.Info("OpenBrowserAction");
            CommonUrlAction.OpenBrowserAction += (url) =>
            {
                // Browser start failures are swallowed. A second OpenBrowserAction handler is
                // added below, and both run for every raise, in subscription order.
                try
                {
                    System.Diagnostics.Process.Start(url);
                }
                catch
                {
                }
            };

            // GA
            CommonUrlAction.GACollectAction += CommonUrlAction_GACollectionAction;
            // CommonUrlAction_BuyOtherAction opens the same URL through WebSiteHelper.
            CommonUrlAction.OpenBrowserAction += CommonUrlAction_BuyOtherAction;

            _logger.Info("RegisterStateChangedAction");
            // Every registration result arrives here and updates IsRegistered and the analytics
            // state.
            CommonUrlAction.RegisterStateChangedAction += OnRegisterStateChanged;

            _logger.Info("UserRegisterSuccesFunc");
            // A success from the embedded purchase flow marks the user registered directly,
            // without going through OnRegisterStateChanged.
            TSChinesePurchaseInitHelper.UserRegisterSuccesFunc += () =>
            {
                IsRegistered = true;
            };
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void InitData()
        {
            _logger.Info("InitData Start");
            // PE mode is read from app config before any page switch, since the OperateType setter
            // and OnWindowClosing branch on it.
            IsPEEnvironment = AppConfigHelper.Instance.IsPEStart;

            // Only the CompatibilityNotArrow and ChannelNotArrow results lead to a JumpLink call
            // on __nca5b25da1ca0d18ff8ad9751; any other result does nothing.
            StartupUrl startupUrl = StartupUrlHelper.CheckOnStart(__nca5b25da1ca0d18ff8ad9751.Instance().GetMainPID(), string.Empty, string.Empty, string.Empty);
            if (StartupUrl.CompatibilityNotArrow == startupUrl)
            {
                __nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(ProductLinkType.CompatibilityNotArrow, string.Empty);
            }
            else if (StartupUrl.ChannelNotArrow == startupUrl)
            {
                __nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(ProductLinkType.ChannelNotArrow, string.Empty);
            }

            _logger.Info("CheckProcess Start");
            LoggerHelper.CheckProcess();
            _logger.Info("CheckProcess End");

            // Disk enumeration runs asynchronously. Everything that depends on disk data,
            // including the first page switch, waits in this continuation.
            NameClientDiskEnum.Instance.RefreshDiskInfo().GetAwaiter().OnCompleted(() =>
            {
                GABizHelper.GATotalDiskInfo(NamedPipeClient.Instance.DiskInfos);

                // Elapsed seconds since _loadTime are passed with a precision argument of 2. For
                // example, a refresh completing 4.25 s after load passes 4.25 and 2.
                TimeSpan ts = DateTime.UtcNow - _loadTime;
                GAHelper.SendGAReport(GACategory.Startup, GAction.Load, SizeStringHelper.GetFormatString(ts.TotalSeconds, 2));

                GAHelper.SendGAReport(GACategory.Pmanager, GAction.Home, "Null");
                //// 检测错误
                if (NamedPipeClient.Instance.HasDisk)
                {
                    // If disks exist but the system disk has no system partition, a
                    // NoSystemPartition log bundle is uploaded. If there are no disks, a
                    // DiskInfoIsNull bundle is uploaded instead.
                    PartitionInfo partition = NamedPipeClient.Instance.DiskInfos?.FirstOrDefault(s => s.Is_system_disk)?.Partitions?.FirstOrDefault(p => p.Is_system_partition);
                    if (partition == null)
                    {
                        LoggerHelper.UploadLogZip(CollectType.NoSystemPartition);
                    }
                }
                else
                {
                    LoggerHelper.UploadLogZip(CollectType.DiskInfoIsNull);
                }
                // SyncRunOnUI runs the page switch and the registration checks on the dispatcher
                // thread.
                DispatcherHelper.SyncRunOnUI(() =>
                {
                    OperateType = OperateType.PartitionManager;
                    UserAccountLoaded();
                });
            });
        }

        /// <summary>
        /// Maps renewal popup states to background dimming and analytics. Popup dims the window and
        /// records an Auto or Manual source. Update records Well and Cancel records Bad, each with
        /// Label2 Long when ShowCount is 10 or more and Fast otherwise (12 gives Long, 3 gives
        /// Fast). Cancel also removes the dimming. Exceptions are ignored.
        /// </summary>
        private void OnRenewPopupStatusChanged(PopupInfo info)
        {
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                switch (info.Status)
                {
                    case PopupStatus.Popup:
                        Messenger.Default.Send(true, MsgType.BackGray);
                        dict["Label1"] = info.Source == PopupSource.Auto ? "Auto" : "Manual";
                        GAHelper.SendMultiGAReport(GACategory.Renewal_Update_Popup, GAction.Trigger_Renewal_Update_Popup, dict);
                        break;
                    case PopupStatus.Update:
                        dict["Label1"] = "Well";
                        dict["Label2"] = info.ShowCount >= 10 ? "Long" : "Fast";
                        GAHelper.SendMultiGAReport(GACategory.Renewal_Update_Popup, GAction.ReturnResult, dict);
                        break;
                    case PopupStatus.Cancel:
                        Messenger.Default.Send(false, MsgType.BackGray);
                        dict["Label1"] = "Bad";
                        dict["Label2"] = info.ShowCount >= 10 ? "Long" : "Fast";
                        GAHelper.SendMultiGAReport(GACategory.Renewal_Update_Popup, GAction.ReturnResult, dict);
                        break;
                    default:
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// 初始化消息处理
        /// </summary>
        private void InitMessenger()
        {
            // Clears the initial Start top tip, then removes every Messenger registration this
            // instance holds, so a second call does not register duplicate handlers.
            TopTipsType = TopTipsType.None;
            Messenger.Default.Unregister(this);

            // TopTipsType and TipsType messages are registered without a token. Any plain Send of
            // these enum values sets the panels directly, as StartRestoreBackup does with
            // TipsType.BackupTask.
            Messenger.Default.Register<TopTipsType>(this, (type) =>
            {
                TopTipsType = type;
            });

            // 提示显示
            Messenger.Default.Register<TipsType>(this, (type) =>
            {
                TipsType = type;
            });

            #region TipsType 消息处理

            // 背景灰色
            Messenger.Default.Register<bool>(this, MsgType.BackGray, (isGray) =>
            {
                IsBackGray = isGray;
            });

            // Page-jump messages. Several messages map to the same page: FormatConvert,
            // MbrToGptConvert and Win11ToConverter all open FormatConversion, and DataParse opens
            // Toolkits. Each goes through the OperateType setter and its backup-page checks.
            Messenger.Default.Register<MsgType>(this, MsgType.MigrateOS, (type) =>
            {
                OperateType = OperateType.MigrateOS;
            });

            Messenger.Default.Register<MsgType>(this, MsgType.DataParse, (type) =>
            {
                OperateType = OperateType.Toolkits;
            });

            Messenger.Default.Register<MsgType>(this, MsgType.DiskClone, (type) =>
            {
                OperateType = OperateType.DiskClone;
            });

            Messenger.Default.Register<MsgType>(this, MsgType.FormatConvert, (type) =>
            {
                OperateType = OperateType.FormatConversion;
            });

            Messenger.Default.Register<MsgType>(this, MsgType.MbrToGptConvert, (type) =>
            {
                OperateType = OperateType.FormatConversion;
            });

            Messenger.Default.Register<MsgType>(this, MsgType.Win11ToConverter, (type) =>
            {
                OperateType = OperateType.FormatConversion;
            });

            Messenger.Default.Register<MsgType>(this, MsgType.PEBurnPage, (type) =>
            {
                OperateType = OperateType.PEBurn;
            });

            Messenger.Default.Register<MsgType>(this, MsgType.BackupMainPage, (type) =>
            {
                OperateType = OperateType.DataBackup;
            });

            Messenger.Default.Register<MsgType>(this, MsgType.RefreshDisk, (type) =>
            {
                // A RefreshDisk message is a manual refresh. It asks for confirmation only when
                // partition tasks are pending, and it skips the empty-disk check afterwards.
                OnRefreshDiskInfo(false);
            });

            Messenger.Default.Register<MsgType>(this, MsgType.CancelTipsType, (type) =>
            {
                OnCancelTips();
            });

            Messenger.Default.Register<MsgType>(this, MsgType.CancelTopTipsType, (type) =>
            {
                OnCancelTopTips();
            });

            Messenger.Default.Register<MsgType>(this, MsgType.RepairAutoMount, (type) =>
            {
                OnRepairAutoMount();
            });

            // Object-carrying messages open the centre tip panel with the payload as TipObject.
            // OpenBitLock also resets the decrypt fields.
            Messenger.Default.Register<object>(this, MsgType.OpenBitLock, (obj) =>
            {
                OnReceiveMsgObject(obj, TipsType.OpenBitLock);
            });

            Messenger.Default.Register<object>(this, MsgType.TaskDetail, (obj) =>
            {
                OnReceiveMsgObject(obj, TipsType.RestoreDetail);
            });

            Messenger.Default.Register<object>(this, MsgType.Format, (obj) =>
            {
                OnReceiveMsgObject(obj, TipsType.Format);
            });

            Messenger.Default.Register<object>(this, MsgType.ChangeLetter, (obj) =>
            {
                OnReceiveMsgObject(obj, TipsType.ChangeLetter);
            });

            Messenger.Default.Register<object>(this, MsgType.Create, (obj) =>
            {
                OnReceiveMsgObject(obj, TipsType.Create);
            });

            Messenger.Default.Register<object>(this, MsgType.Split, (obj) =>
            {
                OnReceiveMsgObject(obj, TipsType.Split);
            });

            Messenger.Default.Register<object>(this, MsgType.Merge, (obj) =>
            {
                OnReceiveMsgObject(obj, TipsType.Merge);
            });

            Messenger.Default.Register<object>(this, MsgType.Resize, (obj) =>
            {
                OnReceiveMsgObject(obj, TipsType.Resize);
            });

            Messenger.Default.Register<object>(this, MsgType.Extend, (obj) =>
            {
                OnReceiveMsgObject(obj, TipsType.Extend);
            });

            Messenger.Default.Register<object>(this, MsgType.PartitionAnalys, (obj) =>
            {
                OnReceiveMsgObject(obj, TipsType.PartitionAnalys);
            });

            Messenger.Default.Register<object>(this, MsgType.InitDiskType, (obj) =>
            {
                OnReceiveMsgObject(obj, TipsType.InitializeDisk);
            });

            Messenger.Default.Register<object>(this, MsgType.NTFSToFAT32, (obj) =>
            {
                OnReceiveMsgObject(obj, TipsType.NTFSToFAT32);
            });

            // RepairDiskBoot and DecryptLock go to the top tip panel instead of the centre one.
            Messenger.Default.Register<object>(this, MsgType.RepairDiskBoot, (obj) =>
            {
                OnReceiveMsgObject(obj, TopTipsType.DiskRepair);
            });

            Messenger.Default.Register<object>(this, MsgType.DecryptLock, (obj) =>
            {
                OnReceiveMsgObject(obj, TopTipsType.DecryptLock);
            });

            Messenger.Default.Register<object>(this, MsgType.PreviewPEGuide, (obj) =>
            {
                OnReceiveMsgObject(obj, TipsType.PreviewPEGuide);
            });

            Messenger.Default.Register<object>(this, MsgType.PreviewPEGuide, (obj) =>
            {
                OnReceiveMsgObject(obj, TipsType.PreviewPEGuide);
            });

            Messenger.Default.Register<string>(this, MsgType.DiskOnline, (diskId) =>
            {
                OnDiskOnline(diskId);
            });

            Messenger.Default.Register<object>(this, MsgType.PreviewFolder, (obj) =>
            {
                OnReceiveMsgObject(obj, TipsType.PreviewFolder);
            });

            Messenger.Default.Register<object>(this, MsgType.WindowsUpgrade, (obj) =>
            {
                OnReceiveMsgObject(obj, TipsType.WindowsUpgrade);
            });

            // Enabling or disabling tabs also closes any open disk-risk tip dialog. Exceptions
            // from either step are ignored.
            Messenger.Default.Register<bool>(this, MsgType.EnableTab, (isEnable) =>
            {
                try
                {
                    IsTabEnable = isEnable;
                    Messenger.Default.Send<object>(null, MsgType.CloseDiskRiskTipDialog);
                }
                catch
                {
                }
            });

            #endregion

            #region TopTipsType 消息处理

            // Progress text is shown exactly as sent.
            Messenger.Default.Register<string>(this, MsgType.DecryptProgress, (progress) =>
            {
                ProgressDecrypt = progress;
            });

            #endregion

            #region 磁盘清理

            // Disk-cleanup messages: over-limit disks jump to the partition manager, and both
            // clone-target variants jump to DiskClone. Payloads are ignored.
            Messenger.Default.Register<List<string>>(this, MsgType.DiskOverLimitToManager, (args) =>
            {
                OperateType = OperateType.PartitionManager;
            });

            // 备份到空盘
            Messenger.Default.Register<MsgType>(this, MsgType.DiskCloneToData, (type) =>
            {
                OperateType = OperateType.DiskClone;
            });

            // 备份到系统盘
            Messenger.Default.Register<MsgType>(this, MsgType.DiskCloneToSysData, (type) =>
            {
                OperateType = OperateType.DiskClone;
            });

            #endregion

            #region 热插拔
            // WmDeviceChanges
            Messenger.Default.Register<DeviceStatus>(this, MsgType.DeviceChanged, (msgCode) =>
            {
                OnDeviceChanged(msgCode);
            });
            #endregion

            // 检测软件更新
            try
            {
                // Removing the handler before adding it keeps exactly one handler on the relaunch
                // event across repeated InitMessenger calls. Any failure here, including the
                // automatic update check, is ignored.
                __nf89144206863bc31c0c0e661.Instance().UpdaterInstallWillRelanchHandler -= new UpdaterInstallWillRelanchEventHandler(OnUpdaterInstallWillRelanchHandler);
                __nf89144206863bc31c0c0e661.Instance().UpdaterInstallWillRelanchHandler += new UpdaterInstallWillRelanchEventHandler(OnUpdaterInstallWillRelanchHandler);

                UpgradeHelper.CheckUpdateWithAutoCheck();
            }
            catch
            {
            }

            // Same remove-then-add pattern for the main window's key hook.
            // Application.Current.MainWindow must already exist when this runs.
            Application.Current.MainWindow.PreviewKeyDown -= OnPreviewMouseDown;
            Application.Current.MainWindow.PreviewKeyDown += OnPreviewMouseDown;
        }

        /// <summary>
        /// Handles PreviewKeyDown. Alt+R, with Alt as the only modifier, starts the restore check
        /// unless a refresh or a pipe operation is already running.
        /// </summary>
        private void OnPreviewMouseDown(object sender, KeyEventArgs e)
        {
            if (IsRefreshing || NamedPipeClient.Instance.IsExcuting)
            {
                return;
            }
            if (Keyboard.Modifiers == ModifierKeys.Alt && Keyboard.IsKeyDown(Key.R))
            {
                CheckRestoreBackup();
            }
        }

        /// <summary>
        /// 检查系统边恢复是否存在
        /// </summary>
        private void CheckRestoreBackup()
        {
            // Set before the task starts so OnRefreshDiskInfo and another Alt+R are blocked for
            // the whole restore flow. The continuation at the end clears it on every exit path,
            // including the early returns.
            IsRefreshing = true;

            Task.Factory.StartNew(() =>
            {
                // The first request only queries, with Is_backup true and Is_first true. Anything
                // other than a QueryBackup reply with Success means no backup exists, and the flow
                // ends without a dialog.
                PipeReturnResult<string> backupResult = null;
                // 先检查是否有磁盘备份
                NamedPipeClient.Instance.SendMsg<BackupMsg, string>(new PipeMsg<BackupMsg>()
                {
                    Cmd = PipeMsgCmd.QueryBackup,
                    Data = new BackupMsg()
                    {
                        Is_backup = true,
                        Is_first = true
                    }
                }, out backupResult);
                if (backupResult == null || backupResult.Cmd != PipeMsgCmd.QueryBackup || backupResult.Error_code != ErrorCode.Success)
                {
                    // 没有备份
                    _logger.Info("no have backup....");
                    return;
                }
                _logger.Info("have backup....");

                // 有备份
                if (!DialogHelper.ShowDialog(LanguageHelper.GetString("partition_backup_tip"),
                    LanguageHelper.GetString("Btn_Ok"),
                    LanguageHelper.GetString("Btn_Cancel")))
                {
                    return;
                }
                // 开始恢复备份
                backupResult = StartRestoreBackup(true);
                // A restore counts as successful only when the reply echoes QueryBackup and
                // reports Success. A null reply is treated as failure.
                if (backupResult != null && backupResult.Cmd == PipeMsgCmd.QueryBackup && backupResult.Error_code == ErrorCode.Success)
                {
                    // 恢复成功
                    DialogHelper.ShowDialog(LanguageHelper.GetString("partition_backup_restoresuccess"), LanguageHelper.GetString("Btn_Ok"), null, MessageIcon.Success);
                    return;
                }
                // 首次检查失败，询问是否恢复遗留
                if (!DialogHelper.ShowDialog(LanguageHelper.GetString("partition_backup_failedtip"),
                    LanguageHelper.GetString("partition_backup_restoreretry"),
                    LanguageHelper.GetString("Btn_Cancel")))
                {
                    return;
                }
                // 开始恢复遗留
                backupResult = StartRestoreBackup(false);
                // The second attempt passes Is_first false after the user picks the retry button.
                // A failure here ends with an error dialog and no further retries.
                if (backupResult == null || backupResult.Cmd != PipeMsgCmd.QueryBackup || backupResult.Error_code != ErrorCode.Success)
                {
                    // 恢复失败
                    DialogHelper.ShowDialog(LanguageHelper.GetString("partition_backup_restorefailed"), LanguageHelper.GetString("Btn_Ok"));
                    return;
                }
                // 恢复成功
                DialogHelper.ShowDialog(LanguageHelper.GetString("partition_backup_restoresuccess"), LanguageHelper.GetString("Btn_Ok"), null, MessageIcon.Success);
            }
            ).GetAwaiter().OnCompleted(() =>
            {
                IsRefreshing = false;
            });
        }

        /// <summary>
        /// 开始恢复
        /// </summary>
        /// <param name="isFirst">是否首次 </param>
        /// <returns></returns>
        private PipeReturnResult<string> StartRestoreBackup(bool isFirst)
        {
            // Blocks the calling thread: the pipe request is synchronous and the disk refresh is
            // waited on. It is called only from the background task in CheckRestoreBackup. The
            // busy tip is shown first. Afterwards all dialogs and tips are cleared and UpdateDisk
            // is broadcast, whether or not the restore worked. The raw reply is returned for the
            // caller to judge.
            PipeReturnResult<string> restoreResult = null;
            DispatcherHelper.SyncRunOnUI(() =>
            {
                // 恢复备份
                Messenger.Default.Send(TipsType.BackupTask);
            });
            // 文件备份
            NamedPipeClient.Instance.SendMsg<BackupMsg, string>(new PipeMsg<BackupMsg>()
            {
                Cmd = PipeMsgCmd.QueryBackup,
                Data = new BackupMsg()
                {
                    Is_backup = false,
                    Is_first = isFirst
                }
            }, out restoreResult);

            // Disk info is re-read before pages are told to update, so they receive the layout as
            // it is after the restore.
            NameClientDiskEnum.Instance.RefreshDiskInfo().Wait();

            DispatcherHelper.SyncRunOnUI(() =>
            {
                DialogHelper.CloseAllDialog();
                OnCancelTips();
                OnCancelTopTips();
                Messenger.Default.Send(MsgType.UpdateDisk, MsgType.UpdateDisk);
            });
            return restoreResult;
        }

        /// <summary>
        /// 当热拔插状态改变了
        /// </summary>
        /// <param name="msgCode"></param>
        private void OnDeviceChanged(DeviceStatus msgCode)
        {
            // 设备状态改变
            switch (msgCode)
            {
                // Device change, arrival and completed removal refresh as automatic, which always
                // asks for confirmation first. Other statuses are ignored.
                case DeviceStatus.DeviceChange:
                case DeviceStatus.DeviceArrival:
                case DeviceStatus.DeviceRemoveComplete:
                    OnRefreshDiskInfo(true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 刷新磁盘信息
        /// </summary>
        private void OnRefreshDiskInfo(bool isAuto = true)
        {
            // Three guards apply: the shared refreshing flag, a running pipe operation, and a
            // refresh already shown in the top tip. TopTipsType stays RefreshDisk until the
            // completion below cancels the top tips.
            if (IsRefreshing || NamedPipeClient.Instance.IsExcuting || TopTipsType == TopTipsType.RefreshDisk)
            {
                return;
            }
            LoggerHelper.CheckProcess();
            IsRefreshing = true;

            // 是否备份
            ViewModelLocator vml = Application.Current.Resources["Locator"] as ViewModelLocator;
            // Confirmation is needed for hot-plug refreshes and whenever the partition manager
            // holds queued or resumable tasks. A manual refresh with TaskListCount 0 and
            // TaskResumeCount 0 skips the dialog, while one with a queued task asks first.
            // Declining clears the flag so later refreshes can run.
            if (isAuto || (vml != null && vml.LastPartitionManager != null && (vml.LastPartitionManager.TaskListCount > 0 || vml.LastPartitionManager.TaskResumeCount > 0)))
            {
                if (!DialogHelper.ShowDialog(LanguageHelper.GetString("TargetCheck_Content6"),
                    LanguageHelper.GetString("partition_diskinfo_reload"),
                    LanguageHelper.GetString("Btn_Cancel"), MessageIcon.Question))
                {
                    IsRefreshing = false;
                    return;
                }
                DispatcherHelper.SyncRunOnUI(() =>
                {
                    DialogHelper.CloseAllDialog();
                    DialogHelper.CloseAllDiskRiskTipDialog();
                });
            }
            // Disk-risk tips are closed on every path that gets this far.
            Messenger.Default.Send<object>(null, MsgType.CloseDiskRiskTipDialog);

            TopTipsType = TopTipsType.RefreshDisk;
            // The continuation clears the flag before the UI reset, then repeats the startup
            // diagnostics: a missing system partition or no disks triggers a log upload. Only
            // automatic refreshes rerun DiskEmptyCheck, which still returns early for registered
            // users.
            NameClientDiskEnum.Instance.RefreshDiskInfo().GetAwaiter().OnCompleted(() =>
            {
                IsRefreshing = false;
                DispatcherHelper.SyncRunOnUI(() =>
                {
                    DialogHelper.CloseAllDialog();
                    DialogHelper.CloseAllDiskRiskTipDialog();
                    OnCancelTips();
                    OnCancelTopTips();
                    Messenger.Default.Send(MsgType.UpdateDisk, MsgType.UpdateDisk);
                });
                if (NamedPipeClient.Instance.HasDisk)
                {
                    GABizHelper.GADiskChange(NamedPipeClient.Instance.DiskInfos);
                    PartitionInfo partition = NamedPipeClient.Instance.DiskInfos?.FirstOrDefault(s => s.Is_system_disk)?.Partitions?.FirstOrDefault(p => p.Is_system_partition);
                    if (partition == null)
                    {
                        LoggerHelper.UploadLogZip(CollectType.NoSystemPartition);
                    }
                    if (isAuto)
                    {
                        DiskEmptyCheck();
                    }
                }
                else
                {
                    LoggerHelper.UploadLogZip(CollectType.DiskInfoIsNull);
                }
            });
        }

        /// <summary>
        /// 修复自动挂载
        /// </summary>
        private void OnRepairAutoMount()
        {
            // Only one repair may run at a time. The flag is cleared by the inner task when
            // mounting is done.
            if (_isRepairAutoMount)
            {
                return;
            }

            // 需要修复
            object obj = RegistryHelper.ReadKey<string>(@"SYSTEM\CurrentControlSet\Services\mountmgr", "NoAutoMount");


            // The mountmgr NoAutoMount value is read as a string. Anything other than "0",
            // including a missing value, starts the repair. The value is written as 0 only when it
            // does not exist yet.
            if (obj?.ToString() != "0")
            {
                if (!RegistryHelper.RegistryKeyExists(@"SYSTEM\CurrentControlSet\Services\mountmgr", "NoAutoMount"))
                {
                    RegistryHelper.WriteKey(@"SYSTEM\CurrentControlSet\Services\mountmgr", "NoAutoMount", 0);
                }
                _isRepairAutoMount = true;

                // The outer task waits for the user to close the notice before it shows the repair
                // top tip and starts the work, so the dialog does not block the caller.
                Task.Factory.StartNew(() =>
                {
                    DialogHelper.ShowDialog(LanguageHelper.GetString("automount_tips"), LanguageHelper.GetString("Btn_Sure"), null);
                    TopTipsType = TopTipsType.RepairAutoMount;
                    Task.Factory.StartNew(() =>
                    {
                        // 先设置挂载
                        BcdCreateHelper.RepairAutoMount();
                        // 再挂载没有盘符的磁盘
                        IEnumerable<DiskInfo> allMountDisks = NamedPipeClient.Instance.DiskInfos?.Where(s => s.Partitions?.Any(p => p.Mount_point != @"*:") == false);
                        // Disks chosen for mounting have a non-null partition list with no
                        // partition mounted anywhere but "*:". An empty list also qualifies; a
                        // null list does not. When done, RefreshDisk starts a manual refresh,
                        // which ends by clearing the repair top tip.
                        if (allMountDisks != null && allMountDisks.Any())
                        {
                            NamedPipeClient.Instance.SetAutoMountDisk(allMountDisks.Select(s => s.Index).ToList());
                        }
                        _isRepairAutoMount = false;
                        Messenger.Default.Send(MsgType.RefreshDisk, MsgType.RefreshDisk);
                    });
                });
            }
        }

        /// <summary>
        /// 磁盘自动联机
        /// </summary>
        /// <param name="diskId"></param>
        private void OnDiskOnline(string diskId)
        {
            // The notice dialog is shown on the calling thread before the background request. The
            // guard is set first, so messages arriving while the dialog is open are dropped.
            if (_isDiskOnline)
            {
                return;
            }
            _isDiskOnline = true;
            DialogHelper.ShowDialog(LanguageHelper.GetString("autoonline_tips"), LanguageHelper.GetString("Btn_Sure"), null);
            TopTipsType = TopTipsType.DiskOnline;
            Task.Factory.StartNew(() =>
            {
                // The online request blocks this worker thread. Afterwards the guard is cleared
                // and a manual refresh reloads the disks.
                NamedPipeClient.Instance.DiskOnline(new DiskOnlineMsg()
                {
                    Disk_id = diskId
                });
                _isDiskOnline = false;
                Messenger.Default.Send(MsgType.RefreshDisk, MsgType.RefreshDisk);
            });
        }

        /// <summary>
        /// 解密分区
        /// </summary>
        private async void OnDecryptParttion()
        {
            // A null or empty password fails locally without attempting an unlock.
            if (string.IsNullOrEmpty(LockPassword))
            {
                IsDecryptFailed = true;
                return;
            }
            IsDecryptFailed = false;
            // The button stays disabled until the attempt finishes and, after success, until the
            // disk refresh finishes. BitlockerUnlock runs on a worker thread, and its result is
            // inverted into IsDecryptFailed. It relies on LockPartition having been set by an
            // OpenBitLock message.
            EnableDecrypt = false;
            IsDecryptFailed = await Task.Factory.StartNew(() =>
            {

                return !DriveHelper.BitlockerUnlock(LockPartition.Mount_point, LockPassword);
            });
            if (IsDecryptFailed)
            {
                _logger.Info("IsDecryptFailed is true");
                EnableDecrypt = true;
            }
            else
            {
                _logger.Info("IsDecryptFailed is fasle");
                // After success, the tip closes and the decrypt fields are reset only once disk
                // info has been reloaded. Then OpenBitLock is sent with the message type as
                // payload.
                NameClientDiskEnum.Instance.RefreshDiskInfo().GetAwaiter().OnCompleted(() =>
                {
                    EnableDecrypt = true;
                    OnCancelTips();
                    IsDecryptFailed = false;
                    LockPassword = string.Empty;
                    LockPartition = null;
                    Messenger.Default.Send(MsgType.OpenBitLock, MsgType.OpenBitLock);
                });
            }
        }

        /// <summary>
        /// 取消解密
        /// </summary>
        private void OnCancelDecrypt()
        {
            // Only sends DecryptLock; no decrypt state is changed here.
            Messenger.Default.Send(MsgType.DecryptLock, MsgType.DecryptLock);
        }

        /// <summary>
        /// 注册状态改变的回调
        /// </summary>
        private void OnRegisterStateChanged(
            DllWrapper.Register.RegisterResult result,
            CommonRegister.ViewModels.RegisterInfoModel infoModel
        )
        {
            try
            {
                // IsRegistered is true only for REGISTER_RESULT_SUCCESS. Any other result,
                // including values not listed below, clears it, and the uninstaller record gets 3
                // or 2 to match.
                _logger.Info($"RegisterResult:{result}");
                IsRegistered = result == DllWrapper.Register.RegisterResult.REGISTER_RESULT_SUCCESS;
                UninstallerHelper.UpdateUserRegistryStatus(IsRegistered ? 3 : 2);
                switch (result)
                {
                    case DllWrapper.Register.RegisterResult.REGISTER_RESULT_SUCCESS:
                        {
                            try
                            {
                                // With no recorded purchase source the whole method returns here,
                                // skipping the success analytics and the UpdateDimension and
                                // UpdateGAInfo calls after this try block. RegisterSuccFrom is set
                                // by the buy, upgrade and register commands.
                                if (GAUserOperation.RegisterSuccFrom == null)
                                {
                                    return;
                                }
                                GABizHelper.RegisterSuccess = true;
                                GAHelper.SendGAReport(GACategory.Active, GAction.RegisterSuc, GAUserOperation.RegisterSuccFrom);
                                GAUserOperation.BuySuccessTime = DateTime.UtcNow;

                                // First-run registrations also report RightNow with the same
                                // source.
                                if (GABizHelper.IsFirstRun)
                                {
                                    GAHelper.SendGAReport(GACategory.Active, GAction.RightNow, GAUserOperation.RegisterSuccFrom);
                                }

                                DiskRiskTipHelper.GASpacePopUpAndDiskSpaceRegister();
                                DiskRiskTipHelper.GADiskNullAndDiskSpaceRegisterToCloneDisk();
                                DiskRiskTipHelper.GADiskNullPopUpAndDiskNullTransrToMigrateOS();
                                Messenger.Default.Send<object>(null, MsgType.CloseDiskRiskTipDialog);

                                // AI扫描付款转化率
                                if (AIScanHelper.IsRegister == false)
                                {
                                    // The AI conversion is reported only while
                                    // AIScanHelper.IsRegister is false.
                                    GAHelper.SendGAReport(GACategory.AI, GAction.TransAI, "Null");
                                }
                            }
                            catch { }
                            // Dimensions are refreshed after the success analytics, even if one of
                            // those threw.
                            GAHelper.UpdateDimension();
                            GAHelper.UpdateGAInfo();
                        }
                        break;
                    case DllWrapper.Register.RegisterResult.REGISTER_RESULT_CODE_INVALID:
                    case DllWrapper.Register.RegisterResult.REGISTER_RESULT_EXPIRE:
                    case DllWrapper.Register.RegisterResult.REGISTER_RESULT_PC_LIMITED:
                    case DllWrapper.Register.RegisterResult.REGISTER_RESULT_BLACKLIST:
                    case DllWrapper.Register.RegisterResult.REGISTER_RESULT_NO_BUY_ITEM:
                    // All failure results share this branch, which only refreshes the analytics
                    // dimensions.
                    default:
                        GAHelper.UpdateDimension();
                        GAHelper.UpdateGAInfo();
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// 检测软件更新
        /// </summary>
        private void OnUpdateCheck()
        {
            DialogHelper.ShowUpdateDialog();
        }

        #region GA回调

        private void CommonUrlAction_GACollectionAction(string cate, string action, string label)
        {
            // A login-expired dialog event marks the user unregistered on the UI thread. Every
            // event, including that one, is then forwarded to analytics.
            if (cate == "DialogOfLoginExpired")
            {
                DispatcherHelper.SyncRunOnUI(() =>
                {
                    IsRegistered = false;
                    GAHelper.UpdateDimension();
                });
            }
            GAHelper.Instance.SendGAReport(cate, action, label, true);
        }

        private void CommonUrlAction_BuyOtherAction(string obj)
        {
            WebSiteHelper.OpenWebSite(obj);
        }

        #endregion

        /// <summary>
        /// 语言改变
        /// </summary>
        /// <param name="obj"></param>
        private void OnLanguageChanged(object obj)
        {
            // Parameters that are not a LanguageItem are ignored. After switching, the selection
            // is recomputed from CurrentLanguage, so if the change does not take effect the
            // previous language stays selected.
            if (!(obj is LanguageItem item))
            {
                return;
            }
            LanguageHelper.Instance.ChangeLanguage(item.Info);
            LanguageItems?.ForEach(p => p.IsSelected = p.Info == LanguageService.Instance.CurrentLanguage);
        }

        /// <summary>
        /// 购买
        /// </summary>
        private void OnBuy(object obj)
        {
            // A source tag is recorded only when one is passed; OnRegisterStateChanged uses it as
            // the label of the success report. Without a tag, the buy window opens with Title and
            // the previous source is kept.
            if (obj != null)
            {
                GAHelper.SendGAReport(GACategory.Active, GAction.BuyShow, obj.ToString());
                GAUserOperation.RegisterSuccFrom = obj.ToString();
                BuyHeper.ShowBuy(obj.ToString());
            }
            else
            {
                BuyHeper.ShowBuy("Title");
            }
        }

        /// <summary>
        /// 升级
        /// </summary>
        private void OnUpgrade(object obj)
        {
            // Upgrade always uses the fixed source Main_Upgrade and opens the buy dialog through
            // DialogHelper instead of BuyHeper.
            GAHelper.SendGAReport(GACategory.Active, GAction.BuyShow, "Main_Upgrade");
            GAUserOperation.RegisterSuccFrom = "Main_Upgrade";
            DialogHelper.ShowBuyDialog("Main_Upgrade");
        }

        /// <summary>
        /// 激活
        /// </summary>
        private void OnRegister(object obj)
        {
            // Only a non-null parameter overwrites the stored purchase source.
            if (obj != null)
            {
                GAUserOperation.RegisterSuccFrom = obj.ToString();
            }

            BuyHeper.ShowReigster();
        }

        /// <summary>
        /// 帮助中心
        /// </summary>
        private void OnHelp()
        {
            __nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(ProductLinkType.HelpCenter, string.Empty);
        }

        /// <summary>
        /// 帮助中心
        /// </summary>
        private void OnHelpCenter()
        {
            // IsNXZ builds open HelpPage. All others open HelpCenter, which OnHelp always opens.
            __nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(MainAssemblyHelper.IsNXZ ? ProductLinkType.HelpPage : ProductLinkType.HelpCenter, string.Empty);
        }

        /// <summary>
        /// 反馈
        /// </summary>
        private void OnFaceback()
        {
            FeedBackCommonHeplers.ShowFeedBackDialog();
        }

        /// <summary>
        /// 查看日志
        /// </summary>
        private void OnLookLog()
        {
            try
            {
                // Opens the Logs folder next to the entry assembly in Explorer. The path is quoted
                // so spaces in it survive, and any error is ignored.
                System.Diagnostics.Process.Start("explorer.exe", string.Format("\"{0}\"", Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Logs")));
            }
            catch { }
        }

        /// <summary>
        /// 检测更新
        /// </summary>
        private void OnCheckUpdate()
        {
            UpgradeHelper.CheckUpdateWithMenu();
        }

        /// <summary>
        /// 关于产品
        /// </summary>
        private void OnAbout()
        {
            DialogHelper.ShowAboutDialog();
        }

        /// <summary>
        /// 检测菜单是否可用
        /// </summary>
        /// <returns></returns>
        private bool OnMenuCanExecute()
        {
            // Each can-execute query clears IsMenuChecked as a side effect, and the command is
            // always enabled.
            IsMenuChecked = false;
            return true;
        }

        /// <summary>
        /// 检测菜单是否可用
        /// </summary>
        /// <returns></returns>
        private bool OnMenuCanExecute(object obj)
        {
            // Overload for parameterised commands with the same effect.
            IsMenuChecked = false;
            return true;
        }

        /// <summary>
        /// 消息处理
        /// </summary>
        private void OnReceiveMsgObject(object obj, TipsType type)
        {
            // The current tip is cleared first, so its object does not carry over into the new
            // tip. For OpenBitLock, a payload that is not a PartitionInfo leaves LockPartition
            // null. TipObject is set before TipsType, so anything reacting to the type change
            // already sees the new object.
            OnCancelTips();
            // 保存解密数据
            if (type == TipsType.OpenBitLock)
            {
                try
                {
                    IsDecryptFailed = false;
                    LockPassword = string.Empty;
                    LockPartition = obj as PartitionInfo;
                }
                catch
                {
                }
            }
            TipObject = obj;
            TipsType = type;
        }

        /// <summary>
        /// 消息处理
        /// </summary>
        private void OnReceiveMsgObject(object obj, TopTipsType type)
        {
            // Same clear-then-set order for the top panel.
            OnCancelTopTips();
            TopTipsObject = obj;
            TopTipsType = type;
        }

        /// <summary>
        /// 取消提示
        /// </summary>
        private void OnCancelTips()
        {
            TipsType = TipsType.None;
            TipObject = null;
        }

        /// <summary>
        /// 取消提示
        /// </summary>
        private void OnCancelTopTips()
        {
            // Resetting to None also lifts the RefreshDisk guard in OnRefreshDiskInfo.
            TopTipsType = TopTipsType.None;
            TopTipsObject = null;
        }

        /// <summary>
        /// 软件更新回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnUpdaterInstallWillRelanchHandler(object sender, EventArgs args)
        {
            // Runs before the updater relaunches. It closes the log, kills the Monitor and ffmpeg
            // processes, and sends the close report synchronously so it completes before this
            // handler returns.
            LoggerHelper.Close();
            Win32Helper.KillProcess("Monitor", false);
            Win32Helper.KillProcess("ffmpeg", false);
            GAHelper.SendGAReportSync(GACategory.CrashRate, GAction.Close, "null");
        }

        /// <summary>
        /// 窗体关闭
        /// </summary>
        private void OnWindowClosing(CancelEventArgs e)
        {
            // Without a locator there is no page state to check, so the app shuts down at once.
            ViewModelLocator vml = Application.Current.Resources["Locator"] as ViewModelLocator;
            if (vml == null)
            {
                Application.Current.Shutdown(0);
                return;
            }
            // The warning text comes from a chain of checks in which each later match overwrites
            // the earlier one, so the last matching condition wins. For example, in PE mode with
            // pending partition tasks, the pending-task message is used.
            string msg = string.Empty;

            if (IsPEEnvironment)
            {
                msg = LanguageHelper.GetString("pe_closesysytem_tips");
            }

            // system migration 正在结束时候
            if (vml.LastSystemMigration != null && vml.LastSystemMigration.ViewType == MigrateViewType.AutoExceptInfo)
            {
                msg = LanguageHelper.GetString("Action_Tips12");
            }

            // 任务没有完成
            if (vml.LastPartitionManager != null && vml.LastPartitionManager.TaskListCount > 0)
            {
                msg = LanguageHelper.GetString("partition_close_pending_task");
            }

            // 数据搜索
            if (vml.LastFindOrRecoveryPartition != null && vml.LastFindOrRecoveryPartition.ViewType == RepairLostViewType.DiskScan)
            {
                msg = LanguageHelper.GetString("partition_excuting_closetip");
            }

            // 备份页面
            if (OperateType == OperateType.DataBackup && vml.LastBackupFiles != null && vml.LastBackupFiles.ViewType == FilesBackupViewType.FilesBackuping)
            {
                msg = LanguageHelper.GetString("BackingupLeave_DialogContetText");
            }

            if (OperateType == OperateType.DataBackup && vml.LastBackupFiles != null)
            {
                if (vml.LastBackupFiles.ViewType is FilesBackupViewType.FileExplore || vml.LastBackupFiles.ViewType is FilesBackupViewType.BackupFilesConfigureAscertain)
                {
                    msg = LanguageHelper.GetString("Backup_BackupProccessCloseApptip_DialogText");
                }
            }

            // While a pipe operation runs, the current page may replace the message. A non-empty
            // message on any page except DataBackup then blocks closing with an OK-only dialog. On
            // a page not listed, such as Toolkits, the earlier message is kept, and if it is
            // empty, closing continues.
            if (NamedPipeClient.Instance.IsExcuting)
            {
                switch (OperateType)
                {
                    // 系统转移
                    case OperateType.MigrateOS:
                        msg = LanguageHelper.GetString("system_close_tips");
                        break;
                    // 分区管理
                    case OperateType.PartitionManager:
                    case OperateType.DownloadUpdates:
                        msg = LanguageHelper.GetString("partition_excuting_closetip");
                        break;
                    // 磁盘克隆
                    case OperateType.DiskClone:
                        msg = LanguageHelper.GetString("cloning_closetip");
                        break;
                    case OperateType.FormatConversion:
                        msg = LanguageHelper.GetString("partition_excuting_closetip");
                        break;
                    case OperateType.PartitionRepair:
                        msg = LanguageHelper.GetString("partition_excuting_closetip");
                        break;
                    default:
                        break;
                }
                if (!string.IsNullOrWhiteSpace(msg) && OperateType != OperateType.DataBackup)
                {
                    DialogHelper.ShowDialog(msg, LanguageHelper.GetString("Btn_Ok"));
                    e.Cancel = true;
                    return;
                }
            }
            // In PE mode, a backup file still being parsed also cancels the close, with a warning
            // shown without waiting.
            if (IsPEEnvironment)
            {
                if (vml != null && vml.LastBackupRestorePE != null && vml.LastBackupRestorePE.PEPreviewViewType == PEBackupRestorePreviewViewType.BackupFileParsing)
                {
                    DialogHelper.ShowDialogAsync(LanguageHelper.GetString("Backup_Analyzing_CloseSuggest_DialogText"), LanguageHelper.GetString("Backup_Ok_Btn"), null, MessageIcon.Warn);
                    e.Cancel = true;
                    return;
                }
            }
            // Any remaining message becomes a confirm dialog, and declining cancels the close.
            // With no message, the app stops the AI scan and shuts down without asking.
            if (!string.IsNullOrWhiteSpace(msg) && !DialogHelper.ShowDialog(msg, LanguageHelper.GetString("partition_close_exit"),
                LanguageHelper.GetString("Btn_Cancel1")))
            {
                e.Cancel = true;
                return;
            }
            AIScanHelper.StopAIScan("CloseProgram");

            Application.Current.Shutdown(0);
        }

        /// <summary>
        /// 磁盘清理检查
        /// </summary>
        private void DiskEmptyCheck()
        {
            // Runs only for unregistered users with disks. The target is the largest disk whose
            // partitions are all unallocated. An empty partition list counts; a null one does not.
            if (!NewRegisterBuyHelper.IsRegisted && NamedPipeClient.Instance.HasDisk)
            {
                List<DiskInfo> datas = NamedPipeClient.Instance.DiskInfos;
                if (datas != null && datas.Any())
                {
                    DiskInfo otherDisk = datas.Where(s => s.Partitions?.All(t => t.Partition_type == PartitionType.Unallocated) == true).OrderByDescending(x => x.Total_size)?.FirstOrDefault();
                    DiskInfo systemDisk = datas.FirstOrDefault(s => s.Is_system_disk);
                    if (otherDisk != null && systemDisk != null)
                    {
                        // Used sizes are summed into Total_Used_Size on both disk objects before
                        // comparing.
                        otherDisk.Total_Used_Size = otherDisk.Partitions.Sum(x => x.Used_size);
                        systemDisk.Total_Used_Size = systemDisk.Partitions.Sum(x => x.Used_size);
                        // The margin is 20 × 1024³ (20 GiB if sizes are in bytes). The clone tip
                        // wins when the empty disk fits the system disk's used data plus the
                        // margin; otherwise the migrate tip needs only the system partition's used
                        // size plus the margin. With 100 GiB used on the system disk and 40 GiB on
                        // its system partition, a 128 GiB disk gets the clone tip, a 64 GiB disk
                        // the migrate tip, and a 50 GiB disk nothing.
                        if (otherDisk.Total_size >= systemDisk.Total_Used_Size + 20d * 1024 * 1024 * 1024)
                        {
                            GAHelper.SendGAReport(GACategory.Disk_Null_Space_Pop, GAction.Disk_Null_Tips, "Null");
                            DialogHelper.ShowDiskRiskTipDialog(systemDisk, otherDisk, DiskRiskTipViewType.EmptyDiskToClone);
                        }
                        else if (otherDisk.Total_size >= systemDisk.Partitions.FirstOrDefault(s => s.Is_system_partition)?.Used_size + 20d * 1024 * 1024 * 1024)
                        {
                            GAHelper.SendGAReport(GACategory.Disk_Null_Space_Pop, GAction.Disk_Null_Tips, "Null");
                            DialogHelper.ShowDiskRiskTipDialog(systemDisk, otherDisk, DiskRiskTipViewType.EmptyDiskToMigrate);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 磁盘风险
        /// </summary>
        private void DiskRiskCheck()
        {
            // Shows at most one risk dialog, and only for unregistered users. The checks run in
            // order: over-limit partition, then SMART attributes, then power-on hours. Each
            // trigger returns at once.
            if (!NewRegisterBuyHelper.IsRegisted && NamedPipeClient.Instance.HasDisk)
            {
                List<DiskInfo> datas = NamedPipeClient.Instance.DiskInfos;
                if (datas != null && datas.Any())
                {
                    DiskInfo systemDisk = datas.FirstOrDefault(s => s.Is_system_disk);
                    if (systemDisk != null)
                    {
                        systemDisk.Total_Used_Size = systemDisk.Partitions.Sum(x => x.Used_size);
                        // 超限空间提示
                        var partitions = systemDisk.Partitions.Where(s => s.Partition_type == WindowsPartitionManager.Models.PartitionType.Normal && s.IsOverLimit).OrderBy(x => x.Total_size).ToList();
                        // Candidates are normal over-limit partitions on the system disk, smallest
                        // first, and the first one whose menu offers Extend is reported. Before
                        // the dialog, systemDisk.Partitions is cleared and refilled with only that
                        // partition, so the dialog receives a disk carrying just the partition at
                        // risk.
                        if (partitions != null && partitions.Any())
                        {
                            foreach (WindowsPartitionManager.Models.PartitionInfo partition in partitions)
                            {
                                PartitionMenuConverter PMC = new PartitionMenuConverter();
                                List<PartitionOperation> partitionOperations = PMC.GetPartitionOperations(partition);
                                if (partitionOperations?.FirstOrDefault(s => s.Type == WindowsPartitionManager.Models.PartitionOperationType.Extend) != null)
                                {
                                    GAHelper.SendGAReport(GACategory.Disk_Space_Pop, GAction.Disk_Space_Tips, partition.Mount_point);
                                    systemDisk.Partitions.Clear();
                                    systemDisk.Partitions.Add(partition);
                                    DialogHelper.ShowDiskRiskTipDialog(systemDisk, DiskRiskTipViewType.OverLimitDiskTip, ErrorCode.OverLimit_Disk_ERROR);
                                    return;
                                }
                            }
                        }
                        // 健康状态提示
                        SmartInfo oldSmartInfo = SmartInfoHelper.Instance.SmartInfos?.FirstOrDefault(s => s.Index == systemDisk.Index);
                        // If there is no SMART data for the system disk's index, or conversion
                        // yields null, no health check runs.
                        if (oldSmartInfo == null)
                        {
                            return;
                        }
                        ShowSmartInfo newsmartInfo = SmartInfoHelper.ConverterSmartInfo(oldSmartInfo);
                        if (newsmartInfo == null)
                        {
                            return;
                        }
                        // Attributes are checked in collection order, and the first one over its
                        // threshold wins. Thresholds: Reallocated_Sector_Ct above 50 on SSD or
                        // above 0 otherwise, Current_Pending_Sector above 50,
                        // Offline_Uncorrectable 20 or more, and Reallocated_Event_Count 60 or
                        // more. A hard disk with one reallocated sector triggers; an SSD with 30
                        // does not.
                        foreach (ShowAttribute item in newsmartInfo.ShowAttributeCollection)
                        {
                            if (!String.IsNullOrEmpty(item?.AttributesName))
                            {
                                if (item.AttributesName == "Reallocated_Sector_Ct")
                                {
                                    if (item.OriginValue > ((systemDisk.Disk_type == WindowsPartitionManager.Models.DiskMediaType.SSD) ? 50 : 0))
                                    {
                                        GAHelper.SendGAReport(GACategory.Disk_Damage_Pop, GAction.Disk_Damage_Tips, $"RSC_{item.OriginValue}");
                                        DialogHelper.ShowDiskRiskTipDialog(systemDisk, DiskRiskTipViewType.DiskHealthyTip, ErrorCode.RSC_ERROR);
                                        return;
                                    }
                                }
                                if (item.AttributesName == "Current_Pending_Sector")
                                {
                                    if (item.OriginValue > 50)
                                    {
                                        GAHelper.SendGAReport(GACategory.Disk_Damage_Pop, GAction.Disk_Damage_Tips, $"CPSC_{item.OriginValue}");
                                        DialogHelper.ShowDiskRiskTipDialog(systemDisk, DiskRiskTipViewType.DiskHealthyTip, ErrorCode.CPSC_ERROR);
                                        return;
                                    }
                                }
                                if (item.AttributesName == "Offline_Uncorrectable")
                                {
                                    if (item.OriginValue >= 20)
                                    {
                                        GAHelper.SendGAReport(GACategory.Disk_Damage_Pop, GAction.Disk_Damage_Tips, $"USC_{item.OriginValue}");
                                        DialogHelper.ShowDiskRiskTipDialog(systemDisk, DiskRiskTipViewType.DiskHealthyTip, ErrorCode.USC_ERROR);
                                        return;
                                    }
                                }
                                if (item.AttributesName == "Reallocated_Event_Count")
                                {
                                    if (item.OriginValue >= 60)
                                    {
                                        GAHelper.SendGAReport(GACategory.Disk_Damage_Pop, GAction.Disk_Damage_Tips, $"REC_{item.OriginValue}");
                                        DialogHelper.ShowDiskRiskTipDialog(systemDisk, DiskRiskTipViewType.DiskHealthyTip, ErrorCode.REC_ERROR);
                                        return;
                                    }
                                }
                            }
                        }
                        // Reached only when no attribute triggered. Power-on hours above 10000 on
                        // SSD, or above 8000 otherwise, show the health tip, so 9000 hours
                        // triggers on a hard disk but not on an SSD. Missing hours count as 0.
                        if ((newsmartInfo?.PowerTimeOnHours ?? 0) > ((systemDisk.Disk_type == WindowsPartitionManager.Models.DiskMediaType.SSD) ? 10000 : 8000))
                        {
                            GAHelper.SendGAReport(GACategory.Disk_Damage_Pop, GAction.Disk_Damage_Tips, $"Power-On-Hours_{(newsmartInfo?.PowerTimeOnHours ?? 0)}");
                            DialogHelper.ShowDiskRiskTipDialog(systemDisk, DiskRiskTipViewType.DiskHealthyTip, ErrorCode.POH_ERROR);
                            return;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
