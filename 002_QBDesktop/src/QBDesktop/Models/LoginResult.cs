/*
 * Login reply: result information plus the token and site that LoginWindow saves into the setup
 * data.
 */
namespace QBDesktop.Models
{
    public class LoginResult
    {
        public QueryResult ResultInformation { get; set; } = new QueryResult();
        public string Token { get; set; }
        public string Site { get; set; }
    }
}
