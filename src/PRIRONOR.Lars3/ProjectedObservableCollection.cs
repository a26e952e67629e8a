using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace PRIRONOR.Lars3
{
  /// <summary>
  /// Read-only view of a source collection whose items are each wrapped by a factory. When the
  /// source raises CollectionChanged, the wrapped items follow: added, removed, moved, replaced or
  /// rebuilt on reset.
  /// </summary>
  public class ProjectedObservableCollection<TProjected, TSource> : ReadOnlyObservableCollection<TProjected>
  {
    private readonly IEnumerable<TSource> _source;
    private readonly Func<object, TProjected> _factory;

    public ProjectedObservableCollection(IEnumerable<TSource> source, Func<object, TProjected> factory)
      : base(new ObservableCollection<TProjected>())
    {
      if (source == null)
        throw new ArgumentNullException(nameof(source));
      if (factory == null)
        throw new ArgumentNullException(nameof(factory));

      _source = source;
      _factory = factory;

      Rebuild();

      var observable = source as INotifyCollectionChanged;
      if (observable != null)
        observable.CollectionChanged += Source_CollectionChanged;
    }

    private void Source_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add when e.NewStartingIndex >= 0:
          for (var i = 0; i < e.NewItems.Count; i++)
            Items.Insert(e.NewStartingIndex + i, _factory(e.NewItems[i]));
          break;
        case NotifyCollectionChangedAction.Remove when e.OldStartingIndex >= 0:
          for (var i = 0; i < e.OldItems.Count; i++)
            Items.RemoveAt(e.OldStartingIndex);
          break;
        case NotifyCollectionChangedAction.Replace when e.NewStartingIndex >= 0:
          for (var i = 0; i < e.NewItems.Count; i++)
            Items[e.NewStartingIndex + i] = _factory(e.NewItems[i]);
          break;
        case NotifyCollectionChangedAction.Move when e.OldStartingIndex >= 0 && e.NewStartingIndex >= 0:
          ((ObservableCollection<TProjected>)Items).Move(e.OldStartingIndex, e.NewStartingIndex);
          break;
        default:
          Rebuild();
          break;
      }
    }

    private void Rebuild()
    {
      Items.Clear();
      foreach (var item in ((IEnumerable)_source).Cast<object>().ToList())
        Items.Add(_factory(item));
    }
  }
}
