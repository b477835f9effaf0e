using UnityEngine;
using Xunit;

public class JoyTests
{
    [Fact]
    public void FingersAndZonesComeFromTouchesAndMouseInTheGameLayout()
    {
        Game.Start();
        Screen.width = 400;     // half the layout: GameController.Start hands this size to TheJoyScript
        Screen.height = 640;
        Scene.Frames(2);

        // Unity pixels, origin bottom-left; the lifted finger does not count, the others are packed
        Input.SetTouches(new Touch(3, new Vector2(50, 600), TouchPhase.Moved),
                         new Touch(4, new Vector2(10, 10), TouchPhase.Ended),
                         new Touch(5, new Vector2(300, 100), TouchPhase.Stationary));
        Scene.Frames(1);
        Assert.Equal(2, TheJoyScript.TotalTouchFinger);
        // (50, 600) doubles to (100, 1200), then y flips: 1280 - 1200 = 80.
        Assert.Equal(100, TheJoyScript.ListTouchFinger[0].x);
        Assert.Equal(80, TheJoyScript.ListTouchFinger[0].y);
        // (300, 100) becomes (600, 1080). It is index 1 because the ended touch left no gap.
        Assert.Equal(600, TheJoyScript.ListTouchFinger[1].x);
        Assert.Equal(1080, TheJoyScript.ListTouchFinger[1].y);
        Assert.Equal(1, TheJoyScript.TouchZoneIndex(500, 1000, 200, 100));   // left, top, width, height
        Assert.True(TheJoyScript.TouchZone(90, 70, 20, 20));
        // Finger 0 sits at x 100, left of this zone's edge at 110.
        Assert.False(TheJoyScript.TouchZone(110, 70, 20, 20));
        // 63 px away gives 3969, inside the radius. At 165 the distance is 65, which gives 4225
        // and misses.
        Assert.Equal(0, TheJoyScript.TouchZonePOINT(163, 80, 4096));        // squared radius: 64 px
        Assert.Equal(-1, TheJoyScript.TouchZonePOINT(165, 80, 4096));

        // no touch: the mouse button is finger 0; released, no finger
        Input.SetTouches();
        Input.SetMouse(true, new Vector3(200, 480, 0));
        Scene.Frames(1);
        Assert.Equal(1, TheJoyScript.TotalTouchFinger);
        Assert.Equal(400, TheJoyScript.ListTouchFinger[0].x);
        // (200, 480) doubles to (400, 960), and y flips to 1280 - 960 = 320.
        Assert.Equal(320, TheJoyScript.ListTouchFinger[0].y);
        Input.SetMouse(false, new Vector3(200, 480, 0));
        Scene.Frames(1);
        Assert.Equal(0, TheJoyScript.TotalTouchFinger);
        Assert.Equal(-1, TheJoyScript.TouchZoneIndex(0, 0, 800, 1280));
    }
}
