using System;
using System.Collections.Generic;

/// <summary>
/// An event that only its MIC can say; listeners subscribe and get back the action that
/// unsubscribes them. A once-listener is removed the first time it is said.
/// </summary>
public class Broadcaster
{
    public class MIC
    {
        public Broadcaster Broadcaster { get; private set; }
        public MIC() { Broadcaster = new Broadcaster(); }
        public void Say() { Broadcaster.say(); }
    }

    List<Action> listeners = new List<Action>();

    Broadcaster() { }

    public Action Subscribe(Action listener)
    {
        listeners.Add(listener);
        return () => listeners.Remove(listener);
    }

    public Action SubscribeOnce(Action listener)
    {
        Action once = null;
        once = () => { listeners.Remove(once); listener(); };
        return Subscribe(once);
    }

    void say()
    {
        foreach (var listener in listeners.ToArray())
            listener();
    }
}

/// <summary>
/// The same as Broadcaster, with a value said to the listeners.
/// </summary>
public class Broadcaster<T>
{
    public class MIC
    {
        public Broadcaster<T> Broadcaster { get; private set; }
        public MIC() { Broadcaster = new Broadcaster<T>(); }
        public void Say(T value) { Broadcaster.say(value); }
    }

    List<Action<T>> listeners = new List<Action<T>>();

    Broadcaster() { }

    public Action Subscribe(Action<T> listener)
    {
        listeners.Add(listener);
        return () => listeners.Remove(listener);
    }

    void say(T value)
    {
        foreach (var listener in listeners.ToArray())
            listener(value);
    }
}
