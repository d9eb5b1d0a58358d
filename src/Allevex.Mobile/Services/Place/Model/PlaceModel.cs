/*
 * A saved place: a circle of Radius metres around Lat and Lng. It belongs to a family and records
 * who created it.
 */
using System;

namespace Allevex.Mobile.Services.Place.Model
{
    public class PlaceModel
    {
        public Guid Id { get; set; }
        public Guid CreatedBy { get; set; }
        public string Name { get; set; }
        public Guid FamilyId { get; set; }
        public decimal Lat { get; set; }
        public decimal Lng { get; set; }

        /// <summary>
        /// In metres.
        /// </summary>
        public decimal Radius { get; set; }
    }
}
