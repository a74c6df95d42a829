/*
 * States a CurlHelper moves through; IsNormalState treats only READY, WORKING and COMPLETED as
 * normal.
 */
namespace SelbeRio.Data.Curl
{
    public enum CurlState
    {
        NOT_INITIALIZED,
        READY,
        WORKING,
        COMPLETED,
        CANCELLED,
        LOCAL_ERROR,
        NETWORK_ERROR,
        CURL_ERROR,
    }
}
