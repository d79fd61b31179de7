/*
 * Keeps the playable skins, saves each skin's lock state, win count and played flag in
 * PlayerPrefs, and drives the shop preview and the player's chosen skin. Awake builds one hidden
 * preview model and one button listener per skin, so it must run before LoadGame, which restores
 * saved values and shows the saved selection. SelectSkin swaps the preview and gives the skin to
 * the first parent of LevelManager. It then reassigns other parents' skins through GetUnusedSkin
 * so no colour is shared.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SkinsManager : MonoBehaviour
{
    internal static SkinsManager Instance { get; set; }
    public Transform skinPlacementTransform;
    public float distanceBetweenEachSkin;
    public GameObject buySkinButtonGo;
    public GameObject selectSkinButtonGO;
    public GameObject selectedSkinLabelGO;
    public GameObject costWrapper;
    public TextMeshProUGUI winCountText;
    
    private float oldDistance;
    private int shopIndex;
    /// <summary>
    /// Index into skins of the skin the player uses, saved as a list position, so its meaning
    /// depends on the order of skins.
    /// </summary>
    internal int selectedSkinIndex;
    public List<Skin> skins;
    /// <summary>
    /// Skins currently worn by parents; GetUnusedSkin reads element 0, so this must not be empty
    /// when it is called.
    /// </summary>
    [SerializeField] internal List<Skin> usedSkins;

    public bool runUpdate;
    /// <summary>
    /// Preview instances built in Awake in the same order as skins, so one index serves both lists.
    /// </summary>
    List<GameObject> shopScreenObjects;
    /// <summary>
    /// A missing lock or wins key leaves the serialized value, while a missing played flag reads as
    /// false.
    /// </summary>
    internal void LoadGame()
    {
        var i = 0;
        foreach(var skin in skins)
        {
            if (PlayerPrefs.HasKey("skinLocked_" + skin.skinId))
                skin.isLocked = PlayerPrefs.GetInt("skinLocked_" + skin.skinId) == 1;
            
            skin.index = i++;
            if(PlayerPrefs.HasKey("skin_" + skin.skinId + "_Wins"))
                skin.winCount = PlayerPrefs.GetInt("skin_" + skin.skinId + "_Wins");

            skin.hasPlayedAtLeastOnce = PlayerPrefs.GetInt("skin_" + skin.skinId + "_hasPlayedAtLeastOnce", 0) == 1;
        }

        shopIndex = selectedSkinIndex = PlayerPrefs.GetInt("selectedSkinIndex", 0);
        shopScreenObjects[shopIndex].SetActive(true);

        var selectedSkin = skins[shopIndex];
        if(selectedSkin.hasPlayedAtLeastOnce)
            winCountText.text = $"Won {selectedSkin.winCount} {(selectedSkin.winCount == 1 ? "time" : "times")}";
        else
            winCountText.text = $"Not Used Yet";

    }
    internal void SaveGame()
    {
        PlayerPrefs.SetInt("selectedSkinIndex", selectedSkinIndex);
        foreach (var skin in skins)
        {
            PlayerPrefs.SetInt("skinLocked_" + skin.skinId, skin.isLocked ? 1 : 0);
            PlayerPrefs.SetInt("skin_" + skin.skinId + "_Wins", skin.winCount);
            PlayerPrefs.SetInt("skin_" + skin.skinId + "_hasPlayedAtLeastOnce", skin.hasPlayedAtLeastOnce ? 1 : 0);
        }
    }
    void Awake()
    {
        usedSkins = new List<Skin>();
        shopScreenObjects = new List<GameObject>();

        Instance = this;
        
        var rotation = Quaternion.Euler(0, -42, 11.38f);
        for (int i = 0; i < skins.Count; i++)
        {
            // Copy of the loop variable so each listener selects its own index rather than the
            // final value of i.
            var ii = i;
            skinButtons[ii].onClick.AddListener(() => { SelectSkin(ii); });
            skinButtons[ii].GetComponent<Image>().sprite = skins[ii].shopThumb;
            var item = Instantiate(skins[i].runningModel, skinPlacementTransform);
            var pos = Vector3.zero;
            pos.x = 0;
            item.transform.localPosition = pos;
            item.transform.localRotation = rotation;
            item.SetActive(false);
            var particleSystems = GetComponentsInChildren<ParticleSystem>(true);
            foreach (var ps in particleSystems)
            {     
                var emission = ps.emission;
                emission.enabled = false;
            }

            shopScreenObjects.Add(item);
        }

        oldDistance = distanceBetweenEachSkin;

    }
    /// <summary>
    /// The start value is always in usedSkins, so at least one random skin is drawn. Drawing
    /// repeats while the pick is in use, locked, or shares a colorId with a used skin. After 1000
    /// draws the last pick is returned even if it fails those tests.
    /// </summary>
    internal Skin GetUnusedSkin()
    {
        var skin = usedSkins[0];
        for (int i = 0; i < 1000 && (usedSkins.Contains(skin) || skin.isLocked || (usedSkins.FirstOrDefault(x => x.colorId == skin.colorId) != null)); i++)
        {
            skin = skins[Random.Range(0, skins.Count)];
        }
        return skin;
    }

    public Button[] skinButtons;

    public void SelectSkin(int index)
    {
        if(shopIndex == index)
            return;

        shopScreenObjects[shopIndex].SetActive(false);
        shopIndex = index;
        shopScreenObjects[shopIndex].SetActive(true);
        var parents = LevelManager.Instance.parents;
        var skin = skins[shopIndex];

        if(skin.hasPlayedAtLeastOnce)
            winCountText.text = $"Won {skin.winCount} {(skin.winCount == 1 ? "time" : "times")}";
        else
            winCountText.text = $"Not Used Yet";

        AudioManager.Instance.PlaySound(AudioManager.Instance.purchase, 1, false);
        skins[selectedSkinIndex].runningModel.SetActive(false);
        skins[shopIndex].runningModel.SetActive(true);
        selectedSkinIndex = shopIndex;
        // The player's old skin is released first so the replacement search below may hand it out
        // again.
        usedSkins.Remove(parents[0].skin);
        // If another parent wears the chosen skin, the player takes it and that parent, found
        // through parentIndex, gets a fresh unused skin.
        if (usedSkins.Contains(skin))
        {
            var parentIndex = skin.parentIndex;
            usedSkins.Remove(skin);
            parents[0].SetSkin(skin);

            parents[parentIndex].SetSkin(GetUnusedSkin());

        }
        else
        {
            parents[0].SetSkin(skin);
        }

        // Any other parent left with the player's colour is given a new skin, keeping the player's
        // colour unique.
        for (int i = 1; i < parents.Length; i++)
        {
            if (parents[i].skin.colorId == parents[0].skin.colorId)
            {
                usedSkins.Remove(parents[i].skin);
                parents[i].SetSkin(GetUnusedSkin());
            }
        }

        UiManager.Instance.playerOutSideTopThreeRankingInfo.UpdateColor(Color.white, skin.parentIcon);
        LevelManager.Instance.SaveGame();
    }

    /// <summary>
    /// Runs only when runUpdate is set and the spacing differs from oldDistance. Previews are
    /// placed at x = i * distanceBetweenEachSkin, so a spacing of 2.5 puts the third skin at x = 5.
    /// </summary>
    private void Update()
    {
        if (runUpdate && oldDistance != distanceBetweenEachSkin)
        {
            for (int i = 0; i < skins.Count; i++)
            {
                var pos = Vector3.zero;
                pos.x = (i * distanceBetweenEachSkin);
                shopScreenObjects[i].transform.localPosition = pos;
            }
            oldDistance = distanceBetweenEachSkin;
        }
    }
}
