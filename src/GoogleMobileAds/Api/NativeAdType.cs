namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Native ad types.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// The sole member, so any NativeAdType value here means a custom template.
        /// </summary>
        CustomTemplate
    }
}
