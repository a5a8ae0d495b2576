using System;

namespace OzQuakeModel
{
    /// <summary>
    /// Every member is virtual, so a subclass can override it. Nullable members may hold no value.
    /// </summary>
    public class Place
    {
        public virtual int ID { get; set; }

        public virtual string Name { get; set; }

        public virtual string Postcode { get; set; }

        public virtual double Latitude { get; set; }

        public virtual double Longitude { get; set; }

        public virtual string Token { get; set; }

        /// <summary>
        /// Whole numbers only, unlike Quake.Magnitude, which is decimal.
        /// </summary>
        public virtual int? Magnitude { get; set; }

        public virtual int? Distance { get; set; }

        public virtual string Sound { get; set; }

        public virtual Guid? AppID { get; set; }

        /// <summary>
        /// Suburb/locality of location first obtained by Google when a place is created
        /// </summary>
        public virtual string Locality { get; set; }

        public virtual DateTime? UpdatedDate { get; set; }

        public virtual bool? IsActive { get; set; }

        /// <summary>
        /// do not use - placeholder for being refactored into a bool
        /// </summary>
        public virtual bool? PlaySoundInSilentMode { get; set; }
    }
}
