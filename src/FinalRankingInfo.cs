/*
 * Fills one row of the end-of-round ranking: background, shell reward, rank shown as an icon or as
 * text, health, name and flag, with one colour for the name, health and x texts.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FinalRankingInfo : MonoBehaviour
{
    public Image bg;
    public TextMeshProUGUI shellRewardText;
    public Image rankIcon;
    public TextMeshProUGUI curRankText;
    public Image flagIcon;
    public TextMeshProUGUI nameText;
    public Image eggIcon;
    public TextMeshProUGUI xText, curHealthText;

    internal void Init(Sprite bgSprite, int shells, Sprite rankIconSprite, int rank, int health, string playerName, Sprite flagSprite, Color color)
    {
        bg.sprite = bgSprite;
        // Format "00" pads to two digits: 5 shells show as 05, while 123 shows as 123.
        shellRewardText.text = shells.ToString("00");
        xText.color = nameText.color = curHealthText.color = color;
        // A rank sprite hides the text rank; without one the number is shown with "th" appended,
        // so 4 shows as 4th.
        if (rankIconSprite != null)
        {
            rankIcon.enabled = true;
            rankIcon.sprite = rankIconSprite;
            curRankText.enabled = false;
        }
        else
        {
            rankIcon.enabled = false;
            curRankText.enabled = true;
            curRankText.text = rank + "th";
        }
        curHealthText.text = health.ToString();
        nameText.text = playerName;
        // The leader's flag goes on flagIcon; eggIcon keeps its own sprite.
        flagIcon.sprite = flagSprite;
    }
}
