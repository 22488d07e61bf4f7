namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Specifies the native ad format.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// A native application ad which has been customized as a custom template ad
        /// in which the publisher defines a Google Mobile Ads SDK template for an ad.
        /// </summary>
        CustomTemplate,
    };
}
