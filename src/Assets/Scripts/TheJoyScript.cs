/*
 * Run must be called after Init, which allocates the finger array and stores the screen size. Run
 * rebuilds the finger list each frame from live touches, or from the held left mouse button when
 * there are no touches, and scales each point to the layout. It also updates two shake timers. The
 * TouchZone methods test those fingers against rectangles or circles.
 */
using UnityEngine;

// Touch / mouse / shake input, read once per frame (GameController.Update) in the 800x1280 layout, origin top-left
public static class TheJoyScript
{
    const int MAX_FINGER = 10;
    const float SHAKE_DELTA = 0.8f; // acceleration change (g) between two frames that counts as shaking

    public struct TouchFinger
    {
        public int x;
        public int y;
    }

    public static TouchFinger[] ListTouchFinger;
    public static int TotalTouchFinger = 0;

    public static float ShakeTime = 0;
    public static float ShakeTimeCpt = 0;

    public static uint JoyButton = 0;

    static int ScreenX;
    static int ScreenY;
    static Vector3 LastAcceleration;


    public static void Init()
    {
        ListTouchFinger = new TouchFinger[MAX_FINGER];
        ResetScreenSize(Screen.width, Screen.height);
        LastAcceleration = Input.acceleration;
        ChangeController(0);
    }

    public static void ResetScreenSize(int w, int h)
    {
        ScreenX = w;
        ScreenY = h;
    }

    // 0 = touch
    public static void ChangeController(int mode)
    {
        // The mode is not read. The call only clears the fingers and buttons.
        TotalTouchFinger = 0;
        JoyButton = 0;
    }

    static void AddFinger(float px, float py)
    {
        ListTouchFinger[TotalTouchFinger].x = (int)(px * SpriteRenderer.PROJECTION_SCREEN_SIZE_WIDTH / ScreenX);
        // Unity's screen y grows upward, so it is flipped here. For example, on a 1080x1920 screen
        // a touch at (540, 1920) maps to (400, 0) with an 800x1280 projection.
        ListTouchFinger[TotalTouchFinger].y = (int)((ScreenY - py) * SpriteRenderer.PROJECTION_SCREEN_SIZE_HEIGHT / ScreenY);
        TotalTouchFinger++;
    }

    public static void Run()
    {
        TotalTouchFinger = 0;
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch t = Input.GetTouch(i);
            if ((t.phase == TouchPhase.Ended) || (t.phase == TouchPhase.Canceled)) continue;
            // Touches beyond MAX_FINGER are dropped.
            if (TotalTouchFinger < MAX_FINGER) AddFinger(t.position.x, t.position.y);
        }
        if ((Input.touchCount == 0) && Input.GetMouseButton(0))
        {
            // No bounds check is needed here, because TotalTouchFinger is 0 when there are no
            // touches.
            AddFinger(Input.mousePosition.x, Input.mousePosition.y);
        }

        // SHAKE
        float dt = GameController.DeltaTimeFloatReal;
        Vector3 acc = Input.acceleration;
        if ((acc - LastAcceleration).magnitude > SHAKE_DELTA)
        {
            ShakeTime += dt;
            ShakeTimeCpt += dt;
        }
        else
        {
            // ShakeTime decays four times faster than it grows, and ShakeTimeCpt decays at half
            // speed. After 0.5 s of shaking, ShakeTime is back to 0 after 0.125 s of calm, and
            // ShakeTimeCpt after 1 s.
            ShakeTime -= dt * 4f;
            if (ShakeTime < 0) ShakeTime = 0;
            ShakeTimeCpt -= dt * 0.5f;
            if (ShakeTimeCpt < 0) ShakeTimeCpt = 0;
        }
        LastAcceleration = acc;
    }

    public static int TouchZoneIndex(int x, int y, int w, int h)
    {
        for (int n = 0; n < TotalTouchFinger; n++)
        {
            // Edges are inclusive, so the box is w+1 by h+1 points. The first finger in list order
            // wins.
            if ((ListTouchFinger[n].x >= x) && (ListTouchFinger[n].x <= x + w) && (ListTouchFinger[n].y >= y) && (ListTouchFinger[n].y <= y + h)) return n;
        }
        return -1;
    }

    public static bool TouchZone(int x, int y, int w, int h)
    {
        return (TouchZoneIndex(x, y, w, h) >= 0);
    }

    // dist2 = radius * radius
    public static int TouchZonePOINT(int x, int y, int dist2)
    {
        for (int n = 0; n < TotalTouchFinger; n++)
        {
            int dx = ListTouchFinger[n].x - x;
            int dy = ListTouchFinger[n].y - y;
            // Squared distances avoid a square root. With a radius of 50, dist2 is 2500, and a
            // finger at dx 30, dy 40 (30²+40² = 2500) counts as a hit.
            if ((dx * dx + dy * dy) <= dist2) return n;
        }
        return -1;
    }
}
