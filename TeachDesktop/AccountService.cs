using TeachDesktop;

public sealed class AccountService
{
    /// <summary>
    /// The account as the server last reported it; null before any answer.
    /// </summary>
    public UserAccount LoadUser()
    {
        return CookieClient.LastAccount;
    }
}
