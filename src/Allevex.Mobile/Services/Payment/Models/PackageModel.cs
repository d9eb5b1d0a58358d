/*
 * Plain data for a subscription package with its price, currency, length in months, trial days,
 * country codes, display order and features. The constructor starts Features as an empty HashSet,
 * so it is not null unless a caller assigns null. Because FeatureModel does not override Equals or
 * GetHashCode, the set compares features by reference, so two separate objects with identical
 * values are both kept.
 */
using System;
using System.Collections.Generic;

namespace Allevex.Mobile.Services.Payment.Models
{
    public sealed class PackageModel
    {
        public PackageModel()
        {
            Features = new HashSet<FeatureModel>();
        }
        public int Id { get; set; }
        public string Label { get; set; }
        public decimal Price { get; set; }
        public string Currency { get; set; }
        public string PriceLabel { get; set; }
        public int MonthsInPackage { get; set; }
        public bool IsActive { get; set; }
        public DateTime? CreatedOn { get; set; }
        public string SubLabel { get; set; }
        public string CountryCode { get; set; }
        public int OrderNo { get; set; }
        public string ClientCountryCode { get; set; }
        public ICollection<FeatureModel> Features { get; set; }
        public bool IsPackagePopular { get; set; }
        public int TrialPeriodDays { get; set; }
    }
}
