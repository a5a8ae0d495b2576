/*
 * Holds one earthquake record: position, magnitude, depth, UTC time and links, plus optional view
 * and felt counts, strike, dip and slip values, duplicate marking and a tsunami id.
 */
using System;

namespace OzQuakeModel
{
    /// <summary>
    /// Every property is virtual, so a subclass can override any of them.
    /// </summary>
    public class Quake
    {
        public virtual int ID { get; set; }

        /// <summary>
        /// This is often the USGS source link - use link field if possible instead.
        /// </summary>
        public virtual string Name { get; set; }

        public virtual double Latitude { get; set; }

        public virtual double Longitude { get; set; }

        public virtual decimal Magnitude { get; set; }

        public virtual decimal DepthKm { get; set; }

        /// <summary>
        /// Not nullable, so an unset value is DateTime.MinValue rather than null.
        /// </summary>
        public virtual DateTime DateAndTimeUTC { get; set; }

        public virtual string Link { get; set; }

        public virtual DateTime? NotificationSentDate { get; set; }

        public virtual int? NumberOfViews { get; set; }

        public virtual int? NumberOfFeltIts { get; set; }

        public virtual double? Strike { get; set; }

        public virtual double? Dip { get; set; }

        public virtual double? Slip { get; set; }

        /// <summary>
        /// Jsonized correctly to now string in service contracts.
        /// </summary>
        public virtual byte[] MomentTensor { get; set; }

        public virtual string MTFM { get; set; }

        /// <summary>
        /// DuplicateID and IsDuplicate are both optional and set separately; nothing here keeps
        /// them consistent.
        /// </summary>
        public virtual int? DuplicateID { get; set; }

        public virtual bool? IsDuplicate { get; set; }

        public virtual int? SourceID { get; set; }

        public virtual string Country { get; set; }

        public virtual string ShakeMap { get; set; }

        /// <summary>
        /// Nullable, unlike Tsunami.ID, which is a plain int.
        /// </summary>
        public virtual int? TsunamiID { get; set; }
    }
}
