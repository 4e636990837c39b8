// Stand-in for the host's API, written from this project's calls.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using UiViewModels.ActionContainer;

namespace UiViewModels
{
    /// <summary>
    /// Observable collection that can take several items with one change notification.
    /// </summary>
    public class RangeObservableCollection<T> : ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> items)
        {
            bool added = false;
            foreach (T item in items)
            {
                Items.Add(item);
                added = true;
            }
            if (!added)
                return;
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    /// <summary>
    /// View model of the action search popup: the typed filter and the listed results.
    /// </summary>
    public class GlobalSearchViewModel : INotifyPropertyChanged
    {
        public const string SearchFilterPropertyName = "SearchFilter";
        private const string ResultsThresholdPropertyName = "ResultsThreshold";
        private const string HighlightedIndexPropertyName = "HighlightedIndex";

        private readonly RangeObservableCollection<ToolbarItem> mResultItems = new RangeObservableCollection<ToolbarItem>();
        private string mSearchFilter;
        private uint mResultsThreshold;
        private int mHighlightedIndex = -1;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The typed filter. Every assignment notifies, even with an unchanged value, so
        /// listeners can recompute the results on request.
        /// </summary>
        public string SearchFilter
        {
            get { return mSearchFilter; }
            set
            {
                mSearchFilter = value;
                RaisePropertyChanged(SearchFilterPropertyName);
            }
        }

        public RangeObservableCollection<ToolbarItem> ResultItems
        {
            get { return mResultItems; }
        }

        /// <summary>Bound on the number of results listed.</summary>
        public uint ResultsThreshold
        {
            get { return mResultsThreshold; }
            set { if (mResultsThreshold != value) { mResultsThreshold = value; RaisePropertyChanged(ResultsThresholdPropertyName); } }
        }

        /// <summary>Index in ResultItems of the highlighted result, -1 for none.</summary>
        public int HighlightedIndex
        {
            get { return mHighlightedIndex; }
            set { if (mHighlightedIndex != value) { mHighlightedIndex = value; RaisePropertyChanged(HighlightedIndexPropertyName); } }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
