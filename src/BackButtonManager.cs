using UnityEngine;

public class BackButtonManager : MonoBehaviour
{
    internal bool canUseBackButton = true;

    internal static BackButtonManager Instance { get; set; }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The device's back button does what the close or back button of the popup or screen that
    /// GameState names does; states without one (LEGAL, the menu screen, a spinning wheel) and a
    /// match ignore it.
    /// </summary>
    private void Update()
    {
        if (!canUseBackButton || !Input.GetKeyDown(KeyCode.Escape))
            return;
        switch (GameState.Instance.GetState())
        {
            case GameStates.INFO_POPUP:
                InfoButtonsScript.Instance.CloseInfoPopup();
                break;
            case GameStates.ABOUT_US:
                InfoButtonsScript.Instance.ShowAboutUsPopup(false);
                break;
            case GameStates.DISCLAIMER:
            case GameStates.LEGAL_DISCLAIMER:
                InfoButtonsScript.Instance.ShowDisclaimerPopup(false);
                break;
            case GameStates.EULA:
            case GameStates.LEGAL_EULA:
                InfoButtonsScript.Instance.ShowEulaPopup(false);
                break;
            case GameStates.TERMS:
            case GameStates.LEGAL_TERMS:
                InfoButtonsScript.Instance.ShowTermsPopup(false);
                break;
            case GameStates.PRIVACY:
            case GameStates.LEGAL_PRIVACY:
                InfoButtonsScript.Instance.ShowPrivacyPopup(false);
                break;
            case GameStates.SPIN_WHEEL:
                SpinWheelManager.Instance.ShowSpinWheel(false);
                break;
            case GameStates.SPIN_WHEEL_REWARD:
                SpinWheelManager.Instance.ShowRewardScreen(false);
                break;
            case GameStates.GIFT_BOX:
                // Its tap to close shows only once the reward has come out.
                if (GiftBoxManager.Instance.tapAnywhereToCloseGo.activeSelf)
                    GiftBoxManager.Instance.ShowGiftBoxScreen(false);
                break;
            case GameStates.GIFT_BOX_POPUP:
                GiftBoxManager.Instance.ShowGiftRewardTimerPopup(false);
                break;
            case GameStates.GOOGLE_POPUP:
                UiManager.Instance.ShowGooglePopup(false);
                break;
            case GameStates.RESULT_SCREEN:
                UiManager.Instance.ContinueAfterResult();
                break;
        }
    }
}
