/*
 * Keeps a fixed table of 16 on-screen icon buttons for the overlay and drives them once per frame.
 * InsertIcon claims a free slot (Spr below zero) and returns its index as the handle that the
 * setters, RemoveIcon, GetPushed and ResetPushed take. Manage draws each visible icon, hit-tests
 * the first touch finger, plays a short press animation and then raises Pushed, which callers poll
 * and clear with ResetPushed. PushVisibility and PopVisibility save and restore every slot's
 * Visible flag as a stack. Reset must run before first use, because a fresh struct has Spr 0 and
 * would read as occupied.
 */
using UnityEngine;

public static class IconManagerPauseScript
{
    /// <summary>
    /// Rendering parameter indices passed to the overlay renderer: normal for the icons, shadow for
    /// the dark copies, light for the number digits.
    /// </summary>
    const int RENDER_PARAM_SPRITE_ICON_NORMAL = 0;
    const int RENDER_PARAM_SPRITE_ICON_SHADOW = 1;
    const int RENDER_PARAM_SPRITE_ICON_LIGHT = 5;

    /// <summary>
    /// Per-slot state. Pos is the top-left corner after InsertIcon recentres it, Tx and Ty are the
    /// scaled extent used by the hit test, Spr is the sprite index or -1 for a free slot, and Value
    /// is drawn on the icon when not negative.
    /// </summary>
    public struct Icon
    {
        public Vector3 Pos;
        public Vector3 Scale;
        public int Spr;

        /// <summary>
        /// Set when the icon is inserted, pressed, reactivated or shown again; it blocks a new
        /// press until a frame with no finger on screen clears it, so a finger still held from an
        /// earlier tap cannot press the icon.
        /// </summary>
        public bool Rebond;
        public bool Shadow;

        public bool Actif;

        public bool Visible;

        public float Tx;
        public float Ty;

        /// <summary>
        /// 0 when idle; a press sets it to 0.5 and Manage raises it until it reaches 1, when Pushed
        /// is set.
        /// </summary>
        public float AnimationPush;
        public bool Pushed;

        public int Value;
    }

    public static Icon[] ListeIcon = new Icon[16];

    /// <summary>
    /// 16 Visible flags per saved level, giving room for four nested PushVisibility calls; StackPtr
    /// counts the levels in use.
    /// </summary>
    static bool[] StackVisible = new bool[16 * 4];
    public static int NbIconActif = 0;
    public static int StackPtr = 0;

    /// <summary>
    /// Marks every slot free and empties the visibility stack without touching the other fields;
    /// InsertIcon overwrites them when a slot is reused.
    /// </summary>
    public static void Reset()
    {
        NbIconActif = 0;
        for (int n = 0; n < 16; n++)
        {
            ListeIcon[n].Spr = -1;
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
    /// pos is the intended centre: the size from GetSpriteInfoSize is multiplied by scale and half
    /// of it is subtracted. For example, a 128 by 128 size at scale 0.5 gives Tx = Ty = 64 and
    /// moves the corner 32 left and 32 up. Returns -1 when all 16 slots are taken; every handle
    /// method ignores negative handles.
    /// </summary>
    public static int InsertIcon(Vector3 pos, Vector3 scale, int spr, bool shadow, ref SpriteRenderer SR, bool applyratio)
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
                    // With applyratio, only the x scale is stretched by the projection aspect over
                    // the original screen ratio, so the stored Tx follows the drawn width.
                    float factor = SpriteRenderer.PROJECTION_SCREEN_ASPECT_RATIO / GameController.OriginalScreenRatio;
                    scale.x = scale.x * factor;
                }

                ListeIcon[n].Tx *= scale.x;
                ListeIcon[n].Ty *= scale.y;
                pos.x -= ListeIcon[n].Tx * 0.5f; //I must recenter the pos
                pos.y -= ListeIcon[n].Ty * 0.5f;
                ListeIcon[n].Pos = pos;
                ListeIcon[n].Scale = scale;

                // Starts with Rebond set, so the touch that created the icon cannot also press it.
                ListeIcon[n].Rebond = true;

                ListeIcon[n].Actif = true;
                ListeIcon[n].Spr = spr;
                ListeIcon[n].Shadow = shadow;

                ListeIcon[n].AnimationPush = 0;
                ListeIcon[n].Pushed = false;

                ListeIcon[n].Value = -1;

                ListeIcon[n].Visible = true;
                return n;
            }
        }
        return -1;
    }

    public static void SetValue(int handle, int v)
    {
        if (handle >= 0)
        {
            ListeIcon[handle].Value = v;
        }
    }


    /// <summary>
    /// NbIconActif is decremented only for an occupied slot, so removing the same handle twice
    /// counts once.
    /// </summary>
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
    /// A change of state sets Rebond, so the icon cannot be pressed until all fingers have been
    /// lifted.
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
            }
        }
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

    /// <summary>
    /// Clears Pushed once the caller has handled it, and sets Rebond so the still-held finger
    /// cannot press again right away.
    /// </summary>
    public static void ResetPushed(int handle)
    {
        if (handle >= 0)
        {
            ListeIcon[handle].Pushed = false;
            ListeIcon[handle].Rebond = true;
        }
    }


    /// <summary>
    /// True when no occupied, visible icon is in its press animation. Manage uses it to allow one
    /// press at a time, including a press started earlier in the same loop.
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
    /// Called once per frame; with no occupied slot it returns at once, so neither drawing nor
    /// touch handling happens.
    /// </summary>
    public static void Manage()
    {

        if (NbIconActif == 0)
        {
            return;
        }

        float t = GameController.DeltaTimeFloat;

        SpriteRenderer SR = GameScript.SpriteOverlay;
        SR.SetRenderingParametersIndex(RENDER_PARAM_SPRITE_ICON_NORMAL);

        bool hasshadow = false;

        // Only the first finger in TheJoyScript's list is hit-tested.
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
        Color32 cnoact = new Color32(64, 64, 64, 64);
        Color32 col2 = new Color32(255, 220, 0, 255);
        for (int n = 0; n < 16; n++)
        {
            if (ListeIcon[n].Spr >= 0)
            {
                if (ListeIcon[n].Visible)
                {
                    // The press offset shifts the sprite by up to (2, 4) while AnimationPush runs;
                    // inactive icons use the dim 64 grey.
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
                        // included.
                        if ((pfinger.x >= ListeIcon[n].Pos.x) && (pfinger.x <= (ListeIcon[n].Pos.x + ListeIcon[n].Tx)) && (pfinger.y >= ListeIcon[n].Pos.y) && (pfinger.y <= (ListeIcon[n].Pos.y + ListeIcon[n].Ty)))
                        {
                            // A press starts only on an active icon whose Rebond has been cleared
                            // by a touch-free frame, that is not already animating, and while no
                            // other visible icon is animating.
                            if ((ListeIcon[n].Actif) && (!ListeIcon[n].Rebond) && (ListeIcon[n].AnimationPush <= 0) && (NoButtonAlreadyPushed()))
                            {
                                ListeIcon[n].AnimationPush = 0.5f;
                                ListeIcon[n].Rebond = true;
                            }
                        }
                    }
                    else
                    {
                        // Rebond is cleared only on frames with no finger on screen, which forces
                        // a lift between presses; hidden icons keep their Rebond.
                        ListeIcon[n].Rebond = false;
                    }

                    if (ListeIcon[n].Shadow)
                    {
                        hasshadow = true;
                    }

                    // With t in seconds the animation goes from 0.5 to 1 in 1/16 s. At 0.016 s per
                    // frame that is four frames (0.628, 0.756, 0.884, 1.012), after which Pushed
                    // is set and AnimationPush goes back to 0.
                    if (ListeIcon[n].AnimationPush > 0)
                    {
                        ListeIcon[n].AnimationPush += t * 8;
                        if (ListeIcon[n].AnimationPush >= 1)
                        {
                            ListeIcon[n].Pushed = true;
                            ListeIcon[n].AnimationPush = 0;
                        }
                    }

                    // The value overlay is drawn in the light mode, in yellow, and faded to alpha
                    // 64 on inactive icons.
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
                        // Values above 99 show as 99.
                        if (vv > 99)
                        {
                            vv = 99;
                        }
                        
                        // Zero shows the SPR_font_plus sprite instead of a digit.
                        if(vv == 0)
                        {
                            SR.Insert2DSprite32(ListeIcon[n].Pos + new Vector3(96, 112, 0) + new Vector3(2, 4, 0) * ListeIcon[n].AnimationPush, ListeIcon[n].Scale, col2, (int)EnumSprite.SPR.SPR_font_plus);
                        }
                        else
                        {
                            // Two digits sit 14 either side of x 96, so 42 puts the 4 at 82 and
                            // the 2 at 110; a single digit such as 7 sits at 96. These offsets are
                            // not multiplied by Scale; only the digit size (0.7 of Scale) is.
                            int f1 = vv / 10;
                            vv -= (f1 * 10);
                            float px = 96;
                            if (f1 > 0)
                            {
                                px -= 14;
                                SR.Insert2DSprite32(ListeIcon[n].Pos + new Vector3(px, 112, 0) + new Vector3(2, 4, 0) * ListeIcon[n].AnimationPush, ListeIcon[n].Scale*0.7f, col2, (int)EnumSprite.SPR.SPR_font_score + f1);
                                px += 14 * 2;
                            }
                            SR.Insert2DSprite32(ListeIcon[n].Pos + new Vector3(px, 112, 0) + new Vector3(2, 4, 0) * ListeIcon[n].AnimationPush, ListeIcon[n].Scale * 0.7f, col2, (int)EnumSprite.SPR.SPR_font_score + vv);
                        }

                        SR.SetRenderingParametersIndex(RENDER_PARAM_SPRITE_ICON_NORMAL);
                    }
                }
            }
        }

        // The shadow pass runs after all icons are drawn, in the shadow mode, black at alpha 64
        // with a (12, 12) offset. It covers only icons that are active, visible and asked for a
        // shadow.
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
