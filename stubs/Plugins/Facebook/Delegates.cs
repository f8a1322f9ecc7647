// Stand-in for the Facebook SDK: namespace Facebook, the callback types and HttpMethod.
namespace Facebook
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate(FBResult result);

    public enum HttpMethod
    {
        GET,
        POST
    }
}
