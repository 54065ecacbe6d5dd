// Stand-in for the phone's UI thread: one thread working through a queue, with a
// SynchronizationContext so that awaits come back to it.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace TicketVerifierApp.Host;

class UiThread : IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<Action> _queue = new();
    readonly Thread _thread;
    long _done;

    public UiThread()
    {
        _thread = new Thread(Run) { IsBackground = true, Name = "UI" };
        _thread.Start();
    }

    void Run()
    {
        SynchronizationContext.SetSynchronizationContext(new Context(this));
        foreach (var action in _queue.GetConsumingEnumerable())
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                // On a phone this would end the app; here it is shown and the app goes on.
                Console.Error.WriteLine(ex);
            }
            Interlocked.Increment(ref _done);
        }
    }

    public bool IsDispatchRequired => Thread.CurrentThread != _thread;

    public bool Dispatch(Action action)
    {
        _queue.Add(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action) => throw new NotSupportedException();

    public IDispatcherTimer CreateTimer() => throw new NotSupportedException();

    public IDispatcher? GetForCurrentThread() => this;

    /// <summary>Runs func on the UI thread and waits for its result.</summary>
    public T Invoke<T>(Func<T> func)
    {
        if (!IsDispatchRequired)
            return func();
        var result = new TaskCompletionSource<T>();
        Dispatch(() =>
        {
            try { result.SetResult(func()); }
            catch (Exception ex) { result.SetException(ex); }
        });
        return result.Task.GetAwaiter().GetResult();
    }

    public void Invoke(Action action) => Invoke(() => { action(); return true; });

    /// <summary>Returns once the queue has stayed empty for quiet.</summary>
    public void WaitIdle(TimeSpan quiet)
    {
        long seen;
        do
        {
            seen = Interlocked.Read(ref _done);
            Thread.Sleep(quiet);
        } while (_queue.Count > 0 || Interlocked.Read(ref _done) != seen);
    }

    class Context(UiThread ui) : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object? state) => ui.Dispatch(() => d(state));

        public override void Send(SendOrPostCallback d, object? state) => ui.Invoke(() => d(state));
    }
}
