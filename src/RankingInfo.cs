/*
 * One live-ranking row: UiManager fills its texts, and UpdateColor sets its background tint and
 * icon.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RankingInfo : MonoBehaviour
{
    public TextMeshProUGUI rankText;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI healthText;
    public Image icon;
    public Image bg;

    internal void UpdateColor(Color color, Sprite iconSprite)
    {
        bg.color = color;
        icon.sprite = iconSprite;
    }
}
