/*
 * Login window for email or Facebook. Awake wires the buttons and caches the placeholder texts and
 * their normal colour. Show resets errors and fields, prefills the last valid email and subscribes
 * once to the Facebook login result. The email path checks for empty fields, then posts to the
 * claim or login endpoint depending on whether an auth token exists. Both paths end in
 * LoginSuccessful, which either hides the window and tries token login on a first start or
 * restarts the game.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GUIFrameWindowLogin : GUIFrameWindow
{
    public InputField MailInput;
    public InputField PasswordInput;
    public Button AcceptButton;
    public Button loginWithFB;
    public Button closeButton;
    public Text errorText;

    private Text mailPlaceholderText;
    private Text passwordPlaceholderText;
    private Color normalPlaceholderColor;

    public override void Awake()
    {
        AcceptButton.onClick.AddListener(SendEmailLoginInputs);
        loginWithFB.onClick.AddListener(LoginWithFBClicked);
        closeButton.onClick.AddListener(CloseButtonClicked);

        mailPlaceholderText = MailInput.placeholder.GetComponent<Text>();
        passwordPlaceholderText = PasswordInput.placeholder.GetComponent<Text>();

        // Only the mail placeholder's colour is cached. Show uses it for both placeholders to
        // clear the red error colour.
        normalPlaceholderColor = mailPlaceholderText.color;
        
        base.Awake();
    }
        
    public override void Show()
    {
        AcceptButton.interactable = true;
        errorText.text = string.Empty;

        // On a first start the close button is hidden, so the window can be left only by logging
        // in.
        closeButton.gameObject.SetActive(!GameMaster.Instance.GameStateManager.IsStartingFirstTime);

        mailPlaceholderText.color = normalPlaceholderColor;
        string email = GameMaster.Instance.UserConfig.LastValidEmail;
        // A null or empty saved email both give an empty field.
        if (string.IsNullOrEmpty(email))
        {
            MailInput.text = string.Empty;
        }
        else
        {
            MailInput.text = email;
        }

        passwordPlaceholderText.color = normalPlaceholderColor;
        PasswordInput.text = string.Empty;
        
        // Removed before it is added, so repeated Shows keep one listener. A successful Facebook
        // login removes it.
        Messenger.RemoveListener<bool, string>("triedLoginWithFacebook", OnTriedLoginWithFacebook);
        Messenger.AddListener<bool, string>("triedLoginWithFacebook", OnTriedLoginWithFacebook);

        base.Show();
    }

    private void OnTriedLoginWithFacebook(bool success, string errorMessage)
    {
        if (success)
        {
            Messenger.RemoveListener<bool, string>("triedLoginWithFacebook", OnTriedLoginWithFacebook);

            LoginSuccessful();
        }
        else
        {
            // An empty error from the Facebook callback falls back to a localised failure message.
            if (string.IsNullOrEmpty(errorMessage))
            {
                errorMessage = GameMaster.Instance.LocaManager.GetLocalisedString("gui", "settings_facebook_claim_failed");
            }
            AcceptButton.interactable = true;
            this.ShowError(errorMessage);
        }
    }

    private void CloseButtonClicked()
    {
        if (Singleton<GUIController>.Instance != null)
        {
            Singleton<GUIController>.Instance.HideCurrentFrame();
        }
    }

    private void LoginWithFBClicked()
    {
        // Accept stays disabled while Facebook login runs and is re-enabled only by a failed
        // result.
        AcceptButton.interactable = false;
        GameMaster.Instance.FacebookSDK.Login();
    }

    private void SendEmailLoginInputs()
    {
        // Accept is disabled for the request. Each early return and the failure callback re-enable
        // it.
        AcceptButton.interactable = false;

        string mail = MailInput.text;
        string pass = PasswordInput.text;            

        if(string.IsNullOrEmpty(mail))
        {
            // The empty field is flagged in its placeholder, which is visible because the field is
            // empty, and the placeholder is coloured red until the next Show.
            mailPlaceholderText.text = GameMaster.Instance.LocaManager.GetLocalisedString("gui", "empty_fail");
            mailPlaceholderText.color = Color.red;
            AcceptButton.interactable = true;
            return;
        }

        if(string.IsNullOrEmpty(pass))
        {
            passwordPlaceholderText.text = GameMaster.Instance.LocaManager.GetLocalisedString("gui", "empty_fail");
            passwordPlaceholderText.color = Color.red;
            AcceptButton.interactable = true;
            return;
        }

        SendEmailRequest(mail, pass);
    }

    private void SendEmailRequest(string mail, string pass)
    {
        errorText.text = string.Empty;

        string url = string.Empty;
        // With an auth token the existing account is claimed by email; without one the request
        // logs in.
        if (GameMaster.Instance.UserConfig.HasAuthToken())
        {
            url = "accounts/claim/email";
        }
        else
        {
            url = "accounts/login/email";
        }
        ServerRequest<UserConfigServerData> req = new ServerRequest<UserConfigServerData>(url);

        WWWForm form = new WWWForm();
        form.AddField("email", mail);
        form.AddField("password", pass);
        req.form = form;

        // On success the server data is stored and the email is saved as LastValidEmail, so the
        // next Show prefills it.
        req.positiveAction = (UserConfigServerData serverData) =>
        {
            GameMaster.Instance.UserConfig.ServerData = serverData;
            GameMaster.Instance.UserConfig.LastValidEmail = mail;

            Debug.Log("Successfully claimed account with email.");
            

            GameMaster.Instance.UserConfig.LoggedInWithMail(true);

            LoginSuccessful();
        };
        req.negativeAction += (ServerResponse response) =>
        {
            Debug.LogError("Failed to claim account with email.");

            // The message shown is taken from the failed server response.
            this.ShowError(ServerController.GetErrorStringFromResponse(response));

            AcceptButton.interactable = true;
        };

        req.Send();
    }
    

    public void ShowError(string error)
    {
        Debug.LogError(error);
        errorText.text = error;
    }

    

    private void LoginSuccessful()
    {
        // On a first start the window hides and the game continues with token login; otherwise the
        // whole game restarts.
        if (GameMaster.Instance.GameStateManager.IsStartingFirstTime)
        {
            Hide();

            GameMaster.Instance.GameStateManager.TryLoginWithAuthToken();
        }
        else
        {
            Singleton<SceneLoadingManager>.Instance.RestartGame();
        }
    }

    /// <summary>
    /// Hands this instance to the GUIController as the login window.
    /// </summary>
    public void InjectToGUI()
    {
        Singleton<GUIController>.Instance.InjectLoginWindow(this);
    }
}
