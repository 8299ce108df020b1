/*
 * Two-value adapter readiness enumeration; NotReady is the default zero value.
 */
namespace GoogleMobileAds.Api
{
    public enum AdapterState
    {
        NotReady,
        Ready
    }
}
