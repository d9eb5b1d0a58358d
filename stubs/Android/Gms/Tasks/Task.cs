// Stands in for Android.Gms.Tasks.Task and the Android.Gms.Extensions await on it (a Play services result; here always complete).
using System.Runtime.CompilerServices;

namespace Android.Gms.Tasks
{
    public class Task : Java.Lang.Object
    {
        internal Task(Java.Lang.Object result)
        {
            Result = result;
        }

        public Java.Lang.Object Result { get; }
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static TaskAwaiter<Java.Lang.Object> GetAwaiter(this Android.Gms.Tasks.Task task)
        {
            return System.Threading.Tasks.Task.FromResult(task.Result).GetAwaiter();
        }
    }
}
