/*
 * Shared Facebook SDK types: callback delegates, platform and HTTP method enums, a token-refresh
 * result interface, and the string keys for app event parameters. SocialHandler passes
 * HttpMethod.GET with its Graph API calls, and its OnHideUnity handler matches HideUnityDelegate.
 */
namespace Facebook.Unity
{
    /// <summary>
    /// The constraint means a callback can only take a result type that implements IResult.
    /// </summary>
    public delegate void FacebookDelegate<T>(T result) where T: IResult;

    public enum FacebookUnityPlatform
    {
        Unknown,
        Android,
        IOS,
        WebGL,
        WebPlayer
    }

    /// <summary>
    /// Called with false when the SDK hides the game and with true when the game is shown again.
    /// </summary>
    public delegate void HideUnityDelegate(bool isUnityShown);

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public interface IAccessTokenRefreshResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    /// <summary>
    /// String keys for app event parameters, all with the "fb_" prefix.
    /// </summary>
    public static class AppEventParameterName
    {
        public const string ContentID = "fb_content_id";
        public const string ContentType = "fb_content_type";
        public const string Currency = "fb_currency";
        public const string Description = "fb_description";
        public const string Level = "fb_level";
        public const string MaxRatingValue = "fb_max_rating_value";
        public const string NumItems = "fb_num_items";
        public const string PaymentInfoAvailable = "fb_payment_info_available";
        public const string RegistrationMethod = "fb_registration_method";
        public const string SearchString = "fb_search_string";
        public const string Success = "fb_success";
    }
}
