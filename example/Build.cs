/*
 * Builds scene objects for the scene builders. Go makes a named object with the given component
 * types under a parent at local x, y, and Add, NewButton, NewText and NewCamera build on it.
 * BlankSprite and Sound supply empty placeholder art and audio of a given size or name.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Helpers the scene builders share: objects, placeholder art, sounds and buttons.
/// </summary>
public static class Build
{
    public static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0, params Type[] types)
    {
        var go = new GameObject(name, types);
        // worldPositionStays is false, so the object keeps its local transform; with a null parent
        // it sits at the root and the next line's position is a world position.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    public static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component
    {
        return Go(name, parent, x, y).AddComponent<T>();
    }

    /// <summary>Missing art is a blank placeholder sprite of the given pixel size.</summary>
    public static Sprite BlankSprite(string name, int width = 100, int height = 100)
    {
        var texture = new Texture2D(width, height) { name = name };
        // The rect covers the whole texture, and the (0.5, 0.5) pivot centres the sprite on its
        // object.
        return UnityEngine.Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// One sample, one channel, 44100 Hz, not streamed: a silent clip told apart only by its name.
    /// </summary>
    public static AudioClip Sound(string name) => AudioClip.Create(name, 1, 1, 44100, false);

    public static Button NewButton(string name, Transform parent, UnityAction onClick)
    {
        var button = Add<Button>(name, parent);
        button.gameObject.AddComponent<Image>().sprite = BlankSprite(name);
        // A null onClick leaves the button with no listener, as the Start scene's Like button
        // needs.
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    public static Text NewText(string name, Transform parent)
    {
        return Add<Text>(name, parent);
    }

    public static Camera NewCamera(string name, float x, float y, float size)
    {
        var camera = Add<Camera>(name, null, x, y);
        // z = -10 puts the camera behind the z = 0 plane the scene's objects use, so it sees them
        // looking along +z.
        camera.transform.localPosition = new Vector3(x, y, -10);
        camera.orthographicSize = size;
        return camera;
    }
}
