namespace Com.Google.Android.Gms.Common.Api
{
    /// <summary>
    /// Used for receiving notifications when the Result of an API call is ready.
    /// </summary>
    public interface ResultCallback<R> where R : Result
    {
        /// <summary>
        /// Called when the Result is ready.
        /// </summary>
        void onResult(R result);
    }
}
