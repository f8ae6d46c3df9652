namespace Welriza.PRINETRA.Entities.Models
{
    /// <summary>
    /// The oauth/token reply; an empty Auth, with no token, stands for a failed sign-in.
    /// </summary>
    public class Auth
    {
        public string access_token { get; set; }
    }
}
