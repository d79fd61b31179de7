/*
 * Sets a material's blur size from the Up and Down buttons, keeping it between 0 and 20 and moving
 * it one unit per second held, and shows the current value on screen.
 */
using UnityEngine;

public class BlurControl : MonoBehaviour
{
    float value;

    // Start is called before the first frame update
    void Start()
    {
        value = 0.0f;
        // The material starts at zero so it matches the initial value.
        transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", value);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetButton("Up"))
        {
            value += Time.deltaTime;
            if (value > 20)
            {
                value = 20;
            }
            transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", value);
            // Returning here means Down is ignored in any frame where Up is held.
            return;
        }

        if (Input.GetButton("Down"))
        {
            value -= Time.deltaTime;
            value %= 20;
            if (value < 0)
            {
                value = 0;
            }
            transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", value);
        }
    }

    void OnGUI()
    {
        GUI.TextArea(new Rect(10, 10, 200, 50), "Press the 'Up' and 'Down' arrows " + "\n" + "to interact with the blur plane" + "\n" + "Current value: " + value);
    }
}
