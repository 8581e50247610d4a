using UnityEngine;

/// <summary>
/// Decor sprite that changes with the level's orientation: sprites[index] is shown on its
/// SpriteRenderer.
/// </summary>
public class ImageRotationScript : MonoBehaviour
{
	public Sprite[] sprites;

	public void changeSprite(int index)
	{
		GetComponent<SpriteRenderer>().sprite = sprites[index];
	}
}
