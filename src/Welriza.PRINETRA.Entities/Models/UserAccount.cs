namespace Welriza.PRINETRA.Entities.Models
{
    /// <summary>
    /// The signed-in user, shared by the whole program.
    /// </summary>
    public static class UserAccount
    {
        public static string Username { get; set; }
        public static string Password { get; set; }
        public static string AccessToken { get; set; }
    }
}
