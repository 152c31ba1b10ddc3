namespace RateMyService;

public class LoginState
{
    private bool loggedIn;

    public event Action? OnChange;

    public bool LoggedIn
    {
        get => loggedIn;
        set
        {
            loggedIn = value;
            OnChange?.Invoke();
        }
    }
}
