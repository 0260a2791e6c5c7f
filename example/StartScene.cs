/*
 * Builds the Start scene in code: a main camera, an event system, a 1920 by 1080 canvas and a
 * StartController. The title panel ui1 holds Play and About, and the about panel ui2 holds a text
 * and Back, each button wired to a controller handler.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The "Start" scene: the title panel, the about panel and the like button.
/// </summary>
public static class StartScene
{
    public static void Build()
    {
        NewCamera("Main Camera", 0, 0, 5).gameObject.tag = "MainCamera";
        Add<EventSystem>("EventSystem");
        var canvas = Add<Canvas>("Canvas").transform;
        canvas.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
        var controller = Add<StartController>("StartController");

        controller.ui1 = Go("ui1", canvas);
        NewButton("Play", controller.ui1.transform, controller.OnClickPlay);
        NewButton("About", controller.ui1.transform, controller.OnClickAbout);

        controller.ui2 = Go("ui2", canvas);
        NewText("AboutText", controller.ui2.transform).text = "About";
        NewButton("Back", controller.ui2.transform, controller.OnExitAbout);

        // The Like button has no click listener; its LikeButton gets an icon prefab instead.
        var like = NewButton("Like", canvas, null);
        like.transform.localPosition = new Vector3(800, -400, 0);
        like.gameObject.AddComponent<LikeButton>().prefab = Engine.Prefab(null, () =>
        {
            // The RectTransform lets the icon sit on the canvas.
            var icon = Go("LikeIcon", null, 0, 0, typeof(RectTransform));
            icon.AddComponent<Image>();
            icon.AddComponent<LikeEffect>();
            return icon;
        });
    }
}
