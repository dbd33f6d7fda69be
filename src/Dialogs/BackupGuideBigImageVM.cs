/*
 * View model for a dialog that shows one guide step as an enlarged image, with its number, detail
 * text and a special flag. The constructor fills every value through its property setter, so each
 * one raises its change notification. The only command marks a mouse event as handled so that it
 * does not go on to other handlers.
 */
using System.Windows.Input;
using System.Windows.Media.Imaging;
using TS.MvvmLight.Command;
using WindowsPartitionManager.ViewModels;
namespace WindowsPartitionManager.Dialogs
{
    public class BackupGuideBigImageVM: PageVMBase
    {
        #region bool
        private BitmapImage _showImage;
        private string _number;
        private string _step_Detail;
        private bool _isSpecial;
        #endregion
        #region Property
        public BitmapImage ShowImage
        {
            get { return _showImage; }
            set
            {
                _showImage = value;
                this.RaisePropertyChanged("ShowImage");
            }
        }
        public string Number
        {
            get { return _number; }
            set { _number = value; RaisePropertyChanged("Number"); }
        }
        public string Step_Detail
        {
            get { return _step_Detail; }
            set { _step_Detail = value; RaisePropertyChanged("Step_Detail");}
        }
        public bool IsSpecial
        {
            get { return _isSpecial; }
            set {_isSpecial = value; RaisePropertyChanged("IsSpecial");}
        }
        /// <summary>
        /// The getter builds a new command on every read. The handler sets Handled on the mouse
        /// event, which stops a routed event from bubbling further, for example to a parent that
        /// would react to the same click.
        /// </summary>
        public DelegateCommand<MouseButtonEventArgs> ExcuteStopCommand => new DelegateCommand<MouseButtonEventArgs>(OnStop);
        private void OnStop(MouseButtonEventArgs e) => e.Handled = true;
        #endregion
        #region constructor
        public BackupGuideBigImageVM(BitmapImage showImage,string number,string step_Detail,bool isSpecial)
        {
            // Assigning through the properties rather than the fields raises PropertyChanged for
            // each value.
            ShowImage = showImage;
            Number = number;
            Step_Detail = step_Detail;
            IsSpecial = isSpecial;
        }
        #endregion
    }
}
