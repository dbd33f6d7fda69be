/*
 * Bindable item with a three-state IsTrue, two display texts and a Flag; each notifying setter
 * raises its change notice only when the value really changes.
 */
using TS.MvvmLight;

namespace WindowsPartitionManager.Models
{
    public class ShowSingleCheckInfo : BindBase
    {
        /// <summary>
        /// Nullable, so null is a third state besides true and false, and the != check treats null
        /// and false as different values.
        /// </summary>
        private bool? _isTrue;
        public bool? IsTrue
        {
            get { return _isTrue; }
            set
            {
                if (_isTrue != value)
                {
                    _isTrue = value;
                    RaisePropertyChanged("IsTrue");
                }
            }
        }
        /// <summary>
        /// Plain auto-property with no change notice, unlike its neighbours, so a bound view will
        /// not see later changes to it.
        /// </summary>
        public string LangKey { get; set; }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }
        private string _value;
        public string Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    RaisePropertyChanged("Value");
                }
            }
        }
        private bool _flag;
        public bool Flag
        {
            get { return _flag; }
            set
            {
                if (_flag != value)
                {
                    _flag = value;
                    RaisePropertyChanged("Flag");
                }
            }
        }
    }
}
