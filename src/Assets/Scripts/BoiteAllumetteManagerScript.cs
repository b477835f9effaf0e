using UnityEngine;

/**
 * /brief Script to handle the BOX
 */
public static class BoiteAllumetteManagerScript
{
    static float ScaleX;
    static int NbAllumetteInTheBox;
    static float DelayRotation;
    static float DelayRotationSound;
    static GameObject ba=null;
    static BoiteAllumetteScript bas=null;

    public static bool Active=false;
    static int GAME_handle_button_back=-1;
    static int GAME_handle_button_left=-1;
    static int GAME_handle_button_right=-1;
    static int GAME_handle_button_buy=-1;
    static int GAME_handle_button_trade=-1;


    static SpriteRenderer SpriteOverlayCopy=null;
    static float Alpha=0.0f;
    static float AlphaItem=0.0f;

    public static int CurrentItem=0;
    static bool CurrentItemTradeOnly=false;
    static bool UseTrade=false;
    static Vector3[] Spos=new Vector3[4];
    static Color[] Scol=new Color[4];
    
    static GameObject[] AllumetteInBox=new GameObject[24];
    static Vector3 NextPosAllumette=Vector3.zero;
    
    static int CurrentStickerLoaded=-1;
    static int CurrentStickerImageLoaded=-1;
    static Texture2D CurrentStickerImage=null;
    
    
    private static void ApplyCurrentSticker()
    {
        if (GameController.DataOption.CurrentSticker!=CurrentStickerLoaded)
        {
            CurrentStickerLoaded=GameController.DataOption.CurrentSticker;
            switch (CurrentStickerLoaded)
            {
            case 11:
                CurrentStickerImage=StmScript.LoadCustomTexture();
                if (CurrentStickerImage!=null)
                {
                    GameObject oj=GameController.GetChild(ba,"etiquette");
                    
                    oj.renderer.material.mainTexture=CurrentStickerImage;
                    oj.renderer.material.mainTextureScale=new Vector2(1.0f,2.0f);
                    oj.renderer.material.mainTextureOffset=new Vector2(0.0f,0.0f);
                    Resources.UnloadUnusedAssets();
                    return;
                    
                } else
                {
                    GameController.DataOption.CurrentSticker=0;
                    CurrentStickerLoaded=0;
                    CurrentStickerImageLoaded=-1;
                    
                }
                break;
            }
            
            int inew=GameController.DataOption.CurrentSticker/4;
            if (inew!=CurrentStickerImageLoaded)
            {
                if (inew==0)
                {
                    CurrentStickerImage=(Texture2D)Resources.Load("etiquette1",typeof (Texture2D));
                }
                if (inew==1)
                {
                    CurrentStickerImage=(Texture2D)Resources.Load("etiquette2",typeof (Texture2D));
                }
                if (inew==2)
                {
                    CurrentStickerImage=(Texture2D)Resources.Load("etiquette3",typeof (Texture2D));
                }
                Resources.UnloadUnusedAssets();
                CurrentStickerImageLoaded=inew;
            }
            inew=GameController.DataOption.CurrentSticker & 3;
            GameObject o=GameController.GetChild(ba,"etiquette");
            o.renderer.material.mainTexture=CurrentStickerImage;
            switch (inew)
            {
            case 0:
                o.renderer.material.mainTextureScale=new Vector2(0.5f,1.0f);
                o.renderer.material.mainTextureOffset=new Vector2(0.0f,0.0f);
                break;
            case 1:
                o.renderer.material.mainTextureScale=new Vector2(0.5f,1.0f);
                o.renderer.material.mainTextureOffset=new Vector2(0.5f,0.0f);
                break;
            case 2:
                o.renderer.material.mainTextureScale=new Vector2(0.5f,1.0f);
                o.renderer.material.mainTextureOffset=new Vector2(0.0f,-0.5f);
                break;
            case 3:
                o.renderer.material.mainTextureScale=new Vector2(0.5f,1.0f);
                o.renderer.material.mainTextureOffset=new Vector2(0.5f,-0.5f);
                break;
            }
        }
    }
    
    private static void AddAllumetteInTheBox(int ct)
    {
        if (NbAllumetteInTheBox==24)
        {
            AllumetteInTheBoxScript oldest=AllumetteInBox[0].GetComponent<AllumetteInTheBoxScript>();
            Vector3 prevpos=AllumetteInBox[0].transform.localPosition;
            AllumetteInBox[0].transform.parent=null;
            for (int n=0;n<23;n++)
            {
                AllumetteInBox[n]=AllumetteInBox[n+1];
                Vector3 tmppos=AllumetteInBox[n].transform.localPosition;
                AllumetteInBox[n].transform.localPosition=prevpos;
                prevpos=tmppos;
            }
            AllumetteInBox[23]=null;
            NbAllumetteInTheBox=23;
            oldest.Kill();
            NextPosAllumette=prevpos;
        }
        GameObject all=GameController.FromDynamic(GameScript.IndexDynamicAllumetteInTheBox,24);
        if (all==null) return;
        all.transform.localScale=new Vector3(0.8f,0.8f,0.8f);
        AllumetteInTheBoxScript ais=all.GetComponent<AllumetteInTheBoxScript>();
        GameObject boite=GameController.GetChild(ba,"boite");
        all.transform.rotation=Quaternion.Euler(0.0f,0.0f,(float)Random.Range(-45,45));
        all.transform.parent=boite.transform;
        all.transform.localPosition=NextPosAllumette;
        all.SetActive(true);
        ais.Init(all.transform.position,Quaternion.identity,2,ct);
        AllumetteInBox[NbAllumetteInTheBox]=all;
        NbAllumetteInTheBox++;
        NextPosAllumette.y-=Random.Range(0.8f,1.0f);
        NextPosAllumette.x=Random.Range(0.5f,0.29999995f);
        if (NextPosAllumette.y<-3.5f)
        {
            NextPosAllumette.y=Random.Range(3.5f,3.7f);
            NextPosAllumette.z+=1.0f;
        }
    }
    
    private static void DeleteMatchiiz()
    {
        for (int n=0;n<24;n++)
        {
            if (AllumetteInBox[n]!=null)
            {
                AllumetteInBox[n].transform.parent=null;
                AllumetteInTheBoxScript ais=AllumetteInBox[n].GetComponent<AllumetteInTheBoxScript>();
                ais.Kill();
                AllumetteInBox[n]=null;
            }
        }
    }
    
    private static void PopulateMatchiiz()
    {
        NbAllumetteInTheBox=0;
        NextPosAllumette=new Vector3(0.5f,3.5f,-1.0f);
        for (int n=0;n<24;n++)
        {
            AllumetteInBox[n]=null;
        }
        int[] nbcolor=new int[5];
        int[] have=new int[5];
        have[0]=GameController.DataOption.TotalAllumetteRed;
        have[1]=GameController.DataOption.TotalAllumettePink;
        have[2]=GameController.DataOption.TotalAllumetteBlue;
        have[3]=GameController.DataOption.TotalAllumetteGreen;
        have[4]=GameController.DataOption.TotalAllumetteOrange;
        int total=GameGameScript.MyTotalAllumette();
        int imax=0;
        for (int col=0;col<5;col++)
        {
            nbcolor[col]=have[col]*25/(1+total);
            if (nbcolor[col]>have[col])
            {
                nbcolor[col]=have[col];
            }
            if (nbcolor[col]==0 && have[col]>0)
            {
                nbcolor[col]=1;
            }
            if (nbcolor[col]>nbcolor[imax])
            {
                imax=col;
            }
        }
        while (nbcolor[0]+nbcolor[1]+nbcolor[2]+nbcolor[3]+nbcolor[4]>24)
        {
            if (nbcolor[imax]>1)
            {
                nbcolor[imax]--;
            }
        }
        int color=0;
        while (nbcolor[0]+nbcolor[1]+nbcolor[2]+nbcolor[3]+nbcolor[4]>0 && NbAllumetteInTheBox<24)
        {
            if (nbcolor[color]>0)
            {
                AddAllumetteInTheBox(color);
                nbcolor[color]--;
                color=Random.Range(0,5);
            } else
            {
                color++;
                color%=5;
            }
        }
    }
    
    static byte ModeBuySet=0;
    
    private static void ItemDown()
    {
        if (CurrentItem==15)
        {
            CurrentItem--;
            CurrentItemTradeOnly=false;
            return;
        }
        if (CurrentItem>=3 && CurrentItem<=14)
        {
            if ((CurrentItem%3)==0)
            {
                if (CurrentItemTradeOnly)
                {
                    CurrentItemTradeOnly=false;
                    CurrentItem--;
                } else
                {
                    CurrentItemTradeOnly=true;
                }
            } else
            {
                CurrentItem--;
            }
        } else
        {
            CurrentItem--;
        }
    }
    
    private static void ItemUp()
    {
        if (CurrentItem==2)
        {
            CurrentItem++;
            CurrentItemTradeOnly=true;
            return;
        }
        if (CurrentItem>=3 && CurrentItem<=14)
        {
            if ((CurrentItem%3)==0)
            {
                if (CurrentItemTradeOnly)
                {
                    CurrentItemTradeOnly=false;
                } else
                {
                    CurrentItem++;
                }
                return;
            } else
            if ((CurrentItem%3)==2)
            {
                CurrentItem++;
                CurrentItemTradeOnly=true;
                return;
            }
        }
        CurrentItem++;
    }
    
    
    static bool Rebond=true;
    private static bool AfficheInventaire(float x,float y,int sprite,int nb,int low,int high)
    {
        bool ret=false;
    
        byte alpha=(byte)(255.0f*Alpha);
        byte v=255;
        
        bool bEquip=false;
        if (CurrentItem>=low && CurrentItem<=high)
        {
            bEquip=true;
        }
        if (!bEquip)
        {
            v=128;
        }
        if (TheJoyScript.TotalTouchFinger>0)
        {
            if (!Rebond)
            {
                if (TheJoyScript.TouchZonePOINT((int)x,(int)y,4096)>=0)
                {
                    ret=true;
                    Rebond=true;
                    GameGameScript.Beep();
                    bas.PushALittle();
                    if (CurrentItem<low || CurrentItem>high)
                    {
                        CurrentItem=low;
                        CurrentItemTradeOnly=false;
                        if (CurrentItem>=3 && CurrentItem<=14)
                        {
                            CurrentItemTradeOnly=true;
                        }
                    } else
                    {
                        ItemUp();
                        if (CurrentItem>high)
                        {
                            CurrentItem=low;
                        }
                    }
                }
            }
        } else
        {
            Rebond=false;
        }
        
        GameScript.SpriteOverlay.SetRenderingParametersIndex(0);
        
        GameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(new Vector3(x,y,1.0f),ScaleX,1.0f,new Color32(v,v,v,alpha),sprite);
        
        if (nb>=0)
        {
            GameScript.SpriteOverlay.SetRenderingParametersIndex(5);
            GameGameScript.AfficheNumberColor(new Vector3(x,y+48,1.0f),new Vector3(0.7f,0.7f,1.0f),nb,0,new Color32(v,v,(byte)(v>>1),alpha));
        }
        return ret;
    }
    
    
    
    private static void AfficheCurrentItem(float x,float y)
    {
        Vector3 pos=new Vector3(x,y,1.0f);
        byte alpha=(byte)(255.0f*AlphaItem);
        
        
        
        GameScript.SpriteOverlay.SetRenderingParametersIndex(2);
        
        
        
        Spos[0]=new Vector3(-2.0f,y-40.0f,1.0f);
        Spos[1]=new Vector3(400.0f,y-40.0f,1.0f);
        Spos[2]=new Vector3(-2.0f,y+100.0f,1.0f);
        Spos[3]=new Vector3(400.0f,y+100.0f,1.0f);
        Scol[0]=new Color(1.0f,0.0f,0.0f,0.0f);
        Scol[1]=new Color(1.0f,0.0f,0.0f,0.6f*AlphaItem);
        Scol[2]=new Color(1.0f,0.0f,0.0f,0.0f);
        Scol[3]=new Color(1.0f,0.0f,0.0f,0.6f*AlphaItem);
        
        GameScript.SpriteOverlay.Insert2DBox(Spos,Scol);

        Spos[0]=new Vector3(400.0f,y-40.0f,1.0f);
        Spos[1]=new Vector3(802.0f,y-40.0f,1.0f);
        Spos[2]=new Vector3(400.0f,y+100.0f,1.0f);
        Spos[3]=new Vector3(802.0f,y+100.0f,1.0f);
        Scol[1]=new Color(1.0f,0.0f,0.0f,0.0f);
        Scol[0]=new Color(1.0f,0.0f,0.0f,0.6f*AlphaItem);
        Scol[3]=new Color(1.0f,0.0f,0.0f,0.0f);
        Scol[2]=new Color(1.0f,0.0f,0.0f,0.6f*AlphaItem);
        
        GameScript.SpriteOverlay.Insert2DBox(Spos,Scol);


        GameScript.SpriteOverlay.SetRenderingParametersIndex(0);
        int sprite=-1;
        int pb=-1;
        int pw=-1;
        int nb=-1;
        if (CurrentItem>=0 && CurrentItem<=14)
        {
            int color=CurrentItem/3;
            if (color==0)
            {
                sprite=117;
                pw=65;
            }
            if (color==1)
            {
                sprite=118;
                pb=66;
                pw=65;
            }
            if (color==2)
            {
                sprite=120;
                pb=67;
                pw=65;
            }
            if (color==3)
            {
                sprite=119;
                pb=69;
                pw=65;
            }
            if (color==4)
            {
                sprite=121;
                pb=68;
                pw=65;
            }
            switch (CurrentItem%3)
            {
            case 0: nb=200;break;
            case 1: nb=400;break;
            case 2: nb=600;break;
            }
            if (CurrentItemTradeOnly)
            {
                nb=50;
            }
        }
        if (CurrentItem>=15 && CurrentItem<=17)
        {
            sprite=122;
            switch ((CurrentItem-15)%3)
            {
            case 0: nb=2;break;
            case 1: nb=4;break;
            case 2: nb=8;break;
            }
            pw=179;
        }
        if (CurrentItem>=18 && CurrentItem<=20)
        {
            sprite=125;
            switch ((CurrentItem-18)%3)
            {
            case 0: nb=1;break;
            case 1: nb=2;break;
            case 2: nb=4;break;
            }
            pw=70;
        }
        
        if (CurrentItem>=21 && CurrentItem<=32)
        {
            sprite=123;
            if (CurrentItem==32)
            {
                sprite=124;
            }
            pw=74+CurrentItem-21;
        }
        if (nb<0)
        {
            pos.y+=32.0f;
        }
        GameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(pos,1.0f,new Color32(255,255,255,alpha),sprite);
        if (nb<0)
        {
            pos.y-=32.0f;
        }
        if (nb>=0)
        {
            GameGameScript.AfficheFoisNumber(420,650.0f,new Color32(255,255,255,alpha),nb);
        }
        if (pw>=0)
        {
            pos.y+=320.0f;
            pos.x+=16.0f;
            pos.y+=16.0f;
            GameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(pos,1.0f,new Color32(0,0,0,(byte)(alpha>>1)),pw);
            pos.x-=16.0f;
            pos.y-=16.0f;
            GameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(pos,1.0f,new Color32(255,255,255,alpha),pw);
        }
        if (pb>=0)
        {
            pos.y+=45.0f;
            pos.x-=77.0f;
            GameScript.SpriteOverlay.SetRenderingParametersIndex(5);
            GameScript.SpriteOverlay.Insert2DSprite32CenterScaleColor(pos,1.0f,new Color32(255,255,255,alpha),pb);
            GameScript.SpriteOverlay.SetRenderingParametersIndex(0);
        }
    }
    
    static int CurrentItemMin=0;
    static int CurrentItemMax=0x20;
    
    public static bool HintOnlyMode=false;
    public static bool VentiloOnlyMode=false;
    
    
    public static void Begin()
    {
        ba=GameController.FromDynamic(GameScript.IndexDynamicBoiteAllumette,1);
        bas=ba.GetComponent<BoiteAllumetteScript>();
        bas.Init(new Vector3(15.0f,10.0f,0.0f),Quaternion.Euler(0.0f,0.0f,-90.0f));
        ba.SetActive(true);
        bas.StartArrive();
        Active=true;
        IconManagerScript.PushVisibility();
        GAME_handle_button_back=-1;
        GAME_handle_button_buy=-1;
        GAME_handle_button_trade=-1;
        GAME_handle_button_left=IconManagerScript.InsertIcon(new Vector3(70,840,1.0f),new Vector3(0.7f,0.9f,1.0f),54,
            true,ref GameScript.SpriteOverlay);
        GAME_handle_button_right=IconManagerScript.InsertIcon(new Vector3(730,840,1.0f),new Vector3(0.7f,0.9f,1.0f),55,
            true,ref GameScript.SpriteOverlay);
        GAME_handle_button_buy=IconManagerScript.InsertIcon(new Vector3(400,1175,1.0f),new Vector3(1.0f,1.0f,1.0f),177,
            true,ref GameScript.SpriteOverlay);
        ModeBuySet=0;
        IconManagerScript.SetActif(GAME_handle_button_buy,false);
        IconManagerScript.SetActif(GAME_handle_button_left,false);
        IconManagerScript.SetActif(GAME_handle_button_right,false);
        SpriteOverlayCopy=GameGameScript.SpriteOverlay;
        GameGameScript.SpriteOverlay=GameScript.SpriteOverlay;
        Alpha=0.0f;
        AlphaItem=0.0f;
        #if UNITY_WP8
        float b=SpriteRenderer.PROJECTION_SCREEN_ASPECT_RATIO*0.95f; 
        #else
        float b=SpriteRenderer.PROJECTION_SCREEN_ASPECT_RATIO; 
        #endif
        ScaleX=b/GameController.OriginalScreenRatio;    
        PopulateMatchiiz();
        Rebond=true;
        ApplyCurrentSticker();
        
        GameController.SetHalfMusicVolume();
        
        PauseScript.CanPauseCopy=PauseScript.CanPause;
        PauseScript.CanPause=false;
        PauseScript.BackIsExitCopy=PauseScript.BackIsExit;
        PauseScript.BackIsExit=false;
        PauseScript.BackHasBeenPressed=false;
        PauseScript.BackRebond=true;
        
        if (HintOnlyMode || VentiloOnlyMode)
        {
            CurrentItemMin= CurrentItem;
            CurrentItemMax= CurrentItem+2;
        } else
        {
            CurrentItemMin= 0;
            CurrentItemMax= 0x20;
        }
        
        if (CurrentItem>=3 && CurrentItem<=14)
        {
            if ((CurrentItem%3)!=0)
            {
                CurrentItemTradeOnly=false;
            }
        } else
        {
            CurrentItemTradeOnly=false;
        }
        
        GameScript.ChangeGAScreen(GameScript.GASCREEN.STORE);
        
    }
    
    
    public static void End()
    {
        ba.SetActive(false);
        ba=null;
        bas=null;
        Active=false;
        IconManagerScript.PopVisibility();
        GameGameScript.SpriteOverlay=SpriteOverlayCopy;
        SpriteOverlayCopy=null;
        DeleteMatchiiz();
        GameController.SetNormalMusicVolume();
        PauseScript.CanPause=PauseScript.CanPauseCopy;
        PauseScript.BackIsExit=PauseScript.BackIsExitCopy;
        PauseScript.BackHasBeenPressed=false;
        PauseScript.BackRebond=true;
        GameGameScript.AutoHintPlease=false;
        GameGameScript.AutoVentiloPlease=false;
        if (HintOnlyMode && GameController.DataOption.NbHint>0)
        {
            GameGameScript.AutoHintPlease=true;
        }
        if (VentiloOnlyMode && GameController.DataOption.NbVentilo>0)
        {
            GameGameScript.AutoVentiloPlease=true;
        }
        AchievementManagerScript.StackIndex=0;
    
    }
    
    public static void ClampAllumettes()
    {
        if (GameController.DataOption.TotalAllumetteRed>9999)
            GameController.DataOption.TotalAllumetteRed=9999;
        if (GameController.DataOption.TotalAllumetteBlue>9999)
            GameController.DataOption.TotalAllumetteBlue=9999;
        if (GameController.DataOption.TotalAllumetteGreen>9999)
            GameController.DataOption.TotalAllumetteGreen=9999;
        if (GameController.DataOption.TotalAllumetteOrange>9999)
            GameController.DataOption.TotalAllumetteOrange=9999;
        if (GameController.DataOption.TotalAllumettePink>9999)
            GameController.DataOption.TotalAllumettePink=9999;
        if (GameController.DataOption.NbHint>99)
            GameController.DataOption.NbHint=99;
        if (GameController.DataOption.NbVentilo>99)
            GameController.DataOption.NbVentilo=99;
        
    }
    
    
    static void ApplyCurrentBA()
    {
        bool bSave=false;
        if (GameController.DataOption.CurrentAB>=0 && GameController.DataOption.CurrentAB<=0x20)
        {
            CurrentItem=GameController.DataOption.CurrentAB;
            if (CurrentItem>=0 && CurrentItem<=0x02)
            {
                DeleteMatchiiz();
                int achat=CurrentItem;
                if (achat==0x00) 
                {
                    GameController.DataOption.TotalAllumetteRed+=200;
                }
                if (achat==0x01) 
                {
                    GameController.DataOption.TotalAllumetteRed+=400;
                }
                if (achat==0x02) 
                {
                    GameController.DataOption.TotalAllumetteRed+=600;
                }
                GameController.DataOption.BoughtMatchiizColor |=(1<<0);
                ClampAllumettes();
                
                PopulateMatchiiz();
                if (!UseTrade)
                {
                    GameController.DataOption.Par7=1;
                    bSave=true;
                }
            }
            if (CurrentItem>=3 && CurrentItem<=5)
            {
                DeleteMatchiiz();
                int achat=CurrentItem-3;
                if (UseTrade)
                {
                    GameController.DataOption.TotalAllumetteBlue+=50;
                } else
                {
                    if (achat==0x00) 
                    {
                        GameController.DataOption.TotalAllumetteBlue+=200;
                    }
                    if (achat==0x01) 
                    {
                        GameController.DataOption.TotalAllumetteBlue+=400;
                    }
                    if (achat==0x02) 
                    {
                        GameController.DataOption.TotalAllumetteBlue+=600;
                    }
                }
                GameController.DataOption.BoughtMatchiizColor |=(1<<1);
                ClampAllumettes();
                PopulateMatchiiz();
                if (!UseTrade)
                {
                    GameController.DataOption.Par7=1;
                    bSave=true;
                }
            }
            if (CurrentItem>=6 && CurrentItem<=8)
            {
                DeleteMatchiiz();
                int achat=CurrentItem-6;
                if (UseTrade)
                {
                    GameController.DataOption.TotalAllumettePink+=50;
                } else
                {
                    if (achat==0x00) 
                    {
                        GameController.DataOption.TotalAllumettePink+=200;
                    }
                    if (achat==0x01) 
                    {
                        GameController.DataOption.TotalAllumettePink+=400;
                    }
                    if (achat==0x02) 
                    {
                        GameController.DataOption.TotalAllumettePink+=600;
                    }
                }
                GameController.DataOption.BoughtMatchiizColor |=(1<<2);
                ClampAllumettes();
                PopulateMatchiiz();
                if (!UseTrade)
                {
                    GameController.DataOption.Par7=1;
                    bSave=true;
                }
            }
            if (CurrentItem>=9 && CurrentItem<=11)
            {
                DeleteMatchiiz();
                int achat=CurrentItem-9;
                if (UseTrade)
                {
                    GameController.DataOption.TotalAllumetteGreen+=50;
                } else
                {
                    if (achat==0x00) 
                    {
                        GameController.DataOption.TotalAllumetteGreen+=200;
                    }
                    if (achat==0x01) 
                    {
                        GameController.DataOption.TotalAllumetteGreen+=400;
                    }
                    if (achat==0x02) 
                    {
                        GameController.DataOption.TotalAllumetteGreen+=600;
                    }
                }
                GameController.DataOption.BoughtMatchiizColor |=(1<<3);
                ClampAllumettes();
                PopulateMatchiiz();
                if (!UseTrade)
                {
                    GameController.DataOption.Par7=1;
                    bSave=true;
                }
            }
            if (CurrentItem>=12 && CurrentItem<=14)
            {
                DeleteMatchiiz();
                int achat=CurrentItem-12;
                if (UseTrade)
                {
                    GameController.DataOption.TotalAllumetteOrange+=50;
                } else
                {               
                    if (achat==0x00) 
                    {
                        GameController.DataOption.TotalAllumetteOrange+=200;
                    }
                    if (achat==0x01) 
                    {
                        GameController.DataOption.TotalAllumetteOrange+=400;
                    }
                    if (achat==0x02) 
                    {
                        GameController.DataOption.TotalAllumetteOrange+=600;
                    }
                }
                
                GameController.DataOption.BoughtMatchiizColor |=(1<<4);
                ClampAllumettes();
                PopulateMatchiiz();
                if (!UseTrade)
                {
                    GameController.DataOption.Par7=1;
                    bSave=true;
                }
            }
            if (CurrentItem>=15 && CurrentItem<=17)
            {
                int achat=(CurrentItem-0x0f)+1;
                int nb=0;
                if (achat==0x01) 
                {
                    nb=2;
                }
                if (achat==0x02) 
                {
                    nb=4;
                }
                if (achat==0x03) 
                {
                    nb=8;
                }
                GameController.DataOption.NbHint+=nb;
                ClampAllumettes();
                GameController.DataOption.Par7=1;
                bSave=true;
            }
            if (CurrentItem>=18 && CurrentItem<=20)
            {
                int achat=(CurrentItem-0x12)+1;
                int nb=0;
                if (achat==0x01) 
                {
                    nb=1;
                }
                if (achat==0x02) 
                {
                    nb=2;
                }
                if (achat==0x03) 
                {
                    nb=4;
                }
                GameController.DataOption.NbVentilo+=nb;
                ClampAllumettes();
                GameController.DataOption.Par7=1;
                bSave=true;
            }
            if (CurrentItem>=21 && CurrentItem<=32)
            {
                if (UseTrade)
                {
                    DeleteMatchiiz();
                }
                if (CurrentItem==21)
                {
                    GameController.DataOption.Sticker1=1;
                }
                if (CurrentItem==22)
                {
                    GameController.DataOption.Sticker2=1;
                }
                if (CurrentItem==23)
                {
                    GameController.DataOption.Sticker3=1;
                }
                if (CurrentItem==24)
                {
                    GameController.DataOption.Sticker4=1;
                }
                if (CurrentItem==25)
                {
                    GameController.DataOption.Sticker5=1;
                }
                if (CurrentItem==26)
                {
                    GameController.DataOption.Sticker6=1;
                }
                if (CurrentItem==27)
                {
                    GameController.DataOption.Sticker7=1;
                }
                if (CurrentItem==28)
                {
                    GameController.DataOption.Sticker8=1;
                }
                if (CurrentItem==29)
                {
                    GameController.DataOption.Sticker9=1;
                }
                if (CurrentItem==30)
                {
                    GameController.DataOption.Sticker10=1;
                }
                if (CurrentItem==31)
                {
                    GameController.DataOption.Sticker11=1;
                }
                if (CurrentItem==32)
                {
                    GameController.DataOption.Sticker12=1;
                }
                GameController.DataOption.CurrentSticker=CurrentItem-21;
                ApplyCurrentSticker();
                if (UseTrade)
                {
                    PopulateMatchiiz();
                }
                if (!UseTrade && ModeBuySet==0)
                if (CurrentItem>=22 && CurrentItem<=32)
                {
                    GameController.DataOption.Par7=1;
                    bSave=true;
                }
            }
            
            GameController.DataOption.CurrentAB=-1;
            SaveDataScript.SaveOption();
            
        }
        if (bSave)
        {
            GameScript.ChangeGAScreen(GameScript.GASCREEN.BUY);
        }
    }
    
    public static void Trade(int nb)
    {
        int turn=0;
        int trade=nb;
        if (trade>GameController.DataOption.TotalAllumetteRed)
            trade=GameController.DataOption.TotalAllumetteRed;
        nb-=trade;
        GameController.DataOption.TotalAllumetteRed-=trade;
        while (nb>0)
        {
            if (turn==0 && GameController.DataOption.TotalAllumetteRed>0)
            {
                nb--;
                GameController.DataOption.TotalAllumetteRed--;
            }
            if (turn==1 && GameController.DataOption.TotalAllumetteBlue>0)
            {
                nb--;
                GameController.DataOption.TotalAllumetteBlue--;
            }
            if (turn==2 && GameController.DataOption.TotalAllumetteGreen>0)
            {
                nb--;
                GameController.DataOption.TotalAllumetteGreen--;
            }
            if (turn==3 && GameController.DataOption.TotalAllumetteOrange>0)
            {
                nb--;
                GameController.DataOption.TotalAllumetteOrange--;
            }
            if (turn==4 && GameController.DataOption.TotalAllumettePink>0)
            {
                nb--;
                GameController.DataOption.TotalAllumettePink--;
            }

            turn++;
            if (turn==5) turn=0;
        }
        
    }
    
    private static int BuyPhase=0;

    public static bool Run()
    {
        float dt=GameController.DeltaTimeFloat;
        bool bpas=true;
        
        if (GameController.DataOption.NbHint>0 && HintOnlyMode)
        {
            bpas=false;
        }
        if (GameController.DataOption.NbVentilo>0 && VentiloOnlyMode)
        {   
            bpas=false;
        }
        
        if (GAME_handle_button_back>=0)
        {
            bool bAutoLeave=false;
            if (BoiteAllumetteScript.Phase==5)
            {
                if (GameController.DataOption.NbHint>0 && HintOnlyMode)
                {
                    bAutoLeave=true;
                }
                if (GameController.DataOption.NbVentilo>0 && VentiloOnlyMode)
                {   
                    bAutoLeave=true;
                }
            }
            if (IconManagerScript.GetPushed(GAME_handle_button_back) || PauseScript.BackHasBeenPressed
                || bAutoLeave)
            {
                PauseScript.BackHasBeenPressed=false;
                PauseScript.BackRebond=true;
                bas.StartLeave();
                GameGameScript.Beep2();
                IconManagerScript.RemoveIcon(GAME_handle_button_back);
                GAME_handle_button_back=-1;
                IconManagerScript.RemoveIcon(GAME_handle_button_left);
                GAME_handle_button_left=-1;
                IconManagerScript.RemoveIcon(GAME_handle_button_right);
                GAME_handle_button_right=-1;
                IconManagerScript.RemoveIcon(GAME_handle_button_buy);
                GAME_handle_button_buy=-1;
                IconManagerScript.RemoveIcon(GAME_handle_button_trade);
                GAME_handle_button_trade=-1;
            }
        }
        
        if (!ba.activeSelf) return true;
        if (BoiteAllumetteScript.Phase==6)
        {
            DelayRotation+=dt;
            DelayRotationSound+=dt;
            switch (BuyPhase)
            {
            case 0:
                GooglePlayDownloader.StartBuy(GameController.DataOption.CurrentAB);
                            
                BuyPhase++;
                break;
            case 1://attente d'achat
                {
                    int a=GooglePlayDownloader.ManageBuy();
                    if (a==-1)
                    {
                        bas.StopRotation();
                        GameController.PlayExtra2D(GameController.GCO.SOUND_bad,1.0f,1.0f);
                    } else
                    if (a==(1+GameController.DataOption.CurrentAB))
                    {
                        BuyPhase=20;
                    }
                }
                break;
            case 10:
                BuyPhase=20;
                break;
            case 20:
                if (GameController.DataOption.CurrentAB==0x20)
                {
                    BuyPhase++;
                }else
                {
                    BuyPhase=30;
                }
                break;
            case 21:
                if (!GameController.TaskGooglePlusBusy())
                {
                    CurrentStickerLoaded=-1;
                    CurrentStickerImageLoaded=-1;
                    GameController.TaskGetImageGallery();
                    BuyPhase++;
                }
                break;
            case 22:
                if (!GameController.TaskGooglePlusBusy())
                {
                    BuyPhase=30;
                }
                break;
            case 30:
                if (DelayRotation>2)
                {
                    bas.StopRotation();
                    ApplyCurrentBA();
                    GameController.PlayExtra2D(GameController.GCO.SOUND_down,0.5f,1.0f);
                        
                }
                break;
            default:break;
            }
            if (DelayRotationSound>0.1f)
            {
                DelayRotationSound-=0.1f;
                float abc=0.5f+(DelayRotation/4.0f);
                if (abc>1.8f) abc=1.8f;
                GameController.PlayExtra2D(GameController.GCO.SOUND_item,0.5f,abc);
            }
        } else
        {
            if (AchievementManagerScript.CheckNewAchievement(false))
            {
                return false;
            }
        }
        if (BoiteAllumetteScript.Phase==5 || BoiteAllumetteScript.Phase==2)
        {
            Alpha+=dt;
            if (Alpha>1) Alpha=1;
            AlphaItem+=dt*2.0f;
            if (AlphaItem>1) AlphaItem=1;
            if (HintOnlyMode)
            {
                if (AfficheInventaire(400,312,176,GameController.DataOption.NbHint,15,17))
                {
                    AlphaItem=0;
                }
            }
            if (VentiloOnlyMode)
            {
                if (AfficheInventaire(400,312,53,GameController.DataOption.NbVentilo,18,20))
                {
                    AlphaItem=0;
                }
            }
            if (!HintOnlyMode && !VentiloOnlyMode)
            {
                if (AfficheInventaire(160,144,48,GameController.DataOption.TotalAllumetteRed,0,2))
                {
                    AlphaItem=0;
                }
                if (AfficheInventaire(400,144,49,GameController.DataOption.TotalAllumetteBlue,3,5))
                {
                    AlphaItem=0;
                }
                if (AfficheInventaire(640,144,51,GameController.DataOption.TotalAllumettePink,6,8))
                {
                    AlphaItem=0;
                }
                if (AfficheInventaire(280,268,50,GameController.DataOption.TotalAllumetteGreen,9,11))
                {
                    AlphaItem=0;
                }
                if (AfficheInventaire(520,268,52,GameController.DataOption.TotalAllumetteOrange,12,14))
                {
                    AlphaItem=0;
                }
                if (AfficheInventaire(160,388,176,GameController.DataOption.NbHint,15,17))
                {
                    AlphaItem=0;
                }
                if (AfficheInventaire(640,388,53,GameController.DataOption.NbVentilo,18,20))
                {
                    AlphaItem=0;
                }
                if (AfficheInventaire(400,388,56,-1,21,32))
                {
                    AlphaItem=0;
                }
            }
            AfficheCurrentItem(400,550);
            if (CurrentItem>CurrentItemMin && bpas)
            {
                IconManagerScript.SetActif(GAME_handle_button_left,true);
            } else
            {
                IconManagerScript.SetActif(GAME_handle_button_left,false);
            }
            if (CurrentItem<CurrentItemMax && bpas)
            {
                IconManagerScript.SetActif(GAME_handle_button_right,true);
            } else
            {
                IconManagerScript.SetActif(GAME_handle_button_right,false);
            }
            
            IconManagerScript.SetActif(GAME_handle_button_buy,!CurrentItemTradeOnly);
            
            byte pb=0;
            int tradevalue=0;
            if (CurrentItem>=21 && CurrentItem<=32)
            {
                if (CurrentItem==21 && GameController.DataOption.Sticker1>0)
                {
                    pb=1;
                }
                if (CurrentItem==22 && GameController.DataOption.Sticker2>0)
                {
                    pb=1;
                }
                if (CurrentItem==23 && GameController.DataOption.Sticker3>0)
                {
                    pb=1;
                }
                if (CurrentItem==24 && GameController.DataOption.Sticker4>0)
                {
                    pb=1;
                }
                if (CurrentItem==25 && GameController.DataOption.Sticker5>0)
                {
                    pb=1;
                }
                if (CurrentItem==26 && GameController.DataOption.Sticker6>0)
                {
                    pb=1;
                }
                if (CurrentItem==27 && GameController.DataOption.Sticker7>0)
                {
                    pb=1;
                }
                if (CurrentItem==28 && GameController.DataOption.Sticker8>0)
                {
                    pb=1;
                }
                if (CurrentItem==29 && GameController.DataOption.Sticker9>0)
                {
                    pb=1;
                }
                if (CurrentItem==30 && GameController.DataOption.Sticker10>0)
                {
                    pb=1;
                }
                if (CurrentItem==31 && GameController.DataOption.Sticker11>0)
                {
                    pb=1;
                }
                if (CurrentItem==32 && GameController.DataOption.Sticker12>0)
                {
                    pb=1;
                }
                if (pb==0 && CurrentItem<0x20)
                {
                    tradevalue=200;
                }
            }
            if ((CurrentItem>=3 && CurrentItem<=14) && CurrentItemTradeOnly)
            {
                tradevalue=100;
            }
            
            if (pb!=ModeBuySet)
            {
                ModeBuySet=pb;   
                IconManagerScript.RemoveIcon(GAME_handle_button_buy);
                GAME_handle_button_buy=-1;
                if (ModeBuySet==0)
                {
                    GAME_handle_button_buy=IconManagerScript.InsertIcon(new Vector3(400,1175,1.0f),new Vector3(1.0f,1.0f,1.0f),177,
    true,ref GameScript.SpriteOverlay);
                } else
                {
                    GAME_handle_button_buy=IconManagerScript.InsertIcon(new Vector3(400,1175,1.0f),new Vector3(1.0f,1.0f,1.0f),178,
    true,ref GameScript.SpriteOverlay);
                }
            }
            
            if (tradevalue>0)
            {
                if (GAME_handle_button_trade<0)
                {
                    GAME_handle_button_trade=IconManagerScript.InsertIcon(new Vector3(150,1175,1.0f),new Vector3(1.0f,1.0f,1.0f),174,
    true,ref GameScript.SpriteOverlay);
                }
                IconManagerScript.SetValueTrade(GAME_handle_button_trade,tradevalue);
            } else
            {
                if (GAME_handle_button_trade>=0)
                {
                    IconManagerScript.RemoveIcon(GAME_handle_button_trade);
                    GAME_handle_button_trade=-1;
                }
            }
            
            if (GAME_handle_button_back<0)
            {
                GAME_handle_button_back=IconManagerScript.InsertIcon(new Vector3(650,1175,1.0f),new Vector3(0.7f,0.7f,1.0f),37,
                true,ref GameScript.SpriteOverlay);
            }
            
            if (!bpas)
            {
                IconManagerScript.SetActif(GAME_handle_button_left,false);
                IconManagerScript.SetActif(GAME_handle_button_right,false);
                IconManagerScript.SetActif(GAME_handle_button_buy,false);
                IconManagerScript.SetActif(GAME_handle_button_back,false);
            }
            
            
        } else
        {
            Alpha=0;
            AlphaItem=0;
            IconManagerScript.SetActif(GAME_handle_button_left,false);
            IconManagerScript.SetActif(GAME_handle_button_right,false);
            IconManagerScript.SetActif(GAME_handle_button_buy,false);
            if (GAME_handle_button_trade>=0)
            {
                IconManagerScript.RemoveIcon(GAME_handle_button_trade);
                GAME_handle_button_trade=-1;
            }
            if (GAME_handle_button_back>=0)
            {
                IconManagerScript.RemoveIcon(GAME_handle_button_back);
                GAME_handle_button_back=-1;
            }
        }
        
        if (GAME_handle_button_left>=0 && IconManagerScript.GetPushed(GAME_handle_button_left))
        {
            IconManagerScript.ResetPushed(GAME_handle_button_left);
            GameGameScript.BeepBloop();
            bas.PushALittle();
            ItemDown();
            if (CurrentItem<CurrentItemMin)
            {
                CurrentItem=CurrentItemMin;
            }
            AlphaItem=0;
        }
        if (GAME_handle_button_right>=0 && IconManagerScript.GetPushed(GAME_handle_button_right))
        {
            IconManagerScript.ResetPushed(GAME_handle_button_right);
            GameGameScript.BeepBloop();
            bas.PushALittle();
            ItemUp();
            if (CurrentItem>CurrentItemMax)
            {
                CurrentItem=CurrentItemMax;
            }
            AlphaItem=0;
        }
        if (GAME_handle_button_buy>=0 && IconManagerScript.GetPushed(GAME_handle_button_buy))
        {
            IconManagerScript.ResetPushed(GAME_handle_button_buy);
            if (ModeBuySet==0)
            {
                GameGameScript.BeepCoin();
            } else
            {
                GameGameScript.BeepSelect();
            }
            GameController.DataOption.CurrentAB=CurrentItem;
            SaveDataScript.SaveOption();
            bas.StartRotation();
            DelayRotation=0;
            DelayRotationSound=0;
            BuyPhase=0;
            if (ModeBuySet!=0)
            {
                BuyPhase=10;
            }
            UseTrade=false;
        }
        if (GAME_handle_button_trade>=0 && IconManagerScript.GetPushed(GAME_handle_button_trade))
        {
            IconManagerScript.ResetPushed(GAME_handle_button_trade);
            if (GameGameScript.MyTotalAllumette()>=IconManagerScript.GetValueTrade(GAME_handle_button_trade))
            {
                GameGameScript.BeepSelect();
                Trade(IconManagerScript.GetValueTrade(GAME_handle_button_trade));
                GameController.DataOption.CurrentAB=CurrentItem;
                SaveDataScript.SaveOption();
                bas.StartRotation();
                DelayRotation=0;
                DelayRotationSound=0;
                BuyPhase=10;
                UseTrade=true;
            } else
            {
                GameGameScript.BeepNo();
            }
        }
        return false;
    }
    
}
