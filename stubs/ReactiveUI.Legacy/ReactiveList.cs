// Stand-in for ReactiveUI's old collections (ReactiveList<T>, IReactiveDerivedList<T> and the
// derived-list creation), which no served ReactiveUI still has. It holds only what the programs
// call: an observable list whose Changed streams its collection changes and whose ItemChanged
// streams its items' property changes while ChangeTrackingEnabled is set, and read-only lists
// derived from it by a selector and a filter that follow the source. It reuses ReactiveUI's
// IReactivePropertyChangedEventArgs<T>.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace ReactiveUI
{
    /// <summary>A read-only list that follows the list it was derived from.</summary>
    public interface IReactiveDerivedList<T> : IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged, IDisposable
    {
    }

    public class ReactiveList<T> : ObservableCollection<T>
    {
        private readonly Subject<IReactivePropertyChangedEventArgs<T>> _itemChanged = new Subject<IReactivePropertyChangedEventArgs<T>>();
        private bool _changeTrackingEnabled;

        public ReactiveList()
        {
        }

        public ReactiveList(IEnumerable<T> items) : base(items)
        {
        }

        /// <summary>Collection changes (add, remove, replace, move, reset).</summary>
        public IObservable<NotifyCollectionChangedEventArgs> Changed =>
            Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(h => CollectionChanged += h, h => CollectionChanged -= h)
                .Select(x => x.EventArgs);

        /// <summary>Property changes of the items; only raised while ChangeTrackingEnabled is set.</summary>
        public IObservable<IReactivePropertyChangedEventArgs<T>> ItemChanged => _itemChanged;

        public bool ChangeTrackingEnabled
        {
            get => _changeTrackingEnabled;
            set
            {
                if (_changeTrackingEnabled == value)
                    return;
                _changeTrackingEnabled = value;
                foreach (var item in this)
                    Track(item, value);
            }
        }

        protected override void InsertItem(int index, T item)
        {
            Track(item, true);
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            Track(this[index], false);
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, T item)
        {
            Track(this[index], false);
            Track(item, true);
            base.SetItem(index, item);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
                Track(item, false);
            base.ClearItems();
        }

        private void Track(T item, bool track)
        {
            if (!(item is INotifyPropertyChanged notifier))
                return;
            notifier.PropertyChanged -= OnItemPropertyChanged;
            if (track && _changeTrackingEnabled)
                notifier.PropertyChanged += OnItemPropertyChanged;
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _itemChanged.OnNext(new ReactivePropertyChangedEventArgs<T>((T)sender, e.PropertyName));
        }
    }

    /// <summary>A list of the selected source items that pass the filter, rebuilt on each source change.</summary>
    internal sealed class ReactiveDerivedList<TSource, T> : ReactiveList<T>, IReactiveDerivedList<T>
    {
        private readonly ReactiveList<TSource> _source;
        private readonly Func<TSource, T> _selector;
        private readonly Func<TSource, bool> _filter;
        private readonly IDisposable _subscription;

        public ReactiveDerivedList(ReactiveList<TSource> source, Func<TSource, T> selector, Func<TSource, bool> filter)
        {
            _source = source;
            _selector = selector;
            _filter = filter ?? (x => true);
            Rebuild();
            _subscription = source.Changed.Select(_ => 0).Merge(source.ItemChanged.Select(_ => 0)).Subscribe(_ => Rebuild());
        }

        private void Rebuild()
        {
            var items = _source.Where(_filter).Select(_selector).ToList();
            if (items.SequenceEqual(this))
                return;
            Clear();
            foreach (var item in items)
                Add(item);
        }

        public void Dispose()
        {
            _subscription.Dispose();
        }
    }

    public static class ReactiveListMixins
    {
        /// <summary>Derives a read-only list of the selected items that pass the filter.</summary>
        public static IReactiveDerivedList<TNew> CreateDerivedCollection<T, TNew>(this ReactiveList<T> source, Func<T, TNew> selector, Func<T, bool> filter = null)
        {
            return new ReactiveDerivedList<T, TNew>(source, selector, filter);
        }
    }
}
