/*
 * Backs a guide dialog that shows eight step images in two groups of four, a blue-screen group and
 * a normal-start group, and enlarges any one of them on request. The constructor filters a table
 * of image addresses by the current language and by a site label taken from the assembly
 * trademark. It then starts one download per matching row without waiting for any of them. Each
 * image property yields a picture built into the application until a finished download replaces it
 * through the setter, whose change notice refreshes bound views. The open-image command maps a
 * step number from the view to one property, a step label and a caption.
 */
using TS.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.ViewModels;

namespace WindowsPartitionManager.Dialogs
{
    /// <summary>
    /// Holds one WPF image per guide step in a backing field. The getter fills a field only when it
    /// is null. A successful download always overwrites the field through the setter, whatever it
    /// held before.
    /// </summary>
    public class BackupRestoreGuideVM : PageVMBase
    {
        /// <summary>
        /// Lookup rows read only inside the constructor, where the matching subset is chosen;
        /// nothing reads the list afterwards. The same eight step keys repeat once per language and
        /// site pair, so a key alone never identifies a row. Only the combination of key, language
        /// and site narrows the choice, and in places even that combination occurs more than once.
        /// </summary>
        private List<ImageUrlInfo> ImageUrlInfos;

        /// <summary>
        /// Works in a fixed order: build the table, settle the language key, filter by language and
        /// site, then start the downloads. The downloads are started but not awaited, so the
        /// constructor returns at once and the view first shows the built-in pictures. Each picture
        /// is swapped as its own request finishes. A failed request leaves its step on the built-in
        /// picture, and no error reaches whoever created the view model.
        /// </summary>
        public BackupRestoreGuideVM()
        {
            // Each row holds four values: the step key that AssignImageProperty switches on, the
            // address to fetch, a language name compared with the current UI language, and a site
            // label compared with the one derived from the trademark. The rows are laid out in
            // blocks of eight, one block per language and site. Some rows give a pack URI for a
            // resource inside the application instead of a web address.
            ImageUrlInfos = new List<ImageUrlInfo>()
            {
                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://guide-images.example/guide/partition-manager/pslbfczzn1.png", LanguageKey = "zh-CN", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://guide-images.example/guide/partition-manager/pslbfczzn2.png", LanguageKey = "zh-CN", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "zh-CN", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://guide-images.example/guide/partition-manager/pslbfczzn3.png", LanguageKey = "zh-CN", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://guide-images.example/guide/partition-manager/pslbfczzn4.png", LanguageKey = "zh-CN", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://guide-images.example/guide/partition-manager/pslbfczzn5.png", LanguageKey = "zh-CN", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://guide-images.example/guide/partition-manager/pslbfczzn6.png", LanguageKey = "zh-CN", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://guide-images.example/guide/partition-manager/pslbfczzn7.png", LanguageKey = "zh-CN", Site = "telriRel" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://www.partition-help.example/images/4easypartition/toolkit-create-winpe.jpg?w=1200&h=700", LanguageKey = "zh-CN", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://www.partition-help.example/images/4easypartition/burn-the-program-to-usb.jpg?w=1200&h=700", LanguageKey = "zh-CN", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "zh-CN", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://www.partition-help.example/images/4easypartition/select-target-disk-pe.jpg?w=1200&h=700", LanguageKey = "zh-CN", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://www.partition-help.example/images/4easypartition/restore-from-system-backup.jpg?w=1200&h=700", LanguageKey = "zh-CN", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://www.partition-help.example/images/4easypartition/select-target-disk-to-restore.jpg?w=1200&h=700", LanguageKey = "zh-CN", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://www.partition-help.example/images/4easypartition/restoring-system-backup.jpg?w=1200&h=700", LanguageKey = "zh-CN", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://www.partition-help.example/images/4easypartition/restart-to-restore.jpg?w=1200&h=700", LanguageKey = "zh-CN", Site = "GaltaVia" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://www.product-guides.example/images/partition-manager/toolkit-create-winpe.jpg?w=1200&h=700", LanguageKey = "en-US", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://www.product-guides.example/images/partition-manager/select-disk-to-burn.jpg?w=1200&h=700", LanguageKey = "en-US", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "en-US", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://www.product-guides.example/images/partition-manager/restore-system-backup-pe.jpg?w=1200&h=700", LanguageKey = "en-US", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://www.product-guides.example/images/partition-manager/restore-from-system-backup.jpg?w=1200&h=700", LanguageKey = "en-US", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://www.product-guides.example/images/partition-manager/select-target-disk-to-restore.jpg?w=1200&h=700", LanguageKey = "en-US", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://www.product-guides.example/images/partition-manager/restore-system-backup.jpg?w=1200&h=700", LanguageKey = "en-US", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://www.product-guides.example/images/partition-manager/restart-to-restore.jpg?w=1200&h=700", LanguageKey = "en-US", Site = "telriRel" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://www.partition-help.example/images/4easypartition/toolkit-create-winpe.jpg?w=1200&h=700", LanguageKey = "en-US", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://www.partition-help.example/images/4easypartition/burn-the-program-to-usb.jpg?w=1200&h=700", LanguageKey = "en-US", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "en-US", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://www.partition-help.example/images/4easypartition/select-target-disk-pe.jpg?w=1200&h=700", LanguageKey = "en-US", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://www.partition-help.example/images/4easypartition/restore-from-system-backup.jpg?w=1200&h=700", LanguageKey = "en-US", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://www.partition-help.example/images/4easypartition/select-target-disk-to-restore.jpg?w=1200&h=700", LanguageKey = "en-US", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://www.partition-help.example/images/4easypartition/restoring-system-backup.jpg?w=1200&h=700", LanguageKey = "en-US", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://www.partition-help.example/images/4easypartition/restart-to-restore.jpg?w=1200&h=700", LanguageKey = "en-US", Site = "GaltaVia" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://www.product-guides.example/es/images/guide/partition-manager-new-guide/copia-de-seguridad-de-sistema/crear-winpe-paso-1.png?w=1193&h=691", LanguageKey = "es-ES", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://www.product-guides.example/es/images/guide/partition-manager-new-guide/copia-de-seguridad-de-sistema/crear-winpe-paso-2.png?w=1195&h=692", LanguageKey = "es-ES", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "es-ES", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://www.product-guides.example/es/images/guide/partition-manager-new-guide/copia-de-seguridad-de-sistema/restaurar-sistema-pe.png?w=1195&h=693", LanguageKey = "es-ES", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://www.product-guides.example/es/images/guide/partition-manager-new-guide/copia-de-seguridad-de-sistema/restaurar-copia-de-seguridad-de-sistema-1.png?w=1197&h=694", LanguageKey = "es-ES", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://www.product-guides.example/es/images/guide/partition-manager-new-guide/copia-de-seguridad-de-sistema/restaurar-copia-de-seguridad-de-sistema-2.png?w=1192&h=693", LanguageKey = "es-ES", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://www.product-guides.example/es/images/guide/partition-manager-new-guide/copia-de-seguridad-de-sistema/restaurar-copia-de-seguridad-de-sistema-3.png?w=1192&h=691", LanguageKey = "es-ES", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://www.product-guides.example/es/images/guide/partition-manager-new-guide/copia-de-seguridad-de-sistema/restaurar-copia-de-seguridad-de-sistema-4.png?w=1192&h=696", LanguageKey = "es-ES", Site = "telriRel" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://es.partition-help.example/images/guide/galtavia-4easypartition/copia-de-seguridad-de-sistema/crear-winpe-paso-1.png?w=1193&h=690", LanguageKey = "es-ES", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://es.partition-help.example/images/guide/galtavia-4easypartition/copia-de-seguridad-de-sistema/crear-winpe-paso-2.png?w=1192&h=691", LanguageKey = "es-ES", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "es-ES", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://es.partition-help.example/images/guide/galtavia-4easypartition/copia-de-seguridad-de-sistema/restaurar-sistema-pe.png?w=1190&h=690", LanguageKey = "es-ES", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://es.partition-help.example/images/guide/galtavia-4easypartition/copia-de-seguridad-de-sistema/restaurar-copia-de-seguridad-de-sistema-1.png?w=1193&h=691", LanguageKey = "es-ES", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://es.partition-help.example/images/guide/galtavia-4easypartition/copia-de-seguridad-de-sistema/restaurar-copia-de-seguridad-de-sistema-2.png?w=1191&h=690", LanguageKey = "es-ES", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://es.partition-help.example/images/guide/galtavia-4easypartition/copia-de-seguridad-de-sistema/restaurar-copia-de-seguridad-de-sistema-3.png?w=1191&h=690", LanguageKey = "es-ES", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://es.partition-help.example/images/guide/galtavia-4easypartition/copia-de-seguridad-de-sistema/restaurar-copia-de-seguridad-de-sistema-4.png?w=1193&h=692", LanguageKey = "es-ES", Site = "GaltaVia" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://www.product-guides.example/fr/images/guide/partition-manager/toolkit-create-winpe.jpg?w=1187&h=680", LanguageKey = "fr-FR", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://www.product-guides.example/fr/images/guide/partition-manager/select-disk-to-burn.jpg?w=1187&h=681", LanguageKey = "fr-FR", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "fr-FR", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://www.product-guides.example/fr/images/guide/partition-manager/restore-system-backup-pe.jpg?w=1183&h=682", LanguageKey = "fr-FR", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://www.product-guides.example/fr/images/guide/partition-manager/restore-from-system-backup.jpg?w=1185&h=670", LanguageKey = "fr-FR", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://www.product-guides.example/fr/images/guide/partition-manager/select-target-disk-to-restore.jpg?w=1176&h=677", LanguageKey = "fr-FR", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://www.product-guides.example/fr/images/guide/partition-manager/restore-system-backup.jpg?w=1185&h=679", LanguageKey = "fr-FR", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://www.product-guides.example/fr/images/guide/partition-manager/restart-to-restore.jpg?w=1201&h=700", LanguageKey = "fr-FR", Site = "telriRel" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://fr.partition-help.example/images/guide/4easypartition/toolkit-create-winpe.jpg?w=1182&h=676", LanguageKey = "fr-FR", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://fr.partition-help.example/images/guide/4easypartition/burn-the-program-to-usb.jpg?w=1189&h=683", LanguageKey = "fr-FR", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "fr-FR", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://fr.partition-help.example/images/guide/4easypartition/select-target-disk-pe.jpg?w=1188&h=670", LanguageKey = "fr-FR", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://fr.partition-help.example/images/guide/4easypartition/restore-from-system-backup.jpg?w=1182&h=678", LanguageKey = "fr-FR", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://fr.partition-help.example/images/guide/4easypartition/select-target-disk-to-restore.jpg?w=1181&h=678", LanguageKey = "fr-FR", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://fr.partition-help.example/images/guide/4easypartition/restoring-system-backup.jpg?w=1186&h=682", LanguageKey = "fr-FR", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://fr.partition-help.example/images/guide/4easypartition/restart-to-restore.jpg?w=1201&h=703", LanguageKey = "fr-FR", Site = "GaltaVia" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://www.product-guides.example/jp/images/telrirel-partition-manager/bsod-restore-step1.png?w=1197&h=697", LanguageKey = "ja-JP", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://www.product-guides.example/jp/images/telrirel-partition-manager/bsod-restore-step2.png?w=1197&h=698", LanguageKey = "ja-JP", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "ja-JP", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://www.product-guides.example/jp/images/telrirel-partition-manager/bsod-restore-step3.png?w=1191&h=693", LanguageKey = "ja-JP", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://www.product-guides.example/jp/images/telrirel-partition-manager/system-restore-step1.png?w=1202&h=699", LanguageKey = "ja-JP", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://www.product-guides.example/jp/images/telrirel-partition-manager/system-restore-step2.png?w=1191&h=691", LanguageKey = "ja-JP", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://www.product-guides.example/jp/images/telrirel-partition-manager/system-restore-step3.png?w=1189&h=689", LanguageKey = "ja-JP", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://www.product-guides.example/jp/images/telrirel-partition-manager/system-restore-step4.png?w=1189&h=689", LanguageKey = "ja-JP", Site = "telriRel" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://jp.partition-help.example/images/topics/computer-data-transfer/bsod-restore-step1.png?w=1195&h=691", LanguageKey = "ja-JP", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://jp.partition-help.example/images/topics/computer-data-transfer/bsod-restore-step2.png?w=1195&h=691", LanguageKey = "ja-JP", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "ja-JP", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://jp.partition-help.example/images/topics/computer-data-transfer/bsod-restore-step3.png?w=1195&h=691", LanguageKey = "ja-JP", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://jp.partition-help.example/images/topics/computer-data-transfer/system-restore-step1.png?w=1195&h=690", LanguageKey = "ja-JP", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://jp.partition-help.example/images/topics/computer-data-transfer/system-restore-step2.png?w=1195&h=690", LanguageKey = "ja-JP", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://jp.partition-help.example/images/topics/computer-data-transfer/system-restore-step3.png?w=1195&h=690", LanguageKey = "ja-JP", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://jp.partition-help.example/images/topics/computer-data-transfer/system-restore-step4.png?w=1195&h=690", LanguageKey = "ja-JP", Site = "GaltaVia" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://www.product-guides.example/br/images/guide/partition-manager-guide/toolkit-criar-winpe.png?w=1193&h=691", LanguageKey = "pt-BR", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://www.product-guides.example/br/images/guide/partition-manager-guide/selecionar-disco-para-criar.png?w=1193&h=692", LanguageKey = "pt-BR", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "pt-BR", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://www.product-guides.example/br/images/guide/partition-manager-guide/restaurar-backup-de-sistema-pe.png?w=1190&h=692", LanguageKey = "pt-BR", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://www.product-guides.example/br/images/guide/partition-manager-guide/restaurar-de-backup-de-sistema.png?w=1193&h=693", LanguageKey = "pt-BR", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://www.product-guides.example/br/images/guide/partition-manager-guide/selecionar-disco-de-destino-para-restaurar.png?w=1188&h=687", LanguageKey = "pt-BR", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://www.product-guides.example/br/images/guide/partition-manager-guide/restaurando-backup-de-sistema.png?w=1192&h=691", LanguageKey = "pt-BR", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://www.product-guides.example/br/images/guide/partition-manager-guide/reiniciar-para-restaurar.png?w=1189&h=690", LanguageKey = "pt-BR", Site = "telriRel" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://br.partition-help.example/images/4easypartition-guide/toolkit-criar-winpe.png?w=1190&h=687", LanguageKey = "pt-BR", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://br.partition-help.example/images/4easypartition-guide/selecionar-disco-para-criar.png?w=1190&h=690", LanguageKey = "pt-BR", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "pt-BR", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://br.partition-help.example/images/4easypartition-guide/restaurar-backup-de-sistema-pe.png?w=1191&h=689", LanguageKey = "pt-BR", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://br.partition-help.example/images/4easypartition-guide/restaurar-de-backup-de-sistema.png?w=1190&h=690", LanguageKey = "pt-BR", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://br.partition-help.example/images/4easypartition-guide/selecionar-disco-de-destino-para-restaurar.png?w=1189&h=689", LanguageKey = "pt-BR", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://br.partition-help.example/images/4easypartition-guide/restaurando-backup-de-sistema.png?w=1183&h=677", LanguageKey = "pt-BR", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://br.partition-help.example/images/4easypartition-guide/reiniciar-para-restaurar.png?w=1191&h=688", LanguageKey = "pt-BR", Site = "GaltaVia" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://www.product-guides.example/tw/images/product/telrirel-partition-manager/toolkit-create-winpe.jpg?w=1201&h=697", LanguageKey = "zh-TW", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://www.product-guides.example/tw/images/product/telrirel-partition-manager/select-disk-to-burn.jpg?w=1202&h=698", LanguageKey = "zh-TW", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "zh-TW", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://www.product-guides.example/tw/images/product/telrirel-partition-manager/restore-system-backup-pe.jpg?w=1201&h=697", LanguageKey = "zh-TW", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://www.product-guides.example/tw/images/product/telrirel-partition-manager/restore-from-system-backup.jpg?w=1201&h=703", LanguageKey = "zh-TW", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/NormalStart_Second.png", LanguageKey = "zh-TW", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://www.product-guides.example/tw/images/product/telrirel-partition-manager/restore-system-backup.jpg?w=1202&h=701", LanguageKey = "zh-TW", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://www.product-guides.example/tw/images/product/telrirel-partition-manager/restart-to-restore.jpg?w=1201&h=699", LanguageKey = "zh-TW", Site = "telriRel" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://tw.partition-help.example/images/support/toolkit-create-winpe.jpg?w=1201&h=704", LanguageKey = "zh-TW", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://tw.partition-help.example/images/support/select-disk-to-burn.jpg?w=1201&h=698", LanguageKey = "zh-TW", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "zh-TW", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://tw.partition-help.example/images/support/restore-system-backup-pe.jpg?w=1201&h=699", LanguageKey = "zh-TW", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://tw.partition-help.example/images/support/restore-from-system-backup.jpg?w=1201&h=700", LanguageKey = "zh-TW", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://tw.partition-help.example/images/support/select-target-disk-to-restore.jpg?w=1201&h=698", LanguageKey = "zh-TW", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://tw.partition-help.example/images/support/restore-system-backup.jpg?w=1200&h=698", LanguageKey = "zh-TW", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://tw.partition-help.example/images/support/restart-to-restore.jpg?w=1201&h=698", LanguageKey = "zh-TW", Site = "GaltaVia" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://www.product-guides.example/kr/images/partition-manager/toolkit-create-winpe.png?w=1200&h=700", LanguageKey = "ko-KR", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://www.product-guides.example/kr/images/partition-manager/select-disk-to-burn.png?w=1200&h=700", LanguageKey = "ko-KR", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "ko-KR", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://www.product-guides.example/kr/images/partition-manager/restore-system-backup-pe.jpg?w=1200&h=700", LanguageKey = "ko-KR", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://www.product-guides.example/kr/images/partition-manager/restore-from-system-backup.jpg?w=1200&h=700", LanguageKey = "ko-KR", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://www.product-guides.example/kr/images/partition-manager/select-target-disk-to-restore.jpg?w=1200&h=700", LanguageKey = "ko-KR", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://www.product-guides.example/kr/images/partition-manager/restore-system-backup.jpg?w=1200&h=700", LanguageKey = "ko-KR", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://www.product-guides.example/kr/images/partition-manager/restart-to-restore.jpg?w=1200&h=700", LanguageKey = "ko-KR", Site = "telriRel" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://kr.partition-help.example/images/partition-manager-program/toolkit-create-winpe.png?w=1200&h=700", LanguageKey = "ko-KR", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://kr.partition-help.example/images/partition-manager-program/select-disk-to-burn.png?w=1200&h=700", LanguageKey = "ko-KR", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "ko-KR", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://kr.partition-help.example/images/partition-manager-program/restore-system-backup-pe.jpg?w=1200&h=700", LanguageKey = "ko-KR", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://kr.partition-help.example/images/partition-manager-program/restore-from-system-backup.jpg?w=1200&h=700", LanguageKey = "ko-KR", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://kr.partition-help.example/images/partition-manager-program/select-target-disk-to-restore.jpg?w=1200&h=700", LanguageKey = "ko-KR", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://kr.partition-help.example/images/partition-manager-program/restore-system-backup.jpg?w=1200&h=700", LanguageKey = "ko-KR", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://kr.partition-help.example/images/partition-manager-program/restart-to-restore.jpg?w=1200&h=700", LanguageKey = "ko-KR", Site = "GaltaVia" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://www.product-guides.example/ru/images/guide/partition-manager-guide/product/toolkit-create-winpe.png?w=1199&h=697", LanguageKey = "ru-RU", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://www.product-guides.example/ru/images/guide/partition-manager-guide/product/select-disk-to-burn.png?w=1196&h=695", LanguageKey = "ru-RU", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "ru-RU", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://www.product-guides.example/ru/images/guide/partition-manager-guide/product/restore-system-backup-pe.png?w=1198&h=698", LanguageKey = "ru-RU", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://www.product-guides.example/ru/images/guide/partition-manager-guide/product/restore-from-system-backup.png?w=1196&h=694", LanguageKey = "ru-RU", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://www.product-guides.example/ru/images/guide/partition-manager-guide/product/select-target-disk-to-restore.png?w=1194&h=697", LanguageKey = "ru-RU", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/NormalStart_Third.png", LanguageKey = "ru-RU", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://www.product-guides.example/ru/images/guide/partition-manager-guide/product/restart-to-restore.png?w=1196&h=699", LanguageKey = "ru-RU", Site = "telriRel" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://www.partition-help.example/images/4easypartition/toolkit-create-winpe.jpg?w=1200&h=700", LanguageKey = "ru-RU", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://www.partition-help.example/images/4easypartition/burn-the-program-to-usb.jpg?w=1200&h=700", LanguageKey = "ru-RU", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "ru-RU", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://www.partition-help.example/images/4easypartition/select-target-disk-pe.jpg?w=1200&h=700", LanguageKey = "ru-RU", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://www.partition-help.example/images/4easypartition/restore-from-system-backup.jpg?w=1200&h=700", LanguageKey = "ru-RU", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://www.partition-help.example/images/4easypartition/select-target-disk-to-restore.jpg?w=1200&h=700", LanguageKey = "ru-RU", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://www.partition-help.example/images/4easypartition/restoring-system-backup.jpg?w=1200&h=700", LanguageKey = "ru-RU", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://www.partition-help.example/images/4easypartition/restart-to-restore.jpg?w=1200&h=700", LanguageKey = "ru-RU", Site = "GaltaVia" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://www.product-guides.example/images/partition-manager/toolkit-create-winpe.jpg?w=1200&h=700", LanguageKey = "nl-NL", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://www.product-guides.example/images/partition-manager/select-disk-to-burn.jpg?w=1200&h=700", LanguageKey = "nl-NL", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "nl-NL", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://www.product-guides.example/images/partition-manager/restore-system-backup-pe.jpg?w=1200&h=700", LanguageKey = "nl-NL", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://www.product-guides.example/images/partition-manager/restore-from-system-backup.jpg?w=1200&h=700", LanguageKey = "nl-NL", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://www.product-guides.example/images/partition-manager/select-target-disk-to-restore.jpg?w=1200&h=700", LanguageKey = "nl-NL", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://www.product-guides.example/images/partition-manager/restore-system-backup.jpg?w=1200&h=700", LanguageKey = "nl-NL", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://www.product-guides.example/images/partition-manager/restart-to-restore.jpg?w=1200&h=700", LanguageKey = "nl-NL", Site = "telriRel" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://www.partition-help.example/images/4easypartition/toolkit-create-winpe.jpg?w=1200&h=700", LanguageKey = "nl-NL", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://www.partition-help.example/images/4easypartition/burn-the-program-to-usb.jpg?w=1200&h=700", LanguageKey = "nl-NL", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "nl-NL", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://www.partition-help.example/images/4easypartition/select-target-disk-pe.jpg?w=1200&h=700", LanguageKey = "nl-NL", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://www.partition-help.example/images/4easypartition/restore-from-system-backup.jpg?w=1200&h=700", LanguageKey = "nl-NL", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://www.partition-help.example/images/4easypartition/select-target-disk-to-restore.jpg?w=1200&h=700", LanguageKey = "nl-NL", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://www.partition-help.example/images/4easypartition/restoring-system-backup.jpg?w=1200&h=700", LanguageKey = "nl-NL", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://www.partition-help.example/images/4easypartition/restart-to-restore.jpg?w=1200&h=700", LanguageKey = "nl-NL", Site = "GaltaVia" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://www.product-guides.example/images/partition-manager/toolkit-create-winpe.jpg?w=1200&h=700", LanguageKey = "cs-CZ", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://www.product-guides.example/images/partition-manager/select-disk-to-burn.jpg?w=1200&h=700", LanguageKey = "cs-CZ", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "cs-CZ", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://www.product-guides.example/images/partition-manager/restore-system-backup-pe.jpg?w=1200&h=700", LanguageKey = "cs-CZ", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://www.product-guides.example/images/partition-manager/restore-from-system-backup.jpg?w=1200&h=700", LanguageKey = "cs-CZ", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://www.product-guides.example/images/partition-manager/select-target-disk-to-restore.jpg?w=1200&h=700", LanguageKey = "cs-CZ", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://www.product-guides.example/images/partition-manager/restore-system-backup.jpg?w=1200&h=700", LanguageKey = "cs-CZ", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://www.product-guides.example/images/partition-manager/restart-to-restore.jpg?w=1200&h=700", LanguageKey = "cs-CZ", Site = "telriRel" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://www.partition-help.example/images/4easypartition/toolkit-create-winpe.jpg?w=1200&h=700", LanguageKey = "cs-CZ", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://www.partition-help.example/images/4easypartition/burn-the-program-to-usb.jpg?w=1200&h=700", LanguageKey = "cs-CZ", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "cs-CZ", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://www.partition-help.example/images/4easypartition/select-target-disk-pe.jpg?w=1200&h=700", LanguageKey = "cs-CZ", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://www.partition-help.example/images/4easypartition/restore-from-system-backup.jpg?w=1200&h=700", LanguageKey = "cs-CZ", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://www.partition-help.example/images/4easypartition/select-target-disk-to-restore.jpg?w=1200&h=700", LanguageKey = "cs-CZ", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://www.partition-help.example/images/4easypartition/restoring-system-backup.jpg?w=1200&h=700", LanguageKey = "cs-CZ", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://www.partition-help.example/images/4easypartition/restart-to-restore.jpg?w=1200&h=700", LanguageKey = "cs-CZ", Site = "GaltaVia" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://www.product-guides.example/images/partition-manager/toolkit-create-winpe.jpg?w=1200&h=700", LanguageKey = "it-IT", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://www.product-guides.example/images/partition-manager/select-disk-to-burn.jpg?w=1200&h=700", LanguageKey = "it-IT", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "it-IT", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://www.product-guides.example/images/partition-manager/restore-system-backup-pe.jpg?w=1200&h=700", LanguageKey = "it-IT", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://www.product-guides.example/images/partition-manager/restore-from-system-backup.jpg?w=1200&h=700", LanguageKey = "it-IT", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://www.product-guides.example/images/partition-manager/select-target-disk-to-restore.jpg?w=1200&h=700", LanguageKey = "it-IT", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://www.product-guides.example/images/partition-manager/restore-system-backup.jpg?w=1200&h=700", LanguageKey = "it-IT", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://www.product-guides.example/images/partition-manager/restart-to-restore.jpg?w=1200&h=700", LanguageKey = "it-IT", Site = "telriRel" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://www.partition-help.example/images/4easypartition/toolkit-create-winpe.jpg?w=1200&h=700", LanguageKey = "it-IT", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://www.partition-help.example/images/4easypartition/burn-the-program-to-usb.jpg?w=1200&h=700", LanguageKey = "it-IT", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "it-IT", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://www.partition-help.example/images/4easypartition/select-target-disk-pe.jpg?w=1200&h=700", LanguageKey = "it-IT", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://www.partition-help.example/images/4easypartition/restore-from-system-backup.jpg?w=1200&h=700", LanguageKey = "it-IT", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://www.partition-help.example/images/4easypartition/select-target-disk-to-restore.jpg?w=1200&h=700", LanguageKey = "it-IT", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://www.partition-help.example/images/4easypartition/restoring-system-backup.jpg?w=1200&h=700", LanguageKey = "it-IT", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://www.partition-help.example/images/4easypartition/restart-to-restore.jpg?w=1200&h=700", LanguageKey = "it-IT", Site = "GaltaVia" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://www.product-guides.example/images/partition-manager/toolkit-create-winpe.jpg?w=1200&h=700", LanguageKey = "ar-AE", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://www.product-guides.example/images/partition-manager/select-disk-to-burn.jpg?w=1200&h=700", LanguageKey = "ar-AE", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "ar-AE", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://www.product-guides.example/images/partition-manager/restore-system-backup-pe.jpg?w=1200&h=700 ", LanguageKey = "ar-AE", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://www.product-guides.example/images/partition-manager/restore-from-system-backup.jpg?w=1200&h=700", LanguageKey = "ar-AE", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://www.product-guides.example/images/partition-manager/select-target-disk-to-restore.jpg?w=1200&h=700", LanguageKey = "ar-AE", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://www.product-guides.example/images/partition-manager/restore-system-backup.jpg?w=1200&h=700", LanguageKey = "ar-AE", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://www.product-guides.example/images/partition-manager/restart-to-restore.jpg?w=1200&h=700", LanguageKey = "ar-AE", Site = "telriRel" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://www.partition-help.example/images/4easypartition/toolkit-create-winpe.jpg?w=1200&h=700", LanguageKey = "ar-AE", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://www.partition-help.example/images/4easypartition/burn-the-program-to-usb.jpg?w=1200&h=700", LanguageKey = "ar-AE", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "ar-AE", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://www.partition-help.example/images/4easypartition/select-target-disk-pe.jpg?w=1200&h=700", LanguageKey = "ar-AE", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://www.partition-help.example/images/4easypartition/restore-from-system-backup.jpg?w=1200&h=700", LanguageKey = "ar-AE", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://www.partition-help.example/images/4easypartition/select-target-disk-to-restore.jpg?w=1200&h=700", LanguageKey = "ar-AE", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://www.partition-help.example/images/4easypartition/restoring-system-backup.jpg?w=1200&h=700", LanguageKey = "ar-AE", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://www.partition-help.example/images/4easypartition/restart-to-restore.jpg?w=1200&h=700", LanguageKey = "ar-AE", Site = "GaltaVia" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://www.product-guides.example/de/images/partition-manager/guide-winpe-erstellen/winpe-wiederherstellen.png?w=1195&h=694", LanguageKey = "de-DE", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://www.product-guides.example/de/images/partition-manager/guide-winpe-erstellen/zielspeichergeraet-zum-brennen-waehlen.png?w=1193&h=689", LanguageKey = "de-DE", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "de-DE", Site = "telriRel" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://www.product-guides.example/de/images/partition-manager/guide-winpe-erstellen/backup-starten.png?w=1188&h=690", LanguageKey = "de-DE", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://www.product-guides.example/de/images/partition-manager/guide-winpe-erstellen/backup-wiederherstellen.png?w=1188&h=691", LanguageKey = "de-DE", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://www.product-guides.example/de/images/partition-manager/guide-winpe-erstellen/zielfestplatte-feststellen.png?w=1190&h=694", LanguageKey = "de-DE", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://www.product-guides.example/de/images/partition-manager/guide-winpe-erstellen/auf-vorgang-warten.png?w=1188&h=687", LanguageKey = "de-DE", Site = "telriRel" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://www.product-guides.example/de/images/partition-manager/guide-winpe-erstellen/erfolgreich-wiederherstellen.png?w=1192&h=691", LanguageKey = "de-DE", Site = "telriRel" },

                new ImageUrlInfo() { Key = "BlueScreen_FirstImage", Url = "https://de.partition-help.example/images/4easypartition/guide/winpe-erstellen.png?w=1195&h=691", LanguageKey = "de-DE", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_SecondImage", Url = "https://de.partition-help.example/images/4easypartition/guide/das-zielspeichergeraet-zum-brennen-waehlen.png?w=1192&h=693", LanguageKey = "de-DE", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_ThirdImage", Url = "pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png", LanguageKey = "de-DE", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "BlueScreen_FourthImage", Url = "https://de.partition-help.example/images/4easypartition/guide/backup-auswaehlen.png?w=1190&h=691", LanguageKey = "de-DE", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFirstImage", Url = "https://de.partition-help.example/images/4easypartition/guide/bestehende-backup-waehlen.png?w=1192&h=686", LanguageKey = "de-DE", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartSecondImage", Url = "https://de.partition-help.example/images/4easypartition/guide/zielgeraet-auswaehlen.png?w=1192&h=693", LanguageKey = "de-DE", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartThirdImage", Url = "https://de.partition-help.example/images/4easypartition/guide/vorgang-laeuft.png?w=1192&h=691", LanguageKey = "de-DE", Site = "GaltaVia" },
                new ImageUrlInfo() { Key = "NormalStartFourthImage", Url = "https://de.partition-help.example/images/4easypartition/guide/wiederherstellen-erfolgreich.png?w=1188&h=692", LanguageKey = "de-DE", Site = "GaltaVia" },
            };
            // Starts as the current UI language name. It is compared with each row's LanguageKey
            // by plain string equality, so it must match the table's spelling and case exactly,
            // such as "ja-JP".
            var langKey = LanguageHelper.Instance.LanguageInfo.Name;
            // Only these five trademark values take part in the language swap below. Under any
            // other trademark a "zh-CN" language key stays as it is, so the "zh-CN" rows are read.
            // The comparisons are exact and case-sensitive, so a trademark that differs only in
            // letter case counts as not listed.
            if (MainAssemblyHelper.Trademark == "telriRelNet" || MainAssemblyHelper.Trademark == "GaltaViaNet" || MainAssemblyHelper.Trademark == "PPCBing" || MainAssemblyHelper.Trademark == "telriRel" || MainAssemblyHelper.Trademark == "GaltaVia")
            {
                // Reads the language name again instead of langKey. At this point both hold the
                // same value, because nothing has changed langKey yet.
                if (LanguageHelper.Instance.LanguageInfo.Name == "zh-CN")
                {
                    // Worked case: trademark "PPCBing" with UI language "zh-CN" gives langKey
                    // "en-US" and site "telriRel", so the English telriRel rows are fetched. With
                    // trademark "GaltaVia" and "zh-CN", langKey also becomes "en-US", but the site
                    // is "GaltaVia". With trademark "telriRelNet" and "ja-JP", nothing is swapped
                    // and the eight "ja-JP" telriRel rows are fetched.
                    langKey = "en-US";
                }
            }
            // Language and site must match the row exactly, as case-sensitive strings. Only the
            // GaltaVia and GaltaViaNet trademarks read the "GaltaVia" rows. Every other trademark,
            // including PPCBing and telriRelNet, reads the "telriRel" rows. A language with no
            // rows, for example "en-GB", matches nothing, and all eight steps stay on their
            // built-in images.
            var list = ImageUrlInfos.Where(s => s.LanguageKey == langKey && s.Site == (MainAssemblyHelper.Trademark == "GaltaVia" || MainAssemblyHelper.Trademark == "GaltaViaNet" ? "GaltaVia" : "telriRel"));
            // The filtered sequence is deferred. Any() runs the filter once here and the foreach
            // runs it again over the same list, and both passes see the same rows because the list
            // does not change in between. With no matching rows nothing is started and every step
            // keeps its built-in picture.
            if (list != null && list.Any())
            {
                // Rows are visited in table order, but that only fixes the order in which requests
                // start, not the order in which they finish. When two matching rows share a key,
                // both downloads write the same property, and the view shows whichever finishes
                // last.
                foreach (var item in list)
                {
                    // The returned task is not awaited, so several requests run at once and the
                    // loop ends before any of them completes. Each call runs synchronously up to
                    // its first await. The protocol setting inside InitImage is therefore applied
                    // before the loop moves on to the next row.
                    InitImage(item);
                }
            }
        }


        /// <summary>
        /// Backing field for blue-screen step one. Null means neither the getter nor a download has
        /// produced an image yet.
        /// </summary>
        private BitmapImage _blueScreenFirstImage;

        /// <summary>
        /// Bound image for blue-screen step one, and the picture handed to the enlarged dialog for
        /// command parameter "1". The getter builds the built-in picture only when the field is
        /// null. It raises no change notice while doing so, because the caller is already reading
        /// the value.
        /// </summary>
        public BitmapImage BlueScreenFirstImage
        {
            // Lazy fill: the built-in picture is created on the first read and reused on later
            // reads until the setter replaces it.
            get
            {
                // Also covers a null assigned through the setter: the next read builds the
                // built-in picture again instead of returning null.
                if (_blueScreenFirstImage == null)
                {
                    // A new object is made each time the field is empty. A null assignment
                    // followed by a read therefore yields a different instance from the first
                    // built-in one.
                    _blueScreenFirstImage = new BitmapImage();
                    // BitmapImage follows the begin/end initialization pattern. UriSource must be
                    // set between BeginInit and EndInit, and changing it after EndInit throws
                    // InvalidOperationException, so these three steps must stay in this order.
                    _blueScreenFirstImage.BeginInit();
                    // The pack URI resolves to a resource compiled into the application assembly.
                    // This picture needs no network access and is what the step shows whenever a
                    // download fails or has not finished yet.
                    _blueScreenFirstImage.UriSource = new Uri("pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_First.png");
                    _blueScreenFirstImage.EndInit();
                }
                // Returns either the built-in picture or the latest assigned value, and never
                // null, because a null field is refilled just above.
                return _blueScreenFirstImage;
            }
            // AssignImageProperty calls this when a download for the key "BlueScreen_FirstImage"
            // succeeds. The setter is public, so code outside this class may also swap the
            // picture.
            set
            {
                // Assigns with no null or equality check. Any value, including the same image or
                // null, raises the change notice below.
                _blueScreenFirstImage = value;
                // The name passed here must equal the property name, because a WPF binding
                // refreshes only on a matching name. With a mismatch the view would stay on the
                // built-in picture even after a download lands.
                RaisePropertyChanged("BlueScreenFirstImage");
            }
        }

        /// <summary>
        /// Backing field for blue-screen step two, filled the same lazy way as step one.
        /// </summary>
        private BitmapImage _blueScreenSecondImage;

        /// <summary>
        /// Shown for command parameter "2". A download for the key "BlueScreen_SecondImage"
        /// replaces the built-in picture through the setter.
        /// </summary>
        public BitmapImage BlueScreenSecondImage
        {
            get
            {
                // An empty field here means no download for step two has landed yet, or a null was
                // assigned.
                if (_blueScreenSecondImage == null)
                {
                    _blueScreenSecondImage = new BitmapImage();
                    _blueScreenSecondImage.BeginInit();
                    // Built-in fallback for step two, loaded with the same BeginInit, UriSource,
                    // EndInit order as step one.
                    _blueScreenSecondImage.UriSource = new Uri("pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Second.png");
                    _blueScreenSecondImage.EndInit();
                }
                return _blueScreenSecondImage;
            }
            set
            {
                // Overwrites the field whether it held the built-in picture or an earlier
                // download.
                _blueScreenSecondImage = value;
                // Change notice for step two. This string must be updated together with any rename
                // of the property.
                RaisePropertyChanged("BlueScreenSecondImage");
            }
        }

        /// <summary>
        /// Backing field for blue-screen step three.
        /// </summary>
        private BitmapImage _blueScreenThirdImage;

        /// <summary>
        /// Shown for command parameter "3", the only case that passes true as the last argument to
        /// the enlarged-image dialog. Every BlueScreen_ThirdImage row in the table names the same
        /// built-in resource this getter loads, not a web address.
        /// </summary>
        public BitmapImage BlueScreenThirdImage
        {
            get
            {
                // Refilled from the built-in resource whenever the field is null, the same as the
                // other steps.
                if (_blueScreenThirdImage == null)
                {
                    _blueScreenThirdImage = new BitmapImage();
                    _blueScreenThirdImage.BeginInit();
                    // The built-in resource for step three, the same pack URI that the table rows
                    // for this key carry.
                    _blueScreenThirdImage.UriSource = new Uri("pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Third.png");
                    _blueScreenThirdImage.EndInit();
                }
                return _blueScreenThirdImage;
            }
            set
            {
                // Any image assigned here is what the dialog for parameter "3" receives on its
                // next open.
                _blueScreenThirdImage = value;
                // Change notice for step three, named to match the property.
                RaisePropertyChanged("BlueScreenThirdImage");
            }
        }

        /// <summary>
        /// Backing field for blue-screen step four.
        /// </summary>
        private BitmapImage _blueScreenFourthImage;

        /// <summary>
        /// Shown for command parameter "4", with the caption of the fourth blue-screen step. A
        /// download for "BlueScreen_FourthImage" replaces the built-in picture.
        /// </summary>
        public BitmapImage BlueScreenFourthImage
        {
            get
            {
                // An empty field triggers the built-in load below.
                if (_blueScreenFourthImage == null)
                {
                    _blueScreenFourthImage = new BitmapImage();
                    _blueScreenFourthImage.BeginInit();
                    // Built-in fallback for blue-screen step four.
                    _blueScreenFourthImage.UriSource = new Uri("pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/BlueScreen_Fourth.png");
                    _blueScreenFourthImage.EndInit();
                }
                return _blueScreenFourthImage;
            }
            set
            {
                // Overwrites the field whether it held the built-in picture or an earlier
                // download.
                _blueScreenFourthImage = value;
                // Change notice for step four, named to match the property.
                RaisePropertyChanged("BlueScreenFourthImage");
            }
        }


        /// <summary>
        /// Backing field for normal-start step one.
        /// </summary>
        private BitmapImage _normalStartFirstImage;

        /// <summary>
        /// Normal-start steps restart their numbering: this property is shown for command parameter
        /// "5" with step label "01". Its key has no underscore, unlike the blue-screen keys.
        /// </summary>
        public BitmapImage NormalStartFirstImage
        {
            get
            {
                // Same lazy fill as the blue-screen steps, from a different built-in resource.
                if (_normalStartFirstImage == null)
                {
                    _normalStartFirstImage = new BitmapImage();
                    _normalStartFirstImage.BeginInit();
                    // Built-in fallback for normal-start step one.
                    _normalStartFirstImage.UriSource = new Uri("pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/NormalStart_First.png");
                    _normalStartFirstImage.EndInit();
                }
                return _normalStartFirstImage;
            }
            set
            {
                // Overwrites the field whether it held the built-in picture or an earlier
                // download.
                _normalStartFirstImage = value;
                // Change notice for normal-start step one, named to match the property.
                RaisePropertyChanged("NormalStartFirstImage");
            }
        }


        /// <summary>
        /// Backing field for normal-start step two.
        /// </summary>
        private BitmapImage _normalStartSecondImage;

        /// <summary>
        /// Shown for command parameter "6". The "zh-TW" telriRel row for this key names the same
        /// built-in resource this getter loads, instead of a web address.
        /// </summary>
        public BitmapImage NormalStartSecondImage
        {
            get
            {
                // An empty field triggers the built-in load below.
                if (_normalStartSecondImage == null)
                {
                    _normalStartSecondImage = new BitmapImage();
                    _normalStartSecondImage.BeginInit();
                    // Built-in fallback for normal-start step two.
                    _normalStartSecondImage.UriSource = new Uri("pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/NormalStart_Second.png");
                    _normalStartSecondImage.EndInit();
                }
                return _normalStartSecondImage;
            }
            set
            {
                // Overwrites the field whether it held the built-in picture or an earlier
                // download.
                _normalStartSecondImage = value;
                // Change notice for normal-start step two, named to match the property.
                RaisePropertyChanged("NormalStartSecondImage");
            }
        }

        /// <summary>
        /// Backing field for normal-start step three.
        /// </summary>
        private BitmapImage _normalStartThirdImage;

        /// <summary>
        /// Shown for command parameter "7". The "ru-RU" telriRel row for this key names the
        /// built-in resource loaded here, instead of a web address.
        /// </summary>
        public BitmapImage NormalStartThirdImage
        {
            get
            {
                // An empty field triggers the built-in load below.
                if (_normalStartThirdImage == null)
                {
                    _normalStartThirdImage = new BitmapImage();
                    _normalStartThirdImage.BeginInit();
                    // Built-in fallback for normal-start step three.
                    _normalStartThirdImage.UriSource = new Uri("pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/NormalStart_Third.png");
                    _normalStartThirdImage.EndInit();
                }
                return _normalStartThirdImage;
            }
            set
            {
                // Overwrites the field whether it held the built-in picture or an earlier
                // download.
                _normalStartThirdImage = value;
                // Change notice for normal-start step three, named to match the property.
                RaisePropertyChanged("NormalStartThirdImage");
            }
        }

        /// <summary>
        /// Backing field for normal-start step four.
        /// </summary>
        private BitmapImage _normalStartFourthImage;

        /// <summary>
        /// Shown for command parameter "8", the last step of the normal-start group and the highest
        /// parameter OnOpenImage recognizes.
        /// </summary>
        public BitmapImage NormalStartFourthImage
        {
            get
            {
                // An empty field triggers the built-in load below.
                if (_normalStartFourthImage == null)
                {
                    _normalStartFourthImage = new BitmapImage();
                    _normalStartFourthImage.BeginInit();
                    // Built-in fallback for normal-start step four.
                    _normalStartFourthImage.UriSource = new Uri("pack://application:,,,/WindowsPartitionManager;component/Themes/Images/BackupGuide/NormalStart_Fourth.png");
                    _normalStartFourthImage.EndInit();
                }
                return _normalStartFourthImage;
            }
            set
            {
                // Overwrites the field whether it held the built-in picture or an earlier
                // download.
                _normalStartFourthImage = value;
                // Change notice for normal-start step four, named to match the property.
                RaisePropertyChanged("NormalStartFourthImage");
            }
        }

        /// <summary>
        /// Builds a fresh command around OnOpenImage on every read. A view that binds once keeps
        /// the instance it received, and because the command holds no state of its own, separate
        /// instances behave the same. The parameter is read as the step number in string form.
        /// </summary>
        public DelegateCommand<object> ExecuteOpenImageCommand
        {
            get { return new DelegateCommand<object>(OnOpenImage); }
        }

        /// <summary>
        /// Maps a step number from "1" to "8" to an image property, a two-digit step label and a
        /// localized caption, then opens the enlarged view. Steps 1 to 4 are the blue-screen group
        /// and 5 to 8 the normal-start group. The label restarts at "01" for the second group.
        /// </summary>
        private void OnOpenImage(object obj)
        {
            // The as-cast turns any non-string parameter, such as a boxed integer 3, into null, so
            // only string parameters reach the switch.
            string obj2 = obj as string;
            // A null or non-string parameter does nothing and raises no error.
            if (obj2 != null)
            {
                // Matching is exact: " 3" or "03" falls through every case and opens nothing.
                switch (obj2)
                {
                    case "1":
                        // Reading the property here builds the built-in picture if nothing has
                        // been loaded yet, so the dialog is never handed null. The caption text
                        // comes from the localized string for the key given.
                        DialogHelper.ShowBackupGuideBigImageDialog(BlueScreenFirstImage, "01", LanguageHelper.GetString("BackupRestore_Guide_BlueScreenStep1"), false);
                        break;
                    case "2":
                        DialogHelper.ShowBackupGuideBigImageDialog(BlueScreenSecondImage, "02", LanguageHelper.GetString("BackupRestore_Guide_BlueScreenStep2"), false);
                        break;
                    case "3":
                        // Same call shape as the other steps, except that the last argument is
                        // true; no other case passes true.
                        DialogHelper.ShowBackupGuideBigImageDialog(BlueScreenThirdImage, "03", LanguageHelper.GetString("BackupRestore_Guide_BlueScreenStep3"), true);
                        break;
                    case "4":
                        DialogHelper.ShowBackupGuideBigImageDialog(BlueScreenFourthImage, "04", LanguageHelper.GetString("BackupRestore_Guide_BlueScreenStep4"), false);
                        break;
                    case "5":
                        // The caption keys switch from the blue-screen set to the normal-start set
                        // here, while the label goes back to "01".
                        DialogHelper.ShowBackupGuideBigImageDialog(NormalStartFirstImage, "01", LanguageHelper.GetString("BackupRestore_Guide_NormalStartStep1"), false);
                        break;
                    case "6":
                        DialogHelper.ShowBackupGuideBigImageDialog(NormalStartSecondImage, "02", LanguageHelper.GetString("BackupRestore_Guide_NormalStartStep2"), false);
                        break;
                    case "7":
                        DialogHelper.ShowBackupGuideBigImageDialog(NormalStartThirdImage, "03", LanguageHelper.GetString("BackupRestore_Guide_NormalStartStep3"), false);
                        break;
                    case "8":
                        // Last recognized parameter; any other string leaves the switch without
                        // opening a dialog.
                        DialogHelper.ShowBackupGuideBigImageDialog(NormalStartFourthImage, "04", LanguageHelper.GetString("BackupRestore_Guide_NormalStartStep4"), false);
                        break;
                }
            }
        }

        /// <summary>
        /// Downloads one row's address and, on success, hands the decoded image to
        /// AssignImageProperty under the row's key. Returns true once the assignment step has
        /// completed and false when an exception is thrown along the way. A failure before the
        /// assignment leaves the step on whatever image it already had.
        /// </summary>
        private async Task<bool> InitImage(ImageUrlInfo item)
        {
            // Covers protocol setup, the request, decoding and the property assignment, so a
            // failure in any of them ends in the catch.
            try
            {
                // ServicePointManager.SecurityProtocol is static and applies to the whole process.
                // This assignment selects TLS 1.2 for later connections of the entire application,
                // not just this request, and it runs again for every row.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                // Creates a new HttpClient for each row; the using block disposes of it once the
                // image has been handed on.
                using (var _httpClient = new HttpClient())
                {
                    // GetStreamAsync throws for a non-success status code or an unreachable host,
                    // and the catch below turns that into a false result.
                    var stream = await _httpClient.GetStreamAsync(item.Url);
                    // A separate image object per download, so concurrent requests never share or
                    // overwrite each other's image before assignment.
                    BitmapImage bit = new BitmapImage();
                    bit.BeginInit();
                    // The response stream becomes the image source. It is set between BeginInit
                    // and EndInit, as the initialization pattern requires.
                    bit.StreamSource = stream;
                    bit.EndInit();

                    // Runs inside the using block after EndInit, so the image reaches its property
                    // before the client is disposed.
                    AssignImageProperty(item.Key, bit);
                }
                // Reached only when every step above has completed.
                return true;
            }
            catch (Exception)
            {
                //从网络中获取图片失败时,会默认显示程序中的本地图片
                return false;
            }
        }

        /// <summary>
        /// Routes a downloaded image to the property whose key matches. It goes through the setter,
        /// so the change notice fires and bound views refresh. An unknown key matches no case, and
        /// the image is dropped without error.
        /// </summary>
        private void AssignImageProperty(string key, BitmapImage image)
        {
            // Keys are compared exactly: the blue-screen keys contain an underscore and the
            // normal-start keys do not, and the table rows must use the same spelling.
            switch (key)
            {
                case "BlueScreen_FirstImage":
                    BlueScreenFirstImage = image; break;
                case "BlueScreen_SecondImage":
                    BlueScreenSecondImage = image; break;
                case "BlueScreen_ThirdImage":
                    BlueScreenThirdImage = image; break;
                case "BlueScreen_FourthImage":
                    BlueScreenFourthImage = image; break;
                case "NormalStartFirstImage":
                    NormalStartFirstImage = image; break;
                case "NormalStartSecondImage":
                    NormalStartSecondImage = image; break;
                case "NormalStartThirdImage":
                    NormalStartThirdImage = image; break;
                case "NormalStartFourthImage":
                    // Last case; any key other than these eight falls out of the switch.
                    NormalStartFourthImage = image; break;
            }
        }
    }
}
