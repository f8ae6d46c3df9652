/*
 * Signs a user in through ServiceCaller and stores the token, username and password in
 * UserAccount, whose token the managers pass on their service calls. Logout clears all three.
 */
using System.Threading.Tasks;
using Welriza.PRINETRA.Business.Helpers;
using Welriza.PRINETRA.Entities.Models;
namespace Welriza.PRINETRA.Business.Managers
{
    public class AuthenticationManager
    {
        public static Task<bool> AuthenticateAsync(string username, string password)
        {
            // Runs the blocking call on the thread pool so callers can await it.
            return Task.Run(() =>
            {
                return Authenticate(username, password);
            });
        }
        public static bool Authenticate(string username, string password)
        {
            var auth = ServiceCaller.Authenticate(username, password);
            // Success rests only on a non-null access token; on failure the stored credentials are
            // left unchanged.
            if (auth.access_token != null)
            {
                UserAccount.AccessToken = auth.access_token;
                UserAccount.Password = password;
                UserAccount.Username = username;
                return true;
            }
            else return false;
        }
        public static void Logout()
        {
            UserAccount.AccessToken = null;
            UserAccount.Password = null;
            UserAccount.Username = null;
        }
    }
}
