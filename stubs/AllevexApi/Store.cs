// Stand-in for the Allevex server: families, devices, fixes, notifications, places and accounts, in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace AllevexApi
{
    /// <summary>
    /// A failure answered as {"error": Message} with Status.
    /// </summary>
    public class ApiError : Exception
    {
        public ApiError(int status, string message) : base(message)
        {
            Status = status;
        }

        public int Status { get; }
    }

    /// <summary>
    /// Every operation runs under one lock.
    /// </summary>
    public class Store
    {
        public const string ProductId = "allevex_family_monthly";
        // No 0, O, 1 or I: codes are typed by hand.
        private const string CodeChars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        private readonly object _lock = new object();
        private readonly List<Family> _families = new List<Family>();
        private readonly Dictionary<string, string> _accounts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Random _random = new Random();
        private readonly string _webUrl;
        private readonly string _dynamicLinkUrl;

        public Store(string webUrl, string dynamicLinkUrl, Seed seed)
        {
            _webUrl = webUrl;
            _dynamicLinkUrl = dynamicLinkUrl;
            if (seed == null) return;
            foreach (var family in seed.Families)
            {
                if (family.Id == Guid.Empty) family.Id = Guid.NewGuid();
                if (string.IsNullOrEmpty(family.Code)) family.Code = NewCode();
                _families.Add(family);
            }
            foreach (var device in seed.Devices)
            {
                if (device.Id == Guid.Empty) device.Id = Guid.NewGuid();
                FindFamily(device.FamilyId).Devices.Add(device);
            }
            SaveLocations(seed.Locations);
        }

        // Families

        public DeviceGroupModel FindGroup(Guid? id, string code, string referenceId)
        {
            lock (_lock)
            {
                var family = _families.FirstOrDefault(f =>
                    (id.HasValue && f.Id == id.Value)
                    || (!string.IsNullOrEmpty(code) && string.Equals(f.Code, code, StringComparison.OrdinalIgnoreCase))
                    || (!string.IsNullOrEmpty(referenceId) && f.ReferenceId == referenceId));
                if (family == null) throw new ApiError(404, "Family not found");
                return ToGroup(family);
            }
        }

        public string GroupName(Guid groupId)
        {
            lock (_lock) return FindFamily(groupId).Name;
        }

        public bool CodeExists(string code)
        {
            lock (_lock) return FamilyByCode(code) != null;
        }

        // Devices

        public IEnumerable<DeviceModel> Devices(Guid familyId)
        {
            lock (_lock)
            {
                var family = FindFamily(familyId);
                return family.Devices.Select(d => ToModel(family, d)).ToList();
            }
        }

        public FamilyIdDeviceIdModel CreateDevice(CreateDeviceModel model)
        {
            lock (_lock)
            {
                var family = FamilyByCode(model.FamilyCode) ?? throw new ApiError(404, $"No family has the code {model.FamilyCode}");
                if (family.Devices.Count >= family.DeviceLimit) throw new ApiError(409, $"This family is full ({family.DeviceLimit} devices)");
                var device = new Device
                {
                    Id = Guid.NewGuid(),
                    FamilyId = family.Id,
                    Name = model.Name,
                    PushRegistrationId = model.PushRegistrationId,
                    SystemVersion = model.SystemVersion,
                    LastestAppVersion = model.LastestAppVersion,
                    SystemVendor = model.SystemVendor
                };
                family.Devices.Add(device);
                return new FamilyIdDeviceIdModel { FamilyId = family.Id, DeviceId = device.Id, InvitationLink = InvitationLink(family) };
            }
        }

        public FamilyIdDeviceIdModel EditDevice(DeviceEditModel model)
        {
            lock (_lock)
            {
                var family = FindFamily(model.FamilyId);
                var device = FindDevice(family, model.DeviceId);
                if (!string.IsNullOrWhiteSpace(model.DeviceName)) device.Name = model.DeviceName;
                if (!string.IsNullOrWhiteSpace(model.FamilyName)) family.Name = model.FamilyName;
                return new FamilyIdDeviceIdModel { FamilyId = family.Id, DeviceId = device.Id, InvitationLink = InvitationLink(family) };
            }
        }

        public void DeleteDevice(Guid familyId, Guid deviceId)
        {
            lock (_lock)
            {
                var family = FindFamily(familyId);
                family.Devices.Remove(FindDevice(family, deviceId));
            }
        }

        public void SavePicture(PictureModel model)
        {
            var bytes = Convert.FromBase64String(model.Picture ?? "");
            lock (_lock) FindDevice(FindFamily(model.FamilyId), model.DeviceId).Picture = bytes;
        }

        /// <summary>
        /// Null when the device or its picture is unknown.
        /// </summary>
        public byte[] Picture(Guid deviceId)
        {
            lock (_lock) return AnyDevice(deviceId)?.Picture;
        }

        // Locations

        /// <summary>
        /// All or nothing: every fix must name a known device.
        /// </summary>
        public void SaveLocations(IEnumerable<DeviceLocationModel> fixes)
        {
            lock (_lock)
            {
                var devices = fixes.Select(f => (Fix: f, Device: AnyDevice(f.DeviceId))).ToList();
                var unknown = devices.FirstOrDefault(x => x.Device == null);
                if (unknown.Fix != null) throw new ApiError(404, $"Device {unknown.Fix.DeviceId} not found");
                foreach (var (fix, device) in devices)
                {
                    device.Fixes.Add(fix);
                }
            }
        }

        public IEnumerable<DeviceLocationModel> Locations(Guid familyId, Guid deviceId)
        {
            lock (_lock) return FindDevice(FindFamily(familyId), deviceId).Fixes.OrderBy(f => f.ReadTime).ToList();
        }

        /// <summary>
        /// Consecutive fixes at the same place make one stay, from its first fix to its last; the
        /// newest stay is ongoing (no ToTime). Newest first.
        /// </summary>
        public IEnumerable<LocationHistoryEntryModel> GroupedLocations(Guid familyId, Guid deviceId)
        {
            var stays = new List<LocationHistoryEntryModel>();
            string lastKey = null;
            foreach (var fix in Locations(familyId, deviceId))
            {
                var key = fix.Place ?? $"{fix.Lat},{fix.Lng}";
                if (stays.Count == 0 || key != lastKey)
                {
                    stays.Add(new LocationHistoryEntryModel { DeviceId = deviceId, Lat = fix.Lat, Lng = fix.Lng, Place = fix.Place, FromTime = fix.ReadTime });
                }
                var stay = stays[stays.Count - 1];
                stay.ToTime = fix.ReadTime;
                stay.BatteryLevel = fix.BatteryLevel;
                lastKey = key;
            }
            if (stays.Count > 0)
            {
                stays[stays.Count - 1].IsLatest = true;
                stays[stays.Count - 1].ToTime = null;
            }
            stays.Reverse();
            return stays;
        }

        // Notifications

        public void Notify(DeviceGroupNotificationModel model)
        {
            if (!Guid.TryParse(model.TargetFamilyId, out var familyId)) throw new ApiError(400, "TargetFamilyId is not a family id");
            lock (_lock)
            {
                foreach (var device in FindFamily(familyId).Devices)
                {
                    device.Notifications.Add(new NotificationModel
                    {
                        Title = model.Title,
                        Body = model.Body,
                        DynamicLink = model.DynamicLink,
                        Silent = model.Silent,
                        Action = model.Action,
                        SourceDeviceId = model.SourceDeviceId,
                        CreatedOn = DateTime.UtcNow
                    });
                }
            }
        }

        /// <summary>
        /// A silent notification with the action for every other member of the device's family.
        /// </summary>
        public void NotifyGroup(Guid deviceId, string action)
        {
            lock (_lock)
            {
                var family = _families.FirstOrDefault(f => f.Devices.Any(d => d.Id == deviceId)) ?? throw new ApiError(404, "Device not found");
                foreach (var device in family.Devices.Where(d => d.Id != deviceId))
                {
                    device.Notifications.Add(new NotificationModel { Silent = true, Action = action, SourceDeviceId = deviceId.ToString(), CreatedOn = DateTime.UtcNow });
                }
            }
        }

        public IEnumerable<NotificationModel> Notifications(Guid familyId, Guid deviceId)
        {
            lock (_lock) return FindDevice(FindFamily(familyId), deviceId).Notifications.OrderByDescending(n => n.CreatedOn).ToList();
        }

        // Places

        public IEnumerable<PlaceModel> Places(Guid familyId)
        {
            lock (_lock) return FindFamily(familyId).Places.ToList();
        }

        public PlaceModel Place(Guid placeId, Guid familyId)
        {
            lock (_lock) return FindPlace(FindFamily(familyId), placeId);
        }

        public Guid CreatePlace(PlaceModel model)
        {
            lock (_lock)
            {
                var family = FindFamily(model.FamilyId);
                if (model.Id == Guid.Empty) model.Id = Guid.NewGuid();
                family.Places.Add(model);
                return model.Id;
            }
        }

        public void UpdatePlace(PlaceModel model)
        {
            lock (_lock)
            {
                var family = FindFamily(model.FamilyId);
                family.Places[family.Places.IndexOf(FindPlace(family, model.Id))] = model;
            }
        }

        public void DeletePlace(Guid placeId, Guid familyId)
        {
            lock (_lock)
            {
                var family = FindFamily(familyId);
                family.Places.Remove(FindPlace(family, placeId));
            }
        }

        // Accounts and payment

        public string CreateAccount(AccountModel model)
        {
            lock (_lock)
            {
                if (_accounts.ContainsKey(model.Email ?? "")) throw new ApiError(409, "An account with this email already exists");
                var referenceId = Guid.NewGuid().ToString("N");
                _accounts[model.Email ?? ""] = referenceId;
                return referenceId;
            }
        }

        /// <summary>
        /// A receipt for the product from a known account buys that account's family, once.
        /// </summary>
        public ReceiptResponseModel Verify(ReceiptModel model)
        {
            lock (_lock)
            {
                if (model.ProductId != ProductId) throw new ApiError(400, $"Unknown product {model.ProductId}");
                if (string.IsNullOrEmpty(model.ReceiptData)) throw new ApiError(400, "The receipt is empty");
                if (string.IsNullOrEmpty(model.ReferenceId) || !_accounts.ContainsValue(model.ReferenceId)) throw new ApiError(404, "Unknown account");
                var family = _families.FirstOrDefault(f => f.ReferenceId == model.ReferenceId);
                if (family == null)
                {
                    family = new Family { Id = Guid.NewGuid(), Code = NewCode(), Name = "My family", ReferenceId = model.ReferenceId };
                    _families.Add(family);
                }
                return new ReceiptResponseModel { IsValid = true, StatusCode = 200, DeviceGroup = ToGroup(family) };
            }
        }

        // Helpers (called under the lock)

        private Family FindFamily(Guid id) =>
            _families.FirstOrDefault(f => f.Id == id) ?? throw new ApiError(404, "Family not found");

        private Family FamilyByCode(string code) =>
            _families.FirstOrDefault(f => string.Equals(f.Code, code, StringComparison.OrdinalIgnoreCase));

        private Device AnyDevice(Guid id) =>
            _families.SelectMany(f => f.Devices).FirstOrDefault(d => d.Id == id);

        private static Device FindDevice(Family family, Guid id) =>
            family.Devices.FirstOrDefault(d => d.Id == id) ?? throw new ApiError(404, "Device not found");

        private static PlaceModel FindPlace(Family family, Guid id) =>
            family.Places.FirstOrDefault(p => p.Id == id) ?? throw new ApiError(404, "Place not found");

        private string NewCode()
        {
            string code;
            do
            {
                code = new string(Enumerable.Range(0, 6).Select(_ => CodeChars[_random.Next(CodeChars.Length)]).ToArray());
            }
            while (FamilyByCode(code) != null);
            return code;
        }

        private string InvitationLink(Family family) =>
            $"{_dynamicLinkUrl}/?link={Uri.EscapeDataString($"{_webUrl}join?code={family.Code}")}";

        private DeviceGroupModel ToGroup(Family family) => new DeviceGroupModel
        {
            Id = family.Id,
            Code = family.Code,
            Name = family.Name,
            DeviceLimit = family.DeviceLimit,
            CreatedOn = family.CreatedOn,
            InvitationLink = InvitationLink(family)
        };

        private static DeviceModel ToModel(Family family, Device device)
        {
            var last = device.Fixes.OrderBy(f => f.ReadTime).LastOrDefault();
            return new DeviceModel
            {
                Id = device.Id,
                FamilyId = family.Id,
                FamilyCode = family.Code,
                Name = device.Name,
                PushRegistrationId = device.PushRegistrationId,
                SystemVersion = device.SystemVersion,
                LastestAppVersion = device.LastestAppVersion,
                SystemVendor = device.SystemVendor,
                Lat = last?.Lat,
                Lng = last?.Lng,
                BatteryLevel = last?.BatteryLevel,
                Place = last?.Place,
                LocationReadTime = last?.ReadTime,
                LastUpdate = last?.ReadTime ?? family.CreatedOn
            };
        }
    }
}
