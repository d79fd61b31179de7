// Host (the engine's part): the layer names and the scenes of the build settings, built in code the
// way the engine would load them. The Main scene is in MainScene.cs.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static SceneKit;

internal static partial class Scenes
{
    /// <summary>
    /// The array index is the layer number, so Player becomes layer 8 and Power layer 18; Register
    /// writes each name at its index, so inserting an entry renumbers every layer after it.
    /// </summary>
    internal static readonly string[] Layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
        "Player", "Enemy1", "Enemy2", "Enemy3", "Enemy4", "Enemy5", "Enemy6", "Enemy7", "Egg", "Obstacles", "Power" };

    /// <summary>
    /// Splash appends the endpoint names straight onto this value with nothing between them, so any
    /// separator has to be at the end of the base given to Register.
    /// </summary>
    private static string leaderboardUrl;

    internal static void Register(string leaderboardBaseUrl)
    {
        // Stored before the scene builders are registered, so the value is already set whenever
        // Splash runs and reads it.
        leaderboardUrl = leaderboardBaseUrl;
        for (int i = 0; i < Layers.Length; i++)
            LayerMask.SetLayerName(i, Layers[i]);
        // These names are the ones later scene loads use; UiManager, for example, reloads "Main"
        // after the result screen.
        SceneManager.RegisterScene("Splash", Splash);
        SceneManager.RegisterScene("BufferScene", BufferScene);
        SceneManager.RegisterScene("Main", MainScene);
        SceneManager.RegisterScene("Blur", Blur);
    }

    private static void Splash()
    {
        // The splash starts in GameStates.LEGAL, a state in which BackButtonManager ignores the
        // device's back button.
        Go("GameState").Add<GameState>().startState = GameStates.LEGAL;
        Go("BackButtonManager").Add<BackButtonManager>();
        Go("GameEvents").Add<GameEvents>();

        var fb = Go("FacebookManager").Add<FacebookManager>();
        fb.GlobalURL = leaderboardUrl + "getGlobalLeaderboard";
        fb.FriendsURL = leaderboardUrl + "getFriendsLeaderboard";
        fb.SubmitScoreURL = leaderboardUrl + "submitScore";

        var canvas = Go("Canvas");
        canvas.Add<Canvas>();
        var info = canvas.Add<InfoButtonsScript>();
        var partner = canvas.Add<PartnerScreen>();
        partner.partnerScreenDuration = 2;
        partner.partnerScreenGo = Go("PartnerScreen", canvas.transform);
        Text("PartnerText", partner.partnerScreenGo.transform, "Our partner presents");
        partner.loadingScreenGo = Go("LoadingScreen", canvas.transform, false);
        Text("LoadingText", partner.loadingScreenGo.transform, "Loading...");

        var legal = partner.legalAgreementPopup = Popup("LegalAgreementPopup", canvas.transform, "Legal agreement");
        Text("LegalText", legal.transform, "Please read and accept the disclaimer, EULA, terms and privacy policy.");
        var toggle = Go("AgreeToggle", legal.transform).Add<Toggle>();
        // The toggle's changes go to the same InfoButtonsScript that owns the accept button below.
        toggle.onValueChanged.AddListener(info.OnIAcceptToggleValueChanged);
        info.iAcceptButton = Button("AcceptButton", legal.transform, info.IAccept, "I accept");
        // Built non-interactable, so the accept button cannot be pressed until some other code
        // sets interactable to true.
        info.iAcceptButton.interactable = false;
        // The open buttons go inside the legal popup, but the popups are parented to the canvas,
        // so each one is a sibling created after the legal popup rather than a child of it.
        InfoPopups(info, legal.transform, canvas.transform);
    }

    /// <summary>
    /// The disclaimer, EULA, terms and privacy popups with their open buttons under buttonsParent,
    /// each with a close button.
    /// </summary>
    private static void InfoPopups(InfoButtonsScript info, Transform buttonsParent, Transform popupsParent)
    {
        info.disclaimerPopup = InfoPopup("Disclaimer", buttonsParent, popupsParent, info.ShowDisclaimerPopup);
        info.eulaPopup = InfoPopup("Eula", buttonsParent, popupsParent, info.ShowEulaPopup);
        info.termsPopup = InfoPopup("Terms", buttonsParent, popupsParent, info.ShowTermsPopup);
        info.privacyPopup = InfoPopup("Privacy", buttonsParent, popupsParent, info.ShowPrivacyPopup);
    }

    private static GameObject InfoPopup(string name, Transform buttonsParent, Transform popupsParent, System.Action<bool> show)
    {
        // One show callback serves both buttons: the open button passes true and the close button
        // passes false. For "Eula" this builds EulaButton, EulaPopup and EulaCloseButton.
        Button(name + "Button", buttonsParent, () => show(true), name);
        var popup = Popup(name + "Popup", popupsParent, name);
        Button(name + "CloseButton", popup.transform, () => show(false), "Close");
        return popup;
    }

    private static void BufferScene()
    {
        var loader = Go("MainSceneLoader").Add<MainSceneLoader>();
        loader.loadAfter = 1;
        loader.runningPoliticians = new[] { Go("RunningModel", loader.transform) };
        Text("LoadingText", loader.transform, "Loading...");
    }

    private static void Blur()
    {
        var plane = Go("BlurPlane");
        plane.Add<MeshRenderer>().material = new Material();
        plane.Add<BlurControl>();
    }
}
