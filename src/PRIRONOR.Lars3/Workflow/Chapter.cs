using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace PRIRONOR.Lars3.Workflow
{
    /// <summary>
    /// A named group of workflow items, shown as one section of the workflow dashboard. Only the
    /// items of an open chapter can be started.
    /// </summary>
    public class Chapter : ObservableObject
    {
        private string _name;
        private bool _isOpen = true;
        private readonly ObservableCollection<IWorkflowItem> _items = new ObservableCollection<IWorkflowItem>();

        public Chapter()
        {
            Items = new ReadOnlyObservableCollection<IWorkflowItem>(_items);
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    RaisePropertyChanged(nameof(Name));
                }
            }
        }

        /// <summary>
        /// A new chapter is open.
        /// </summary>
        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                if (value != _isOpen)
                {
                    _isOpen = value;
                    RaisePropertyChanged(nameof(IsOpen));
                }
            }
        }

        /// <summary>
        /// Tells the dashboard to show only the mandatory items of the chapter.
        /// </summary>
        public bool IsFilteredList { get; set; }

        public ReadOnlyObservableCollection<IWorkflowItem> Items { get; }

        public IList<IWorkflowItem> MandatoryItems
        {
            get { return _items.Where(item => item.IsMandatory).ToList(); }
        }

        /// <summary>
        /// The worst result of the mandatory items: Failed before Attention before NotAvailable;
        /// Passed only when every mandatory item passed or was not available.
        /// </summary>
        public virtual ExecutorResult Result
        {
            get
            {
                var results = MandatoryItems.Select(item => item.Result).ToList();
                if (results.Contains(ExecutorResult.Failed))
                {
                    return ExecutorResult.Failed;
                }
                if (results.Contains(ExecutorResult.Attention))
                {
                    return ExecutorResult.Attention;
                }
                if (results.Any(result => result != ExecutorResult.Passed && result != ExecutorResult.NotAvailable))
                {
                    return ExecutorResult.NotAvailable;
                }
                return ExecutorResult.Passed;
            }
        }

        /// <summary>
        /// Item changes are passed on as a change of Result, so the dashboard refreshes the chapter.
        /// </summary>
        public void AddItem(IWorkflowItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            _items.Add(item);
            item.PropertyChanged += Item_PropertyChanged;
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IWorkflowItem.Result) || string.IsNullOrEmpty(e.PropertyName))
            {
                RaisePropertyChanged(nameof(Result));
            }
        }
    }
}
