/*
 * Lets a UI Image accept clicks only where its sprite is visibly opaque. Start checks that the
 * sprite texture can be read and logs an error otherwise. The raycast filter maps each pointer
 * position into the texture and rejects it when alpha is 0.1 or less.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlphaButtonClickMask : MonoBehaviour, ICanvasRaycastFilter
{
    protected Image _image;

    public void Start()
    {
        _image = GetComponent<Image>();
        Texture2D texture = _image.sprite.texture;
        bool shouldReport = false;
        if (texture != null)
        {
            try
            {
                // The pixels are read only to test readability; this throws when the texture is
                // not marked readable.
                texture.GetPixels32();
            }
            catch (UnityException e)
            {
                Debug.LogError(e.Message);
                shouldReport = true;
            }
        }
        else
        {
            shouldReport = true;
        }

        if (shouldReport)
        {
            Debug.LogError("This script need an Image with a readbale Texture2D to work.");
        }
    }

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        Vector2 local;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_image.rectTransform, sp, eventCamera, out local);
        // Turns the local point into a 0..1 fraction across the rect, whose x and y give its
        // lower-left corner relative to the pivot. For example, a 200-wide rect centred on its
        // pivot has rect.x -100, so local x 50 gives 0.75.
        Vector2 normalized = new Vector2((local.x - _image.rectTransform.rect.x) / _image.rectTransform.rect.width, (local.y - _image.rectTransform.rect.y) / _image.rectTransform.rect.height);
        // Maps the fraction into the sprite's sub-rectangle of the texture, which matters for
        // atlases, then divides by the texture size to get UVs for GetPixelBilinear.
        Vector2 textureCoord = new Vector2(_image.sprite.rect.x + (normalized.x * _image.sprite.rect.width),
                                        _image.sprite.rect.y + (normalized.y * _image.sprite.rect.height));
        textureCoord.x /= _image.sprite.texture.width;
        textureCoord.y /= _image.sprite.texture.height;

        return _image.sprite.texture.GetPixelBilinear(textureCoord.x, textureCoord.y).a > 0.1f;
    }
}
