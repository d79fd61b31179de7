/*
 * Holds one skin's shop price, lock state, art, models and pooler, plus serialized progress
 * fields, and orders skins by ascending cost for sorting.
 */
using System;
using UnityEngine;

[Serializable]
public class Skin : IComparable<Skin> {
    public string skinId;
    public int cost;
    public bool isLocked;
    public Sprite parentIcon;
    public Sprite shopThumb;
    public Sprite shareScreenSprite;
    public GameObject parentSkin;
    public GameObject runningModel;
    public PoolerScript babyPooler;
    public Color color;
    public Color textColor;
    public int colorId;
    /// <summary>
    /// SerializeField makes Unity serialize these internal fields even though they are not public.
    /// </summary>
    [SerializeField] internal int winCount;
    [SerializeField] internal bool hasPlayedAtLeastOnce;
    [SerializeField] internal int index;
    [SerializeField] internal int parentIndex;

    /// <summary>
    /// Skins with equal cost compare as zero.
    /// </summary>
    public int CompareTo(Skin obj) {
        return cost.CompareTo(obj.cost);
    }
}
