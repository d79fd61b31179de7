/*
 * Holds the rank, name and score texts and the icon and background images of one leaderboard row.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FBLeaderboardPlayerDisplay : MonoBehaviour
{
    public TextMeshProUGUI rankText, nameText, ScoreText;
    public Image icon, iconBg, bg;
}
