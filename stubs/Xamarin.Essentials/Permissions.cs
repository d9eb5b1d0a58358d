// Stands in for Xamarin.Essentials Permissions on the phone: location permission is answered from PhoneState.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Each generic call creates a new permission object and asks it; both location permissions
    /// answer from the status stored in PhoneState.
    /// </summary>
    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().RequestAsync();

        public static bool ShouldShowRationale<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().ShouldShowRationale();

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();

            public abstract Task<PermissionStatus> RequestAsync();

            public abstract bool ShouldShowRationale();
        }

        // The phone's permission answers cover location only (when in use and always alike).
        public class BasePlatformPermission : BasePermission
        {
            public override Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PhoneState.LocationPermission);

            /// <summary>
            /// Returns the stored status without prompting, unlike Xamarin.Essentials, which asks
            /// the user through the system dialog.
            /// </summary>
            public override Task<PermissionStatus> RequestAsync() => Task.FromResult(PhoneState.LocationPermission);

            // Android shows a rationale after the user has denied once.
            public override bool ShouldShowRationale() => PhoneState.LocationPermission == PermissionStatus.Denied;
        }

        public class LocationWhenInUse : BasePlatformPermission
        {
        }

        public class LocationAlways : BasePlatformPermission
        {
        }
    }

    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3,
        Restricted = 4
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message)
            : base(message)
        {
        }
    }
}
