using System;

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
}
