using System;

namespace Allevex.Mobile.Services.DeviceGroup.Model
{
    public class DeviceGroupQueryModel
    {
        /// <summary>
        /// This is nullable so a query can look a group up by code or link alone.
        /// </summary>
        public Guid? Id { get; set; }
        /// <summary>
        /// Alphanumberic 6 chars, ideal for manually entering a code on a mobile phone so should be unambigous characters (no 0, o, 1, I, etc)
        /// </summary>
        public string GroupCode { get; set; }
        /// <summary>
        /// The "invitation" link.  This will be a unique code allowing access to the group
        /// </summary>
        public string ReferenceId { get; set; }
    }
}
