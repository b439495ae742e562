// Stand-in for the Facebook SDK's result types (Facebook.Unity): the delegates, the enums and the
// result interfaces that the callbacks get. One result class carries every kind of answer; its
// ResultDictionary is its raw JSON text parsed into Dictionary<string, object> and List<object>.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>
    /// Only GET and DELETE exist here, whereas the SDK's HttpMethod also has POST.
    /// </summary>
    public enum HttpMethod
    {
        GET,
        DELETE
    }

    /// <summary>
    /// Only AUTOMATIC exists here, whereas the SDK also offers NATIVE, WEB and FEED.
    /// </summary>
    public enum ShareDialogMode
    {
        AUTOMATIC
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
        IEnumerable<string> To { get; }
    }

    public interface IAppLinkResult : IResult
    {
        string TargetUrl { get; }
        IDictionary<string, object> Extras { get; }
    }

    class FBResult : IGraphResult, ILoginResult, IShareResult, IAppRequestResult, IAppLinkResult
    {
        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string RawResult { get; private set; }
        public bool Cancelled { get; set; }
        public IEnumerable<string> To { get; set; }
        public string TargetUrl { get; set; }
        public IDictionary<string, object> Extras { get; set; }

        public FBResult(string rawResult)
        {
            RawResult = rawResult;
            ResultDictionary = Facebook.MiniJSON.Json.Deserialize(rawResult) as Dictionary<string, object> ?? new Dictionary<string, object>();
        }

        public static FBResult Failed(string error)
        {
            string raw = "{\"error\":{\"message\":" + JsonSerializer.Serialize(error) + ",\"type\":\"OAuthException\"}}";
            return new FBResult(raw) { Error = error };
        }

        public override string ToString()
        {
            return RawResult;
        }
    }
}
