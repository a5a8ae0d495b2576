/*
 * Numeric codes for the data sources a quake record can come from. Unknown is 0, so it is the
 * default of an unset SourceEnum value.
 */
namespace OzQuakeModel
{
    public enum SourceEnum
    {
        Unknown = 0,
        USGS = 1,
        GFZ = 2,
        EMSC = 3,
        GA = 4,
        GeoNet = 5,
        NRC = 6,
        BGS = 7,
        SSN = 8,
        CEDC = 9,
        CSN = 10,
        ICGC = 11,
        IGEPN = 12,
        IGN = 13,
        IMO = 14,
        INETER = 15,
        INGV = 16,
        SED = 17,
        UOA = 18,
        IRIS = 19,
        INPRES = 20,
        AEC = 21,
        NOAA = 22,
    }
}
