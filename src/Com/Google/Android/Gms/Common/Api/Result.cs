namespace Com.Google.Android.Gms.Common.Api
{
    /// <summary>
    /// A Result is the object returned when an API call is completed. It provides access to
    /// the Status of the call, which describes whether the specific API request succeeded.
    /// </summary>
    public interface Result
    {
        /// <summary>
        /// Retrieve the Status object for this Result.
        /// </summary>
        Status getStatus();
    }
}
