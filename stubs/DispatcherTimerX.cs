// Stand-in for the timer helpers of the shared MAUI code (namespace MauiShared), which is not part
// of this project: the levels import it and call none of it.
namespace MauiShared;

internal static class DispatcherTimerX
{
}
