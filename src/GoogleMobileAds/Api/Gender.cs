namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Gender specification for an AdRequest.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Gender is unknown or unspecified.  Do not target based on gender.
        /// </summary>
        Unknown,

        /// <summary>
        /// Request ads for males.
        /// </summary>
        Male,

        /// <summary>
        /// Request ads for females.
        /// </summary>
        Female,
    };
}
