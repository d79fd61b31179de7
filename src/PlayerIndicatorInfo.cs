/*
 * Holds the on-screen and off-screen parts of a leader's name and health indicator, which
 * ParentController colours and fills.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlayerIndicatorInfo : MonoBehaviour {

    [Header("On Screen")]
    public GameObject onScreenIndicator;
    public Image onScreenMarker;
    public Image onScreenHealthBG;
    public TextMeshProUGUI onScreenPlayerNameText;
    public TextMeshProUGUI onScreenPlayerHealthText;

    [Header("Off Screen")]
    public GameObject offScreenIndicator;
    public Image offScreenMarker;
    public Image offScreenHealthBG;
    public TextMeshProUGUI offScreenPlayerHealthText;

    private Vector3 euler;

    /// <summary>
    /// Counter-rotates the health background against the off-screen marker's z rotation so it stays
    /// upright.
    /// </summary>
    void Update() {
        euler = offScreenIndicator.transform.localRotation.eulerAngles;
        offScreenHealthBG.transform.localRotation = Quaternion.Euler(0, 0, -euler.z);
    }
}
