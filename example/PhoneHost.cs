using System.Diagnostics;
using System.Reflection;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Dispatching;

namespace Example;

/// <summary>
/// Does for the app what the phone's MAUI platform does: a dispatcher, the app built by MauiProgram,
/// its window with a MauiContext, the shell's page on a 360×640 screen laid out by MAUI's own
/// cross-platform layout code, touches, and the window's lifecycle events.
/// </summary>
public sealed class PhoneHost
{
    public const double ScreenWidth = 360, ScreenHeight = 640;
    readonly HostDispatcher dispatcher = new();
    HostSyncContext? syncContext;
    MauiContext? context;

    public MauiApp MauiApp { get; private set; } = null!;
    public Application App { get; private set; } = null!;
    public Window Window { get; private set; } = null!;

    /// <summary>The page on screen: the Shell's current page (created from its ContentTemplate) or the window's page.</summary>
    public Page Page => Window.Page is Shell shell
        ? shell.CurrentPage ?? ((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent()
        : Window.Page!;

    public void Start()
    {
        using var _ = Enter();
        DispatcherProvider.SetCurrent(dispatcher);
        MauiApp = MauiApp1.MauiProgram.CreateMauiApp();
        context = new MauiContext(new HostServices(MauiApp.Services, dispatcher, new AnimationManager(new HostTicker(dispatcher))));
        App = (Application)MauiApp.Services.GetRequiredService<IApplication>();
        App.Handler = new HostHandler(context);
        Window = (Window)((IApplication)App).CreateWindow(new ActivationState(context));
        Window.Handler = new HostHandler(context);
        IWindow w = Window;
        w.FrameChanged(new Rect(0, 0, ScreenWidth, ScreenHeight));
        w.Created();
        w.Activated();
        Relayout();
        RunPending();
    }

    public void Stop() { using var _ = Enter(); ((IWindow)Window).Deactivated(); ((IWindow)Window).Stopped(); RunPending(); }
    public void Resume() { using var _ = Enter(); ((IWindow)Window).Resumed(); ((IWindow)Window).Activated(); RunPending(); }
    public void Quit() { using var _ = Enter(); ((IWindow)Window).Destroying(); RunPending(); }

    /// <summary>
    /// Measures and arranges the current page at screen size with MAUI's cross-platform layout code;
    /// each view gets the host's view handler, which measures and arranges as a platform view would.
    /// </summary>
    public void Relayout()
    {
        using var _ = Enter();
        AttachHandlers(Page);
        IView page = Page;
        page.Measure(ScreenWidth, ScreenHeight);
        page.Arrange(new Rect(0, 0, ScreenWidth, ScreenHeight));
    }

    void AttachHandlers(Element element)
    {
        if (element is VisualElement v && v.Handler == null) v.Handler = new HostViewHandler(context!);
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>()) AttachHandlers(child);
    }

    /// <summary>Runs queued work until no (non-animation-tick) work has arrived for idleMs and no async void handler is pending, or maxMs passed.</summary>
    public void RunPending(int idleMs = 20, int maxMs = 5000)
    {
        using var _ = Enter();
        var clock = Stopwatch.StartNew();
        long lastWork = 0;
        while (clock.ElapsedMilliseconds < maxMs &&
               (clock.ElapsedMilliseconds - lastWork < idleMs || syncContext!.PendingOperations > 0))
        {
            if (!dispatcher.TryTake(5, out var item)) continue;
            item.Run();
            if (!item.IsTick) lastWork = clock.ElapsedMilliseconds;
        }
    }

    public void Tap(double x, double y)
    {
        using (Enter())
        {
            Relayout();
            var elements = VisibleElements().ToList();
            var hit = elements.LastOrDefault(e => e.HitTestable && e.Bounds.Contains(x, y) &&
                (e.View is IGraphicsView or IButton || TapRecognizers(e.View).Any()));
            if (hit.View is { IsEnabled: true } view)
            {
                if (view is IGraphicsView graphics)
                {
                    PointF[] touch = [new((float)(x - hit.Bounds.X), (float)(y - hit.Bounds.Y))];
                    graphics.StartInteraction(touch);
                    graphics.EndInteraction(touch, true);
                }
                else if (view is IButton button) { button.Pressed(); button.Released(); button.Clicked(); }
                else
                {
                    Point? Position(IElement? relativeTo) // relative to the element's absolute origin (null: to the screen)
                    {
                        var origin = elements.FirstOrDefault(e => e.View == relativeTo).Bounds.Location;
                        return new Point(x - origin.X, y - origin.Y);
                    }
                    foreach (var recognizer in TapRecognizers(view).ToList())
                        SendTapped.Invoke(recognizer, [view, (Func<IElement?, Point?>)Position]);
                }
            }
        }
        RunPending();
    }

    /// <summary>One line per visible Label/Button: kind, text, absolute bounds, background colour.</summary>
    public List<string> ScreenLines()
    {
        Relayout();
        return VisibleElements().Where(e => e.View is Label or Button).Select(e =>
        {
            var r = e.Bounds;
            var text = e.View is Label l ? l.Text : ((Button)e.View).Text;
            var color = e.View.BackgroundColor ?? (e.View.Background as SolidColorBrush)?.Color;
            return $"{e.View.GetType().Name} \"{text}\" {r.X:0},{r.Y:0},{r.Width:0},{r.Height:0} {color?.ToArgbHex(true) ?? "-"}";
        }).ToList();
    }

    // The platform's gesture code calls this internal method; MAUI has no public way to fire a tap.
    static readonly MethodInfo SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!;

    static IEnumerable<TapGestureRecognizer> TapRecognizers(VisualElement v) =>
        v is View view ? view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired == 1) : [];

    IEnumerable<(VisualElement View, Rect Bounds, bool HitTestable)> VisibleElements() => Walk(Page, Point.Zero, true);

    static IEnumerable<(VisualElement, Rect, bool)> Walk(IVisualTreeElement parent, Point origin, bool hitTestable)
    {
        foreach (var child in parent.GetVisualChildren())
        {
            if (child is not VisualElement v || !v.IsVisible) continue;
            var f = ((IView)v).Frame;
            var bounds = new Rect(origin.X + f.X, origin.Y + f.Y, f.Width, f.Height);
            yield return (v, bounds, hitTestable && !v.InputTransparent);
            var cascade = v.InputTransparent && (v as Layout)?.CascadeInputTransparent != false;
            foreach (var e in Walk(v, bounds.Location, hitTestable && !cascade)) yield return e;
        }
    }

    /// <summary>Makes the calling thread the host (UI) thread and installs the host's SynchronizationContext until disposed.</summary>
    IDisposable Enter()
    {
        var previous = SynchronizationContext.Current;
        dispatcher.OwnerThread = Environment.CurrentManagedThreadId;
        SynchronizationContext.SetSynchronizationContext(syncContext ??= new HostSyncContext(dispatcher));
        return new Restore(previous);
    }

    sealed class Restore(SynchronizationContext? previous) : IDisposable
    {
        public void Dispose() => SynchronizationContext.SetSynchronizationContext(previous);
    }
}

/// <summary>The app's services, with the host's dispatcher and an animation manager that ticks through it.</summary>
sealed class HostServices(IServiceProvider services, HostDispatcher dispatcher, IAnimationManager animations) : IServiceProvider
{
    public object? GetService(Type type) => type == typeof(IAnimationManager) ? animations
        : type == typeof(IDispatcher) || type == typeof(IDispatcherProvider) ? dispatcher : services.GetService(type);
}

/// <summary>Single-threaded work queue; the host drains it on the thread that drives the host.</summary>
sealed class HostDispatcher : IDispatcher, IDispatcherProvider
{
    readonly Queue<(Action Run, bool IsTick)> queue = new();
    public int OwnerThread;

    public bool IsDispatchRequired => Environment.CurrentManagedThreadId != OwnerThread;
    public IDispatcher? GetForCurrentThread() => this;
    public bool Dispatch(Action action) { Post(action, false); return true; }
    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => Post(action, false), TaskScheduler.Default);
        return true;
    }
    public IDispatcherTimer CreateTimer() => new HostTimer(this, false);

    public void Post(Action action, bool isTick)
    {
        lock (queue) { queue.Enqueue((action, isTick)); Monitor.PulseAll(queue); }
    }

    public bool TryTake(int waitMs, out (Action Run, bool IsTick) item)
    {
        lock (queue)
        {
            if (queue.Count == 0) Monitor.Wait(queue, waitMs);
            return queue.TryDequeue(out item);
        }
    }
}

/// <summary>Dispatcher timer: a System.Threading.Timer posts ticks into the queue (at most one pending tick).</summary>
sealed class HostTimer(HostDispatcher dispatcher, bool isTick) : IDispatcherTimer
{
    Timer? timer;
    int generation, tickPending;

    public TimeSpan Interval { get; set; }
    public bool IsRepeating { get; set; } = true;
    public bool IsRunning { get; private set; }
    public event EventHandler? Tick;

    public void Start()
    {
        if (IsRunning) return;
        IsRunning = true;
        var gen = ++generation;
        var period = Interval > TimeSpan.Zero ? Interval : TimeSpan.FromMilliseconds(1);
        timer = new Timer(_ => Fire(gen), null, period, IsRepeating ? period : Timeout.InfiniteTimeSpan);
    }

    public void Stop() { IsRunning = false; timer?.Dispose(); timer = null; }

    void Fire(int gen)
    {
        if (Interlocked.Exchange(ref tickPending, 1) == 1) return;
        dispatcher.Post(() =>
        {
            tickPending = 0;
            if (!IsRunning || gen != generation) return;
            if (!IsRepeating) Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }, isTick);
    }
}

/// <summary>Animation ticker that fires through the dispatcher queue.</summary>
sealed class HostTicker(HostDispatcher dispatcher) : ITicker
{
    HostTimer? timer;
    public bool IsRunning => timer?.IsRunning == true;
    public bool SystemEnabled => true;
    public int MaxFps { get; set; } = 60;
    public Action? Fire { get; set; }

    public void Start()
    {
        if (timer == null)
        {
            timer = new HostTimer(dispatcher, true);
            timer.Tick += (_, _) => Fire?.Invoke();
        }
        timer.Interval = TimeSpan.FromMilliseconds(1000.0 / MaxFps);
        timer.Start();
    }

    public void Stop() => timer?.Stop();
}

/// <summary>Posts continuations to the dispatcher queue and counts running async void methods.</summary>
sealed class HostSyncContext(HostDispatcher dispatcher) : SynchronizationContext
{
    int pending;
    public int PendingOperations => Volatile.Read(ref pending);
    public override void Post(SendOrPostCallback callback, object? state) => dispatcher.Post(() => callback(state), false);
    public override void Send(SendOrPostCallback callback, object? state)
    {
        if (!dispatcher.IsDispatchRequired) { callback(state); return; }
        using var done = new ManualResetEventSlim();
        dispatcher.Post(() => { try { callback(state); } finally { done.Set(); } }, false);
        done.Wait();
    }
    public override void OperationStarted() => Interlocked.Increment(ref pending);
    public override void OperationCompleted() => Interlocked.Decrement(ref pending);
    public override SynchronizationContext CreateCopy() => this;
}

/// <summary>
/// A view's handler without a platform view: its desired size is its requested size, or for a layout
/// what the layout's cross-platform code measures (text is not measured); arranging a layout arranges
/// its children.
/// </summary>
sealed class HostViewHandler(IMauiContext context) : IViewHandler
{
    public bool HasContainer { get; set; }
    public object? ContainerView => null;
    public object? PlatformView => null;
    public IView? VirtualView { get; private set; }
    IElement? IElementHandler.VirtualView => VirtualView;
    public IMauiContext? MauiContext => context;
    public void SetMauiContext(IMauiContext mauiContext) { }
    public void SetVirtualView(IElement view) => VirtualView = (IView)view;
    public void UpdateValue(string property) { }
    public void Invoke(string command, object? args = null) { }
    public void DisconnectHandler() => VirtualView = null;

    public Size GetDesiredSize(double widthConstraint, double heightConstraint)
    {
        var v = VirtualView!;
        double w = v.Width >= 0 ? v.Width : widthConstraint, h = v.Height >= 0 ? v.Height : heightConstraint;
        var size = v is ICrossPlatformLayout layout ? layout.CrossPlatformMeasure(w, h) : Size.Zero;
        return new Size(v.Width >= 0 ? v.Width : size.Width, v.Height >= 0 ? v.Height : size.Height);
    }

    public void PlatformArrange(Rect frame)
    {
        if (VirtualView is ICrossPlatformLayout layout) layout.CrossPlatformArrange(new Rect(Point.Zero, frame.Size));
    }
}

/// <summary>Minimal element handler: carries the MauiContext (services, animation manager) for the window and app.</summary>
sealed class HostHandler(IMauiContext context) : IElementHandler
{
    public object? PlatformView => null;
    public IElement? VirtualView { get; private set; }
    public IMauiContext? MauiContext => context;
    public void SetMauiContext(IMauiContext mauiContext) { }
    public void SetVirtualView(IElement view) => VirtualView = view;
    public void UpdateValue(string property) { }
    public void Invoke(string command, object? args = null) { }
    public void DisconnectHandler() => VirtualView = null;
}
