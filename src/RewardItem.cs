/*
 * Plain serializable record holding one reward's data alongside references to a UI Image and text
 * label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[System.Serializable]
public class RewardItem
{
    public RewardType type;
    public int amount;
    public Sprite icon;
    public string text;
    public string description;
    public Image image;
    public TextMeshProUGUI amountText;
}
