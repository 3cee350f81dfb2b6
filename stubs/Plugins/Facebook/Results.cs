// Stand-in for the Facebook SDK for Unity (Facebook.Unity), not the SDK itself: the result types the
// callbacks receive. The game reads nothing from them.
namespace Facebook.Unity
{
    public interface IResult
    {
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
    }
}
