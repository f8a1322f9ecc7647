/*
 * Shows the sign-in button each frame only while neither the platform user nor Facebook is logged
 * in; clicking opens account linking.
 */
using UnityEngine;

public class SocialSignUi : MonoBehaviour
{
    [SerializeField]
    private GameObject _signInButton;

    private void Update()
    {
        _signInButton.SetActive(!Social.localUser.authenticated && !FB.IsLoggedIn);
    }

    public void SignIn()
    {
        FindObjectOfType<MainMenuUiState>().ChangeState(MainMenuUiState.UserInterfaceState.LinkAccount, true);
    }
}
