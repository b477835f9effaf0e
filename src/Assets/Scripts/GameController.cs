/*
 * Central MonoBehaviour that holds the game's global static state and drives the frame loop: Awake
 * and Start record device, screen, camera and light settings, build a 17-channel sound pool and
 * fill DataOption with defaults before loading saved options. Each Update smooths the frame delta,
 * runs input and the music fader, then steps a phase machine (boot, then game) through init, wait
 * and run stages, moving to the next phase only once the fade is fully black and WantExit is set.
 * Platform requests such as sign-in, achievements, cloud save, sharing and gallery images are
 * queued by the Task methods and carried out over several frames by a coroutine that LateUpdate
 * starts. Static helpers give other scripts sound-channel allocation, music switching with fades,
 * and a flat registry of spawned objects that is searched as pools.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.EventSystems;

public class GameController : MonoBehaviour {

/// <summary>
/// Bit masks for culling masks and raycasts. Each value is 1 shifted left by the matching LAYER
/// number, e.g. ENEMY is layer 10, so 1&lt;&lt;10 = 0x400. A new layer needs an entry in both
/// enums, kept in step.
/// </summary>
public enum LAYERMASK{
WATER=0x10,
SPRITE2D=0x100,
SPRITE3D=0x200,
ENEMY=0x400,
HEROS=0x800,
ENEMY_OFFENSIF=0x1000,
HEROS_OFFENSIF=0x2000,
LEVEL_OBJ=0x4000,
ENEMY_AND_ENENY_OFFENSIF=0x8000,
SKYBOX=0x10000,
PITSTOP=0x20000,
OFFSENSIVE_ALL=0x40000,
LEVEL_OBJNoLight=0x80000, // same try to fit ALLSHADOW RENDERER
NOBOSSDAMAGE=0x100000, // same try to fit ALLSHADOW RENDERER

/// <summary>
/// Sets bits 0 to 30, so every layer except 31 is included.
/// </summary>
ALL=0x7FFFFFFF
}

/// <summary>
/// Layer indices as assigned to GameObject.layer. Each one must agree with its LAYERMASK bit, e.g.
/// HEROS 11 and 0x800.
/// </summary>
public enum LAYER{
WATER=4,
SPRITE2D=8,
SPRITE3D=9,
ENEMY=10,
HEROS=11,
ENEMY_OFFENSIF=12,
HEROS_OFFENSIF=13,
LEVEL_OBJ=14,
ENEMY_AND_ENENY_OFFENSIF=15,
SKYBOX=16,
PITSTOP=17,
OFFSENSIVE_ALL=18,
LEVEL_OBJNoLight=19, // same try to fit ALLSHADOW RENDERER
NOBOSSDAMAGE=20 // same try to fit ALLSHADOW RENDERER
}



// CONST

public static byte GameVersionCode=0;

// SHARING 	
public static byte[] ScreenShotData;	// CONTAIN JPG IMAGE
/// <summary>
/// TakeScreenShotJPG puts this back to 0 once ScreenShotData holds a freshly encoded JPG.
/// </summary>
public static byte ScreenShotDataStatus=0; // 0=can write   1=JPG ready

// CONSTANT
public static int OriginalScreenX,OriginalScreenY;
public static float OriginalScreenRatio;
public static int CurrentScreenX,CurrentScreenY;

public static int ScreenResolutionChanged;
public static int CurrentScreenResolution=0;
//0=Original+ 1=Double

public static bool DeviceCanRenderTexture;
public static string GraphicDeviceVendor;

public static int GraphicDeviceVendorID;

/// <summary>
/// Set in Init_Debut from the system language: 0 by default, then 1 to 5 for French, Japanese,
/// Spanish, Russian and Chinese.
/// </summary>
public static int Language=0;

public static bool IsVivente=false; // for debug , can be usefull for building testeur 

public static int VblCounter_Display=0;
public static int OptimLightCpt=0;

// PROCESS
public static bool AwakeFinished=false;

// FADE (Affect immediatly if set to 255 -1)
public static Color ColorFade;
/// <summary>
/// Change in ColorFade.a per second of real time. Positive fades toward opaque, negative toward
/// clear, and Update sets it back to 0 when alpha reaches 1 or 0.
/// </summary>
public static float SpeedFade;

public static bool BootMode=false;

public static bool AndroidTV=false;
public static float AndroidTVOverscan=1f;
public static float AndroidTVOverscanOffsetPixelX=0f;
public static float AndroidTVOverscanOffsetPixelY=0f;

// SPECIAL USAGE

public static UnityEngine.AsyncOperation FreeAsync=null;

// AUTOMATIC PAUSE
static int AutomaticPause=0;

// OPTIM ENEMY

public static int OptimEnemy=0;

// END APPLICATION 

public static bool WantExit=false;
public static bool QuittedGame=false;

// special constant 

public static GameController GCO;
public static GameObject TheCamera2D,TheCamera;
public static Color OriginalAmbient,OriginalFog;
public static Color OriginalMainLightColor;
public static Quaternion OriginalMainLightRotation;
public static float OriginalMainLightIntensity;

// DELTA TIME 

public static float DeltaTimeFloat=0f;
/// <summary>
/// Measured time between frames after clamping, from Time.timeSinceLevelLoad. Fades and music ramps
/// use this value; gameplay reads DeltaTimeFloat.
/// </summary>
public static float DeltaTimeFloatReal=0f;
public static float DeltaTimeCumulativeFloat=0f;
/// <summary>
/// Running average of the clamped delta, roughly the last 30 frames; once the counter passes 30 it
/// becomes DeltaTimeFloat.
/// </summary>
public static float DeltaTimeFloatAverage=0f;
static float DeltaTimeFloatAverageRaw=0f;


public static float TimeSpeed=1.15f; // 1.15

public static bool TegraMode=true; // change time and power consommation 

public static int MultiOptimCpt=0;

// SHADER 

public Shader BlendingNone_shader;
public Shader BlendingAdditive_shader;
public Shader BlendingSubstractive_shader;
public Shader BlendingAlpha_shader;
public Shader BlendingNoTextureAdditive_shader;
public Shader BlendingNoTextureAlpha_shader;
public Shader BlendingAlphaLit_shader;

// FCT BASE 

public static uint Joy;
public static uint JoyRebond;
public static int IndexLight;
public static int IndexExplo1,IndexExplo2;
public static GameObject MainLight;

public static Color CurrentColorFog=Color.white;

// MUSIC
public static AudioSource AudioSourceMusic;
public static bool AudioSourceMusicPaused;
public AudioClip MusicLevel;
public AudioClip MusicPhase1;
public AudioClip MusicJingleP;
public AudioClip MusicJungleN;
public AudioClip MusicTitle;
public AudioClip MusicFan;
public AudioClip MusicChallenge;
public AudioClip MusicDareMe;
public AudioClip MusicGoldenChest;

public enum MUSIC{
MUSIC_none=0,
MUSIC_level,
MUSIC_phase1,
MUSIC_jingleP,
MUSIC_jingleN,
MUSIC_title,
MUSIC_title_low_volume,
MUSIC_fan,
MUSIC_challenge,
MUSIC_dare_me,
MUSIC_golden_chest
}
public static MUSIC CurrentMusic=MUSIC.MUSIC_none;
/// <summary>
/// Saved playback position for each track, indexed by (int)MUSIC. PlayMusic writes it and
/// MusicManager reads it when a track resumes.
/// </summary>
public static float[] MusicTime=new float[32];
public static bool MusicFadeOut=false;
public static bool MusicShouldContinue=false;
public static bool MusicHalfVolume=false;
public static bool MusicNormalVolume=false;
/// <summary>
/// Nesting count of SetHalfMusicVolume calls. Only the first call lowers the volume, and the volume
/// comes back only when SetNormalMusicVolume brings the count back to 0.
/// </summary>
public static int MusicIsHalvedVolumeCounter=0;
/// <summary>
/// Target volume for the ramps in MusicManager: the level to return to when ramping up, and the
/// base of the 25% level when ramping down.
/// </summary>
static float CopyMusicVolume;
/// <summary>
/// Per-track factor (1 or 0.5) applied on top of DataOption.MusicVolume whenever the volume is
/// rebuilt from the options.
/// </summary>
static float OriginalVolume;
// AUDIO POOL

public static GameObject[] PoolAudioSource=new GameObject[17];//16 audiosource
/// <summary>
/// A locked channel is skipped by GetAudioChannel's round-robin. MusicManager unlocks any channel
/// that has stopped playing, so the lock only lasts while its clip plays or loops.
/// </summary>
public static bool[] PoolAudioSourceLocked=new bool[17];
public static bool[] PoolAudioSourcePaused=new bool[17];

// PREFAB


public GameObject LevelFlamePrefab;
public GameObject TitlePrefab;
public GameObject ClockPrefab;
public GameObject TablePrefab;


// ALLUMETTE
public GameObject AllumetteBasePrefab;
public GameObject AllumetteMediumPrefab;
public GameObject AllumetteLongPrefab;

public GameObject TheFlamePrefab;

// ENNEMIES 
public GameObject RocketBasePrefab;
public GameObject WheelBasePrefab;
public GameObject CoffreBasePrefab;
public GameObject RoueBasePrefab;

// SOUND
public GameObject AudioSourcePrefab;

public AudioClip SOUND_allume;
public AudioClip SOUND_allume2;
public AudioClip SOUND_gong;
public AudioClip SOUND_start_flip;
public AudioClip SOUND_end_flip;
public AudioClip SOUND_button_click;
public AudioClip SOUND_select;
public AudioClip SOUND_fouit;
public AudioClip SOUND_boing;
public AudioClip SOUND_hit;
public AudioClip SOUND_counter_loop;
public AudioClip SOUND_item;
public AudioClip SOUND_break;
public AudioClip SOUND_slotpay;
public AudioClip SOUND_ok;
public AudioClip SOUND_bad;
public AudioClip SOUND_gratte;
public AudioClip SOUND_down;
public AudioClip SOUND_piece;

public AudioClip SOUND_bloop;
public AudioClip SOUND_dryer2;
public AudioClip SOUND_firework_start;
public AudioClip SOUND_firework_start2;
public AudioClip SOUND_firework_start3;

public AudioClip SOUND_firework_explo;
public AudioClip SOUND_explo;
public AudioClip SOUND_fusee;
public AudioClip SOUND_slotstop;
public AudioClip SOUND_secousse;
public AudioClip SOUND_slotwheel;
public AudioClip SOUND_message;
public AudioClip SOUND_trainvapeur;
public AudioClip SOUND_trainhorn;

public AudioClip SOUND_circus;
public AudioClip SOUND_countdown;
public AudioClip SOUND_tictac;
public AudioClip SOUND_rire;




// BAIGNOIRE
public GameObject PointLightPrefab;

// ALLUMETTE Pool
public GameObject AllumetteStarterPrefab;
public GameObject BoiteAllumettePrefab;
public GameObject AllumetteInTheBoxPrefab;

// AIR 
public GameObject VentiloPrefab;


// SFX
public GameObject FireWorkCollectPrefab;
public GameObject FireWorkPerfectPrefab;
public GameObject ExplosionPrefab;
public GameObject AllumetteBonusPrefab;
public GameObject FireWorkRainbowPrefab;
public GameObject TrainBasePrefab;
public GameObject FireWorkTrainPrefab;
public GameObject FireWorkCongratPrefab;


// Caisse
public Material SoufreBrulerMat;
public Material SouffreRedMat;
public Material SouffrePinkMat;
public Material SouffreBlueMat;
public Material SouffreGreenMat;
public Material SouffreOrangeMat;

// Platform  
 
public Material PlatformMat;
public Material PlatformBruleMat;
// Ampoule (Mobile only)
public Material AmpouleBrightMat;
public Material AmpouleMaterial;
public Material OutlineMaterial;


public Material BoisMat;
public Material BoisRedMat;
public Material BoisVioletMat;
public Material BoisYellowMat;

public Material BoisClock;
public Material BoisOutline;

// Level

public TextAsset Ldata1;
public TextAsset Ldata2;
public TextAsset Ldata3;
public TextAsset Ldata4;
public TextAsset Ldata5;
public TextAsset Ldata6;
public TextAsset LdataChallenge;

// INTERFACE TEXTURE
public Texture2D interfacetex0;
public Texture2D interfacetex1;
public Texture2D interfacetex2;
public Texture2D stickertex0;
public Texture2D stickertex1;
public Texture2D effecttex0;
public Texture2D DefaultIcontex0;


// In Game variable

// 0=boot  1=game
static PHASE_GAME ThePhaseGame=PHASE_GAME.PHASE_boot;

/// <summary>
/// Order matters: Update advances with ThePhaseGame++ and wraps PHASE_end back to PHASE_game, so
/// boot runs once and the game phase then restarts itself on each exit.
/// </summary>
public enum PHASE_GAME{
PHASE_boot,
PHASE_game,
PHASE_end
};

// TASK GOOGLE PLUS
public static int GooglePlusTask=0;
public static int GooglePlusSubTask=0;
static int LastScoreUploaded=0;

public static bool InitPhaseGameDone;

public Vector3 PosCam=new Vector3(0,2f,-8f);
public Vector3 LookCam=new Vector3(0,2f,0);

public Vector3 PosCamInside=new Vector3(0,2f,-8f);
public Vector3 LookCamInside=new Vector3(0,2f,0);


/// <summary>
/// Stage inside the current phase: 0 runs the phase init, 1 waits for InitPhaseGameDone, 2 runs the
/// per-frame update, the back button and the exit check.
/// </summary>
public static ushort TypePhaseGame=0;      // boot=1->x

float RotY;
float DestRotY;
float TestLightRotation;
int nshot;

// OPTION -> Save it !!! NEW STRUCTURE  was only field in the left menu 
public struct OptionS{

public int Level;
public int LevelLoaded;
public float SfxVolume;
public float MusicVolume;

public int TopPercentageLevel;
public int Score;

public int NumeroTentative;
public int LevelValeurAllumette;
public int LevelMinimumToPass;

public int WeAlreadyPassedTheLevel;

public int HintUsedMode;      // Can be either Silver or Golden
public int HintPosDisplay;         // Can be either 0/1/2
public Vector3[] HintPosBrule;     // position 3D of the MATCH 
public int BonusLevel;
public int BonusLevelExtra;
public int CoffreTotalBonus;
public int RoueTotalBonus;
public int ScoreMultiplicateur;
public int BetMultiplicateur;
public int RocketAlreadyBurned;
public int CoffreAlreadyBurned;
public int RoueAlreadyBurned;
public int WePaidForTheLevel;

public int MiseEnJeuAllumetteRed;
public int MiseEnJeuAllumettePink;
public int MiseEnJeuAllumetteBlue;
public int MiseEnJeuAllumetteGreen;
public int MiseEnJeuAllumetteOrange;


public int TotalAllumetteRed;
public int TotalAllumettePink;
public int TotalAllumetteBlue;
public int TotalAllumetteGreen;
public int TotalAllumetteOrange;

// STICKER
public int Sticker1;
public int Sticker2;
public int Sticker3;
public int Sticker4;
public int Sticker5;
public int Sticker6;
public int Sticker7;
public int Sticker8;
public int Sticker9;
public int Sticker10;
public int Sticker11;
public int Sticker12;
public int CurrentSticker;
public int CurrentAB;		// Android back button

public int NbHint;			// Number of HINT ( 1 free per LEVEL )
public int NbVentilo;
public double TimeOutCadeaux;
public byte[] LastConfiguration;// for the interface widget  (char level,char pendule)
public byte[] AchievementList; // Only 56 of Full achieement used in normal mode

public int TotalPerfectInARaw;
public int TotalPerfect;
public int CompletetedGame; // bitfield to achieve achievement.   = 1111 => completion (4 achievements)

public float Par1,Par2;
public byte Par3,Par4,Par5,Par6,Par7;
public byte[] BitPlayed;

public byte BoughtMatchiizColor;  // 0 nothing bough . 1==Silver color 2=Gold color 
public byte ChallengeLevel;       // 0 if no  1=silver  2=gold  (3000 points)
public byte ChallengeCounter;     // 0=unfinished 1,2,3,4  ,4= 10s bonus each

public double FanPowerUpTime;     // last time fan has been TAKEN
public float FanPowerUpValue;     // 1 to 0

public byte ScoreCollection;      // =1 when SCORE has been updated through collect AND pop with Points Up
}

 /// <summary>
 /// Saved options and progress. OptionS is a struct, so a local copy duplicates its value fields
 /// but still shares the array fields (LastConfiguration, AchievementList, HintPosBrule, BitPlayed)
 /// with this static.
 /// </summary>
 public static OptionS DataOption;



 
//////////////////////////  Main Basic ////////////////////////////////


static public void ApplyScreenResolution(bool fade){

if(fade) {SpeedFade=-0.8f;ColorFade=new Color(0,0,0,1f);}// FADE OUT 

// Always goes back to the size recorded in Start; CurrentScreenResolution is not read here.
TheJoyScript.ResetScreenSize(OriginalScreenX,OriginalScreenY );
CurrentScreenX=OriginalScreenX;
CurrentScreenY=OriginalScreenY;
ScreenResolutionChanged=30;
}

/// <summary>
/// Fills DataOption with defaults, then loads saved options over them. The arrays must be allocated
/// here, before LoadOption and before any code indexes them.
/// </summary>
void Init_Debut(){



// LANGUAGE  

Language=0; // FRENCH GD
// Each test overrides the default 0, so any language not listed here stays 0.
if(Application.systemLanguage==SystemLanguage.French){Language=1;}
if(Application.systemLanguage==SystemLanguage.Japanese){Language=2;}
if(Application.systemLanguage==SystemLanguage.Spanish){Language=3;}
if(Application.systemLanguage==SystemLanguage.Russian){Language=4;}
if(Application.systemLanguage==SystemLanguage.Chinese){Language=5;}

GooglePlayDownloader AchieveClass=new GooglePlayDownloader();
 
GooglePlayDownloader.DoGMSAutoSignIn();

ApplyScreenResolution(false);

// Sizes are fixed here: 64 configuration bytes, 56 achievement slots, 3 hint positions and, below,
// 94 BitPlayed bytes. Code that indexes these arrays relies on these lengths.
DataOption.LastConfiguration=new byte[64]; // to SAVE
DataOption.AchievementList=new byte[56]; // to SAVE

DataOption.HintPosBrule=new Vector3[3];

for (int j=0;j<3;j++){
	DataOption.HintPosBrule[j]=Vector3.zero;
}

for (int j=0;j<64;j++){
	DataOption.LastConfiguration[j]=0;
}
for (int j=0;j<56;j++){
	DataOption.AchievementList[j]=0;
}
DataOption.HintPosDisplay=0;
DataOption.LevelLoaded=0;
DataOption.Score=0;
DataOption.SfxVolume=1f;
DataOption.MusicVolume=1f;
DataOption.Level=1;
DataOption.TopPercentageLevel=0;
DataOption.BonusLevel=0;
DataOption.BonusLevelExtra=0;
DataOption.CoffreTotalBonus=0;
DataOption.RoueTotalBonus=0;
DataOption.ScoreMultiplicateur=6;  // new value 
DataOption.BetMultiplicateur=0;
DataOption.RocketAlreadyBurned=0;
DataOption.CoffreAlreadyBurned=0;
DataOption.RoueAlreadyBurned=0;
DataOption.NumeroTentative=0;
DataOption.LevelValeurAllumette=0;
DataOption.MiseEnJeuAllumetteRed=0;
DataOption.MiseEnJeuAllumettePink=0;
DataOption.MiseEnJeuAllumetteBlue=0;
DataOption.MiseEnJeuAllumetteGreen=0;
DataOption.WePaidForTheLevel=0;
DataOption.WeAlreadyPassedTheLevel=0;

DataOption.TotalAllumetteRed=0;
DataOption.TotalAllumettePink=0;
DataOption.TotalAllumetteBlue=0;
DataOption.TotalAllumetteGreen=0;
DataOption.TotalAllumetteOrange=0;

DataOption.Sticker1=1;
DataOption.Sticker2=0;
DataOption.Sticker3=0;
DataOption.Sticker4=0;
DataOption.Sticker5=0;
DataOption.Sticker6=0;
DataOption.Sticker7=0;
DataOption.Sticker8=0;
DataOption.Sticker9=0;
DataOption.Sticker10=0;
DataOption.Sticker11=0;
DataOption.Sticker12=0;

DataOption.CurrentSticker=0;
DataOption.CurrentAB=-1;

DataOption.NbHint=1;				// hint !!!!
DataOption.NbVentilo=1;
DataOption.HintUsedMode=0;
DataOption.TimeOutCadeaux=-1000;
DataOption.LevelMinimumToPass=100;

DataOption.TotalPerfect=0;
DataOption.TotalPerfectInARaw=0;
DataOption.CompletetedGame=0;
DataOption.Par1=DataOption.Par2=0;
DataOption.Par3=0;
DataOption.Par4=1;
DataOption.Par5=3;
DataOption.Par6=4;
DataOption.Par7=0;

DataOption.BitPlayed=new byte[94];
for (int j=0;j<DataOption.BitPlayed.Length;j++){
DataOption.BitPlayed[j]=0;
}
DataOption.BoughtMatchiizColor=1;
DataOption.ChallengeLevel=1;
DataOption.ChallengeCounter=4;

DataOption.FanPowerUpTime=NetworkTimeScript.GetTSLocal();
DataOption.FanPowerUpValue=0f;

DataOption.ScoreCollection=0;
// LoadOption runs after the defaults, so any field it sets wins. ClampAllumettes runs last, on
// whatever values were loaded.
SaveDataScript.LoadOption();
BoiteAllumetteManagerScript.ClampAllumettes();


}

/// <summary>
/// Unity calls this after Awake, so GCO, the cameras and the sound pool already exist when the
/// options load.
/// </summary>
void Start () {

	OriginalScreenX=Screen.width;
	OriginalScreenY=Screen.height;
	// Stored as a float ratio, e.g. 1280x800 gives 1.6. Both sides are cast so the division is not
	// integer division.
	OriginalScreenRatio=(float)OriginalScreenX/(float)OriginalScreenY;
	
	// REQUIRE final game
	Init_Debut(); 

	GameScript.PreInstallSpriteOverlay(-1);
}


// filename for OUTBOX image
   private static string SharejpgFilename;


/// <summary>
/// Sets GCO first, since the static sound and music helpers reach prefabs and clips through it.
/// Scene objects named Main Camera, Main Camera2D and MainLight must exist, otherwise the calls
/// below throw on null.
/// </summary>
void Awake(){
GCO=this;

ScreenResolutionChanged=0;
CurrentScreenResolution=0;


DeviceCanRenderTexture=SystemInfo.supportsRenderTextures;
// Render textures are treated as usable only if cubemap rendering is supported too.
if (SystemInfo.supportsRenderToCubemap==false){DeviceCanRenderTexture=false;}

GraphicDeviceVendor=SystemInfo.graphicsDeviceVendor;
GraphicDeviceVendorID=SystemInfo.graphicsDeviceVendorID;	

if(AndroidTV){
	// android TV 
	AndroidTVOverscan=0.92f;
// nexus 7 == 1280/2   1.25 less pixel so renverttime offset is more than half and must remove it first
	AndroidTVOverscanOffsetPixelX=1280f*(1f-AndroidTVOverscan)*0.5f;
	AndroidTVOverscanOffsetPixelY=800f*(1f-AndroidTVOverscan)*0.5f;

}else{
	AndroidTVOverscan=1f;
	AndroidTVOverscanOffsetPixelX=0f;
	AndroidTVOverscanOffsetPixelY=0f;
}


FreeAsync=null;

// FADE ON START 
ColorFade.r=0; ColorFade.g=0; ColorFade.b=0; ColorFade.a=1f;
SpeedFade=0;

// ORIGINAL
OriginalAmbient=RenderSettings.ambientLight;
OriginalFog=RenderSettings.fogColor;

TheCamera=GameObject.Find ("Main Camera");
TheCamera2D=GameObject.Find ("Main Camera2D");	// Culling mask to majority

// An event mask of 0 stops these cameras from sending OnMouse events to any layer.
TheCamera.camera.eventMask=0;
TheCamera2D.camera.eventMask=0;

// SETUP KEY LIGHT

MainLight=GameObject.Find ("MainLight");
OriginalMainLightColor=MainLight.light.color;
OriginalMainLightRotation=MainLight.transform.rotation;
OriginalMainLightIntensity=MainLight.light.intensity;

// INIT JOY

TheJoyScript.Init();


// INIT POOL of AUDIO channel

for (int j=0;j<17;j++){
// Slots 0 to 15 are shared effects channels. Slot 16 is used only by PlayPauseChannel, and of the
// pool loops only MusicManager's cleanup covers it.
PoolAudioSource[j]=(GameObject)Object.Instantiate(AudioSourcePrefab,Vector3.zero,Quaternion.identity);
PoolAudioSourceLocked[j]=false;
PoolAudioSourcePaused[j]=false;
}

// TARGET 30 FPS
// WARNING TRANSLUCENT PACKED Displayer must be maximized at 30 FPS  , WARNING REALTIME SHADOW DEFINITION (light field of view) must be maximized at 30 FPS  to avoid shadow uneven movement
// SLOW platform could also at 20 FPS 
Application.targetFrameRate=30;

// ANDROID WARNING
Screen.sleepTimeout=-1; // adujust with data activation at each page 

// MUSIC TRACK
AudioSource[] sourceMusic=GetComponents<AudioSource>();
// Music uses the first AudioSource on this GameObject, so the object must carry at least one.
AudioSourceMusic=sourceMusic[0];
AudioSourceMusicPaused=false;


CurrentAudioSource=0;

VblCounter_Display=0;
OptimLightCpt=0;
ThePhaseGame=PHASE_GAME.PHASE_boot;
TypePhaseGame=0;

// Compiles every shader now so they do not compile during play; AwakeFinished is raised only after
// this.
Shader.WarmupAllShaders();
AwakeFinished=true;
}


float TheLastTime=0;
float PreviousTime=0;

/// <summary>
/// Order each frame: delta smoothing, input, music fades, then the wait for an async unload (which
/// returns early and skips the rest), the phase machine, the fade and, finally, the phase switch.
/// </summary>
void Update () {

// For the first two frames of each phase every delta is forced to 0 and only the timestamp is
// taken, so load stalls are not counted. Both averages restart from 0 and climb toward the real
// frame time over the frames that follow.
if(VblCounter_Display<2) { // prewarm system
DeltaTimeFloatReal=0;
DeltaTimeFloat=0;
DeltaTimeFloatAverage=0;
DeltaTimeFloatAverageRaw=0;
PreviousTime=Time.timeSinceLevelLoad;

}else{
float TimeActu=Time.timeSinceLevelLoad;
DeltaTimeFloatReal=TimeActu-PreviousTime;
PreviousTime=TimeActu;
}
// 30 PREVIOUS SCREEN IS filtered to clamp the delta value. unique peek can mess the whole game
DeltaTimeFloatAverageRaw*=29f;
DeltaTimeFloatAverageRaw+=DeltaTimeFloatReal;
DeltaTimeFloatAverageRaw/=30f;

// After 30 frames the delta is held within ±10% of the raw average. Example at 30 fps (average
// 0.0333) with one 0.1 s frame: raw becomes (0.0333*29+0.1)/30 ≈ 0.0356, the delta is clamped to
// 0.0391, and the second average moves only to about 0.0335.
if(VblCounter_Display>30){
if(DeltaTimeFloatReal>(DeltaTimeFloatAverageRaw*1.1f)){ DeltaTimeFloatReal=DeltaTimeFloatAverageRaw*1.1f; }
if(DeltaTimeFloatReal<(DeltaTimeFloatAverageRaw*0.9f)){ DeltaTimeFloatReal=DeltaTimeFloatAverageRaw*0.9f; }
}
// 30 TIME AVERAGE over a time most common to separate the ARTIFACT
DeltaTimeFloatAverage*=29f;
DeltaTimeFloatAverage+=DeltaTimeFloatReal;
DeltaTimeFloatAverage/=30f;

// Until 30 frames have passed the smoothed value has not settled, so the clamped real delta is
// used directly.
if(VblCounter_Display<30) DeltaTimeFloat=DeltaTimeFloatReal;
else DeltaTimeFloat=DeltaTimeFloatAverage;


TheJoyScript.Run();

MusicManager(); // FADE IN FADE OUT 

// While Resources.UnloadUnusedAssets from free_boot is still running, the rest of Update is
// skipped, including the next phase's init and the fade overlay.
if(FreeAsync!=null){
	if(FreeAsync.isDone==true)FreeAsync=null; else return;
}

// Runs the current phase's init once, then moves to stage 1. Both init paths are expected to set
// InitPhaseGameDone to release stage 1.
if(TypePhaseGame==0)
	{
	InitPhaseGameDone=false;
	WantExit=false;
	// Init Phase Action
	switch(ThePhaseGame){
		case PHASE_GAME.PHASE_boot:	  init_boot();break;
		case PHASE_GAME.PHASE_game :  GameScript.init_game();break;
		
	}
	// The stage advances only when Application.genuine is true; otherwise the init switch runs
	// again on the next frame.
	if(Application.genuine==true){ // ANTI HACKVEREION
		TypePhaseGame++;
	}
	
	// Reset after init so the new phase starts with a fresh delta prewarm.
	VblCounter_Display=0;	
	WantExit=false;

	}


if(TypePhaseGame==1)// OLD CURSOR WAIT
	{
	if(InitPhaseGameDone==true){
		TypePhaseGame++;
		}
	}



// PAUSE / BACK BUTTON
if(TypePhaseGame == 2){

	// Input.GetKey reports a held key, so BackRebond keeps one press from acting on every frame;
	// it is only cleared here, when the key is released. When BackIsExit is set the press quits
	// instead of pausing.
	if(Input.GetKey(KeyCode.Escape) == true){
		if(PauseScript.BackRebond==false){
			PauseScript.BackHasBeenPressed=true;
			if(PauseScript.BackIsExit==true){
				Application.Quit();


			}else
			if((PauseScript.CanPause==true)&&(PauseScript.PauseStatus==0)&&(WantExit==false)){
				PauseScript.StartPause();
			}
		}
	}else{
		PauseScript.BackRebond=false;
	}

	// Counts down the frames set by OnApplicationPause; at 0 it opens the pause menu, but only if
	// pausing is still allowed and no exit is under way.
	if(AutomaticPause>0)	{
		AutomaticPause--;
		if(AutomaticPause==0){
			if((PauseScript.CanPause==true)&&(PauseScript.PauseStatus==0)&&(WantExit==false)){
				PauseScript.StartPause();
			}
		}
	}

	switch(ThePhaseGame){
	
	case PHASE_GAME.PHASE_game :GameScript.Update_game();break;
	case PHASE_GAME.PHASE_boot :Update_boot();break;
	}
	
}

// FADE ?
if(Mathf.Abs(SpeedFade)>0){
	// Example: with SpeedFade 1 and 30 fps, alpha rises by about 0.033 per frame and reaches 1
	// after about a second, then stops.
	ColorFade.a+=SpeedFade*DeltaTimeFloatReal;
	if(ColorFade.a>1f){ColorFade.a=1f;SpeedFade=0;}
	if(ColorFade.a<0f){ColorFade.a=0f;SpeedFade=0;}
}

// Draws the full-screen fade box every frame while any alpha remains, with rendering parameter set
// 6.
if((ColorFade.a>0)&&(GameScript.SpriteOverlay!=null)){
	GameScript.SpriteOverlay.SetRenderingParametersIndex(6);
	GameScript.SpriteOverlay.Insert2DBox32FullScreen(new Vector3(-10,-10,1f),(820),(1300),ColorFade);
}
	
// A phase ends only once the screen is fully black: the current phase is freed, the stage resets
// to 0 and the next phase is selected, so its init runs behind the black overlay on the next
// frame.
if((ColorFade.a>=1)&&(WantExit==true)&&(TypePhaseGame==2)){

	switch(ThePhaseGame){
			case PHASE_GAME.PHASE_boot:	  free_boot();break;
			case PHASE_GAME.PHASE_game : GameScript.free_game();break;
		}
		TypePhaseGame=0;
		ThePhaseGame++;
		// Leaving the game phase lands on PHASE_end, which is mapped back to PHASE_game, so the
		// game phase is re-initialised rather than the boot phase.
		if(ThePhaseGame==PHASE_GAME.PHASE_end){
			ThePhaseGame=PHASE_GAME.PHASE_game;
		}


}


}



/// <summary>
/// Waits for the end of the frame because ReadPixels must copy the finished frame buffer. The
/// temporary texture is destroyed once it has been encoded.
/// </summary>
IEnumerator TakeScreenShotJPG()  {
     // We should only read the screen buffer after rendering is complete
     yield return new WaitForEndOfFrame();
     int width=Screen.width;
     int height=Screen.height;

     // Create a texture the size of the screen, RGB24 format
 	    Texture2D tex = new Texture2D( width, height, TextureFormat.RGB24, false );
 	    // Read screen contents into the texture
	    tex.ReadPixels( new Rect(0, 0, width, height), 0, 0 );
	    tex.Apply();
   	ScreenShotData=tex.EncodeToJPG();
   	Destroy(tex);
   	ScreenShotDataStatus=0; // 0=ECRITURE possible  1=LECTURE possible(quand la texture est active)
}

/// <summary>
/// Only one platform task runs at a time; the Task methods below ignore requests while one is
/// active.
/// </summary>
public static bool TaskGooglePlusBusy(){
	if(GooglePlusTask>0)return true;
	return false;
}


/// <summary>
/// Each Task method records a task number with sub-step 0. LateUpdate sees sub-step 0, sets it to 1
/// and starts GooglePlusManager, so the work begins on the frame after the request.
/// </summary>
public static void TaskGooglePlusSignein(){
	if(TaskGooglePlusBusy())return;
	GooglePlusTask=1;      
	GooglePlusSubTask=0;   
}

public static void TaskGooglePlusSigneout(){
	if(TaskGooglePlusBusy())return;
	GooglePlusTask=2;      
	GooglePlusSubTask=0;   
}

public static void TaskGooglePlusShowAchievement(){
	if(TaskGooglePlusBusy())return;
	GooglePlusTask=3;      
	GooglePlusSubTask=0;   
}

public static void TaskGooglePlusShowLeaderboard(){
	if(TaskGooglePlusBusy())return;
	GooglePlusTask=4;      
	GooglePlusSubTask=0;   
}

public static void TaskGooglePlusSaveLoad(){
	if(TaskGooglePlusBusy())return;
	GooglePlusTask=5;      
	GooglePlusSubTask=0;   
}

public static void TaskShare(){
	if(TaskGooglePlusBusy())return;
	GooglePlusTask=6;      
	GooglePlusSubTask=0;   
}

public static void TaskGetImageGallery(){
	if(TaskGooglePlusBusy())return;
	GooglePlusTask=7;      
	GooglePlusSubTask=0;   
}
/// <summary>
/// Unlike the other requests, this one reports whether it was accepted.
/// </summary>
public static bool TaskLoadTopLeaderboard(){
	if(TaskGooglePlusBusy())return false;
	GooglePlusTask=8;      
	GooglePlusSubTask=0; 
	return true;  
}
//----------------------- MAIN GOOGLE PLUS


IEnumerator GooglePlusManager(){
	// Loops once per end of frame until GooglePlusTask returns to 0. Each branch is a small state
	// machine on GooglePlusSubTask: step 1 starts the platform action, later steps poll its state
	// and finally clear the task.
	while(GooglePlusTask>0){
		yield return new WaitForEndOfFrame();

		// Sign-in is requested only when the state is 0; the task ends on the first frame the
		// state is no longer 1.
		if(GooglePlusTask==1){ //------------------------------------ SignIn
			switch(GooglePlusSubTask)
			{
			case 1 :if(GooglePlayDownloader.GetGMSSignedIn()==0){GooglePlayDownloader.DoGMSOuthSignIn();}
					GooglePlusSubTask=2;break;
			case 2:
					if(GooglePlayDownloader.GetGMSSignedIn()!=1){GooglePlusTask=0;}
			break;
			}
		}

		if(GooglePlusTask==2){ // ------------------------------------ SignOut
			switch(GooglePlusSubTask)
			{
			case 1 :if(GooglePlayDownloader.GetGMSSignedIn()==2){GooglePlayDownloader.DoGMSSignOut();}
					GooglePlusSubTask=2;break;
			case 2:
					if(GooglePlayDownloader.GetGMSSignedIn()!=1){GooglePlusTask=0;}
			break;
			}
		}


		if(GooglePlusTask==3){ // ---------------------------------- Achievement
			switch(GooglePlusSubTask)
			{
			case 1 :if(GooglePlayDownloader.GetGMSSignedIn()==2){GooglePlayDownloader.DoGMSShowAchievements();}
					GooglePlusSubTask=2;break;
			case 2:GooglePlusTask=0;break;
			}
		}

		if(GooglePlusTask==4){ // ---- SHOW LEADERBOARD
			switch(GooglePlusSubTask)
			{
			case 1 :if(GooglePlayDownloader.GetGMSSignedIn()==2){GooglePlayDownloader.DoGMSShowLeaderboard(null);}
					GooglePlusSubTask=2;break;
			case 2:GooglePlusTask=0;break;
			}
		}

		// Step 2 polls the saved-games UI until its state leaves 1. State 2 begins a cloud load
		// (step 4) and state 3 a cloud save (step 5). Those steps keep calling their methods until
		// they return 0, then step 3 ends the task. Any other state goes straight to step 3.
		if(GooglePlusTask==5){ // ---------------- SAVE/LOAD (GP+)
			switch(GooglePlusSubTask)
			{
			case 1 :if(GooglePlayDownloader.GetGMSSignedIn()==2){
						GooglePlayDownloader.showSavedGamesUI();GooglePlusSubTask=2;
					}else{
						GooglePlusTask=0;
					}
					break;

			// The variable is declared inside the switch, so a new case needs its own name for it.
			case 2:int state=GooglePlayDownloader.getSavedGameUiState();
					if(state!=1){
						GooglePlusSubTask=3;
						if(state==2) // open 
						{
							SaveDataScript.GetFromCloud(0);
							GooglePlusSubTask=4;						
						}
						if(state==3) // SAVE
						{
							SaveDataScript.SaveToCloud(0);
							GooglePlusSubTask=5;
						}
					}
					break;
			case 3:
						GooglePlusTask=0;break;
			case 4:
						if(SaveDataScript.GetFromCloud(2)==0){ GooglePlusSubTask=3;}
						break;
			case 5:
						if(SaveDataScript.SaveToCloud(3)==0){ GooglePlusSubTask=3;}
						break;

			}
		}

		// Step 1 runs after WaitForEndOfFrame, so ReadPixels captures the finished frame. The JPG
		// is written to persistent storage because the share call takes a file path, not bytes.
		if(GooglePlusTask==6){ // ---------------------- SHARE
				switch(GooglePlusSubTask)
				{
				case 1 :// prepare data
						int width=Screen.width;
						int height=Screen.height;
						Texture2D tex = new Texture2D( width, height, TextureFormat.RGB24, false ); // Create a texture the size of the screen, RGB24 format
						tex.ReadPixels( new Rect(0, 0, width, height), 0, 0 ); // Read screen contents into the texture
						tex.Apply();
					    ScreenShotData=tex.EncodeToJPG();
					 	Destroy(tex);

					    // Random.Range with int arguments excludes the upper bound, so the number
					    // is 1 to 999.
					    SharejpgFilename=Application.persistentDataPath+Path.DirectorySeparatorChar+"/Matchiiz"+Random.Range(1,1000)+".jpg";
						File.WriteAllBytes(SharejpgFilename,ScreenShotData);

				   		GooglePlayDownloader.share(SharejpgFilename);
						GooglePlusSubTask=2;
						
						break;

				// The temporary file is deleted once the share activity state leaves 1, and that
				// also ends the task.
				case 2:if(GooglePlayDownloader.getActivityState()!=1){
							File.Delete (SharejpgFilename);
							GooglePlusTask=0;
							}
						break;

				}
		}

		// Step 1 asks for the image. Step 2 waits while the state is 1; state 2 converts and saves
		// the image, and any other state ends the task without saving.
		if(GooglePlusTask==7){ // ---------------------------------- Get image body backround
			switch(GooglePlusSubTask)
			{
			case 1 :GooglePlayDownloader.startGetImageData();GooglePlusSubTask++;break;
			case 2:
					int status=GooglePlayDownloader.getImageState();
					if(status==1){
					}else{
						if(status==2){
							
							byte[] image=GooglePlayDownloader.getImageData();// get data
							int index=0;
							Color32[] pixel=new Color32[512*512];
							
							// The buffer is read as 512x512 pixels of 4 bytes each: the first byte
							// of each group is skipped and the next three become R, G and B, with
							// full alpha. It must hold at least 512*512*4 = 1,048,576 bytes.
							for (int i=0;i<512*512;i++){
							pixel[i]=new Color32(image[index+1],image[index+2],image[index+3],255);
							index+=4;
							}

							Texture2D t=new Texture2D(512,512,TextureFormat.RGB24,false,true);
							t.SetPixels32(pixel);
							t.Apply();
							
							StmScript.SaveCustomTexture(t);
						}
						GooglePlusTask=0; // END 
					}
					break;

				}
		}


	}

} // END TASK Google PLUS


/// <summary>
/// Starts the coroutine for a newly queued task; setting the sub-step to 1 first keeps it from
/// being started twice.
/// </summary>
void LateUpdate (){

	if(GooglePlusTask>0){
		if(GooglePlusSubTask==0){GooglePlusSubTask++;StartCoroutine("GooglePlusManager");}
	}

// Incremented after Update, so Update sees 0 on the first frame after a reset. The prewarm, the
// averaging and MusicManager's every-16-frames cleanup all read this counter.
VblCounter_Display++;
}

// LOAD SCRIPT
//-------------------------------------------------------------------------- Boot
void init_boot(){

InitPhaseGameDone=true;
VblCounter_Display=0;
WantExit=false;
}

/// <summary>
/// Boot has no content of its own: on the first run frame it asks to exit and starts a fade to
/// black at 1 per second, which ends the phase after about a second.
/// </summary>
void Update_boot(){
if(WantExit==false){
WantExit=true;
SpeedFade=1f;
}

}


/// <summary>
/// Starts an async unload of unused assets; Update holds back the next phase's init until it
/// finishes.
/// </summary>
void free_boot(){
// recup resource
FreeAsync=Resources.UnloadUnusedAssets ();

}



 // Analog input variable bank reactif working environement
public static uint runjoy(){
Joy=TheJoyScript.JoyButton;
uint mask;
mask=Joy;
// Edge filter: bits set in JoyRebond are masked out of Joy until that button is released, and then
// the bit clears. Example: JoyRebond 0100 with buttons 0110 gives Joy 0010; once the button is
// released, JoyRebond becomes 0.
Joy&=(0xffffffff^JoyRebond);
JoyRebond&=mask;
return Joy ;
}


//-----------------> PAUSE GAME TRICK
void OnApplicationQuit(){}
/// <summary>
/// Called with false when the app resumes. Pause is requested two run frames later through
/// AutomaticPause, and only if pausing is allowed at that moment.
/// </summary>
void OnApplicationPause(bool mode){
if(mode==false){
	if((PauseScript.CanPause==true)&&(PauseScript.PauseStatus==0)&&(WantExit==false)){
		AutomaticPause=2;
	}
	CollectFreeScript.ShouldShowCollect=true;

}
}




//-------------------------------------------------------- COMPONENT
public static GameObject GetChild(GameObject go, string name) 
{
  // Searches inactive children too, and the root itself, returning the first object whose name
  // matches exactly, or null.
  Component[] allChildren = go.GetComponentsInChildren(typeof(Transform), true);
  foreach (Component c in allChildren) {
    Transform t = (Transform)c;
    if (t.gameObject.name == name) {
      return t.gameObject;
    }
  }
  return null;
}


//------------------------------------------------------- GENERAL GOOGLE PLUS 


public static void UploadScore(){
	// Submits only when signed in (state 2) and the score is positive and higher than the last one
	// sent this session. LastScoreUploaded starts at 0 on every launch.
	if((GooglePlayDownloader.GetGMSSignedIn()==2)&&(DataOption.Score>0)&&(DataOption.Score>LastScoreUploaded)){
		GooglePlayDownloader.DoGMSSubmitScore(DataOption.Score,null);
		LastScoreUploaded=DataOption.Score;
	}
}	



//------------------------------------------------------- MUSIC

public static void SetHalfMusicVolume(){
	// Does nothing if no music is playing or a lowering ramp is already running.
	if(AudioSourceMusic.audio.isPlaying==false)return;
	if(MusicHalfVolume==true)return;

	MusicIsHalvedVolumeCounter++;
	// Nested callers only raise the count; the first call alone sets up the ramp.
	if(MusicIsHalvedVolumeCounter>1)return;

	// If a raise was under way its target was the options volume, so that becomes the level to
	// return to; otherwise the current volume is kept. MusicManager then ramps down to 25% of it.
	if(MusicNormalVolume==true){
		CopyMusicVolume=DataOption.MusicVolume;
		MusicNormalVolume=false;
	}else{
		CopyMusicVolume=AudioSourceMusic.audio.volume;
	}
	MusicHalfVolume=true;
}

/// <summary>
/// Brings the volume back only when the last nested caller releases. It then ramps up to the
/// options volume at 1 per second, e.g. from 0.2 to 0.8 in 0.6 s.
/// </summary>
public static void SetNormalMusicVolume(){
	if(MusicIsHalvedVolumeCounter>0)MusicIsHalvedVolumeCounter--;
	if(MusicIsHalvedVolumeCounter>0)return;
	//--------------------------------------------
	if(AudioSourceMusic.audio.isPlaying==false)return;
	
	if(MusicNormalVolume==true)return;
	
	MusicNormalVolume=true;
	if(MusicHalfVolume==true){
		MusicHalfVolume=false;
		CopyMusicVolume=DataOption.MusicVolume;
	}
}


//-------------------------------------------------------------- PUBLIC DYNAMIC OBJECT
public static GameObject[] DynamicObject=new GameObject[1000];
/// <summary>
/// Next free slot in DynamicObject. Slots are never reused until DeleteAllDynamic, and the array
/// holds 1000.
/// </summary>
public static int NbDynamicObject=0;

public static int CurrentAudioSource=0;


 /// <summary>
 /// Fills the caller's array with samples from channel 0 of the music output; the array length sets
 /// how many.
 /// </summary>
 public static  void GetAudioData(ref float[] array){
 AudioSourceMusic.GetOutputData(array, 0);
 }
 
// --------------------------------- Music Manager 
static void MusicManager(){
 
// Every 16 frames, any channel that is not playing is stopped and unlocked, including locked ones.
// A locked channel is therefore reclaimed once its clip ends.
if((GameController.VblCounter_Display&15)==0)
	for(int n=0;n<17;n++){
		if(PoolAudioSource[n].audio.isPlaying==false){
		PoolAudioSource[n].audio.Stop();PoolAudioSourceLocked[n]=false;
		}
	}

// Raises the volume by 1 per second of real time up to CopyMusicVolume, then clears the flag.
if(MusicNormalVolume){
	float vol=AudioSourceMusic.volume;
	vol+=(1f*GameController.DeltaTimeFloatReal);
	if(vol>=CopyMusicVolume){vol=CopyMusicVolume;MusicNormalVolume=false;}
	AudioSourceMusic.volume=vol;
}

// Lowers the volume by 1 per second down to 25% of CopyMusicVolume. Example: 0.8 falls to 0.2 in
// 0.6 s.
if(MusicHalfVolume){
	float vol=AudioSourceMusic.volume;
	vol-=(1f*GameController.DeltaTimeFloatReal);
	if(vol<=(CopyMusicVolume*0.25f)){vol=(CopyMusicVolume*0.25f);MusicHalfVolume=false;}
	AudioSourceMusic.volume=vol;
}

// Fades the old track at 1 per second. When silent or stopped it loads the clip chosen in
// CurrentMusic, at its saved time or from 0.
if(MusicFadeOut){
	float vol=AudioSourceMusic.volume;
	vol-=(1f*GameController.DeltaTimeFloatReal);
	if((vol<=0f)||(AudioSourceMusic.isPlaying==false)){
		MusicFadeOut=false;
		AudioSourceMusic.Stop();
			int n=(int)CurrentMusic;
			// MusicTime is indexed by the new track, so a resume continues where that track was
			// last left.
			if(MusicShouldContinue==true){
				AudioSourceMusic.time=MusicTime[n];
			}else{
				AudioSourceMusic.time=0;
			}
			
		//--------------
		switch(CurrentMusic){
				case MUSIC.MUSIC_level:
					AudioSourceMusic.clip=GameController.GCO.MusicLevel;
					AudioSourceMusic.loop=true;
					AudioSourceMusic.volume=DataOption.MusicVolume;
					OriginalVolume=1.0f;
					break;

				case MUSIC.MUSIC_phase1:
					AudioSourceMusic.clip=GameController.GCO.MusicPhase1;
					AudioSourceMusic.loop=true;
					AudioSourceMusic.volume=DataOption.MusicVolume;
					OriginalVolume=1.0f;
					break;
				case MUSIC.MUSIC_jingleP:
					AudioSourceMusic.clip=GameController.GCO.MusicJingleP;
					AudioSourceMusic.loop=false;
					AudioSourceMusic.volume=DataOption.MusicVolume;
					OriginalVolume=1.0f;
					break;
				case MUSIC.MUSIC_jingleN:
					AudioSourceMusic.clip=GameController.GCO.MusicJungleN;
					AudioSourceMusic.loop=false;
					AudioSourceMusic.volume=DataOption.MusicVolume;
					OriginalVolume=1.0f;
					break;
				case MUSIC.MUSIC_none:
					AudioSourceMusic.Stop();
					OriginalVolume=0.0f;
					break;
				case MUSIC.MUSIC_title:
						AudioSourceMusic.clip=GameController.GCO.MusicTitle;
						AudioSourceMusic.loop=true;
						AudioSourceMusic.volume=DataOption.MusicVolume;
						OriginalVolume=1.0f;
					break;
				case MUSIC.MUSIC_title_low_volume:
						AudioSourceMusic.clip=GameController.GCO.MusicTitle;
						AudioSourceMusic.loop=true;
						AudioSourceMusic.volume=0.5f*DataOption.MusicVolume;
						OriginalVolume=0.5f;
					break;
				case MUSIC.MUSIC_fan:
						AudioSourceMusic.clip=GameController.GCO.MusicFan;
						AudioSourceMusic.loop=true;
						AudioSourceMusic.volume=DataOption.MusicVolume;
						OriginalVolume=1.0f;
					break;
				case MUSIC.MUSIC_challenge:
						AudioSourceMusic.clip=GameController.GCO.MusicChallenge;
						AudioSourceMusic.loop=true;
						AudioSourceMusic.volume=DataOption.MusicVolume;
						OriginalVolume=1f;
					break;
				case MUSIC.MUSIC_dare_me:
						AudioSourceMusic.clip=GameController.GCO.MusicDareMe;
						AudioSourceMusic.loop=true;
						AudioSourceMusic.volume=DataOption.MusicVolume;
						OriginalVolume=1f;
					break;
				case MUSIC.MUSIC_golden_chest:
						AudioSourceMusic.clip=GameController.GCO.MusicGoldenChest;
						AudioSourceMusic.loop=false;
						AudioSourceMusic.volume=DataOption.MusicVolume;
						OriginalVolume=1f;
					break;
				
			}
			// On a resume the track starts silent and MusicNormalVolume ramps it up to the volume
			// just set; otherwise it starts at full volume.
			if(CurrentMusic!=MUSIC.MUSIC_none){
				
				if(MusicShouldContinue==true){
					CopyMusicVolume=AudioSourceMusic.volume;
					AudioSourceMusic.volume=0;
					MusicNormalVolume=true;
				}
				AudioSourceMusic.Play();
			}		
	
	}else{
	AudioSourceMusic.volume=vol;
	}
}

}


/// <summary>
/// Ignored if the track is already current. Otherwise it saves the playing track's position, clears
/// any lowering or raising, and lets MusicManager fade out and switch. cont picks resume or
/// restart.
/// </summary>
public static void PlayMusic(MUSIC n,bool cont){
if(n!=CurrentMusic){
	if(AudioSourceMusic.isPlaying){
	int index=(int)CurrentMusic;
	MusicTime[index]=AudioSourceMusic.time;
	}
CurrentMusic=n;
MusicFadeOut=true;
MusicHalfVolume=false;
MusicNormalVolume=false;
MusicIsHalvedVolumeCounter=0;
MusicShouldContinue=cont;
	}
}


/// <summary>
/// Stops at once without a fade and leaves the current track as none.
/// </summary>
public static void StopMusicNow(){
	CurrentMusic=MUSIC.MUSIC_none;
	AudioSourceMusic.volume=0;
	MusicFadeOut=false;
	MusicHalfVolume=false;
	MusicNormalVolume=false;
	AudioSourceMusic.Stop();
}

/// <summary>
/// Counts a pending fade-out as playing, so callers do not treat the switch gap as silence.
/// </summary>
public static bool IsMusicPlaying(){
if(MusicFadeOut==true)return true;
return AudioSourceMusic.isPlaying;
}	

/// <summary>
/// Rebuilds the volume from the options and the per-track factor, for use after the music volume
/// setting changes.
/// </summary>
public static void UpdateMusicVolume(){
AudioSourceMusic.volume=OriginalVolume*DataOption.MusicVolume;
}



// PLAY SOUND 
public static void StopAllSFX(){
// Covers channels 0 to 15 only, so a sound on channel 16 is left playing.
for	(int n=0;n<16;n++){
PoolAudioSource[n].audio.Stop();
PoolAudioSource[n].audio.loop=false;
PoolAudioSource[n].audio.volume=0;
PoolAudioSource[n].audio.loop=false;
PoolAudioSourceLocked[n]=false;
}

}

/// <summary>
/// With v true, every playing channel is paused and marked. With v false, only the marked channels
/// are handled: they resume, or with quittotitle are stopped with looping turned off.
/// </summary>
public static void PauseUnpauseSFX(bool v,bool quittotitle){
	if(v==true){
		for(int n=0;n<16;n++){
			if(PoolAudioSource[n].audio.isPlaying==true){
				PoolAudioSource[n].audio.Pause();
				PoolAudioSourcePaused[n]=true;
			}else{
				PoolAudioSourcePaused[n]=false;
			}
		}
	}else{
		for(int n=0;n<16;n++){
			if(PoolAudioSourcePaused[n]==true){
				if(quittotitle==false){
					PoolAudioSource[n].audio.Play();
				}else{
					PoolAudioSource[n].audio.Play();
					PoolAudioSource[n].audio.Stop();
					PoolAudioSource[n].audio.loop=false;
				}
				// Caps the volume at the current SFX setting in case it was lowered while paused.
				if(PoolAudioSource[n].audio.volume>DataOption.SfxVolume)PoolAudioSource[n].audio.volume=DataOption.SfxVolume;
			
			}
		}
	}
}



/// <summary>
/// The paused flag records whether music was actually playing, so resuming does not start a track
/// that was silent.
/// </summary>
public static void PauseUnpauseMUSIC(bool v,bool quitotitle){
	if(v==true){
	if(AudioSourceMusic.audio.isPlaying==true){
		AudioSourceMusicPaused=true;
		AudioSourceMusic.audio.Pause();
	}else{AudioSourceMusicPaused=false;}
	}else{
	if(AudioSourceMusicPaused==true){
			if(quitotitle==true){StopMusicNow();}else{
				AudioSourceMusic.audio.Play();
				// Restores the volume directly, at 25% if a lowering is still counted, since the
				// ramp state was not kept across the pause.
				if(MusicIsHalvedVolumeCounter>0){ AudioSourceMusic.volume=OriginalVolume*DataOption.MusicVolume*0.25f;
				}else{ AudioSourceMusic.volume=OriginalVolume*DataOption.MusicVolume;
				
				}
			}
		}
		
	}
}

/// <summary>
/// Picks the first channel among 0 to 15 that is idle and unlocked. Otherwise it steps
/// CurrentAudioSource round-robin (15 wraps to 0 with &amp;15) to the next unlocked channel, which
/// the caller then cuts off.
/// </summary>
static bool GetAudioChannel(){

    for (int n=0;n<16;n++){
		if((PoolAudioSource[n].audio.isPlaying==false)&&(PoolAudioSourceLocked[n]==false)){CurrentAudioSource=n;return true;}
    	}
    
    // Returns false only when all 16 channels are locked.
    int reste=16;
    do{
    CurrentAudioSource++;		
    CurrentAudioSource&=15;
    reste--;
   	}while( (PoolAudioSourceLocked[CurrentAudioSource]==true)&&(reste>0));
    
    if(PoolAudioSourceLocked[CurrentAudioSource]==true)return false;
    return true;


}



/// <summary>
/// Claims and locks an idle channel. With forceit false it returns -1 when none is idle. With
/// forceit true it falls back to the round-robin, and that channel is not marked locked on this
/// path.
/// </summary>
public static int GetAudioChannelLocked(bool forceit){

    for (int n=0;n<16;n++){
		if((PoolAudioSource[n].audio.isPlaying==false)&&(PoolAudioSourceLocked[n]==false)){
			PoolAudioSourceLocked[n]=true;
			return n;
		}
    	}
    
    if(forceit==false)return -1;
    
    
    // If every channel is locked, the loop ends after 16 steps and returns a channel still held by
    // another owner.
    int reste=16;// must not happend most of the time
    do{
    CurrentAudioSource++;		
    CurrentAudioSource&=15;
    reste--;
   	}while( (PoolAudioSourceLocked[CurrentAudioSource]==true)&&(reste>0));
    // must happend only ONE case return it and hope most of the them would be fine
    return CurrentAudioSource;
}

/// <summary>
/// Leaves sounds playing and clears only the locks, so round-robin can take those channels again.
/// </summary>
public static void UnlockAllChannel(){
for (int n=0;n<16;n++){
	PoolAudioSourceLocked[n]=false;
}
}

// Extra 
public static void PlayExtra2D(AudioClip n,float volume,float pitch){
	// Nothing plays when GetAudioChannel fails. The source is moved to the camera, so 3D
	// attenuation plays it at full level, and the volume is scaled by the SFX setting.
	if(GetAudioChannel()){
		PoolAudioSource[CurrentAudioSource].audio.Stop();
		PoolAudioSource[CurrentAudioSource].audio.clip=n;
		PoolAudioSource[CurrentAudioSource].audio.volume=volume*DataOption.SfxVolume;
		PoolAudioSource[CurrentAudioSource].audio.pitch=pitch;
		PoolAudioSource[CurrentAudioSource].audio.pan=0;
		PoolAudioSource[CurrentAudioSource].transform.position=TheCamera.transform.position;
		PoolAudioSource[CurrentAudioSource].audio.Play();
	}
}

public static void PlayExtra2D(AudioClip n,float volume,float pitch,float pan){
	if(GetAudioChannel()){
		PoolAudioSource[CurrentAudioSource].audio.Stop();
		PoolAudioSource[CurrentAudioSource].audio.clip=n;
		PoolAudioSource[CurrentAudioSource].audio.volume=volume*DataOption.SfxVolume;
		PoolAudioSource[CurrentAudioSource].audio.pitch=pitch;
		PoolAudioSource[CurrentAudioSource].audio.pan=pan;
		PoolAudioSource[CurrentAudioSource].transform.position=TheCamera.transform.position;
		PoolAudioSource[CurrentAudioSource].audio.Play();
	}
}

// BREAK THE GENERAL 2D SOUND BUS
public static void PlayExtra2D(int voice,AudioClip n,float volume,float pitch){
	// The caller picks the channel directly, with no lock check and no bounds check.
	PoolAudioSource[voice].audio.Stop();
	PoolAudioSource[voice].audio.clip=n;
	PoolAudioSource[voice].audio.volume=volume*DataOption.SfxVolume;
	PoolAudioSource[voice].audio.pitch=pitch;
	PoolAudioSource[voice].audio.pan=0.0f;
	PoolAudioSource[voice].transform.position=TheCamera.transform.position;
	PoolAudioSource[voice].audio.Play();
}

/// <summary>
/// Always forces a channel, so the result is 0 to 15. The caller keeps it for Stop3DLocked or
/// Unlock3DLocked.
/// </summary>
public static int PlayExtra2DLocked(AudioClip n,float volume,float pitch,bool loop){
	int c=GetAudioChannelLocked(true);
	if(c>=0){
		PoolAudioSource[c].audio.Stop();
		PoolAudioSource[c].audio.clip=n;
		PoolAudioSource[c].audio.volume=volume*DataOption.SfxVolume;
		PoolAudioSource[c].audio.pitch=pitch;
		PoolAudioSource[c].audio.pan=0.0f;
		PoolAudioSource[c].audio.loop=loop;
		PoolAudioSource[c].audio.Play();
	}
	return c;
}


// 3D
public static void PlayExtra3D(Vector3 pos,AudioClip n,float volume,float pitch){
	if(GetAudioChannel()){
		PoolAudioSource[CurrentAudioSource].audio.Stop();
		PoolAudioSource[CurrentAudioSource].audio.clip=n;
		PoolAudioSource[CurrentAudioSource].audio.volume=volume*DataOption.SfxVolume;
		PoolAudioSource[CurrentAudioSource].audio.pitch=pitch;
		PoolAudioSource[CurrentAudioSource].transform.position=pos;
		PoolAudioSource[CurrentAudioSource].audio.Play();
	}
}	


/// <summary>
/// Channel 16 is outside the shared 16, so this sound is never stolen by other effects or stopped
/// by StopAllSFX or PauseUnpauseSFX.
/// </summary>
public static void PlayPauseChannel(Vector3 pos,AudioClip n,float volume,float pitch){
		PoolAudioSource[16].audio.Stop();
		PoolAudioSource[16].audio.clip=n;
		PoolAudioSource[16].audio.volume=volume*DataOption.SfxVolume;
		PoolAudioSource[16].audio.pitch=pitch;
		PoolAudioSource[16].transform.position=pos;
		PoolAudioSource[16].audio.Play();
}


/// <summary>
/// A negative channel gets a new forced channel. A non-negative one is reused as given, so a caller
/// keeps passing back the returned value to restart the same sound.
/// </summary>
public static int Play3DLocked(int channel,Vector3 pos,AudioClip n,float volume,float pitch,bool isloop){

		if(channel<0)	channel=GetAudioChannelLocked(true);
		
		PoolAudioSource[channel].audio.Stop();
		PoolAudioSource[channel].audio.clip=n;
		PoolAudioSource[channel].audio.volume=volume*DataOption.SfxVolume;
		PoolAudioSource[channel].audio.pitch=pitch;
		PoolAudioSource[channel].audio.loop=isloop;
		PoolAudioSource[channel].transform.position=pos;
		PoolAudioSource[channel].audio.Play();
		return channel;
}

/// <summary>
/// Negative values are ignored, so an unallocated handle of -1 can be passed safely.
/// </summary>
public static void Stop3DLocked(int channel){
	if(channel>=0){
		PoolAudioSource[channel].audio.Stop();
		PoolAudioSource[channel].audio.loop=false;
		PoolAudioSourceLocked[channel]=false;
	}
}

/// <summary>
/// Frees the channel for reuse but lets its sound keep playing.
/// </summary>
public static void Unlock3DLocked(int channel){
	if(channel>=0)PoolAudioSourceLocked[channel]=false;
}


public static void Update3DLockedPos(int channel,Vector3 pos){
		PoolAudioSource[channel].transform.position=pos;
}

public static void Update3DLockedPitch(int channel,float pitch,float volume){
		PoolAudioSource[channel].audio.pitch=pitch;
		PoolAudioSource[channel].audio.volume=volume*DataOption.SfxVolume;
}



// VIEL PUBLIC STUFF

public static void ActiveDynamic(int n ,bool active){
	DynamicObject[n].SetActive(active);
}


/// <summary>
/// Adds a spawned instance to the registry and returns its index, which callers keep to reach it
/// later through ActiveDynamic or FromDynamic.
/// </summary>
public static int InsertDynamic(GameObject prefab, Vector3 pos, Quaternion q,bool active){
int s;
s=NbDynamicObject++;
DynamicObject[s]=(GameObject)Object.Instantiate(prefab,pos,q);
if(active==false)DynamicObject[s].SetActive(false);
return s;
}

public static GameObject GetInsertDynamic(GameObject prefab, Vector3 pos, Quaternion q,bool active){
int s;
s=NbDynamicObject++;
DynamicObject[s]=(GameObject)Object.Instantiate(prefab,pos,q);
if(active==false)DynamicObject[s].SetActive(false);
return DynamicObject[s];
}


public static GameObject EmptyFromDynamic(string name,bool active){
int s=NbDynamicObject++;
DynamicObject[s]=new GameObject(name);
if(active==false)DynamicObject[s].SetActive(false);
return DynamicObject[s];
}

/// <summary>
/// Scans nb slots from start and returns the first inactive object, or null if all are active.
/// Contiguous inserts used this way act as a pool.
/// </summary>
public static GameObject FromDynamic(int start,int nb){
for(;nb>0;nb--){
	if(DynamicObject[start].active==false){
	return DynamicObject[start];
	}
	start++;
}
return null;
}

public static GameObject FromDynamic(int index){
	if(DynamicObject[index].active==false){
		return DynamicObject[index];
	}
	return null;
}

/// <summary>
/// DestroyImmediate removes the objects at once and the count resets, so indices saved earlier
/// become invalid.
/// </summary>
public static void DeleteAllDynamic(){
for(int n=0;n<NbDynamicObject;n++){
	Object.DestroyImmediate(DynamicObject[n]);
	DynamicObject[n]=null;
}
NbDynamicObject=0;
}

//----------------------------------------- ////////////// LIGHT
public static GameObject GetLightFromPool(){
// Lights form a pool of 8 consecutive slots starting at IndexLight; null means all 8 are in use.
return GameController.FromDynamic(IndexLight,8);
}

}
