using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRONOR.Lars3
{
  /// <summary>
  /// An event that a subscriber can cancel by setting IsCanceled.
  /// </summary>
  public interface IEvent
  {
    bool IsCanceled { get; set; }
  }

  public interface IEventNotifier
  {
    void Publish<TEvent>(TEvent eventObject) where TEvent : IEvent;
    /// <summary>
    /// Subscribers receive the base IEvent, so they must cast to the concrete type.
    /// </summary>
    void Subscribe<TEvent>(Action<IEvent> action) where TEvent : IEvent;
  }

  /// <summary>
  /// Hands each published event to the subscribers of its type (or of a base type of it), in the
  /// order they subscribed.
  /// </summary>
  public class EventNotifier : IEventNotifier
  {
    private readonly List<KeyValuePair<Type, Action<IEvent>>> _subscriptions = new List<KeyValuePair<Type, Action<IEvent>>>();
    private readonly object _lock = new object();

    public void Publish<TEvent>(TEvent eventObject) where TEvent : IEvent
    {
      if (eventObject == null)
        throw new ArgumentNullException(nameof(eventObject));

      Action<IEvent>[] actions;
      // The list is copied under the lock, so a subscriber may subscribe from inside its handler.
      lock (_lock)
      {
        actions = _subscriptions.Where(s => s.Key.IsInstanceOfType(eventObject)).Select(s => s.Value).ToArray();
      }
      foreach (var action in actions)
        action(eventObject);
    }

    public void Subscribe<TEvent>(Action<IEvent> action) where TEvent : IEvent
    {
      if (action == null)
        throw new ArgumentNullException(nameof(action));

      lock (_lock)
      {
        _subscriptions.Add(new KeyValuePair<Type, Action<IEvent>>(typeof(TEvent), action));
      }
    }
  }
}
