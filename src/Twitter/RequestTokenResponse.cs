/*
 * Plain data holder that pairs a token with its secret.
 */
namespace Twitter
{
    public class RequestTokenResponse
    {
        public string Token { get; set; }

        public string TokenSecret { get; set; }
    }
}
