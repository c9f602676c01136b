using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Moves the app between the SmartFox screens. When the connection is gone the user is sent back
/// to the login screen.
/// </summary>
public class SmartfoxStateManager : MonoBehaviour
{
    public static SmartfoxStateManager instace;

    void Awake()
    {
        instace = this;
    }

    public void ChangeLoginState()
    {
        SmartFoxConnection.Connection = null;
        SceneManager.LoadScene("Login");
    }
}
