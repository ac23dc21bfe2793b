using UnityEngine;
using System.Collections;

[System.Serializable]
public class scrollingTextureScript : MonoBehaviour
{
    public Material theMaterial;
    // Texture widths per second along each axis.
    public Vector2 scrollSpeed = new Vector2(0, 1);

    private Vector2 offset;

    public virtual void Update()
    {
        // Wrapped to 0..1 so the offset stays small however long it scrolls.
        offset.x = Mathf.Repeat(offset.x + scrollSpeed.x * Time.deltaTime, 1);
        offset.y = Mathf.Repeat(offset.y + scrollSpeed.y * Time.deltaTime, 1);
        theMaterial.mainTextureOffset = offset;
    }
}
