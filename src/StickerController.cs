/*
 * Animates a UI sticker image: it grows, spins at a random speed picked at start, and fades to
 * fully transparent over one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StickerController : MonoBehaviour
{
	private Image sticker;

	public float stickerScale;
	public float rotateSpeedMax;
	public float alphaChange;
	protected float rotateSpeed;

    private YieldInstruction fadeInstruction = new YieldInstruction();

    // Use this for initialization
    void Awake () 
	{
		sticker = GetComponent<Image>();
	}

	// Use this for initialization
	void Start () 
	{
		rotateSpeed = Random.Range(-rotateSpeedMax, rotateSpeedMax);
		StartCoroutine(FadeOut(sticker));
	}

    IEnumerator FadeOut(Image image)
    {
        float t = 0.0f;
        Color origColour = image.color;
        // Alpha is set to 1 minus the elapsed seconds, clamped, so it reaches zero after one
        // second whatever alpha the image started with.
        while (t < 1.0f)
        {
            t += Time.deltaTime;
            origColour.a = 1.0f - Mathf.Clamp01(t / 1.0f);
            image.color = origColour;

            yield return fadeInstruction;
        }
    }
    
	// Update is called once per frame
	void Update () 
	{
		transform.localScale += (Vector3.one * stickerScale) * Time.deltaTime;
		// Rotates by rotateSpeed degrees per frame, not per second.
		transform.Rotate(0.0f, 0.0f, rotateSpeed);
	}
}
