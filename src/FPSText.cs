/*
 * Shows a frames-per-second readout on a text label, refreshed about once per real-time second by
 * a coroutine started in Start.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class FPSText : MonoBehaviour
{
    // PRIVATE VARIABLES
    private float fps;

    // COMPONENTS & REFERENCES
    public TextMeshProUGUI fpsText;

    void Awake()
    {
    }

    void Start()
    {
        StartCoroutine(CalcFPS());

    }

    IEnumerator CalcFPS()
    {
        while (true)
        {
            // Only the last frame's unscaled duration is sampled, so a 0.016 s frame shows 62
            // after truncation.
            fps = 1.0f / Time.unscaledDeltaTime;
            fpsText.text = "FPS : " + (int)fps;
            yield return new WaitForSecondsRealtime(1f);
        }
    }
}
