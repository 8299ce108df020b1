/*
 * Defines a public Gender enumeration and an internal Orientation enumeration visible only within
 * this assembly.
 */
using GoogleMobileAds.Api.Mediation;

namespace GoogleMobileAds.Api
{
    public enum Gender
    {
        Unknown,
        Male,
        Female
    };

    internal enum Orientation
    {
        Current,
        Landscape,
        Portrait
    };

} // namespace GoogleMobileAds.Api
