/*
 * Creates the shell as the main page and, for each window it creates, forwards that window's
 * destroying, stopped and resumed events to the current main page instance, doing nothing while no
 * instance exists.
 */
using ChessBasis;
using ChessKnocker;
using Microsoft.Maui.Handlers;

namespace MauiApp1;

public partial class App : Application {
    public App() {
        InitializeComponent();
        WindowHandler.Mapper.AppendToMapping("IWindow", (handler, view) => {
        });
        MainPage = new AppShell();
    }

    protected override Window CreateWindow(IActivationState activationState) {
        var w = base.CreateWindow(activationState);
        w.Destroying += (s, e) => MauiApp1.MainPage.Instance?.evtDestroying(s, e);
        w.Stopped += (s, e) => MauiApp1.MainPage.Instance?.evtStopped(s, e);
        w.Resumed += (s, e) => { MauiApp1.MainPage.Instance?.evtResumed(s, e); };
        return w;
    }
}
