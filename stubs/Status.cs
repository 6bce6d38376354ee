// Stand-in for Google Play services' Com.Google.Android.Gms.Common.Api.Status, the type that Result names.
namespace Com.Google.Android.Gms.Common.Api
{
    /// <summary>
    /// Empty here, unlike the library's Status, which carries a status code.
    /// </summary>
    public class Status { }
}
