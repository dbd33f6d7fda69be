/*
 * Exercises the backup side through the program's singletons (BackupTaskManager, BackUpLogManager,
 * SqliteDataBaseManager, NamedPipeClient.Instance and Messenger.Default), so the task and log
 * stores under Configures outlive each test. Assertions therefore pick out the test's own task ids
 * rather than counting everything. xUnit builds a new BackupTests per test: its constructor makes
 * a private temp folder for backup files, the helpers record every task id and messenger recipient
 * they create, and Dispose undoes them. Replies from the backup core are simulated by sending a
 * BaseLibCommunicationInfo<string> on Messenger.Default with the BackUpAndRestore token, which
 * reaches the listening view models synchronously. The restore dialog's view model is built
 * without its constructor and its private steps are invoked by name through reflection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CommonRegister.Helpers;
using Newtonsoft.Json;
using NLog;
using TS.MvvmLight.Messaging;
using WindowsPartitionManager.Dialogs;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Managers;
using WindowsPartitionManager.Models;
using WindowsPartitionManager.ViewModels;
using Xunit;

namespace WindowsPartitionManager.Tests
{
    /// <summary>
    /// The backup stores write into "Configures" beside the program assembly (there is no setting
    /// for it); the fixture removes that folder afterwards when the run created it.
    /// </summary>
    public class BackupConfiguresFixture : IDisposable
    {
        /// <summary>
        /// The folder sits beside the assembly that holds BackupTaskManager; the tests read
        /// BackupConfigure.json and BackupLogDocument.json from it to check what was written to
        /// disk, not just what is held in memory.
        /// </summary>
        public string ConfiguresDir { get; } = Path.Combine(Path.GetDirectoryName(typeof(BackupTaskManager).Assembly.Location), "Configures");

        /// <summary>
        /// Taken once, when xUnit creates the class fixture before the first test of the class, so
        /// a folder left by an earlier run or another class is never deleted.
        /// </summary>
        private readonly bool _existed;

        public BackupConfiguresFixture()
        {
            _existed = Directory.Exists(ConfiguresDir);
        }

        public void Dispose()
        {
            // Deletes only a folder this run brought into being; the recursive delete also removes
            // both stores and anything else written there.
            if (!_existed && Directory.Exists(ConfiguresDir))
            {
                Directory.Delete(ConfiguresDir, true);
            }
        }
    }

    /// <summary>
    /// Backup side: the backup page, the task and log stores, the SQLite tree of a file backup, the
    /// replies of the backup core as the view models receive them, the manager and the restore
    /// dialog. The restore dialog's constructor (BackupRestoreImpartVM) cannot run without WPF: its
    /// PreviewViewType setter calls MessageDialog; so it is made without it (RestoreDialog).
    /// </summary>
    public class BackupTests : IClassFixture<BackupConfiguresFixture>, IDisposable
    {
        /// <summary>
        /// 1024 × 1024 bytes; the disk tests give offsets and sizes in bytes as multiples of it,
        /// e.g. 150 * MiB = 157286400.
        /// </summary>
        private const long MiB = 1048576;

        private readonly BackupConfiguresFixture _fixture;
        /// <summary>
        /// Guid "N" format is 32 hex digits without hyphens; since each test gets its own instance,
        /// each test gets its own folder.
        /// </summary>
        private readonly string _tempDir = Path.Combine(Path.GetTempPath(), "wpm-backup-tests-" + Guid.NewGuid().ToString("N"));
        private readonly List<string> _taskGuids = new List<string>();
        private readonly List<object> _recipients = new List<object>();

        public BackupTests(BackupConfiguresFixture fixture)
        {
            _fixture = fixture;
            Directory.CreateDirectory(_tempDir);
        }

        /// <summary>
        /// Recipients are unregistered first, so a reply sent by a later test cannot reach a view
        /// model from this one. Logs go before their tasks, and the temp folder that holds the
        /// backup files goes last.
        /// </summary>
        public void Dispose()
        {
            foreach (var recipient in _recipients)
            {
                Messenger.Default.Unregister(recipient);
            }
            foreach (var guid in _taskGuids)
            {
                // An import task id can be recorded twice (two imports share one task), so these
                // removals may run twice for the same id.
                BackUpLogManager.Instance.DeleteBackupLog(guid);
                BackupTaskManager.Instance.RemoveBackupTask(guid);
            }
            // The disk restore test puts its own disk list in this cached field; clearing it keeps
            // that list from reaching other tests.
            NamedPipeClient.Instance._diskInfos = null;
            Directory.Delete(_tempDir, true);
        }

        #region helpers

        /// <summary>
        /// Creates the parent folders, so a nested relative path such as "Sys1/Sys1.bk" works; the
        /// file holds the two characters "bk".
        /// </summary>
        private string NewBackupFile(string relativePath)
        {
            string path = Path.Combine(_tempDir, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "bk");
            return path;
        }

        private string NewTask(BackupTaskType type, string backupFile = null)
        {
            // Recorded for cleanup before the file is attached, so Dispose removes the task even
            // if the next call throws.
            string guid = BackupTaskManager.Instance.AddNewBackupTask(type);
            _taskGuids.Add(guid);
            if (backupFile != null)
            {
                // Without a backup file the task stays an unsaved draft (see the test of new tasks
                // below).
                BackupTaskManager.Instance.AddBackupSuccessDocument(guid, backupFile);
            }
            return guid;
        }

        private List<BackupTaskData> ReadBackupConfigure()
        {
            string path = Path.Combine(_fixture.ConfiguresDir, "BackupConfigure.json");
            // A missing store reads as an empty list rather than failing, so "not saved" and "no
            // file yet" look the same to the callers.
            return File.Exists(path) ? JsonConvert.DeserializeObject<List<BackupTaskData>>(File.ReadAllText(path)) : new List<BackupTaskData>();
        }

        /// <summary>
        /// Sends a reply as NamePipeBaseLibrary broadcasts it. The finish of a file list waits for
        /// the SQLite worker, so the send is bounded in time.
        /// </summary>
        private static void Reply(int requestCmd, StatusType status, object data, ErrorCode errorCode = ErrorCode.None, int dataType = 0)
        {
            // The payload travels as a JSON string, as the handlers expect; null data (a finish
            // without content) stays null instead of becoming the text "null".
            var info = new BaseLibCommunicationInfo<string>
            {
                Request_cmd = requestCmd,
                Status = status,
                Data_type = dataType,
                Error_code = errorCode,
                Data = data == null ? null : JsonConvert.SerializeObject(data),
            };
            // Messenger.Send runs handlers on the sending thread, so it is moved to a task and
            // waited on for at most 20 s; Wait returns false on timeout, failing the assertion,
            // and rethrows a handler's exception wrapped in an AggregateException.
            Assert.True(Task.Run(() => Messenger.Default.Send(info, ModuleIdType.BackUpAndRestore)).Wait(20000), "reply handler did not return");
        }

        private static void WaitUntil(Func<bool> condition)
        {
            // Polls every 50 ms; the deadline is checked after each failed check, so a timeout
            // fails at most one interval late.
            var end = DateTime.UtcNow.AddSeconds(20);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < end, "timed out");
                Thread.Sleep(50);
            }
        }

        private FilesBackupSourcePreviewVM NewFilePreview(string backupFile)
        {
            // The view model takes a fresh Files task that already has a backup file, and is
            // recorded so Dispose unregisters it from the messenger.
            var vm = new FilesBackupSourcePreviewVM(NewTask(BackupTaskType.FilesBackup, backupFile));
            _recipients.Add(vm);
            return vm;
        }

        /// <summary>
        /// The restore dialog's view model without its constructor, which needs WPF; it gets the
        /// logger the constructor would give it.
        /// </summary>
        private static BackupRestoreImpartVM RestoreDialog()
        {
            // GetUninitializedObject runs no constructor and no field initialiser, so every field
            // starts null, zero or false; a step that reads any other field needs the test to set
            // it first, as the file restore test does with _selectBackupValue.
            var vm = (BackupRestoreImpartVM)RuntimeHelpers.GetUninitializedObject(typeof(BackupRestoreImpartVM));
            // _logger is declared on VMBase, so it has to be looked up on that type; looking it up
            // on the derived type with these flags would not find the private field.
            typeof(VMBase).GetField("_logger", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, LogManager.GetLogger(nameof(BackupRestoreImpartVM)));
            return vm;
        }

        /// <summary>
        /// Calls one of the restore dialog's own steps.
        /// </summary>
        private static object Step(BackupRestoreImpartVM vm, string step, params object[] args)
        {
            // An unknown name yields a null method and a NullReferenceException; an exception
            // thrown inside the step comes back wrapped in TargetInvocationException.
            return typeof(BackupRestoreImpartVM).GetMethod(step, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, args);
        }

        /// <summary>
        /// One directory listing as the core reports it: the folder it lists (empty for the top
        /// level) and that folder's child folders and files.
        /// </summary>
        private static FilePreviewPipeMsgReceiveInfo Listing(string currentPath, PreviewDirInfo[] dirs, PreviewFileInfo[] files)
        {
            return new FilePreviewPipeMsgReceiveInfo
            {
                Current_path = currentPath,
                Childrens = new FilePreviewPipeMsgReceiveInfo.ChildrenInfo { Dirs = dirs.ToList(), Files = files.ToList() }
            };
        }

        #endregion

        #region add and select backup tasks (Configures/BackupConfigure.json)

        /// <summary>
        /// Choosing a backup type on the page adds a task of that type, selects it and sends its id
        /// to the type's configuration page; another type chosen before it is configured retypes
        /// the same task.
        /// </summary>
        [Fact]
        public void ChoosingABackupType_AddsASelectedTask_AndSendsItToItsConfigurationPage()
        {
            var page = new BackupMainPageVM();
            // A separate object listens for the page's outgoing messages, so its registrations can
            // be removed without touching the page's own.
            var recipient = new object();
            _recipients.Add(page);
            _recipients.Add(recipient);
            var sent = new List<(MsgType, string)>();
            foreach (var token in new[] { MsgType.BackupMainPageToSystemBackup, MsgType.BackupMainPageToFilesBackup })
            {
                // The foreach variable is new for each pass, so each handler records its own
                // token.
                Messenger.Default.Register<string>(recipient, token, id => sent.Add((token, id)));
            }

            // After "BackupSystem" the new task is selected, so its id is read back from the
            // manager instead of being returned by the command.
            page.ExecuteStartConfigureBackupTask.Execute("BackupSystem");
            string guid = BackupTaskManager.Instance.GetIsSelectedBackupTaskID();
            // This task was not made through NewTask, so it is recorded here for cleanup.
            _taskGuids.Add(guid);
            // Choosing another type before configuring keeps the same task id, so both messages
            // must carry the same guid.
            page.ExecuteStartConfigureBackupTask.Execute("BackupFiles");

            Assert.Equal(new[] { (MsgType.BackupMainPageToSystemBackup, guid), (MsgType.BackupMainPageToFilesBackup, guid) }, sent);
            Assert.Equal(BackupTaskType.FilesBackup, BackupTaskManager.Instance.GetIsSelectedBackupTaskType(guid));
            Assert.Equal(BackupFuctionViewType.BackupFiles, page.BackupFuctionType);
        }

        [Fact]
        public void NewBackupTask_IsSelected_AndIsSavedOnlyOnceItHasABackupFile()
        {
            string guid = NewTask(BackupTaskType.FilesBackup);

            Assert.Equal(guid, BackupTaskManager.Instance.GetIsSelectedBackupTaskID());
            Assert.Equal(BackupTaskType.FilesBackup, BackupTaskManager.Instance.GetIsSelectedBackupTaskType(guid));
            Assert.True(BackupTaskManager.Instance.HasNotConfigureBackupTaskData());
            // Only the in-memory list has the draft; the store on disk must not have it yet.
            Assert.DoesNotContain(ReadBackupConfigure(), t => t.BackupTask_Guid == guid);

            string file = NewBackupFile("files.bk");
            // The call returns the new document's own id, distinct from the task id, and that id
            // finds the document again below.
            string documentGuid = BackupTaskManager.Instance.AddBackupSuccessDocument(guid, file);

            // Assert.Single with a predicate returns the single match, so the entry is read back
            // from the file on disk.
            var saved = Assert.Single(ReadBackupConfigure(), t => t.BackupTask_Guid == guid);
            Assert.Equal(file, Assert.Single(saved.BackupSuccessDocuments).BackupFile_Path);
            Assert.Equal(file, BackupTaskManager.Instance.GetBackupSuccessDocument(documentGuid).BackupFile_Path);
            Assert.False(BackupTaskManager.Instance.HasNotConfigureBackupTaskData());
        }

        [Fact]
        public void NewBackupTask_ReplacesTheUnconfiguredDraft_AndIsNumberedAfterItsType()
        {
            string draft = NewTask(BackupTaskType.None);
            string first = NewTask(BackupTaskType.SystemBackup, NewBackupFile("sys1.bk"));
            // The draft of type None is gone once a real task with a file has been added.
            Assert.Null(BackupTaskManager.Instance.GetBackupTaskDataIsID(draft));

            string second = NewTask(BackupTaskType.SystemBackup);

            // The numbers are compared relative to each other because earlier tasks of the same
            // type may remain in the store; e.g. if the first is 3, the second must be 4.
            int firstNumber = BackupTaskManager.Instance.GetBackupTaskDataIsID(first).BackupTask_Type_ID;
            Assert.Equal(firstNumber + 1, BackupTaskManager.Instance.GetBackupTaskDataIsID(second).BackupTask_Type_ID);
        }

        #endregion

        #region import a .bk file

        [Fact]
        public void ImportedBackupFiles_AreKeptUnderOneImportTask_ThatIsNeverSelectedFirst()
        {
            string import1 = NewTask(BackupTaskType.UserImpartBackup, NewBackupFile("a.bk"));
            string import2 = NewTask(BackupTaskType.UserImpartBackup, NewBackupFile("b.bk"));

            // A second import returns the existing import task's id instead of creating a new
            // task.
            Assert.Equal(import1, import2);
            Assert.Equal(2, BackupTaskManager.Instance.GetBackupTaskDataIsID(import1).BackupSuccessDocuments.Count);
            // Selecting the first task skips the import task, whatever the order.
            Assert.NotEqual(import1, BackupTaskManager.Instance.SetFirstBackTaksIsSelect());
        }

        /// <summary>
        /// Only a Files backup goes on to the file listing; another type, or an error, is shown as
        /// not a backup of this program.
        /// </summary>
        [Theory]
        [InlineData(nameof(BackupType.Disk), nameof(ErrorCode.None))]
        [InlineData(nameof(BackupType.Files), nameof(ErrorCode.Failed_Unkonow))]
        public void FileTypeReply_OtherThanAFilesBackup_ShowsNotThisAppBackup(string typeName, string errorName)
        {
            // The theory data are enum names, parsed back here: a Disk backup without error, and a
            // Files backup with Failed_Unkonow; both must end as not this program's backup.
            var type = Enum.Parse<BackupType>(typeName);
            var errorCode = Enum.Parse<ErrorCode>(errorName);
            var vm = NewFilePreview(NewBackupFile("type.bk"));
            // Before any reply the preview waits in the parsing state.
            Assert.Equal(BackupRestorePreviewViewType.BackupFileParsing, vm.PreviewViewType);

            Reply((int)RequestCmdType.BackupFileTypePreview, StatusType.Finish, new BackupFileTypePreviewReceiveInfo { Backup_type = type }, errorCode);

            Assert.Equal(BackupRestorePreviewViewType.BackupFileNotThisAppBackup, vm.PreviewViewType);
        }

        #endregion

        #region restore files: the preview in the SQLite tree

        [Fact]
        public void FileListReplies_AreStoredInSqlite_AndBuildTheTreeOnFinish()
        {
            var vm = NewFilePreview(NewBackupFile("tree.bk"));
            // A Files type reply moves the preview on to receiving the file listing.
            Reply((int)RequestCmdType.BackupFileTypePreview, StatusType.Finish, new BackupFileTypePreviewReceiveInfo { Backup_type = BackupType.Files });

            // An empty current path marks the top level. 86400 seconds is one day after the Unix
            // epoch, which the assertion below expects shown as 1970-01-02 00:00:00.
            Reply((int)RequestCmdType.FilePreview, StatusType.Excuting, Listing("",
                new[] { new PreviewDirInfo { Name = "D:", Path = "D:\\", Last_modified_time = 86400 } }, new PreviewFileInfo[0]));
            // The file name contains a single quote, and it must arrive in the tree unchanged.
            Reply((int)RequestCmdType.FilePreview, StatusType.Excuting, Listing("D:\\",
                new[] { new PreviewDirInfo { Name = "Docs", Path = "D:\\Docs" } },
                new[] { new PreviewFileInfo { Name = "it's.txt", Path = "D:\\it's.txt", Size = 5 } }));
            // Executing replies are only stored; nothing is shown until the finish.
            Assert.Empty(vm.FilePreviewRootItems);
            // The finish carries no data; Reply bounds it in time because the finish waits for the
            // SQLite worker.
            Reply((int)RequestCmdType.FilePreview, StatusType.Finish, null);

            Assert.Equal(BackupRestorePreviewViewType.FilesBackupRestorePreview, vm.PreviewViewType);
            var root = Assert.Single(vm.FilePreviewRootItems);
            Assert.Equal("D:", root.Name);
            Assert.Equal("1970-01-02 00:00:00", root.LastMoidifiedDate);
            Assert.True(root.IsSelected);
            var docs = Assert.Single(root.Children, c => c.IsDirectory);
            // The Docs folder's contents are not loaded yet: its only child is a dummy
            // placeholder.
            Assert.True(Assert.Single(docs.Children).IsDummy);
            var file = Assert.Single(root.Children, c => !c.IsDirectory);
            // Size arrives as a double and Ending is the file's extension with its dot.
            Assert.Equal(("D:\\it's.txt", 5d, ".txt"), (file.FullPath, file.Size, file.Ending));
        }

        [Fact]
        public void SqliteTree_OfANewPreview_StartsEmpty()
        {
            Directory.CreateDirectory(_fixture.ConfiguresDir);
            var store = SqliteDataBaseManager.Instance;
            // A store session runs as init, queued inserts, SuccessStop, then IsRunFinish, which
            // turns true asynchronously and is therefore polled.
            store.SqliteAddDataInit();
            store.EnqueueTask(() => store.InsertBatchAsync(new List<PreviewDirInfo> { new PreviewDirInfo { Name = "C:", Path = "C:\\" } }, new List<PreviewFileInfo>(), "Root"));
            store.SuccessStop();
            WaitUntil(() => store.IsRunFinish);
            Assert.Equal("C:\\", Assert.Single(store.InDatabaseDirsTableReadData("Root")).Path);

            // A second session with nothing queued must leave the "Root" rows empty, so a new
            // preview never shows the previous file's entries.
            store.SqliteAddDataInit();
            store.SuccessStop();
            WaitUntil(() => store.IsRunFinish);
            Assert.Empty(store.InDatabaseDirsTableReadData("Root"));
        }

        #endregion

        #region restore files: the start and its licence

        /// <summary>
        /// Restoring files needs a licence: unregistered, the buy dialog opens (a window, WPF here)
        /// and nothing starts; registered, the ticked folders start restoring into the chosen one.
        /// </summary>
        [Theory]
        [InlineData(false, "ShowBuyDialog", "BackupPreview")]
        [InlineData(true, null, "BackupRestoring")]
        public void FileRestore_StartsOnlyWhenRegistered(bool registered, string stop, string view)
        {
            string guid = NewTask(BackupTaskType.FilesBackup);
            string document = BackupTaskManager.Instance.AddBackupSuccessDocument(guid, NewBackupFile("restore.bk"));
            var vm = RestoreDialog();
            // The dialog built without a constructor has no selected backup, so the document id is
            // written into the private field it reads.
            typeof(BackupRestoreImpartVM).GetField("_selectBackupValue", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, document);
            vm.FilePreviewRootItems = new ObservableCollection<FileManagerItem> { new FileManagerItem { FullPath = "D:\\Docs", IsCustom = true, IsChecked = true } };
            vm.FileRestoreSavePath = _tempDir;
            // Reset to unregistered in finally, so later tests never see a registered licence.
            NewRegisterBuyHelper.SetRegisteredForTest(registered);
            try
            {
                // The expected value names the step at which the run halts on WPF ("ShowBuyDialog"
                // when unregistered), or is null when the start runs through.
                Assert.Equal(stop, Wpf.StopsAt(() => vm.ExcuteStartRestoreFileBackup.Execute(null)));
                Assert.Equal(view, vm.ProcessViewType.ToString());
            }
            finally
            {
                NewRegisterBuyHelper.SetRegisteredForTest(false);
                // The start may have launched the progress timer; when unregistered it is never
                // made, hence the null check.
                vm._timerListenProcess?.Stop();
            }
        }

        /// <summary>
        /// Ticking a folder ticks the chosen roots that lie in it, and not a root whose name only
        /// begins the same.
        /// </summary>
        [Fact]
        public void FileRestore_TickingAFolder_TicksTheRootsInsideIt()
        {
            var vm = RestoreDialog();
            var data = new FileManagerItem { FullPath = "D:\\Data", IsChecked = true };
            // "D:\Data2" only begins with the ticked folder's path without lying inside it, so it
            // must stay unticked (null) while "D:\Data\Docs" is ticked.
            vm.FilePreviewRootItems = new ObservableCollection<FileManagerItem> { data, new FileManagerItem { FullPath = "D:\\Data\\Docs" }, new FileManagerItem { FullPath = "D:\\Data2" } };

            Step(vm, "OnCheckChangeCommand", data);

            Assert.Equal(new bool?[] { true, true, null }, vm.FilePreviewRootItems.Select(r => r.IsChecked));
        }

        #endregion

        #region restore files: the failed-file log, and the backup logs

        [Fact]
        public void PartialFileRestoreLog_IsSaved_AndListedByTheLogDialog()
        {
            string file = NewBackupFile("log.bk");
            string guid = NewTask(BackupTaskType.FilesBackup, file);
            var failed = new List<string> { "D:\\Docs\\locked.doc" };

            // "119/120" is the completeness text and the failed list holds the one file that was
            // not restored.
            BackUpLogManager.Instance.AddRestoreBackupFileSuccessLog(guid, RestoreModeType.Complete, "", "119/120", file, failed);

            // Checks the raw JSON on disk, so the failed path must be persisted, not only kept in
            // memory.
            string saved = File.ReadAllText(Path.Combine(_fixture.ConfiguresDir, "BackupLogDocument.json"));
            Assert.Contains("locked.doc", saved);
            var vm = new BackupLogManagerVM();
            // Single over every log: the store must hold only this test's log, which holds because
            // Dispose deletes each test's logs.
            var log = Assert.Single(vm.SuccBackupLogs);
            Assert.Equal(OperateLogType.ExecuteRestoreTaskSuccess, log.OperateLog_Type);
            Assert.Equal("119/120", log.OperateDetailInfo.BackupOrRestore_Completeness);
            Assert.Equal(failed, log.OperateDetailInfo.FailedFilePath_Collection);
            Assert.Empty(vm.FailBackupLogs);
        }

        /// <summary>
        /// A task or log store that cannot be read at start is kept aside before the next save
        /// writes the store anew.
        /// </summary>
        [Fact]
        public void DamagedStores_AreKeptAside_WhenTheNextSaveReplacesThem()
        {
            // A truncated JSON array that cannot be parsed.
            const string damaged = "[{\"BackupTask_Guid\":";
            Directory.CreateDirectory(_fixture.ConfiguresDir);
            void Reload(object manager, string file, string load)
            {
                File.WriteAllText(Path.Combine(_fixture.ConfiguresDir, file), damaged);
                // Invokes the private load method by name, so the singleton rereads its store as
                // it would at start.
                manager.GetType().GetMethod(load, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, null);
            }
            Reload(BackupTaskManager.Instance, "BackupConfigure.json", "BackupTaskInto");
            Reload(BackUpLogManager.Instance, "BackupLogDocument.json", "BackupLogInto");

            string file = NewBackupFile("kept.bk");
            // Adding a task with a file and a creation log makes both stores save.
            BackUpLogManager.Instance.AddCreateBackupLog(NewTask(BackupTaskType.FilesBackup, file), file, 2);

            foreach (var store in new[] { "BackupConfigure.json", "BackupLogDocument.json" })
            {
                string path = Path.Combine(_fixture.ConfiguresDir, store);
                Assert.Contains("kept.bk", File.ReadAllText(path));
                // The damaged text must sit unchanged in the ".bak" copy; it is deleted so a later
                // run does not begin with it.
                Assert.Equal(damaged, File.ReadAllText(path + ".bak"));
                File.Delete(path + ".bak");
            }
        }

        #endregion

        #region restore a disk or partition

        /// <summary>
        /// The restore dialog lists the local disks and finds the backed-up one by the check MD5 the
        /// backup recorded; its partitions that overlap a backed-up partition would be replaced in
        /// place. In place, the backed-up partitions and those local partitions are ticked, and the
        /// disk rows follow, since the start takes only the disks they mark.
        /// </summary>
        [Fact]
        public void DiskRestore_FindsTheBackedUpDiskByItsMd5_AndInPlaceTicksWhatItOverlaps()
        {
            // Both local disks are identical except for the serial: 1024 MiB GPT with partitions
            // over 1–101 MiB, 101–201 MiB and 300–350 MiB.
            DiskInfo Local(string serial) => new DiskInfo
            {
                Sector_size = 512, Total_size = 1024 * MiB, Dpt_type = PartitionTableType.GPT, Name = "Disk 0", Serial_number = serial, Product_name = "SSD",
                Partitions = new ObservableCollection<PartitionInfo>
                {
                    new PartitionInfo { Disk_offset = MiB, Total_size = 100 * MiB },
                    new PartitionInfo { Disk_offset = 101 * MiB, Total_size = 100 * MiB },
                    new PartitionInfo { Disk_offset = 300 * MiB, Total_size = 50 * MiB },
                }
            };
            NamedPipeClient.Instance._diskInfos = new List<DiskInfo> { Local("S1"), Local("S2") };
            // The MD5 is computed from S1's fields, so only the first disk matches. The backed-up
            // partition spans 1–151 MiB, overlapping the first two local partitions but not the
            // third, hence { true, true, false } below.
            var backedUp = new DiskPartitionManagerItem
            {
                DiskMD5 = MD5Helper.CountDiskChkMD5String(512, 1024 * MiB, PartitionTableType.GPT, "Disk 0", null, "S1", "SSD", null),
                PartitionManagerItems = new ObservableCollection<PartitionManagerItem> { new PartitionManagerItem { PartOffset = MiB, PartSize = 150 * MiB } }
            };
            var vm = RestoreDialog();
            vm.DiskPartManagerItemCollection = new ObservableCollection<DiskPartitionManagerItem> { backedUp };

            // Index 0 is the S1 disk, the first in the injected list.
            Step(vm, "UpdateDiskInfoResetInit");
            var (source, other) = (vm.DiskPartInfoItemCollection[0], vm.DiskPartInfoItemCollection[1]);
            Assert.True(vm.IsShowRestoreToSituBtn);
            Assert.Equal(new[] { true, true, false }, source.Partitions.Select(p => p.IsOriginalRestore));
            Assert.DoesNotContain(other.Partitions, p => p.IsOriginalRestore);

            vm.IsRestoreToSitu = true;

            // The backed-up disk is ticked; the source row reads null, not true, while only two of
            // its three partitions are ticked; the other disk stays false.
            Assert.Equal((true, null, false), (backedUp.IsChecked, source.IsSelectedCheck, other.IsSelectedCheck));
            // Equals the backed-up partition's size, 150 MiB.
            Assert.Equal(150 * MiB, vm.SourceItemSize);
        }

        /// <summary>
        /// MD5Helper is the program's own MD5: it must agree with the standard one across blocks.
        /// </summary>
        [Fact]
        public void Md5Helper_MatchesMd5_OverSeveralBlocks()
        {
            // 154 bytes: two full 64-byte blocks, then 26 bytes whose padding and length fit in a
            // third block; the reference is .NET's MD5 as lowercase hex.
            string input = new string('x', 150) + "disk";
            Assert.Equal(Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant(), MD5Helper.ComputeHash(input));
        }

        #endregion

        #region restore a system

        /// <summary>
        /// System restore in place: the backed-up system disk is laid on the chosen disk with the
        /// source's table, its partitions back to back from 1 MiB; the request is kept for a retry
        /// and the dialog shows the restore running on that disk. (The confirmation before it is a
        /// message box, WPF here.)
        /// </summary>
        [Fact]
        public void SystemRestoreInPlace_LaysTheBackedUpDiskOnTheChosenDisk()
        {
            // The source has a gap between its partitions: 1 MiB for 100 MiB, then 300 MiB for 50
            // MiB.
            var source = new DiskPartitionManagerItem
            {
                DptType = PartitionTableType.GPT,
                DiskMD5 = "md5",
                PartitionManagerItems = new ObservableCollection<PartitionManagerItem>
                {
                    new PartitionManagerItem { PartOffset = MiB, PartSize = 100 * MiB },
                    new PartitionManagerItem { PartOffset = 300 * MiB, PartSize = 50 * MiB },
                }
            };
            // The target uses MBR and already holds a normal partition, unlike the GPT source.
            var target = new DiskInfo
            {
                Device_id = @"\\.\PhysicalDrive1", Name = "Disk 1", Sector_size = 512, Dpt_type = PartitionTableType.MBR,
                Partitions = new ObservableCollection<PartitionInfo> { new PartitionInfo { Disk_offset = MiB, Partition_type = PartitionType.Normal } }
            };
            var vm = RestoreDialog();
            try
            {
                Step(vm, "StartRestoreSystemBackup", source, target, new BackupSuccessDocument { BackupFile_Path = @"E:\system.bk" });

                // The request is read from the private field that keeps it for a retry.
                var plan = (DiskRestorePipeMsgSendInfo)typeof(BackupRestoreImpartVM).GetField("_diskPartSenddata", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(vm);
                var disk = Assert.Single(plan.Disk_infos);
                // The table to initialise follows the source (GPT) rather than the target's MBR,
                // and boot repair is requested.
                Assert.Equal((@"E:\system.bk", "md5", @"\\.\PhysicalDrive1", InitDiskTableState.GPT, true), (plan.Backup_file_path, disk.Disk_md5, disk.Target_disk_path, disk.Init_disk_type, disk.Is_repair_boot));
                // Laid back to back: the second partition moves from 300 MiB to 1 + 100 = 101 MiB.
                Assert.Equal(new[] { MiB, 101 * MiB }, disk.Part_infos.Select(p => p.Target_part_offset));
                Assert.Empty(disk.Target_del_part_offsets);
                // In this state FileRestoreSavePath holds the target disk's name.
                Assert.Equal((BackupRestoreProcessViewType.BackupRestoring, "Disk 1"), (vm.ProcessViewType, vm.FileRestoreSavePath));
            }
            finally
            {
                vm._timerListenProcess?.Stop();
            }
        }

        #endregion

        #region verify a backup

        /// <summary>
        /// The verify dialog lists the finished backups and follows the backup core's replies to a
        /// disk backup's check: progress from the checked share, then the result from the finish's
        /// error code. (The dialog's window and the request to the core cannot run here.)
        /// </summary>
        [Theory]
        [InlineData("None", "BackupCheckSuccess")]
        [InlineData("Failed_Unkonow", "BackupCheckSelfFailed")]
        public void Verify_FollowsTheCoreProgressToItsResult(string errorName, string view)
        {
            string guid = NewTask(BackupTaskType.SystemBackup, NewBackupFile("verify.bk"));
            var vm = new BackupCheckCompleteVM(BackupTaskManager.Instance.BackupTasks);
            _recipients.Add(vm);
            // The dialog lists the backup tasks it is given, and this test's task must be the
            // first.
            Assert.Equal(guid, vm.BackupTasks[0].BackupTask_Guid);

            // A first report before the sizes are known is no progress, and the check goes on.
            var before = vm.ViewType;
            // An info with no sizes set, so both sizes are zero; the view and progress must not
            // change.
            Reply((int)RequestCmdType.DiskBackupVerify, StatusType.Excuting, new DiskBackUpVerifyPipeMsgReceiveInfo(), dataType: 5);
            Assert.Equal((before, 0d), (vm.ViewType, vm.Progress));
            Reply((int)RequestCmdType.DiskBackupVerify, StatusType.Excuting, new DiskBackUpVerifyPipeMsgReceiveInfo { Chk_size = 745, Chk_total_size = 1000 }, dataType: 5);
            // 745 of 1000 is 74.5 %, shown as 74: the progress is cut to a whole percent, not
            // rounded up to 75.
            Assert.Equal(74, vm.Progress);
            // The finish carries no data; its error code alone decides between success and
            // failure, and progress goes to 100 in both cases.
            Reply((int)RequestCmdType.DiskBackupVerify, StatusType.Finish, null, Enum.Parse<ErrorCode>(errorName));

            Assert.Equal((view, 100d), (vm.ViewType.ToString(), vm.Progress));
        }

        #endregion

        #region backup settings

        /// <summary>
        /// The compression level and "shut down when done" are saved to the program's settings
        /// (a settings file of its own in the temp folder here), and what was saved is what a reset
        /// of later edits goes back to.
        /// </summary>
        [Fact]
        public void BackupSettings_AreSaved_AndAResetGoesBackToThem()
        {
            string path = Path.Combine(_tempDir, "app.config");
            // A settings file with an empty appSettings section, so the only keys in it are those
            // the save writes.
            File.WriteAllText(path, "<?xml version=\"1.0\"?><configuration><appSettings/></configuration>");
            var settings = new ExeConfigurationFileMap { ExeConfigFilename = path };
            var configField = typeof(AppConfigHelper).GetField("_config", BindingFlags.NonPublic | BindingFlags.Instance);
            object original = configField.GetValue(AppConfigHelper.Instance);
            // Swaps the helper's private configuration for the temp file; finally puts the
            // original back so the real settings are never written.
            configField.SetValue(AppConfigHelper.Instance, ConfigurationManager.OpenMappedExeConfiguration(settings, ConfigurationUserLevel.None));
            try
            {
                var page = new BackupMainPageVM();
                _recipients.Add(page);
                page.CompressionLevel = 3;
                page.IsShutDown = true;
                // The edits alone mark the settings as unsaved.
                Assert.True(page.WhetherSaveSetting);

                page.ExecuteSaveBackupSettings.Execute(null);
                page.CompressionLevel = 9;
                // The reset must return to the saved 3, not keep the unsaved 9.
                page.ResetBackupSetting();

                // Reopened from the file, so the assertion checks what was written; values are
                // stored as text, "3" and "True".
                var saved = ConfigurationManager.OpenMappedExeConfiguration(settings, ConfigurationUserLevel.None).AppSettings.Settings;
                Assert.Equal(("3", "True"), (saved["BackUpFileCompressionLevel"].Value, saved["BackUpSuccessIsShutDownComputer"].Value));
                Assert.Equal((3, true, false), (page.CompressionLevel, page.IsShutDown, page.WhetherSaveSetting));
            }
            finally
            {
                configField.SetValue(AppConfigHelper.Instance, original);
            }
        }

        #endregion

        #region delete a backup task or file

        /// <summary>
        /// A backup file in a folder of its own name is a folder backup: the folder goes with it.
        /// </summary>
        [Theory]
        [InlineData("plain", "A.bk", false)]
        [InlineData("Sys1", "Sys1.bk", true)]
        public void DeletingABackupTask_RemovesItsFile_AndItsEntry(string folder, string name, bool folderGoes)
        {
            // "plain/A.bk" is a file in an unrelated folder, which stays; "Sys1/Sys1.bk" sits in a
            // folder of its own name, which goes with it.
            string file = NewBackupFile(Path.Combine(folder, name));
            string guid = NewTask(BackupTaskType.SystemBackup, file);

            // The file is deleted while the task still exists, then the entry is removed.
            BackupTaskManager.Instance.DeleteBackupFile(guid);
            BackupTaskManager.Instance.RemoveBackupTask(guid);

            Assert.False(File.Exists(file));
            Assert.Equal(folderGoes, !Directory.Exists(Path.Combine(_tempDir, folder)));
            Assert.DoesNotContain(ReadBackupConfigure(), t => t.BackupTask_Guid == guid);
        }

        #endregion

        #region backup manager

        [Fact]
        public void BackupManager_ListsEveryTasksFilesNewestFirst_OrOneTasksFiles()
        {
            string older = NewTask(BackupTaskType.FilesBackup, NewBackupFile("old.bk"));
            // Gives the two tasks distinct times, so newest-first order is certain.
            Thread.Sleep(20);
            string newer = NewTask(BackupTaskType.DiskOrPartitionBackup, NewBackupFile("new.bk"));

            // A null id lists the documents of every task; the list is filtered to this test's two
            // because other tasks may remain in the store.
            var all = new BackupTaskManageVM(null);
            _recipients.Add(all);
            var ours = all.BackupSuccessDocumentList.Where(d => d.BackupTask_Guid == older || d.BackupTask_Guid == newer).Select(d => d.BackupTask_Guid);
            Assert.Equal(new[] { newer, older }, ours);
            // With no task given, the selection defaults to the first task in the name list.
            Assert.Equal(all.SelectBackupValue, all.BackupTaskNameList[0].BackupTask_Guid);

            // With a task id, only that task's documents are listed.
            var one = new BackupTaskManageVM(older);
            _recipients.Add(one);
            Assert.Equal(older, Assert.Single(one.BackupSuccessDocumentList).BackupTask_Guid);
        }

        #endregion
    }
}
