/*
 * Holds a bindable list of models plus a baseline snapshot, so a page can show items and later ask
 * which ones were edited. The constructor and UpdateItems both number items 0, 1, 2 and so on in
 * their Index and store each item's ShallowCopy in UntouchedList. GetChangedItems pairs each live
 * item with the snapshot entry of the same Index and returns those that no longer compare Equal.
 * LoadCommand calls the optional loader with a null argument, passes its result to UpdateItems,
 * and is disabled through IsBusy while it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xamarin.Forms;

namespace Procure.ViewModels
{
    public class ListViewModel<T>: INotifyPropertyChanged where T : BaseModel
    {
        /// <summary>
        /// Baseline of ShallowCopy results, matched to live items by Index rather than by position
        /// or reference.
        /// </summary>
        List<T> UntouchedList { get; set; }
        public ObservableCollection<T> List { get; set; }
        /// <summary>
        /// Optional loader. ExecuteLoadCommand calls it with null, and when it is null a load only
        /// toggles IsBusy.
        /// </summary>
        private Func<object, List<T>> Function { get; set; }
        public bool DoNotClear { get; set; }
        private Command loadCommand;

        private bool isBusy;

        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                // Skipping equal values keeps PropertyChanged from firing when nothing changed.
                if (isBusy == value) return;

                isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        protected void OnPropertyChanged(string name)
        {
            // Copies the handler to a local first, so a subscriber removed between the null check
            // and the call cannot leave it null.
            PropertyChangedEventHandler ph = PropertyChanged;
            if (ph != null)
            {
                ph(this, new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Commands

        public Command LoadCommand
        {
            get
            {
                // Created lazily once. Its can-execute test reads IsBusy, so ChangeCanExecute must
                // be raised whenever IsBusy flips, or bound controls will not update.
                return loadCommand ?? (loadCommand =
                    new Command(ExecuteLoadCommand, () => !IsBusy));
            }
        }
        #endregion Commands

        void ExecuteLoadCommand()
        {
            // Covers direct Execute calls made while a load is running, because CanExecute is only
            // consulted by bound controls.
            if (IsBusy) return;

            IsBusy = true;
            LoadCommand.ChangeCanExecute();
            if (Function != null)
            {
                // The loader runs synchronously on the calling thread, and its list replaces the
                // whole collection.
                var result = Function(null);
                UpdateItems(result);
            }
            IsBusy = false;
            LoadCommand.ChangeCanExecute();
        }

        List<T> GetUpdatedData(object arg)
        {
            return Function(arg);
        }

        /// <summary>
        /// Rebuilds both the visible list and the baseline, so edits made before this call no
        /// longer count as changes. The list must not be null, because ForEach is called on it
        /// directly; the constructor tolerates null, but this method does not.
        /// </summary>
        public void UpdateItems(List<T> list)
        {
            this.List.Clear();

            int i = 0;

            UntouchedList = new List<T>();

            list.ForEach(item =>
            {
                // Index is the only link between a live item and its baseline copy. For example,
                // the third item gets Index 2 and is later compared only with the baseline entry
                // whose Index is 2.
                item.Index = i;
                this.List.Add(item);
                UntouchedList.Add((T)item.ShallowCopy());
                i++;
            });
        }

        public ListViewModel(List<T> list, Func<object, List<T>> action = null)
        {
            Function = action;

            this.List =new ObservableCollection<T>();
            UntouchedList=new List<T>();
            int i = 0;
            if (list != null)
            {
                list.ForEach(item =>
                {
                    item.Index = i;
                    this.List.Add(item);
                    UntouchedList.Add((T)item.ShallowCopy());
                    i++;
                });
            }
        }

        /// <summary>
        /// Returns live items whose Equals against their baseline is false, and leaves out any item
        /// with no baseline of the same Index. For example, if an OrderDetail with Index 1 had
        /// Quantity 2 when loaded and now has 3, only that item comes back. The baseline is scanned
        /// once for every item.
        /// </summary>
        public List<T> GetChangedItems()
        {
            var items = new List<T>();
            List.ToList().ForEach(item =>
            {
                var untouched = UntouchedList.Where(o => item.Index == o.Index).FirstOrDefault();
                if(untouched != null)
                { 
                    if(!untouched.Equals(item))
                        { 
                        items.Add(item);
                    }
                }
            });

            return items;
        }
    }
}
