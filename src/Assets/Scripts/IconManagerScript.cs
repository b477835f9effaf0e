/*
 * Keeps the same kind of 16-slot touch icon table as the pause variant, with extra overlays: a
 * trade count drawn with SPR_fois and SPR_allumette_rouge, and an arc of 20 point pairs whose
 * opacity shows a 0 to 1 value. InsertIcon returns the handle that the setters and GetPushed use.
 * Manage draws each visible icon, hit-tests the first finger, runs the press animation and raises
 * Pushed, which callers poll and clear with ResetPushed. The ring geometry and colours live in
 * static arrays shared by all icons. Reset must run first so that the slots read as free.
 */
using UnityEngine;

public static class IconManagerScript
{
    const int RENDER_PARAM_SPRITE_ICON_NORMAL = 0;
    const int RENDER_PARAM_SPRITE_ICON_SHADOW = 1;
    const int RENDER_PARAM_SPRITE_ICON_DARK = 2;
    const int RENDER_PARAM_SPRITE_ICON_LIGHT = 5;
    const int RENDER_PARAM_SPRITE_ICON_FONT_LIGHT = 7;

    /// <summary>
    /// Pos is the top-left used for drawing and hit tests, and CenterPos is the point passed in
    /// before recentring. Value, ValueTrade and RingValue are drawn only when not negative, and
    /// InsertIcon sets all three to -1.
    /// </summary>
    public struct Icon
    {
        public Vector3 Pos; //pos topleft
        public Vector3 CenterPos; //pos center is used for transorm ring only
        public Vector3 Scale;
        public int Spr;

        /// <summary>
        /// Blocks a new press until a frame with no finger on screen clears it; it is set on
        /// insert, press, reactivation, re-show and ResetPushed.
        /// </summary>
        public bool Rebond;
        public bool Shadow;

        public bool Actif;

        public bool Visible;

        public float Tx;
        public float Ty;

        public float AnimationPush;
        public bool Pushed;

        public int Value;
        public int ValueTrade;

        public float RingValue;
    }

    public static Icon[] ListeIcon = new Icon[16];

    /// <summary>
    /// 16 Visible flags per saved level, giving room for four nested PushVisibility calls.
    /// </summary>
    static bool[] StackVisible = new bool[16 * 4];
    public static int NbIconActif = 0;
    public static int StackPtr = 0;

    /// <summary>
    /// Two offsets per ring point, at 2i and 2i+1, built by SetRingValue relative to CenterPos;
    /// ColorRing holds the matching colour of each point.
    /// </summary>
    public static Vector3[] OffsetRing = new Vector3[20 * 2];

    public static Color32[] ColorRing = new Color32[20];


    /// <summary>
    /// Besides freeing every slot and emptying the stack, makes every slot visible again, so no
    /// hidden state outlives a reset.
    /// </summary>
    public static void Reset()
    {
        NbIconActif = 0;
        for (int n = 0; n < 16; n++)
        {
            ListeIcon[n].Spr = -1;
            ListeIcon[n].Visible = true;
        }
        StackPtr = 0;
    }


    /// <summary>
    /// Saves the Visible flags at level StackPtr and hides every icon; each call needs a matching
    /// PopVisibility.
    /// </summary>
    public static void PushVisibility()
    {
        int zo = (16 * StackPtr);
        for (int n = 0; n < 16; n++)
        {
            StackVisible[zo] = ListeIcon[n].Visible;
            zo++;
            ListeIcon[n].Visible = false;
        }
        StackPtr++;
    }

    public static void PopVisibility()
    {
        // Restores the latest saved level and sets Rebond, so a finger already down when the icons
        // reappear does not press one.
        StackPtr--;
        int zo = (16 * StackPtr);
        for (int n = 0; n < 16; n++)
        {
            ListeIcon[n].Visible = StackVisible[zo];
            zo++;
            ListeIcon[n].Rebond = true;
        }
    }

    /// <summary>
    /// Recomputes size, CenterPos and Pos for an existing handle the same way InsertIcon does,
    /// using the sprite already stored. Press, value and ring state are left as they are, and the
    /// hit box follows the new size on the next Manage.
    /// </summary>
    public static void UpdateScale(int i,Vector3 pos, Vector3 scale, ref SpriteRenderer SR, bool applyratio)
    {
        if (i >= 0)
        {
            Vector4 v = Vector4.zero;
            SR.GetSpriteInfoSize(ref v, ListeIcon[i].Spr);

            ListeIcon[i].Tx = v.z;
            ListeIcon[i].Ty = v.w;

            if (applyratio)
            {
                float factor = SpriteRenderer.PROJECTION_SCREEN_ASPECT_RATIO / GameController.OriginalScreenRatio;
                scale.x = scale.x * factor;
            }

            ListeIcon[i].CenterPos = pos;

            ListeIcon[i].Tx *= scale.x;
            ListeIcon[i].Ty *= scale.y;
            pos.x -= ListeIcon[i].Tx * 0.5f; //I must recenter the pos
            pos.y -= ListeIcon[i].Ty * 0.5f;
            ListeIcon[i].Pos = pos;
            ListeIcon[i].Scale = scale;
        }
    }

    /// <summary>
    /// applyratio defaults to true here. pos is the centre: for example, a 100 by 60 size at scale
    /// 1 gives Tx 100, Ty 60 and Pos = pos - (50, 30). Returns -1 when all 16 slots are full, and
    /// every setter ignores negative handles.
    /// </summary>
    public static int InsertIcon(Vector3 pos, Vector3 scale, int spr, bool shadow, ref SpriteRenderer SR, bool applyratio = true)
    {
        for (int n = 0; n < 16; n++)
        {
            if (ListeIcon[n].Spr < 0)
            {
                NbIconActif++;
                Vector4 v = Vector4.zero;
                SR.GetSpriteInfoSize(ref v, spr);

                ListeIcon[n].Tx = v.z;
                ListeIcon[n].Ty = v.w;

                if (applyratio)
                {
                    float factor = SpriteRenderer.PROJECTION_SCREEN_ASPECT_RATIO / GameController.OriginalScreenRatio;
                    scale.x = scale.x * factor;
                }

                ListeIcon[n].CenterPos = pos;

                ListeIcon[n].Tx *= scale.x;
                ListeIcon[n].Ty *= scale.y;
                pos.x -= ListeIcon[n].Tx * 0.5f; //I must recenter the pos
                pos.y -= ListeIcon[n].Ty * 0.5f;
                ListeIcon[n].Pos = pos;
                ListeIcon[n].Scale = scale;

                ListeIcon[n].Rebond = true;

                ListeIcon[n].Actif = true;
                ListeIcon[n].Spr = spr;
                ListeIcon[n].Shadow = shadow;

                ListeIcon[n].AnimationPush = 0;
                ListeIcon[n].Pushed = false;

                ListeIcon[n].Value = -1;
                ListeIcon[n].ValueTrade = -1;

                ListeIcon[n].Visible = true;

                // -1 marks the ring as unset, which makes the next SetRingValue build the shared
                // ring geometry.
                ListeIcon[n].RingValue = -1;
                return n;
            }
        }
        return -1;
    }



    /// <summary>
    /// Sets only the alpha of each ring colour from RingValue, point i standing for i/19. Point 0
    /// is always opaque and points up to the value are opaque; past the value, opacity stays full
    /// up to half a step and falls to zero at a full step. For example, with value 0.5 point 10
    /// (0.526) is half a step over and gets 255, while point 11 (0.579) is 1.5 steps over and gets
    /// 0.
    /// </summary>
    static void BuildRingColor(int handle)
    {
        if (handle >= 0)
        {
            float dv = 1.0f / 19.0f;

            float cv = 0;

            float vv = ListeIcon[handle].RingValue;

            for (int i = 0; i < 20; i++)
            {
                if (i == 0)
                {
                    ColorRing[i].a = 255;
                }
                else
                {
                    if (vv >= cv)
                    {
                        ColorRing[i].a = 255;
                    }
                    else
                    {
                        float ul = cv - vv;
                        ul /= dv;
                        ul = 1.0f - ul;

                        ul = Mathf.Clamp01(ul * 2.0f);

                        ColorRing[i].a = (byte)(255.0f * ul);
                    }
                }

                cv += dv;
            }
        }
    }


    /// <summary>
    /// The first call after InsertIcon, while RingValue is still -1, builds the 20 point pairs and
    /// base colours from radius; later calls only update the value and alphas, so radius is ignored
    /// then. Because the arrays are static, the icon initialised last sets the geometry for all of
    /// them.
    /// </summary>
    public static void SetRingValue(int handle, float v, float radius)
    {
        if (handle >= 0)
        {
            if (ListeIcon[handle].RingValue < 0)
            {
                float factor = SpriteRenderer.PROJECTION_SCREEN_ASPECT_RATIO / GameController.OriginalScreenRatio;

                //Init ring
                for (int i = 0; i < 20; i++)
                {

                    // Points are spread over 240 degrees in 19 equal steps of about 12.6, from
                    // -120 to +120; after z is moved into -y, angle 0 lands at (0, -radius) from
                    // CenterPos.
                    float A = -120.0f + ((240.0f / 19.0f) * i);
                    Quaternion q2 = Quaternion.Euler(0, A, 0);
                    Quaternion q3 = Quaternion.Euler(0, A + 90, 0);

                    Vector3 mpos = q2 * new Vector3(0, 0, radius);

                    // q3 points toward the centre, so positive offsets move inward. The first
                    // offset runs from 20 outward at point 0 to 3 inward at point 19 and the
                    // second is 10 inward, so the band narrows from 30 to 7 wide.
                    Vector3 one = mpos + q3 * (new Vector3(Mathf.Lerp(-20.0f, 3, ((float)i) / 19.0f), 0, 0));
                    Vector3 two = mpos + q3 * (new Vector3(10, 0, 0));
                    one.y = -one.z;
                    one.z = 0;
                    two.y = -two.z;
                    two.z = 0;

                    // Only x is scaled by the aspect factor, as with the icon scale.
                    two.x *= factor;
                    one.x *= factor;

                    OffsetRing[(i * 2) + 0] = one;
                    OffsetRing[(i * 2) + 1] = two;

                    // Colour goes from green to yellow over points 0 to 7 and from yellow to red
                    // over 8 to 15, and points 15 to 19 are pure red. For example, point 4 gives u
                    // 0.267, doubled to 0.533 of the way to yellow.
                    float u = Mathf.Clamp01(i / 15.0f);
                       
                    if (u < 0.5f)
                    {
                        u *= 2;
                        ColorRing[i] = Color32.Lerp(new Color32(0, 255, 0, 255), new Color32(255, 255, 0, 255), u);
                    }
                    else
                    {
                        u -= 0.5f;
                        u *= 2;
                        ColorRing[i] = Color32.Lerp(new Color32(255, 255, 0, 255), new Color32(255, 0, 0, 255), u);
                    }
                }
            }
            // The value is stored and the alphas rebuilt on every call.
            ListeIcon[handle].RingValue = v;

            BuildRingColor(handle);
        }
    }
    public static void SetValue(int handle, int v)
    {
        if (handle >= 0)
        {
            ListeIcon[handle].Value = v;
        }
    }
    public static void SetValueTrade(int handle, int v)
    {
        if (handle >= 0)
        {
            ListeIcon[handle].ValueTrade = v;
        }
    }

    /// <summary>
    /// Returns 0 for a negative handle, whereas an icon with no trade value returns -1.
    /// </summary>
    public static int GetValueTrade(int handle)
    {
        if (handle >= 0)
        {
            return ListeIcon[handle].ValueTrade;
        }
        return 0;
    }

    public static void RemoveIcon(int handle)
    {
        if (handle >= 0)
        {
            if (ListeIcon[handle].Spr >= 0)
            {
                NbIconActif--;
                ListeIcon[handle].Spr = -1;
            }
        }
    }

    /// <summary>
    /// On a change, also clears Pushed, so a press that completed before the change is dropped, and
    /// sets Rebond so a lift is needed before the next press.
    /// </summary>
    public static void SetActif(int handle, bool n)
    {
        if (handle >= 0)
        {
            bool before = ListeIcon[handle].Actif;
            ListeIcon[handle].Actif = n;
            if (n != before)
            {
                ListeIcon[handle].Rebond = true;
                ListeIcon[handle].Pushed = false;
            }
        }
    }

    /// <summary>
    /// False for a negative handle.
    /// </summary>
    public static bool GetActif(int handle)
    {
        return ((handle >= 0) && (ListeIcon[handle].Actif));
    }


    public static void RemoveAllIcon()
    {

        for (int n = 0; n < 16; n++)
        {
            RemoveIcon(n);
        }

        NbIconActif = 0;
    }

    public static bool GetPushed(int handle)
    {
        if (handle >= 0)
        {
            return ListeIcon[handle].Pushed;
        }
        return false;
    }

    public static void ResetPushed(int handle)
    {
        if (handle >= 0)
        {
            ListeIcon[handle].Pushed = false;
            ListeIcon[handle].Rebond = true;
        }
    }

    /// <summary>
    /// True when no occupied, visible icon is in its press animation, which limits presses to one
    /// at a time.
    /// </summary>
    static bool NoButtonAlreadyPushed()
    {
        for (int n = 0; n < 16; n++)
        {
            if (ListeIcon[n].Spr >= 0)
            {
                if (ListeIcon[n].AnimationPush > 0)
                {
                    if (ListeIcon[n].Visible)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Draws v digit by digit, 40 * scale.x apart. justification 0 centres the row on pos.x; any
    /// other value right-aligns it so the last digit lands at pos.x. For example, v 305 at scale 1
    /// gives divider 100, three digits and total 80, and right-aligned the digits go at x-80, x-40
    /// and x. A v of 0 draws a single 0.
    /// </summary>
    static void AfficheNumber(Vector3 pos, Vector3 scale, int v, int justification, SpriteRenderer SR)
    {
        bool showzero = false;
        float total = 0;
        int divider = 1;
        int ndigit = 1;
        while (v >= (divider * 10))
        {
            total += 40 * scale.x;
            divider *= 10;
            ndigit++;
        }

        if (justification == 0)
        {
            pos.x = pos.x - total * 0.5f;
        }
        else
        {
            pos.x = pos.x - total;
        }

        for (int i = 0; i < ndigit; i++)
        {
            int cv = v / (divider);
            v = v - (cv * divider);

            SR.Insert2DSprite32(pos, scale, (int)EnumSprite.SPR.SPR_font_score + cv);
            divider = divider / 10;
            pos.x += 40 * scale.x;
        }
    }
    /// <summary>
    /// Draws nb right-aligned to end at x in the font light mode, SPR_fois offset by (48, -30)
    /// times scale at 0.8 size, then SPR_allumette_rouge centred on (x, y) in the light mode. It
    /// leaves the renderer in the normal mode.
    /// </summary>
    static void AfficheNumberFoisAllumette(float x, float y, float scalex, float scaley, int nb, SpriteRenderer SR)
    {
        SR.SetRenderingParametersIndex(RENDER_PARAM_SPRITE_ICON_FONT_LIGHT);
        AfficheNumber(new Vector3(x, y, 1), new Vector3(scalex, scaley, 1), nb, 1, SR);
        //mutiply sign
        SR.Insert2DSprite32(new Vector3(x + 48 * scalex, y - 30 * scaley, 1), new Vector3(0.8f * scalex, 0.8f * scaley, 1), (int)EnumSprite.SPR.SPR_fois);
        //allumette
        SR.SetRenderingParametersIndex(RENDER_PARAM_SPRITE_ICON_LIGHT);
        SR.Insert2DSprite32CenterScale(new Vector3(x + 0 * scalex, y - 0 * scaley, 1), scalex, scaley, (int)EnumSprite.SPR.SPR_allumette_rouge);

        SR.SetRenderingParametersIndex(RENDER_PARAM_SPRITE_ICON_NORMAL);

    }

    /// <summary>
    /// Called each frame. Besides the hit test and press animation shared with the pause variant,
    /// it draws the trade count and the ring. While StackIndex is above zero it returns before any
    /// touch handling, so press animations and Pushed are frozen as well.
    /// </summary>
    public static void Manage()
    {

        if (NbIconActif == 0)
        {
            return;
        }

        //No icon rendering during transition
        if (AchievementManagerScript.StackIndex > 0)
        {
            return;
        }

        float t = GameController.DeltaTimeFloat;

        SpriteRenderer SR = GameScript.SpriteOverlay;
        SR.SetRenderingParametersIndex(RENDER_PARAM_SPRITE_ICON_NORMAL);

        bool hasshadow = false;

        bool bTouch = false;
        if (TheJoyScript.TotalTouchFinger > 0)
        {
            bTouch = true;
        }
        Vector3 pfinger = Vector3.zero;
        if (bTouch)
        {
            pfinger.x = TheJoyScript.ListTouchFinger[0].x;
            pfinger.y = TheJoyScript.ListTouchFinger[0].y;
        }
        Color32 cact = new Color32(255, 255, 255, 255);
        // Inactive icons are dimmed to grey 96.
        Color32 cnoact = new Color32(96, 96, 96, 96);
        Color32 col2 = new Color32(255, 220, 0, 255);
        for (int n = 0; n < 16; n++)
        {
            if (ListeIcon[n].Spr >= 0)
            {
                if (ListeIcon[n].Visible)
                {
                    if (ListeIcon[n].Actif)
                    {
                        SR.Insert2DSprite32(ListeIcon[n].Pos + new Vector3(2, 4, 0) * ListeIcon[n].AnimationPush, ListeIcon[n].Scale, cact, ListeIcon[n].Spr);
                    }
                    else
                    {
                        SR.Insert2DSprite32(ListeIcon[n].Pos + new Vector3(2, 4, 0) * ListeIcon[n].AnimationPush, ListeIcon[n].Scale, cnoact, ListeIcon[n].Spr);
                    }

                    if (bTouch)
                    {
                        // The hit box spans from the top-left Pos over the scaled Tx and Ty, edges
                        // included; only the first finger counts.
                        if ((pfinger.x >= ListeIcon[n].Pos.x) && (pfinger.x <= (ListeIcon[n].Pos.x + ListeIcon[n].Tx)) && (pfinger.y >= ListeIcon[n].Pos.y) && (pfinger.y <= (ListeIcon[n].Pos.y + ListeIcon[n].Ty)))
                        {
                            // A press starts only on an active icon whose Rebond has been cleared,
                            // that is not animating, and while no other visible icon is animating.
                            if ((ListeIcon[n].Actif) && (!ListeIcon[n].Rebond) && (ListeIcon[n].AnimationPush <= 0) && (NoButtonAlreadyPushed()))
                            {
                                ListeIcon[n].AnimationPush = 0.5f;
                                ListeIcon[n].Rebond = true;
                            }
                        }
                    }
                    else
                    {
                        // Rebond is cleared only on touch-free frames, which forces a lift between
                        // presses; hidden icons keep theirs.
                        ListeIcon[n].Rebond = false;
                    }

                    if (ListeIcon[n].Shadow)
                    {
                        hasshadow = true;
                    }

                    if (ListeIcon[n].AnimationPush > 0)
                    {
                        // From 0.5 to 1 takes 1/16 s with t in seconds, about four frames at 0.016
                        // s, after which Pushed is raised and the offset returns to 0.
                        ListeIcon[n].AnimationPush += t * 8;
                        if (ListeIcon[n].AnimationPush >= 1)
                        {
                            ListeIcon[n].Pushed = true;
                            ListeIcon[n].AnimationPush = 0;
                        }
                    }

                    // Same value overlay as the pause table: values above 99 are clamped, zero
                    // shows SPR_font_plus, and otherwise up to two digits are drawn at 0.7 scale
                    // around the unscaled offset (96, 112).
                    if (ListeIcon[n].Value >= 0)
                    {
                        if (ListeIcon[n].Actif)
                        {
                            col2.a = 255;
                        }
                        else
                        {
                            col2.a = 64;
                        }

                        SR.SetRenderingParametersIndex(RENDER_PARAM_SPRITE_ICON_LIGHT);
                        int vv = ListeIcon[n].Value;
                        if (vv > 99)
                        {
                            vv = 99;
                        }

                        if (vv == 0)
                        {
                            SR.Insert2DSprite32(ListeIcon[n].Pos + new Vector3(96, 112, 0) + new Vector3(2, 4, 0) * ListeIcon[n].AnimationPush, ListeIcon[n].Scale, col2, (int)EnumSprite.SPR.SPR_font_plus);
                        }
                        else
                        {
                            int f1 = vv / 10;
                            vv -= (f1 * 10);
                            float px = 96;
                            if (f1 > 0)
                            {
                                px -= 14;
                                SR.Insert2DSprite32(ListeIcon[n].Pos + new Vector3(px, 112, 0) + new Vector3(2, 4, 0) * ListeIcon[n].AnimationPush, ListeIcon[n].Scale * 0.7f, col2, (int)EnumSprite.SPR.SPR_font_score + f1);
                                px += 14 * 2;
                            }
                            SR.Insert2DSprite32(ListeIcon[n].Pos + new Vector3(px, 112, 0) + new Vector3(2, 4, 0) * ListeIcon[n].AnimationPush, ListeIcon[n].Scale * 0.7f, col2, (int)EnumSprite.SPR.SPR_font_score + vv);
                        }
                        SR.SetRenderingParametersIndex(RENDER_PARAM_SPRITE_ICON_NORMAL);
                    }


                    // Unlike the value digits, the trade count position scales with the icon: it
                    // sits 85 by 128 from the top-left times Scale, plus the press offset, and is
                    // drawn at 0.6 of Scale.
                    if (ListeIcon[n].ValueTrade >= 0)
                    {
                        AfficheNumberFoisAllumette(ListeIcon[n].Pos.x + 85 * ListeIcon[n].Scale.x + 2 * ListeIcon[n].AnimationPush, ListeIcon[n].Pos.y + 128 * ListeIcon[n].Scale.y + 4 * ListeIcon[n].AnimationPush, 0.6f * ListeIcon[n].Scale.x, 0.6f * ListeIcon[n].Scale.y, ListeIcon[n].ValueTrade, SR);
                    }

                    if (ListeIcon[n].RingValue >= 0) //I use little ring as indicator ;
                    {

                        // The ring is drawn only for active icons, in the dark mode, around
                        // CenterPos, which does not follow the press offset.
                        if (ListeIcon[n].Actif)
                        {
                            SR.SetRenderingParametersIndex(RENDER_PARAM_SPRITE_ICON_DARK);
                            SR.Insert2DRing32(ListeIcon[n].CenterPos, ref OffsetRing, ref ColorRing, 19);
                            SR.SetRenderingParametersIndex(RENDER_PARAM_SPRITE_ICON_NORMAL);
                        }

                    }

                }
            }
        }

        // Dark copies are drawn after all icons, offset by (12, 12), only for icons that are
        // active, visible and asked for a shadow.
        if (hasshadow)
        {
            Color32 cdark = new Color32(0, 0, 0, 64);
            Vector3 offset = new Vector3(12, 12, 0);
            SR.SetRenderingParametersIndex(RENDER_PARAM_SPRITE_ICON_SHADOW); //Dark render

            for (int i = 0; i < 16; i++)
            {
                if (ListeIcon[i].Spr >= 0)
                {
                    if (ListeIcon[i].Shadow)
                    {
                        if (ListeIcon[i].Actif)
                        {
                            if (ListeIcon[i].Visible)
                            {
                                SR.Insert2DSprite32(ListeIcon[i].Pos + offset, ListeIcon[i].Scale, cdark, ListeIcon[i].Spr);
                            }
                        }
                    }
                }
            }
        }



    }

}
