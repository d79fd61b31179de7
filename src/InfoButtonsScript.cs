using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the legal and info popups and keeps GameState in step, so each close must pair with a
/// show to restore the right previous state.
/// </summary>
public class InfoButtonsScript : MonoBehaviour
{

    public GameObject disclaimerPopup;
    public GameObject aboutUsPopup;
    public GameObject eulaPopup;
    public GameObject termsPopup;
    public GameObject privacyPopup;
    public Button iAcceptButton;

    /// <summary>
    /// Set in Awake with no guard, so the most recently awakened instance wins.
    /// </summary>
    internal static InfoButtonsScript Instance { get; set; }

    private void Awake()
    {
        // Other scripts reach this through Instance, so it must be assigned before any of them
        // calls in.
        Instance = this;
    }
    /// <summary>
    /// Shows the disclaimer popup.
    /// </summary>
    public void ShowDisclaimerPopup(bool show)
    {
        // Checks wether it is a show or close
        if(show)
        {
            // Sets state to disclaimer
            if (GameState.Instance.GetState() == GameStates.LEGAL)
                GameState.Instance.SetState(GameStates.LEGAL_DISCLAIMER);
            else
                GameState.Instance.SetState(GameStates.DISCLAIMER);
        }
        else 
        {
            // Sets previous state
            GameState.Instance.SetPreviousState();
        }
        // Shows/Hides disclaimer popup
        disclaimerPopup.SetActive(show);
    }
    /// <summary>
    /// Shows the about us popup.
    /// </summary>
    public void ShowAboutUsPopup(bool show)
    {
        // Checks wether it is a show or close
        if (show)
        {
            // Sets state to about us
            GameState.Instance.SetState(GameStates.ABOUT_US);
        }
        else
        {
            // Sets previous state
            GameState.Instance.SetPreviousState();
        }

        // Shows/Hides about us popup
        aboutUsPopup.SetActive(show);
    }
    /// <summary>
    /// Shows the eula popup.
    /// </summary>
    public void ShowEulaPopup(bool show)
    {
        // Checks wether it is a show or close
        if (show)
        {
            // Sets state to eula
            if (GameState.Instance.GetState() == GameStates.LEGAL)
                GameState.Instance.SetState(GameStates.LEGAL_EULA);
            else
                GameState.Instance.SetState(GameStates.EULA);
        }
        else
        {
            // Sets previous state
            GameState.Instance.SetPreviousState();
        }
        // Shows/Hides eula popup
        eulaPopup.SetActive(show);
    }
    /// <summary>
    /// Shows the terms popup.
    /// </summary>
    public void ShowTermsPopup(bool show)
    {
        // Checks wether it is a show or close
        if (show)
        {
            // Sets state to terms
            if (GameState.Instance.GetState() == GameStates.LEGAL)
                GameState.Instance.SetState(GameStates.LEGAL_TERMS);
            else
                GameState.Instance.SetState(GameStates.TERMS);
        }
        else
        {
            // Sets previous state
            GameState.Instance.SetPreviousState();
        }
        // Shows/Hides terms popup
        termsPopup.SetActive(show);
    }
    /// <summary>
    /// Shows the privacy popup.
    /// </summary>
    public void ShowPrivacyPopup(bool show)
    {
        // Checks wether it is a show or close
        if (show)
        {
            // Sets state to privacy
            if (GameState.Instance.GetState() == GameStates.LEGAL)
                GameState.Instance.SetState(GameStates.LEGAL_PRIVACY);
            else
                GameState.Instance.SetState(GameStates.PRIVACY);
        }
        else
        {
            // Sets previous state
            GameState.Instance.SetPreviousState();
        }
        // Shows/Hides privacy popup
        privacyPopup.SetActive(show);
    }
    /// <summary>
    /// Closes the info popup.
    /// </summary>
    public void CloseInfoPopup()
    {
        // Sets previous state
        GameState.Instance.SetPreviousState();
        // Hides info popup
        UiManager.Instance.ShowInfoPopup(false);

    }

    /// <summary>
    /// Stores the acceptance flag before loading the game scene, so the flag is already set once
    /// the scene starts.
    /// </summary>
    public void IAccept()
    {
        // Written but not flushed here; it is persisted by the next PlayerPrefs.Save or a normal
        // shutdown.
        PlayerPrefs.SetInt("LegalAgreementAccepted", 1);
        PartnerScreen.Instance.LoadGameScene(true);
    }

    /// <summary>
    /// Keeps the accept button unusable until the toggle is checked.
    /// </summary>
    public void OnIAcceptToggleValueChanged(bool isChecked)
    {
        iAcceptButton.interactable = isChecked;
        // Also switches raycast targets on every child image, so an unchecked button neither
        // reacts nor catches touches.
        foreach (Image image in iAcceptButton.GetComponentsInChildren<Image>())
            image.raycastTarget = isChecked;
    }
}
