/*
 * Maps each service interface to its implementation in the Xamarin.Forms DependencyService, so
 * other code can get them through DependencyService.Get. Register has to run before any such
 * lookup of these interfaces. Registering only records the type pair. An instance is built when
 * one is first requested, and by default that one instance is shared globally.
 */
using Allevex.Mobile.Services.Dialog;
using Allevex.Mobile.Services.Http;
using Allevex.Mobile.Services.DeviceGroup;
using Allevex.Mobile.Services.Locations;
using Allevex.Mobile.Services.Payment;
using Allevex.Mobile.Services.Permission;
using Allevex.Mobile.Services.Photo;
using Allevex.Mobile.Services.Place;
using Allevex.Mobile.Settings;
using Xamarin.Forms;

namespace Allevex.Mobile
{
    /// <summary>
    /// Registers the Dependencies for Application
    /// </summary>
    public static class RegisterDependencies
    {
        /// <summary>
        /// Registers the Dependencies for Application
        /// </summary>
        public static void Register()
        {
            //Global Services
            DependencyService.Register<IHttpService, HttpService>();
            // Registering only stores the mapping, so the order of these calls does not decide
            // when, or in what order, the services are built.
            DependencyService.Register<IAllevexSettings, AllevexSettings>();
            DependencyService.Register<IDeviceGroupService, DeviceGroupService>();
            DependencyService.Register<IDeviceNotificationService, DeviceNotificationService>();
            DependencyService.Register<IDeviceLocationService, DeviceLocationService>();
            DependencyService.Register<IDeviceService, DeviceService>();
            DependencyService.Register<IPermissionService, PermissionService>();
            DependencyService.Register<ILocationSyncService, LocationSyncService>();
            DependencyService.Register<ILocationTrackerService, LocationTrackerService>();

            //Dialog Services
            DependencyService.Register<IPage, PageProxy>();
            // IPage resolves to PageProxy, a concrete type registered separately from
            // DialogService, so each interface is looked up on its own.
            DependencyService.Register<IDialogService, DialogService>();
            
            //Payment Services
            DependencyService.Register<IPaymentService, PaymentService>();
            
            //Photo Services
            DependencyService.Register<IPhotoService, PhotoService>();
            
            //Places Services
            DependencyService.Register<IPlacesService, PlacesService>();
        }
    }
}
