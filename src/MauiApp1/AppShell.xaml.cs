/*
 * Shell whose constructor stores itself in a static field, so the most recently created instance
 * wins.
 */
namespace MauiApp1;

public partial class AppShell : Shell {
    public static AppShell? Instance;

    public AppShell() {
        InitializeComponent();
        Instance = this;
    }
}
