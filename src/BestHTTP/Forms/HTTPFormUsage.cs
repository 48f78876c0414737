/*
 * Chooses how request form data is encoded, with Automatic as the zero default.
 */
namespace BestHTTP.Forms
{
    public enum HTTPFormUsage
    {
        Automatic,
        UrlEncoded,
        Multipart,
        RawJSon,
        Unity
    }
}
