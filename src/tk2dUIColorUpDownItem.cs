/*
 * Fades the sprite and text mesh on the same GameObject to downColor or upColor over 0.2 seconds;
 * either component may be absent.
 */
using Holoville.HOTween;
using UnityEngine;

public class tk2dUIColorUpDownItem : MonoBehaviour
{
	private tk2dBaseSprite sprite;
    private tk2dTextMesh text;

    public Color upColor = Color.white, downColor = Color.black;

	/// <summary>
	/// Before Start runs, both fields are null and Down and Up do nothing.
	/// </summary>
	private void Start ()
    {
		sprite = GetComponent<tk2dBaseSprite>();
        text = GetComponent<tk2dTextMesh>();
	}

	public void Down()
    {
        if(sprite != null)
        {
            // Killing tweens on the target first stops a still-running opposite fade from fighting
            // the new one.
            HOTween.Kill(sprite);
            HOTween.To(sprite, 0.2f, "color", downColor);
        }
        if (text != null)
        {
            HOTween.Kill(text);
            HOTween.To(text, 0.2f, "color", downColor);
        }
    }

    public void Up()
    {
        if (sprite != null)
        {
            HOTween.Kill(sprite);
            HOTween.To(sprite, 0.2f, "color", upColor);
        }
        if (text != null)
        {
            HOTween.Kill(text);
            HOTween.To(text, 0.2f, "color", upColor);
        }
    }
}
