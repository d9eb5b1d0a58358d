// Stands in for Android.Content.PM.ForegroundService and LaunchMode (manifest values).
using System;

namespace Android.Content.PM
{
    [Flags]
    public enum ForegroundService
    {
        TypeLocation = 8
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1
    }
}
