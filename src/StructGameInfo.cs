/*
 * Holds the settings for one promoted game as a serializable record that Unity fills from the
 * Inspector. Its private serialized fields are read through getter-only properties, so other code
 * can read these values but not change them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class StructGameInfo
{

    [SerializeField] private string m_GameName;
    [SerializeField] private string m_AppleStoreLink;
    [SerializeField] private string m_GooglePlayStoreLink;
    [SerializeField] private string m_AmazonStoreLink;
    [SerializeField] private string m_SamsungStoreLink;
    [SerializeField] private int m_GameId;
    [SerializeField] private string m_DownloadBtnTxt;
    [SerializeField] private Color m_DownloadBtnColor;
    [SerializeField] private Color m_DownloadBtnTxtColor;
    [SerializeField] private Color m_ArrowColor;
    [SerializeField] private Color m_DotSelectedColor;
    [SerializeField] private Color m_DotUnSelectedColor;
    [SerializeField] private Color m_CloseBtnColor;


    /// <summary>
    /// Public so other code can assign it, but hidden from the Inspector, so it is not edited there
    /// alongside the serialized settings.
    /// </summary>
    [HideInInspector]
    public Texture2D m_Image;

    [HideInInspector]
    public Texture2D m_Icon;

  

    /// <summary>
    /// Returns only the Google Play link; the Apple, Amazon and Samsung links are serialized but no
    /// property here reads them.
    /// </summary>
    public string StoreURL { get { return m_GooglePlayStoreLink; } }
    public int GameId { get { return m_GameId; } }
    public Color DownloadBtnColor { get { return m_DownloadBtnColor; } }
    public Color DownloadBtnTxtColor { get { return m_DownloadBtnTxtColor; } }
    public Color ArrowColor { get { return m_ArrowColor; } }
    public Color DotSelectedColor { get { return m_DotSelectedColor; } }
    public Color DotUnSelectedColor { get { return m_DotUnSelectedColor; } }
    public Color CloseBtnColor { get { return m_CloseBtnColor; } }
    public string DownloadBtnTxt { get { return m_DownloadBtnTxt; } }

}
