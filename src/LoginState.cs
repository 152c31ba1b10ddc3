namespace RateMyService;

public class LoginState
{
    private bool logginIn;

    public event Action? OnChange;

    public bool LogginIn
    {
        get => logginIn;
        set
        {
            logginIn = value;
            OnChange?.Invoke();
        }
    }
}
