/*
 * Shows a partner splash for partnerScreenDuration seconds, then a loading screen, and moves on to
 * BufferScene. In the editor it loads straight away. On a device it first asks for Android
 * permissions with LoadGameScene as the all-granted callback, and asks again when the app resumes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZalreLia;
using ZalreLia.Utilities;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using UnityEngine.EventSystems;

public class PartnerScreen : MonoBehaviour {

    private const string CLASS_NAME = "Splash_Disclaimer_Permissions";

    internal static PartnerScreen Instance { get; set; }
    public GameObject partnerScreenGo;
    public GameObject loadingScreenGo;
    public float partnerScreenDuration = 2;

    bool canCheckPermissions;
    bool nextSceneLoadCalled;
    public GameObject legalAgreementPopup;

    private void Awake() {
        Instance = this;
    }

    IEnumerator Start() {
        yield return new WaitForSeconds(partnerScreenDuration);
        partnerScreenGo.SetActive(false);
        loadingScreenGo.SetActive(true);
        if (Application.isEditor) {
            LoadGameScene();
        } else {
            canCheckPermissions = true;
            CheckPermissions();
        }
    }

    /// <summary>
    /// While LegalAgreementAccepted is still 0, the popup is shown and nothing loads. Once it is
    /// accepted, nextSceneLoadCalled lets repeated callbacks load BufferScene only once.
    /// </summary>
    internal void LoadGameScene(bool result = true) {
        if (PlayerPrefs.GetInt("LegalAgreementAccepted", 0) == 0) {
            legalAgreementPopup.SetActive(true);
        } else {
            legalAgreementPopup.SetActive(false);
            if (nextSceneLoadCalled) {
                return;
            }
            nextSceneLoadCalled = true;
            print("Calling load buffer scene");
            SceneManager.LoadSceneAsync("BufferScene");
        }
    }

    /// <summary>
    /// canCheckPermissions is set only in Start, so resumes before the splash ends do nothing.
    /// </summary>
    private void OnApplicationPause(bool isPaused) {
        if (!isPaused) {
            CheckPermissions();
        }
    }

    void CheckPermissions() {
        if (canCheckPermissions) {
            ZalreLiaLogs.Log(CLASS_NAME + " Before calling permission");
            AndroidPermissionUtil.onAllRequiredPermissionGrantedCallback = LoadGameScene;
            ZalreLiaManager.InitializeUtilClasses();
            AndroidPermissionUtil.AskAndroidPermissionsOnStart();
            ZalreLiaLogs.Log(CLASS_NAME + "After calling permission");
        }
    }
}
