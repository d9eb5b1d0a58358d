/*
 * Persists app and device state in Xamarin.Essentials Preferences, with each property using its
 * own name as the key. When nothing is stored, reads return an empty string, false, 0.0 or a fixed
 * early date. The Guid helpers parse the stored id strings, DeviceImage is derived from DeviceId
 * on every read, and DeviceGroup is stored as JSON. Clear wipes secure storage and all preferences
 * but carries the push notification id across.
 */
using System;
using Allevex.Mobile.Helpers;
using Allevex.Mobile.Services.DeviceGroup.Model;
using Allevex.Mobile.Services.Photo;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace Allevex.Mobile.Settings
{
    public class AllevexSettings : IAllevexSettings
    {
        public string ReferenceId
        {
            get => Preferences.Get(nameof(ReferenceId), string.Empty);
            set => Preferences.Set(nameof(ReferenceId), value);
        }

        public string FamilyId
        {
            get => Preferences.Get(nameof(FamilyId), string.Empty);
            set => Preferences.Set(nameof(FamilyId), value);
        }

        /// <summary>
        /// Returns false, with familyId set to Guid.Empty, when the stored value is empty or not a
        /// valid Guid.
        /// </summary>
        public bool GetFamilyGuid(out Guid familyId)
        {
            return Guid.TryParse(FamilyId, out familyId);
        }

        public string FamilyCode
        {
            get => Preferences.Get(nameof(FamilyCode), string.Empty);
            set => Preferences.Set(nameof(FamilyCode), value);
        }

        public string GroupName
        {
            get => Preferences.Get(nameof(GroupName), string.Empty);
            set => Preferences.Set(nameof(GroupName), value);
        }

        public string DeviceId
        {
            get => Preferences.Get(nameof(DeviceId), string.Empty);
            set => Preferences.Set(nameof(DeviceId), value);
        }

        public bool GetDeviceGuid(out Guid deviceId)
        {
            return Guid.TryParse(DeviceId, out deviceId);
        }

        public string DeviceName
        {
            get => Preferences.Get(nameof(DeviceName), string.Empty);
            set => Preferences.Set(nameof(DeviceName), value);
        }
        public string PushNotificationId
        {
            get => Preferences.Get(nameof(PushNotificationId), string.Empty);
            set => Preferences.Set(nameof(PushNotificationId), value);
        }

        public bool JoinedFamily
        {
            get => Preferences.Get(nameof(JoinedFamily), false);
            set => Preferences.Set(nameof(JoinedFamily), value);
        }

        public string LastPurchase
        {
            get => Preferences.Get(nameof(LastPurchase), string.Empty);
            set => Preferences.Set(nameof(LastPurchase), value);
        }

        public DateTime LastLocationSent
        {
            // An unset value reads as a fixed date far in the past, so any elapsed time measured
            // from it is large.
            get => Preferences.Get(nameof(LastLocationSent), new DateTime(2000, 1, 1));
            set => Preferences.Set(nameof(LastLocationSent), value);
        }

        public double LastLocationLat
        {
            // 0.0 is returned both when nothing is stored and when a real zero was saved.
            get => Preferences.Get(nameof(LastLocationLat), 0.0);
            set => Preferences.Set(nameof(LastLocationLat), value);
        }

        public double LastLocationLng
        {
            get => Preferences.Get(nameof(LastLocationLng), 0.0);
            set => Preferences.Set(nameof(LastLocationLng), value);
        }

        public string DeviceImage
        {
            get
            {
                // The image is not stored. A valid DeviceId gives a 100 by 100 CDN profile image
                // URI, and an empty or malformed id falls back to the default picture.
                if (Guid.TryParse(DeviceId, out var deviceGuid))
                {
                    return CdnUrlHelper.BuildProfileImageUri(deviceGuid, 100, 100).ToString();
                }
                else
                {
                    return PhotoService.DefaultProfilePicture;
                }
            }
        }

        public string InvitationLink
        {
            get => Preferences.Get(nameof(InvitationLink), string.Empty);
            set => Preferences.Set(nameof(InvitationLink), value);
        }

        public DeviceGroupModel DeviceGroup
        {
            get
            {
                // A missing or blank value and malformed JSON all yield null, and only
                // JsonException is caught.
                var str = Preferences.Get(nameof(DeviceGroup), null);
                if (string.IsNullOrWhiteSpace(str)) return null;
                try
                {
                    return JsonConvert.DeserializeObject<DeviceGroupModel>(str);
                }
                catch (JsonException)
                {
                    return null;
                }
            }
            set
            {
                // Assigning null leaves the previously stored group in place, so only Clear
                // removes it.
                if(value != null) Preferences.Set(nameof(DeviceGroup), JsonConvert.SerializeObject(value));
            }
        }
        public void Clear()
        {
            // Read before wiping because Preferences.Clear erases this key too.
            var pushNotificationId = this.PushNotificationId;
            try
            {
                SecureStorage.RemoveAll();
            }
            finally
            {
                // This runs in finally, so preferences are cleared and the id restored even if
                // SecureStorage.RemoveAll throws; the exception still propagates afterwards.
                Preferences.Clear();
                this.PushNotificationId = pushNotificationId;
            }
        }
    }
}
