/*
 * Runs a note-matching game from one MonoBehaviour. Awake wires the UI and starts Google Play
 * Games, then Update steps a four-state game mode (notice, login, lobby, play) and, inside play, a
 * four-state play phase (appear, ready, play, result). Each stage draws a pattern from the score
 * and pattern tables, plays its notes as an example, lets the player drop chosen notes into slots,
 * then replays and grades the answer. Most transitions happen in coroutines that call SetMode or
 * SetPlayMode when they finish, so the per-frame methods mainly watch the Escape key. Notes are
 * coded as instrument times 1000 plus a note number from 1 to 8, with zero meaning an empty slot,
 * and progress is kept in CGameManager's kDef as a best score and a checkpoint score.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class _SceneTitle : MonoBehaviour
{
    static GoogleMobileAds.Api.BannerView _BannerView;
    /// <summary>
    /// Static, so the field belongs to the class and not to one instance of this component.
    /// </summary>
    static GoogleMobileAds.Api.InterstitialAd ADView;
    string interstitial_id = "YOUR_AD_UNIT_ID";
    /// <summary>
    /// Game mode values stored in iGameMode. SetMode runs the entry code for each and UpdateMode
    /// the per-frame code: notice leads to login on the next frame, login to lobby once sign-in
    /// answers, lobby to play from the title button, and play back to notice on quit or when a run
    /// is lost.
    /// </summary>
    private const int iGameMode_notice = 1;
    private const int iGameMode_login = 2;
    private const int iGameMode_lobby = 3;
    private const int iGameMode_play = 4;

    /// <summary>
    /// Play phase values stored in iPlayMode while iGameMode is play. A stage goes appear, ready
    /// (example playback), play (player input), result (grading), then appear again on a clear; a
    /// gate press during play replays the example without leaving the play phase.
    /// </summary>
    private const int iPlayMode_appear = 1;
    private const int iPlayMode_ready = 2;
    private const int iPlayMode_play = 3;
    private const int iPlayMode_result = 4;

    /// <summary>
    /// Public; in this class written only by SetMode and SetPlayMode.
    /// </summary>
    public int iGameMode;
    public int iPlayMode;

    private Transform UI_Root;
    private Transform UI_Stage;
    /// <summary>
    /// Eight note buttons; Select_Btn_Sound maps each one to note number 1 to 8 by object identity.
    /// </summary>
    private GameObject btn_sound_01;
    private GameObject btn_sound_02;
    private GameObject btn_sound_03;
    private GameObject btn_sound_04;
    private GameObject btn_sound_05;
    private GameObject btn_sound_06;
    private GameObject btn_sound_07;
    private GameObject btn_sound_08;

    /// <summary>
    /// Three repeat icons; DisPlayRepeat hides one per repeat used, 01 first, and turns on the
    /// matching fx_light_repeat object in its place.
    /// </summary>
    private GameObject img_repeat_01;
    private GameObject img_repeat_02;
    private GameObject img_repeat_03;

    private GameObject fx_light_repeat_01;
    private GameObject fx_light_repeat_02;
    private GameObject fx_light_repeat_03;

    private GameObject btn_gate;

    /// <summary>
    /// Two door images; DisPlayInstrument shows one of them, chosen by the parity of the stage's
    /// instrument.
    /// </summary>
    private GameObject img_door_01;
    private GameObject img_door_02;

    /// <summary>
    /// Answer panels for one to four notes; DisplaySound activates the one that matches the stage's
    /// note count and rebinds the SoundObj, Sound_sprite and XObj fields to its children.
    /// </summary>
    private GameObject set_sound_01;
    private GameObject set_sound_02;
    private GameObject set_sound_03;
    private GameObject set_sound_04;
    private UISprite img_face;
    private UILabel text_stage;

    private Transform UI_Title;
    private GameObject btn_google;
    private UILabel text_record_stage;
    private UITexture img_title;
    private GameObject btn_google_rank;
    private GameObject btn_title;
    private GameObject btn_Reset;

    private Transform panel_01;
    private GameObject start_obj;
    private GameObject scene_Change;

    private GameObject pop_up_continue;
    private GameObject bg_popup_reset;
    private GameObject reset_btn_yes;
    private GameObject reset_btn_no;
    private GameObject btn_Ads;
    private UILabel text_continue;
    private UILabel pop_up_text;

    private GameObject pop_up_repeat;
    private GameObject pop_up_btn_yes;
    private GameObject pop_up_btn_no;

    private GameObject guide_popup;

    private GameObject bg_popup_quit;
    private GameObject pop_up_quit_yes;
    private GameObject pop_up_quit_no;

    private GameObject btn_char;

    /// <summary>
    /// Row index into the score table. Invoke_btn_title resets it to 1 and ReadyGame only raises
    /// it, so within a run it never goes back down.
    /// </summary>
    private int iGrade;
    /// <summary>
    /// Stages cleared in this run; the stage label shows it plus one. It starts at the saved
    /// checkpoint when one exists.
    /// </summary>
    public int iScore;
    private int iRepeat_Max = 3;

    /// <summary>
    /// Correct note codes per slot, instrument times 1000 plus a note from 1 to 8; zero marks a
    /// slot beyond the stage's note count. SetSound fills them from slot 1 upward.
    /// </summary>
    private int iSound_01;
    private int iSound_02;
    private int iSound_03;
    private int iSound_04;

    /// <summary>
    /// The player's answer per slot in the same encoding, zero until a note is dropped there.
    /// </summary>
    private int MySound_01;
    private int MySound_02;
    private int MySound_03;
    private int MySound_04;

    /// <summary>
    /// Set for slots whose correct note is shown instead of asked; such slots take no answer and
    /// count as filled and correct.
    /// </summary>
    private bool bHint_01;
    private bool bHint_02;
    private bool bHint_03;
    private bool bHint_04;

    /// <summary>
    /// Grading result per slot, written by Coroutine_Mode_Result; the stage is cleared only when
    /// all four are true.
    /// </summary>
    private bool bGood_01;
    private bool bGood_02;
    private bool bGood_03;
    private bool bGood_04;

    /// <summary>
    /// Slot transforms inside the active answer panel; a panel with fewer slots leaves the higher
    /// fields null, which DisplaySound and SetMySound check before use.
    /// </summary>
    private Transform SoundObj_01;
    private Transform SoundObj_02;
    private Transform SoundObj_03;
    private Transform SoundObj_04;
    private UISprite Sound_sprite_01;
    private UISprite Sound_sprite_02;
    private UISprite Sound_sprite_03;
    private UISprite Sound_sprite_04;

    /// <summary>
    /// Cross markers under each slot, shown for wrong answers. They point at the last panel's
    /// children until DisplaySound rebinds them, and are null before the first stage binds them,
    /// which is why InitGameFacter checks and hides them first.
    /// </summary>
    private GameObject XObj_01;
    private GameObject XObj_02;
    private GameObject XObj_03;
    private GameObject XObj_04;

    /// <summary>
    /// Note number 1 to 8 last picked from the buttons, 0 after InitGameFacter; SetMySound combines
    /// it with iPlayInstrument.
    /// </summary>
    public int iSelect_Sound;

    private TouchManager kTouchManager;
    /// <summary>
    /// Set in the scene; Awake reads its UISprite, so it must be assigned before Awake runs, as
    /// must kFx_Select_Sound for its ParticleSystem.
    /// </summary>
    public GameObject kDrag_Sound;
    private UISprite kDrag_Sound_Sprite;
    public GameObject kFx_Select_Sound;
    private ParticleSystem kFx_System;
    public GameObject kFx_Play;
    public GameObject kFx_Good;
    public GameObject kFx_Bad;

    /// <summary>
    /// True while a note is picked and not yet dropped; SetFxColor sets it and SetMySound clears
    /// it.
    /// </summary>
    public bool bSelect;

    /// <summary>
    /// Busy flags for the example playback and the answer playback; Invoke_btn_gate ignores presses
    /// while either is set, so a replay never overlaps a running playback.
    /// </summary>
    private bool bPlayExaple;
    private bool bPlayAnswer;

    /// <summary>
    /// True only for the first playback of a stage, which adds a 2 second lead-in; a gate press
    /// clears it before replaying.
    /// </summary>
    private bool bFirst;
    /// <summary>
    /// Set when the repeat ad is requested and cleared again by RefreshReapeat.
    /// </summary>
    public bool bRepeat;

    /// <summary>
    /// Marks that the one continue of this run has been taken; Invoke_btn_title resets it. With it
    /// set, a failed stage ends the run at once and a running continue countdown stops without
    /// leaving play.
    /// </summary>
    private bool bContinue;
    private int iContinue_Time;

    /// <summary>
    /// Instrument of the current pattern; it forms the thousands part of every note code and picks
    /// the door image.
    /// </summary>
    private int iPlayInstrument;
    /// <summary>
    /// Number of notes in the current pattern, hint slots included; SetMySound starts grading once
    /// that many slots are filled.
    /// </summary>
    private int Node_Count;
    /// <summary>
    /// Repeats left this stage, from iRepeat_Max (3) down to 0; InitGameFacter refills it for every
    /// stage.
    /// </summary>
    private int iRepeat;

    public GameObject kBgm;

    /// <summary>
    /// Subtracted from Vector3.zero to place effects at local position (0, 0, -1) under a slot.
    /// </summary>
    private Vector3 minus_v3 = new Vector3(0.0f, 0.0f, 1);

    /// <summary>
    /// Google Play Games is activated first so the Social calls made in login and leaderboard code
    /// go through it. The lookups below go by name down from the UI Root object, so renaming or
    /// moving a child in the scene makes Awake fail on a null reference. Listeners are registered
    /// only after all fields are found, and the notice mode is entered last.
    /// </summary>
    void Awake()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                    .EnableSavedGames().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();

        UI_Root = GameObject.Find("UI Root").transform;
        UI_Stage = UI_Root.FindChild( "UI_stage" );
        // Touch Monoscript
        kTouchManager = transform.GetComponent<TouchManager>();
        // Hands this instance to the TouchManager on the same object; that component must be
        // present or this line throws.
        kTouchManager.SetTitle(this);
        // Stage
        btn_sound_01 = UI_Stage.FindChild( "btn_sound" ).FindChild( "btn_sound_01" ).gameObject;
        btn_sound_02 = UI_Stage.FindChild( "btn_sound" ).FindChild( "btn_sound_02" ).gameObject;
        btn_sound_03 = UI_Stage.FindChild( "btn_sound" ).FindChild( "btn_sound_03" ).gameObject;
        btn_sound_04 = UI_Stage.FindChild( "btn_sound" ).FindChild( "btn_sound_04" ).gameObject;
        btn_sound_05 = UI_Stage.FindChild( "btn_sound" ).FindChild( "btn_sound_05" ).gameObject;
        btn_sound_06 = UI_Stage.FindChild( "btn_sound" ).FindChild( "btn_sound_06" ).gameObject;
        btn_sound_07 = UI_Stage.FindChild( "btn_sound" ).FindChild( "btn_sound_07" ).gameObject;
        btn_sound_08 = UI_Stage.FindChild( "btn_sound" ).FindChild( "btn_sound_08" ).gameObject;

        img_repeat_01 = UI_Stage.FindChild( "repeat" ).FindChild( "img_repeat_01" ).gameObject;
        img_repeat_02 = UI_Stage.FindChild( "repeat" ).FindChild( "img_repeat_02" ).gameObject;
        img_repeat_03 = UI_Stage.FindChild( "repeat" ).FindChild( "img_repeat_03" ).gameObject;

        fx_light_repeat_01 = UI_Stage.FindChild( "repeat" ).FindChild( "fx_light_repeat_01" ).gameObject;
        fx_light_repeat_02 = UI_Stage.FindChild( "repeat" ).FindChild( "fx_light_repeat_02" ).gameObject;
        fx_light_repeat_03 = UI_Stage.FindChild( "repeat" ).FindChild( "fx_light_repeat_03" ).gameObject;

        btn_gate = UI_Stage.FindChild( "btn_gate" ).gameObject;

        img_door_01 = btn_gate.transform.FindChild( "gate_01" ).gameObject;
        img_door_02 = btn_gate.transform.FindChild( "gate_02" ).gameObject;

        set_sound_01 = UI_Stage.FindChild( "sound_01" ).gameObject;
        set_sound_02 = UI_Stage.FindChild( "sound_02" ).gameObject;
        set_sound_03 = UI_Stage.FindChild( "sound_03" ).gameObject;
        set_sound_04 = UI_Stage.FindChild( "sound_04" ).gameObject;

        kDrag_Sound_Sprite = kDrag_Sound.GetComponent<UISprite>();
        img_face = UI_Stage.FindChild( "character" ).FindChild( "head" ).FindChild( "img_hair" ).FindChild( "img_face" ).GetComponent<UISprite>();
        text_stage = UI_Stage.FindChild( "img_text_stage" ).FindChild( "text_stage" ).GetComponent<UILabel>();
        // Title
        UI_Title = UI_Root.FindChild( "UI_title" );

        btn_google = UI_Title.FindChild( "btn_google" ).gameObject;
        text_record_stage = UI_Title.FindChild( "img_text_record" ).FindChild( "text_stage" ).GetComponent<UILabel>();
        img_title = UI_Title.FindChild( "img_text_title" ).GetComponent<UITexture>();
        btn_google_rank = UI_Title.FindChild( "btn_google_rank" ).gameObject;
        btn_title = UI_Title.FindChild( "btn_title" ).gameObject;
        btn_Reset = UI_Title.FindChild( "img_text_record" ).FindChild( "btn_reset" ).gameObject;

        panel_01 = UI_Root.FindChild( "01_panel" );
        start_obj = panel_01.FindChild("start").gameObject;
        scene_Change = panel_01.FindChild( "scene_change" ).gameObject;
        pop_up_continue = panel_01.FindChild( "bg_popup_continue" ).gameObject;
        btn_Ads = pop_up_continue.transform.FindChild( "btn_add" ).gameObject;
        text_continue = pop_up_continue.transform.FindChild( "text_count" ).GetComponent<UILabel>();

        pop_up_repeat = panel_01.FindChild( "bg_popup_repeat" ).gameObject;
        pop_up_btn_yes = pop_up_repeat.transform.FindChild( "btn_yes" ).gameObject;
        pop_up_btn_no = pop_up_repeat.transform.FindChild( "btn_no" ).gameObject;

        bg_popup_reset = panel_01.FindChild( "bg_popup_reset" ).gameObject;
        reset_btn_yes = bg_popup_reset.transform.FindChild( "btn_yes" ).gameObject;
        reset_btn_no = bg_popup_reset.transform.FindChild( "btn_no" ).gameObject;

        guide_popup = panel_01.FindChild( "guide" ).gameObject;

        bg_popup_quit = panel_01.FindChild( "bg_popup_quit" ).gameObject;
        pop_up_quit_yes = bg_popup_quit.transform.FindChild( "btn_yes" ).gameObject;
        pop_up_quit_no = bg_popup_quit.transform.FindChild( "btn_no" ).gameObject;

        btn_char = UI_Stage.FindChild( "character" ).gameObject;

        kFx_System = kFx_Select_Sound.GetComponent<ParticleSystem>();

        SetEventListener();

        SetMode( iGameMode_notice );
    }

    /// <summary>
    /// Each handler is removed before it is added, so calling this again leaves one subscription
    /// per button and a click never runs its handler twice.
    /// </summary>
    void SetEventListener()
    {
        // Stage
        UIEventListener.Get( btn_gate ).onClick -= Invoke_btn_gate;
        UIEventListener.Get( btn_gate ).onClick += Invoke_btn_gate;

        // title
        UIEventListener.Get( btn_google ).onClick -= Invoke_btn_google;
        UIEventListener.Get( btn_google ).onClick += Invoke_btn_google;

        UIEventListener.Get( btn_google_rank ).onClick -= Invoke_btn_google_rank;
        UIEventListener.Get( btn_google_rank ).onClick += Invoke_btn_google_rank;

        UIEventListener.Get( btn_title ).onClick -= Invoke_btn_title;
        UIEventListener.Get( btn_title ).onClick += Invoke_btn_title;

        UIEventListener.Get( btn_Ads ).onClick -= Invoke_btn_Ads;
        UIEventListener.Get( btn_Ads ).onClick += Invoke_btn_Ads;

        UIEventListener.Get( pop_up_btn_yes ).onClick -= Invoke_btn_yes;
        UIEventListener.Get( pop_up_btn_yes ).onClick += Invoke_btn_yes;

        UIEventListener.Get( pop_up_btn_no ).onClick -= Invoke_btn_no;
        UIEventListener.Get( pop_up_btn_no ).onClick += Invoke_btn_no;

        UIEventListener.Get( btn_Reset ).onClick -= Invoke_btn_reset;
        UIEventListener.Get( btn_Reset ).onClick += Invoke_btn_reset;

        UIEventListener.Get( reset_btn_yes ).onClick -= Invoke_btn_reset_yes;
        UIEventListener.Get( reset_btn_yes ).onClick += Invoke_btn_reset_yes;

        UIEventListener.Get( reset_btn_no ).onClick -= Invoke_btn_reset_no;
        UIEventListener.Get( reset_btn_no ).onClick += Invoke_btn_reset_no;

        UIEventListener.Get( pop_up_quit_yes ).onClick -= Invoke_btn_quit_yes;
        UIEventListener.Get( pop_up_quit_yes ).onClick += Invoke_btn_quit_yes;

        UIEventListener.Get( pop_up_quit_no ).onClick -= Invoke_btn_quit_no;
        UIEventListener.Get( pop_up_quit_no ).onClick += Invoke_btn_quit_no;

        UIEventListener.Get( btn_char ).onClick -= Invoke_btn_char;
        UIEventListener.Get( btn_char ).onClick += Invoke_btn_char;

        UIEventListener.Get( guide_popup ).onClick -= Invoke_btn_guide;
        UIEventListener.Get( guide_popup ).onClick += Invoke_btn_guide;

        // admob
        CGameManager.Instance.kAdshelper.SetTitleCs( this );
    }
    #region [ Btn_Event Invoke ]
    void Invoke_btn_guide( GameObject kGo )
    {
        guide_popup.SetActive( false );
    }

    /// <summary>
    /// Confirming quit leaves the run: notice mode hides the stage, closes the quit popup and shows
    /// the title, and the following frames move on through login to the lobby.
    /// </summary>
    void Invoke_btn_quit_yes( GameObject kGO )
    {
        SetMode( iGameMode_notice );
    }

    void Invoke_btn_quit_no( GameObject kGo )
    {
        bg_popup_quit.SetActive( false );
    }

    /// <summary>
    /// The character opens the guide overlay, and a click anywhere on the overlay closes it through
    /// Invoke_btn_guide.
    /// </summary>
    void Invoke_btn_char( GameObject kGo )
    {
        guide_popup.SetActive( true );
    }

    /// <summary>
    /// Clears only the checkpoint score, so the next run starts at stage 1; the best score shown on
    /// the title stays as it is.
    /// </summary>
    void Invoke_btn_reset_yes( GameObject kGo )
    {
        CGameManager.Instance.kDef.iSaveScore = 0;
        CGameManager.Instance.kDef.SaveDatabase();
        bg_popup_reset.SetActive( false );
    }

    void Invoke_btn_reset_no( GameObject kGo )
    {
        bg_popup_reset.SetActive( false );
    }

    void Invoke_btn_reset( GameObject kGo )
    {
        bg_popup_reset.SetActive( true );
    }

    void Invoke_btn_test( GameObject kGo )
    {
        
    }

    /// <summary>
    /// Answer to the popup shown when no repeats are left. With no Unity Ads ad ready the click
    /// does nothing and the popup stays open; otherwise bRepeat marks the request and the ad helper
    /// shows the ad. The repeats themselves come back only through RefreshReapeat.
    /// </summary>
    void Invoke_btn_yes( GameObject kGo )
    {
        string zone = null;
        
        if ( !UnityEngine.Advertisements.Advertisement.IsReady( zone ) ) {
            return;
        }
        else
        {
            bRepeat = true;
            CGameManager.Instance.kAdshelper.ShowTestAds();
        }

        return;
    }

    /// <summary>
    /// Restores the full three repeats for the current stage: closes the popup, resets the count,
    /// lets DisPlayRepeat show all three icons again and hides the lights that had replaced them.
    /// </summary>
    public void RefreshReapeat()
    {
        pop_up_repeat.SetActive( false );
        iRepeat = iRepeat_Max;
        DisPlayRepeat();
        fx_light_repeat_01.SetActive( false );
        fx_light_repeat_02.SetActive( false );
        fx_light_repeat_03.SetActive( false );
        bRepeat = false;
    }

    void Invoke_btn_no( GameObject kGo )
    {
        pop_up_repeat.SetActive( false );
    }

    /// <summary>
    /// Taking the continue closes the countdown popup and sets bContinue before the ad is shown, so
    /// Coroutine_Continue, still counting, ends without returning to the title.
    /// </summary>
    void Invoke_btn_Ads( GameObject kGo )
    {
        pop_up_continue.SetActive( false );
        bContinue = true;
        CGameManager.Instance.kAdshelper.ShowTestAds();
    }

    /// <summary>
    /// With repeats left, spends one and replays the example; for example iRepeat 3 becomes 2 and
    /// the replay's DisPlayRepeat call then hides the first icon. At 0 it only opens the popup
    /// offering more repeats. Answers already placed in the slots are kept across a replay.
    /// </summary>
    void Repeat_Sound()
    {
        if ( iRepeat == 0 )
            pop_up_repeat.SetActive( true );
        else if ( iRepeat == 1 )
        {
            iRepeat--;
            StartCoroutine( Coroutine_Mode_Ready() );
        }
        else if ( iRepeat == 2 )
        {
            iRepeat--;
            StartCoroutine( Coroutine_Mode_Ready() );
        }
        else if ( iRepeat == 3 )
        {
            iRepeat--;
            StartCoroutine( Coroutine_Mode_Ready() );
        }
    }

    /// <summary>
    /// Only the value 3 turns all icons back on; lower values only hide one icon each, 01 at 2, 02
    /// at 1, 03 at 0, so the display relies on the count going down one step at a time from a full
    /// reset.
    /// </summary>
    void DisPlayRepeat()
    {
        if ( iRepeat == 0 )
        {
            img_repeat_03.SetActive( false );
            fx_light_repeat_03.SetActive( true );
        }
        else if ( iRepeat == 1 )
        {
            img_repeat_02.SetActive( false );
            fx_light_repeat_02.SetActive( true );
        }
        else if ( iRepeat == 2 )
        {
            img_repeat_01.SetActive( false );
            fx_light_repeat_01.SetActive( true );
        }
        else if ( iRepeat == 3 )
        {
            img_repeat_01.SetActive( true );
            img_repeat_02.SetActive( true );
            img_repeat_03.SetActive( true );
        }
    }
    /// <summary>
    /// Replays the example only in play mode, in the play phase, and while no playback runs.
    /// Clearing bFirst skips the 2 second lead-in on the replay.
    /// </summary>
    void Invoke_btn_gate( GameObject kGo )
    {
        if ( iGameMode == iGameMode_play )
        {
            if ( iPlayMode == iPlayMode_play )
            {
                if ( bPlayExaple || bPlayAnswer )
                    return;

                bFirst = false;
                Repeat_Sound();
            }
        }
    }

    /// <summary>
    /// Reports the best score first and opens the leaderboard in the callback whether or not the
    /// report succeeded.
    /// </summary>
    void Invoke_btn_google_rank( GameObject kGo )
    {
        string KEY = "YOUR_LEADERBOARD_ID";
        Social.ReportScore( CGameManager.Instance.kDef.iBestScore, KEY,
            ( bool success ) => {
                Social.ShowLeaderboardUI();
            } );
    }

    /// <summary>
    /// Starts a run from the lobby only. The continue becomes available again, difficulty returns
    /// to row 1, and a saved checkpoint above zero becomes the starting score; for example a
    /// checkpoint of 20 makes the first stage show 21.
    /// </summary>
    void Invoke_btn_title( GameObject kGo )
    {
        if ( iGameMode == iGameMode_lobby )
        {
            bContinue = false;
            iGrade = 1;
            iScore = 0;
            if ( CGameManager.Instance.kDef.iSaveScore > 0 )
            {
                iScore = CGameManager.Instance.kDef.iSaveScore;
            }
            SetMode( iGameMode_play );
        }
    }

    /// <summary>
    /// Any object other than the eight note buttons is ignored and leaves the selection unchanged.
    /// </summary>
    public void Select_Btn_Sound( GameObject kGo )
    {
        if ( kGo == btn_sound_01 )
            Invoke_btn_sound_01();
        else if ( kGo == btn_sound_02 )
            Invoke_btn_sound_02();
        else if ( kGo == btn_sound_03 )
            Invoke_btn_sound_03();
        else if ( kGo == btn_sound_04 )
            Invoke_btn_sound_04();
        else if ( kGo == btn_sound_05 )
            Invoke_btn_sound_05();
        else if ( kGo == btn_sound_06 )
            Invoke_btn_sound_06();
        else if ( kGo == btn_sound_07 )
            Invoke_btn_sound_07();
        else if ( kGo == btn_sound_08 )
            Invoke_btn_sound_08();
    }

    void Invoke_btn_sound_01()
    {
        SetFxColor( 1 );
        iSelect_Sound = 1;
    }

    void Invoke_btn_sound_02()
    {
        SetFxColor( 2 );
        iSelect_Sound = 2;
    }

    void Invoke_btn_sound_03()
    {
        SetFxColor( 3 );
        iSelect_Sound = 3;
    }

    void Invoke_btn_sound_04()
    {
        SetFxColor( 4 );
        iSelect_Sound = 4;
    }

    void Invoke_btn_sound_05()
    {
        SetFxColor( 5 );
        iSelect_Sound = 5;
    }

    void Invoke_btn_sound_06()
    {
        SetFxColor( 6 );
        iSelect_Sound = 6;
    }

    void Invoke_btn_sound_07()
    {
        SetFxColor( 7 );
        iSelect_Sound = 7;
    }

    void Invoke_btn_sound_08()
    {
        SetFxColor( 8 );
        iSelect_Sound = 8;
    }

    /// <summary>
    /// Gives the selection effect the colour of note _num and sets the drag sprite's last two
    /// characters to the note as two digits, for example 7 gives 07; the branches differ only in
    /// colour. It then marks a note as picked and shows the drag sprite. A number outside 1 to 8
    /// leaves the sprite as it is and uses the default of new Color().
    /// </summary>
    void SetFxColor( int _num )
    {
        Color mycolor;
        mycolor = new Color();

        if ( _num == 1 )
        {
            mycolor = new Color( 1.0f, 0.1176f , 0.1176f);
            kDrag_Sound_Sprite.spriteName = kDrag_Sound_Sprite.spriteName.Replace( kDrag_Sound_Sprite.spriteName.Substring( kDrag_Sound_Sprite.spriteName.Length - 2 ), _num.ToString( "00" ) );
        }
        else if ( _num == 2 )
        {
            mycolor = new Color( 1.0f, 0.4313f, 0.1176f );
            kDrag_Sound_Sprite.spriteName = kDrag_Sound_Sprite.spriteName.Replace( kDrag_Sound_Sprite.spriteName.Substring( kDrag_Sound_Sprite.spriteName.Length - 2 ), _num.ToString( "00" ) );
        }
        else if ( _num == 3 )
        {
            mycolor = new Color( 1.0f, 1.0f, 0.1176f );
            kDrag_Sound_Sprite.spriteName = kDrag_Sound_Sprite.spriteName.Replace( kDrag_Sound_Sprite.spriteName.Substring( kDrag_Sound_Sprite.spriteName.Length - 2 ), _num.ToString( "00" ) );
        }
        else if ( _num == 4 )
        {
            mycolor = new Color( 0.1176f, 1.0f, 0.1176f );
            kDrag_Sound_Sprite.spriteName = kDrag_Sound_Sprite.spriteName.Replace( kDrag_Sound_Sprite.spriteName.Substring( kDrag_Sound_Sprite.spriteName.Length - 2 ), _num.ToString( "00" ) );
        }
        else if ( _num == 5 )
        {
            mycolor = new Color( 0.1176f , 1.0f ,1.0f );
            kDrag_Sound_Sprite.spriteName = kDrag_Sound_Sprite.spriteName.Replace( kDrag_Sound_Sprite.spriteName.Substring( kDrag_Sound_Sprite.spriteName.Length - 2 ), _num.ToString( "00" ) );
        }
        else if ( _num == 6 )
        {
            mycolor = new Color( 0.1176f, 0.2745f, 1f );
            kDrag_Sound_Sprite.spriteName = kDrag_Sound_Sprite.spriteName.Replace( kDrag_Sound_Sprite.spriteName.Substring( kDrag_Sound_Sprite.spriteName.Length - 2 ), _num.ToString( "00" ) );
        }
        else if ( _num == 7 )
        {
            mycolor = new Color( 0.3137f, 0.1176f , 1f );
            kDrag_Sound_Sprite.spriteName = kDrag_Sound_Sprite.spriteName.Replace( kDrag_Sound_Sprite.spriteName.Substring( kDrag_Sound_Sprite.spriteName.Length - 2 ), _num.ToString( "00" ) );
        }
        else if ( _num == 8 )
        {
            mycolor = new Color( 1.0f , 0.1176f, 1.0f );
            kDrag_Sound_Sprite.spriteName = kDrag_Sound_Sprite.spriteName.Replace( kDrag_Sound_Sprite.spriteName.Substring( kDrag_Sound_Sprite.spriteName.Length - 2 ), _num.ToString( "00" ) );
        }
        kFx_System.startColor = mycolor;
        bSelect = true;
        FxActive( true );
    }

    #endregion

    void Start()
    {
        interstitial_id = "YOUR_AD_UNIT_ID";
        // The first interstitial is requested here. SetPlayMode_Appear shows it only when it has
        // loaded, then requests the next one.
        ADView = new GoogleMobileAds.Api.InterstitialAd( interstitial_id );
        GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
        ADView.LoadAd( request );
    }
    void Update()
    {
        UpdateMode();
    }

    /// <summary>
    /// Runs the per-frame method of the current game mode; any other value does nothing.
    /// </summary>
    void UpdateMode()
    {
        switch ( iGameMode )
        {
            case iGameMode_notice:
                UpdateMode_Notice();
                break;
            case iGameMode_login:
                UpdateMode_Login();
                break;
            case iGameMode_lobby:
                UpdateMode_Lobby();
                break;
            case iGameMode_play:
                UpdateMode_play();
                break;
        }
    }

    #region [ SetMode ]

    /// <summary>
    /// Stores the mode before running its entry method, so an entry method that calls SetMode
    /// again, as login does when already signed in, leaves the newer mode in place.
    /// </summary>
    void SetMode( int _mode )
    {
        iGameMode = _mode;

        switch ( iGameMode )
        {
            case iGameMode_notice:
                SetMode_Notice();
                break;
            case iGameMode_login:
                SetMode_Login();
                break;
            case iGameMode_lobby:
                SetMode_Lobby();
                break;
            case iGameMode_play:
                SetMode_Play();
                break;
        }
    }

    /// <summary>
    /// Refreshes the best score on the title, closes every popup, hides the stage and shows the
    /// title; the next Update moves straight on to login.
    /// </summary>
    void SetMode_Notice()
    {
        text_record_stage.text = CGameManager.Instance.kDef.iBestScore.ToString();
        pop_up_continue.SetActive( false );
        pop_up_repeat.SetActive( false );
        bg_popup_quit.SetActive( false );
        guide_popup.SetActive( false );
        UI_Stage.gameObject.SetActive( false );
        UI_Title.gameObject.SetActive( true );
    }

    /// <summary>
    /// Either way the flow ends in the lobby: a failed sign-in records false, which SetMode_Lobby
    /// turns into the sign-in button. When already signed in, no callback is needed and the lobby
    /// follows at once.
    /// </summary>
    void SetMode_Login()
    {
        if (!Social.localUser.authenticated)
        {
            PlayGamesPlatform.Instance.Authenticate((bool success) =>
            {
                if (success)
                {
                    CGameManager.Instance.SetLoginGoogle(true);
                    SetMode(iGameMode_lobby);
                }
                else
                {
                    CGameManager.Instance.SetLoginGoogle(false);
                    SetMode(iGameMode_lobby);
                }
            });
        }
        else
        {
            CGameManager.Instance.SetLoginGoogle(true);
            SetMode(iGameMode_lobby);
        }
        
    }

    /// <summary>
    /// Same sign-in as login mode, triggered from the title button; when already signed in the
    /// click does nothing. Re-entering lobby mode after a successful sign-in swaps the sign-in
    /// button for the leaderboard button.
    /// </summary>
    void Invoke_btn_google( GameObject kGo )
    {
        if (!Social.localUser.authenticated)
        {
            PlayGamesPlatform.Instance.Authenticate((bool success) =>
            {
                if (success)
                {
                    CGameManager.Instance.SetLoginGoogle(true);
                    SetMode(iGameMode_lobby);
                }
                else
                {
                    CGameManager.Instance.SetLoginGoogle(false);
                    SetMode(iGameMode_lobby);
                }
            });
        }
        
    }

    /// <summary>
    /// Chooses between the sign-in button and the leaderboard button from the stored login flag and
    /// starts the background music, which Coroutine_Direction turns off when a stage starts.
    /// </summary>
    void SetMode_Lobby()
    {
        if ( CGameManager.Instance.GetLoginGoogle() )
        {
            btn_google.SetActive( false );
            btn_google_rank.SetActive( true );
        }
        else
        {
            btn_google.SetActive( true );
            btn_google_rank.SetActive( false );
        }

        kBgm.SetActive( true );
    }

    /// <summary>
    /// Both start in the same frame: the title gives way to the stage after 0.5 seconds, while the
    /// appear phase fills in the stage after 0.7 seconds.
    /// </summary>
    void SetMode_Play()
    {
        StartCoroutine( Coroutine_Diretion_SetPlay() );
        SetPlayMode(iPlayMode_appear);
    }

    IEnumerator Coroutine_Diretion_SetPlay()
    {
        // Turning the object off and on restarts its enable-time behaviour even when it is already
        // active.
        scene_Change.SetActive( false );
        scene_Change.SetActive( true );
        yield return new WaitForSeconds( 0.5f );

        UI_Title.gameObject.SetActive( false );
        UI_Stage.gameObject.SetActive( true );
    }

    #endregion
    #region [ UpdateMode ]

    /// <summary>
    /// Notice mode lasts a single frame.
    /// </summary>
    void UpdateMode_Notice()
    {
        SetMode( iGameMode_login );
    }

    /// <summary>
    /// Login waits on the sign-in callback, which calls SetMode itself.
    /// </summary>
    void UpdateMode_Login()
    {
        
    }

    void UpdateMode_Lobby()
    {
        
        // In the lobby Escape closes the application; during the play phase it opens the quit
        // popup instead.
        if ( Input.GetKeyUp( KeyCode.Escape ) )
        {
            Application.Quit();
        }
    }
    #endregion

    #region [ UpdatePlayMode ]

    /// <summary>
    /// Same pattern as SetMode: stores the phase, then runs its entry method.
    /// </summary>
    public void SetPlayMode( int _mode )
    {
        iPlayMode = _mode;

        switch ( iPlayMode )
        {
            case iPlayMode_appear:
                SetPlayMode_Appear();
                break;
            case iPlayMode_ready:
                SetPlayMode_Ready();
                break;
            case iPlayMode_play:
                SetPlayMode_Play();
                break;
            case iPlayMode_result:
                SetPlayMode_result();
                break;
        }
    }

    /// <summary>
    /// Timeline of a stage start: the transition restarts at 0 seconds, the start object restarts
    /// at 1.5 seconds and the background music stops at 1.8 seconds.
    /// </summary>
    IEnumerator Coroutine_Direction()
    {
        scene_Change.SetActive( false );
        scene_Change.SetActive( true );
        yield return new WaitForSeconds( 0.5f );

        yield return new WaitForSeconds( 1f );

        start_obj.SetActive( false );
        start_obj.SetActive( true );
        yield return new WaitForSeconds( 0.3f );

        kBgm.SetActive( false );
    }

    /// <summary>
    /// Resets all per-stage state before ReadyGame draws a new pattern: three repeats, no hints,
    /// empty correct notes and answers, no selected note, no grading results, and every answer
    /// panel, cross and repeat light hidden.
    /// </summary>
    void InitGameFacter()
    {
        iRepeat = iRepeat_Max;
        iContinue_Time = 3;

        bHint_01 = false;
        bHint_02 = false;
        bHint_03 = false;
        bHint_04 = false;

        iSound_01 = 0;
        iSound_02 = 0;
        iSound_03 = 0;
        iSound_04 = 0;

        MySound_01 = 0;
        MySound_02 = 0;
        MySound_03 = 0;
        MySound_04 = 0;

        bGood_01 = false;
        bGood_02 = false;
        bGood_03 = false;
        bGood_04 = false;

        iSelect_Sound = 0;

        iPlayInstrument = 0;
        Node_Count = 0;

        set_sound_01.SetActive( false );
        set_sound_02.SetActive( false );
        set_sound_03.SetActive( false );
        set_sound_04.SetActive( false );

        if ( XObj_01 != null )
            XObj_01.SetActive( false );
        if ( XObj_02 != null )
            XObj_02.SetActive( false );
        if ( XObj_03 != null )
            XObj_03.SetActive( false );
        if ( XObj_04 != null )
            XObj_04.SetActive( false );

        fx_light_repeat_01.SetActive( false );
        fx_light_repeat_02.SetActive( false );
        fx_light_repeat_03.SetActive( false );
    }

    void SetPlayMode_Appear()
    {
        StartCoroutine( Coroutine_Direction() );
        int _num = UnityEngine.Random.Range( 0 , 15 );
        // From score 4 on, an interstitial ad shows with chance 2/15, since Random.Range(0, 15)
        // yields 0..14 and only 0 and 1 pass. It shows only if the requested ad has loaded.
        if ( iScore >= 4 && _num < 2)
        {
            
            if ( ADView.IsLoaded() )
            {
                ADView.Show();
                ADView = new GoogleMobileAds.Api.InterstitialAd( interstitial_id );
                ADView.LoadAd( new GoogleMobileAds.Api.AdRequest.Builder().Build() );
            }
        }
        StartCoroutine( Coroutine_Appear() );
    }

    /// <summary>
    /// After 0.7 seconds resets the face, shows the stage number, clears per-stage state and builds
    /// the new pattern, then starts the example playback. InitGameFacter must run before ReadyGame,
    /// because ReadyGame fills the fields it clears.
    /// </summary>
    IEnumerator Coroutine_Appear()
    {
        yield return new WaitForSeconds( 0.7f );
        img_face.spriteName = "img_girl_face_idle";
        text_stage.text = (iScore + 1).ToString();
        InitGameFacter();
        ReadyGame();

        SetPlayMode( iPlayMode_ready );
    }

    /// <summary>
    /// Walks the score table from the current grade upward until the score fits a row's iMaxStage;
    /// for example with row 1 at 5 and row 2 at 10, a score of 7 ends on grade 2. One of that row's
    /// five pattern columns is then drawn at random, zeros being redrawn, and the pattern row
    /// supplies the instrument and the note count. A pattern id with no row makes the whole method
    /// start over.
    /// </summary>
    void ReadyGame()
    {
        Tableinfo_score kScoreT;
        while (true)
        {
            kScoreT = CGameManager.Instance.kTable.GetTableInfo_score(iGrade);
            if ( iScore > kScoreT.iMaxStage)
            {
                iGrade++;
            }
            else
                break;
        }

        kScoreT = CGameManager.Instance.kTable.GetTableInfo_score(iGrade);
        int iRandom = 0;
        int iPattern = 0;
        while (true)
        {
            // Integer Random.Range excludes the upper bound, so this yields 1 to 5, one per
            // pattern column.
            iRandom = UnityEngine.Random.Range(1, 6);
            if (iRandom == 1)
            {
                iPattern = kScoreT.iPattern01;
            }
            else if (iRandom == 2)
            {
                iPattern = kScoreT.iPattern02;
            }
            else if (iRandom == 3)
            {
                iPattern = kScoreT.iPattern03;
            }
            else if (iRandom == 4)
            {
                iPattern = kScoreT.iPattern04;
            }
            else if (iRandom == 5)
            {
                iPattern = kScoreT.iPattern05;
            }
            if (iPattern != 0)
                break;
        }
        TableInfo_pattern kPatternT = CGameManager.Instance.kTable.GetTableInfo_pattern(iPattern);

        if (kPatternT == null)
        {
            ReadyGame();
            return;
        }
        iPlayInstrument = kPatternT.iPlayInstrument;
        DisPlayInstrument();
        Node_Count = kPatternT.iKeyNoteCnt;  // 노트수
        SetSoundView(kPatternT);

    }

    /// <summary>
    /// Odd instruments show the first door and even ones the second; a negative odd value has
    /// remainder -1 and changes neither door.
    /// </summary>
    void DisPlayInstrument()
    {
        if ( iPlayInstrument % 2 == 1 )
        {
            // 왼쪽문
            img_door_01.SetActive( true );
            img_door_02.SetActive( false );
        }
        else if(iPlayInstrument % 2 == 0)
        {
            // 오른쪽문
            img_door_01.SetActive( false );
            img_door_02.SetActive( true );
        }
    }

    /// <summary>
    /// Hints are the notes that are not concealed; for example 4 notes with 1 concealed give 3
    /// hints and leave one slot to answer. Hints and notes are set before DisplaySound, which needs
    /// both to draw each slot.
    /// </summary>
    void SetSoundView( TableInfo_pattern kPatternT )
    {
        int _hintCount = 0;
        _hintCount = kPatternT.iKeyNoteCnt - kPatternT.iConsealCnt;

        SetHint( kPatternT.iKeyNoteCnt , _hintCount );
        SetSound( kPatternT );
        DisplaySound();
    }

    /// <summary>
    /// Picks the panel by counting filled correct-note slots from the front, which works because
    /// SetSound fills slots from 1 upward; for example 3 notes leave iSound_04 at zero and select
    /// the three-slot panel. It then rebinds the slot fields to that panel's children and redraws
    /// each slot. SetMySound calls it again after every drop.
    /// </summary>
    void DisplaySound()
    {
        int _num = 0;
        if ( iSound_02 == 0 )
            _num = 1;
        else if ( iSound_03 == 0 )
            _num = 2;
        else if ( iSound_04 == 0 )
            _num = 3;
        else
            _num = 4;
        GameObject kGo = null;
        if ( _num == 1 )
        {
            kGo = set_sound_01;
            set_sound_01.SetActive( true );
        }
        else if ( _num == 2 )
        {
            kGo = set_sound_02;
            set_sound_02.SetActive( true );
        }
        else if ( _num == 3 )
        {
            kGo = set_sound_03;
            set_sound_03.SetActive( true );
        }
        else if ( _num == 4 )
        {
            kGo = set_sound_04;
            set_sound_04.SetActive( true );
        }

        SoundObj_01 = kGo.transform.FindChild( "bg_sound_01" );
        SoundObj_02 = kGo.transform.FindChild( "bg_sound_02" );
        SoundObj_03 = kGo.transform.FindChild( "bg_sound_03" );
        SoundObj_04 = kGo.transform.FindChild( "bg_sound_04" );

        if ( SoundObj_01 != null )
        {
            XObj_01 = SoundObj_01.FindChild( "img_x" ).gameObject;
            Sound_sprite_01 = SoundObj_01.GetComponent<UISprite>();
        }
        if ( SoundObj_02 != null )
        {
            XObj_02 = SoundObj_02.FindChild( "img_x" ).gameObject;
            Sound_sprite_02 = SoundObj_02.GetComponent<UISprite>();
        }
        if ( SoundObj_03 != null )
        {
            XObj_03 = SoundObj_03.FindChild( "img_x" ).gameObject;
            Sound_sprite_03 = SoundObj_03.GetComponent<UISprite>();
        }
        if ( SoundObj_04 != null )
        {
            XObj_04 = SoundObj_04.FindChild( "img_x" ).gameObject;
            Sound_sprite_04 = SoundObj_04.GetComponent<UISprite>();
        }

        int i = 0;

        while ( _num > i )
            DisPlaySoundItem( ++i );
    }

    /// <summary>
    /// Hint slots show the correct note, all others the player's current answer.
    /// </summary>
    void DisPlaySoundItem( int _num )
    {
        if ( _num == 1 )
        {
            if ( bHint_01 )
                SetHintItem( _num );
            else
                SetMyItem( _num );
        }
        else if ( _num == 2 )
        {
            if ( bHint_02 )
                SetHintItem( _num );
            else
                SetMyItem( _num );
        }
        else if ( _num == 3 )
        {
            if ( bHint_03 )
                SetHintItem( _num );
            else
                SetMyItem( _num );
        }
        else if ( _num == 4 )
        {
            if ( bHint_04 )
                SetHintItem( _num );
            else
                SetMyItem( _num );
        }
    }

    /// <summary>
    /// The sprite name ends in two digits that name the note; the modulo drops the instrument part,
    /// for example 3005 gives 05, and an empty answer gives 00.
    /// </summary>
    void SetMyItem( int _num )
    {
        int num = 0;
        if ( _num == 1 )
        {
            if ( MySound_01 == 0 )
                Sound_sprite_01.spriteName = Sound_sprite_01.spriteName.Replace( Sound_sprite_01.spriteName.Substring( Sound_sprite_01.spriteName.Length - 2 ) , "00" );

            num = MySound_01 % 1000;
            Sound_sprite_01.spriteName = Sound_sprite_01.spriteName.Replace( Sound_sprite_01.spriteName.Substring(Sound_sprite_01.spriteName.Length - 2), num.ToString("00"));
        }
        else if ( _num == 2 )
        {
            if ( MySound_02 == 0 )
                Sound_sprite_02.spriteName = Sound_sprite_02.spriteName.Replace( Sound_sprite_02.spriteName.Substring( Sound_sprite_02.spriteName.Length - 2 ) , "00" );

            num = MySound_02 % 1000;
            Sound_sprite_02.spriteName = Sound_sprite_02.spriteName.Replace( Sound_sprite_02.spriteName.Substring(Sound_sprite_02.spriteName.Length - 2), num.ToString("00"));
        }
        else if ( _num == 3 )
        {
            if ( MySound_03 == 0 )
                Sound_sprite_03.spriteName = Sound_sprite_03.spriteName.Replace( Sound_sprite_03.spriteName.Substring( Sound_sprite_03.spriteName.Length - 2 ) , "00" );

            num = MySound_03 % 1000;
            Sound_sprite_03.spriteName = Sound_sprite_03.spriteName.Replace( Sound_sprite_03.spriteName.Substring(Sound_sprite_03.spriteName.Length - 2), num.ToString("00"));
        }
        else if ( _num == 4 )
        {
            if( MySound_04 == 0 )
                Sound_sprite_04.spriteName = Sound_sprite_04.spriteName.Replace( Sound_sprite_04.spriteName.Substring( Sound_sprite_04.spriteName.Length - 2 ) , "00" );

            num = MySound_04 % 1000;
            Sound_sprite_04.spriteName = Sound_sprite_04.spriteName.Replace( Sound_sprite_04.spriteName.Substring(Sound_sprite_04.spriteName.Length - 2), num.ToString("00"));
        }
    }

    /// <summary>
    /// Same suffix rule as SetMyItem but with the correct note, so a hint slot shows its answer.
    /// </summary>
    void SetHintItem( int _num )
    {
        int num = 0;
        if ( _num == 1 )
        {
            num = iSound_01 % 1000;
            Sound_sprite_01.spriteName = Sound_sprite_01.spriteName.Replace( Sound_sprite_01.spriteName.Substring(Sound_sprite_01.spriteName.Length - 2), num.ToString("00") );
        }
        else if ( _num == 2 )
        {
            num = iSound_02 % 1000;
            Sound_sprite_02.spriteName = Sound_sprite_02.spriteName.Replace( Sound_sprite_02.spriteName.Substring(Sound_sprite_02.spriteName.Length - 2), num.ToString("00") );
        }
        else if ( _num == 3 )
        {
            num = iSound_03 % 1000;
            Sound_sprite_03.spriteName = Sound_sprite_03.spriteName.Replace( Sound_sprite_03.spriteName.Substring(Sound_sprite_03.spriteName.Length - 2), num.ToString("00") );
        }
        else if ( _num == 4 )
        {
            num = iSound_04 % 1000;
            Sound_sprite_04.spriteName = Sound_sprite_04.spriteName.Replace( Sound_sprite_04.spriteName.Substring(Sound_sprite_04.spriteName.Length - 2), num.ToString("00") );
        }
    }

    #endregion

    // Effect 움직임
    public void FxActive( bool _control )
    {
        // SetFxColor shows the dragged note sprite, and a drop onto a hint or unknown target hides
        // it.
        kDrag_Sound.SetActive( _control );
    }

    public void FollowPoint( Vector3 _Point )
    {
        // Sets the world-space position, as transform.position does, not a position relative to
        // the parent.
        kDrag_Sound.transform.position = _Point;
    }

    /// <summary>
    /// Records the picked note in the slot it was dropped on when that slot is not a hint; for
    /// example instrument 3 with note 5 stores 3005. Any other target changes no answer and hides
    /// the dragged sprite. The panel is then redrawn and the filled slots are counted.
    /// </summary>
    public void SetMySound( GameObject kGo )
    {
        if ( kGo == SoundObj_01.gameObject && !bHint_01 )
        {
            MySound_01 = iPlayInstrument * 1000 + iSelect_Sound;
        }
        else if ( SoundObj_02 != null && kGo == SoundObj_02.gameObject && !bHint_02 )
        {
            MySound_02 = iPlayInstrument * 1000 + iSelect_Sound;
        }
        else if ( SoundObj_03 != null && kGo == SoundObj_03.gameObject && !bHint_03 )
        {
            MySound_03 = iPlayInstrument * 1000 + iSelect_Sound;
        }
        else if ( SoundObj_04 != null && kGo == SoundObj_04.gameObject && !bHint_04 )
        {
            MySound_04 = iPlayInstrument * 1000 + iSelect_Sound;
        }
        // 여기까지 왔는데도 패턴안에 들어가지 않았다는 것은 힌트 위치에다가 드래그를 한 경우이다 (제외시키기)
        else
            FxActive( false );

        bSelect = false;

        DisplaySound();

        int _num = 0;

        if ( MySound_01 != 0 || bHint_01 )
            _num++;
        if ( MySound_02 != 0 || bHint_02 )
            _num++;
        if ( MySound_03 != 0 || bHint_03 )
            _num++;
        if ( MySound_04 != 0 || bHint_04 )
            _num++;

        // Grading starts once answered plus hint slots reach the note count; for example 3 notes
        // with 1 hint grade on the second answer. Replacing an existing answer does not raise the
        // count.
        if ( _num == Node_Count )
        {
            SetPlayMode( iPlayMode_result );
        }
    }

    /// <summary>
    /// Draws each note independently, so the same note can repeat; counts above 4 keep looping but
    /// store nothing past slot 4, and slots past the count stay zero from InitGameFacter.
    /// </summary>
    void SetSound( TableInfo_pattern kPatternT )
    {
        int _sound = 0;
        int _sound2 = 0;
        for ( int i = 0 ; kPatternT.iKeyNoteCnt > i ; i++ )
        {
            // Integer Random.Range excludes the upper bound: notes 1 to 8, matching the eight
            // buttons.
            _sound2 = UnityEngine.Random.Range( 1 , 9 );

            _sound = kPatternT.iPlayInstrument * 1000 + _sound2;

            if ( i == 0 )
                iSound_01 = _sound;
            else if ( i == 1 )
                iSound_02 = _sound;
            else if ( i == 2 )
                iSound_03 = _sound;
            else if ( i == 3 )
                iSound_04 = _sound;
        }
    }

    void SetHint( int keyCount , int hintCount )
    {
        // A hintCount of zero or less skips the loop and sets no flags, so every slot must be
        // answered.
        int i = 0;
        int _num = 0;

        // Hint positions are drawn at random from 1..4 and redrawn when the draw lands past
        // keyCount or on a slot already marked, so exactly hintCount distinct slots among the
        // first keyCount become hints. When every note is a hint, all four flags are set at once
        // and the loop ends.
        while ( i < hintCount )
        {
            _num = UnityEngine.Random.Range( 1 , 5 );
            if ( hintCount == keyCount )
            {
                bHint_01 = true;
                bHint_02 = true;
                bHint_03 = true;
                bHint_04 = true;
                break;
            }
            else
            {
                if ( _num > keyCount )
                    continue;

                if ( _num == 1 )
                {
                    if ( bHint_01 )
                        continue;
                    else
                        bHint_01 = true;
                }
                else if ( _num == 2 )
                {
                    if ( bHint_02 )
                        continue;
                    else
                        bHint_02 = true;
                }
                else if ( _num == 3 )
                {
                    if ( bHint_03 )
                        continue;
                    else
                        bHint_03 = true;
                }
                else if ( _num == 4 )
                {
                    if ( bHint_04 )
                        continue;
                    else
                        bHint_04 = true;
                }
                i++;
            }
        }
    }

    void SetPlayMode_Play()
    {
        
    }

    /// <summary>
    /// The first playback of a stage gets the extra lead-in; replays from the gate arrive with
    /// bFirst already false.
    /// </summary>
    void SetPlayMode_Ready()
    {
        bFirst = true;
        StartCoroutine( Coroutine_Mode_Ready() );
    }

    /// <summary>
    /// Refreshes the repeat icons, waits 2.5 seconds on a stage's first playback and 0.5 on a
    /// replay, then plays each non-empty slot one second apart with the play effect moved onto it,
    /// and after a final second switches to the play phase. bPlayExaple blocks the gate for the
    /// whole playback.
    /// </summary>
    IEnumerator Coroutine_Mode_Ready()
    {
        bPlayExaple = true;
        DisPlayRepeat();
        if ( bFirst )
        {
            bFirst = false;
            yield return new WaitForSeconds(2f);
        }
        yield return new WaitForSeconds( 0.5f );

        if ( iSound_01 != 0 )
        {
            // The effect is activated only here at slot 1; later slots just reparent the already
            // active object.
            kFx_Play.transform.parent = SoundObj_01 ;
            kFx_Play.transform.localPosition = Vector3.zero - minus_v3;
            kFx_Play.SetActive( true );
            CSndManager.instance.PlaySound( iSound_01 );
            print( iSound_01 );
        }
        if ( iSound_02 != 0 )
        {
            yield return new WaitForSeconds( 1f );
            kFx_Play.transform.parent = SoundObj_02;
            kFx_Play.transform.localPosition = Vector3.zero - minus_v3;
            CSndManager.instance.PlaySound( iSound_02 );
            print( iSound_02 );
        }
        if ( iSound_03 != 0 )
        {
            yield return new WaitForSeconds( 1f );
            kFx_Play.transform.parent = SoundObj_03;
            kFx_Play.transform.localPosition = Vector3.zero - minus_v3;
            CSndManager.instance.PlaySound( iSound_03 );
            print( iSound_03 );
        }
        if ( iSound_04 != 0 )
        {
            yield return new WaitForSeconds( 1f );
            kFx_Play.transform.parent = SoundObj_04;
            kFx_Play.transform.localPosition = Vector3.zero - minus_v3;
            CSndManager.instance.PlaySound( iSound_04 );
            print( iSound_04 );
        }
        yield return new WaitForSeconds( 1f );
        kFx_Play.SetActive( false );
        bPlayExaple = false;
        SetPlayMode( iPlayMode_play );
    }

    /// <summary>
    /// Grades the slots in order, one second apart. An answered slot plays the answer and shows the
    /// good or bad effect, with a cross when wrong. An unanswered hint slot plays the correct note
    /// and counts as good, an unanswered slot with no note counts as good, and any other unanswered
    /// slot fails without sound. Any failure sets the fail face.
    /// </summary>
    IEnumerator Coroutine_Mode_Result()
    {
        bPlayAnswer = true;
        yield return new WaitForSeconds( 0.2f );

        if ( MySound_01 != 0 )
        {
            CSndManager.instance.PlaySound( MySound_01 );
            if ( MySound_01 == iSound_01 )
            {
                bGood_01 = true;
                kFx_Good.transform.parent = SoundObj_01;
                kFx_Good.transform.localPosition = Vector3.zero - minus_v3;
                kFx_Good.SetActive( true );
                kFx_Bad.SetActive( false );
            }
            else
            {
                img_face.spriteName = "img_girl_face_fail";
                bGood_01 = false;
                kFx_Bad.transform.parent = SoundObj_01;
                kFx_Bad.transform.localPosition = Vector3.zero - minus_v3;
                kFx_Bad.SetActive( true );
                kFx_Good.SetActive( false );
                XObj_01.SetActive( true );
            }
        }
        else
        {
            if ( bHint_01 )
            {
                yield return new WaitForSeconds( 1f );
                kFx_Good.SetActive( false );
                kFx_Bad.SetActive( false );
                kFx_Good.transform.parent = SoundObj_01;
                kFx_Good.transform.localPosition = Vector3.zero - minus_v3;
                kFx_Good.SetActive( true );
                CSndManager.instance.PlaySound( iSound_01 );
                bGood_01 = true;
            }
            else
            {
                if ( iSound_01 == 0 )
                    bGood_01 = true;
                else
                {
                    bGood_01 = false;
                    img_face.spriteName = "img_girl_face_fail";
                }
            }
        }

        if ( MySound_02 != 0 )
        {
            yield return new WaitForSeconds( 1f );
            CSndManager.instance.PlaySound( MySound_02 );
            if ( MySound_02 == iSound_02 )
            {
                bGood_02 = true;
                kFx_Good.transform.parent = SoundObj_02;
                kFx_Good.transform.localPosition = Vector3.zero - minus_v3;
                kFx_Good.SetActive( true );
                kFx_Bad.SetActive( false );
            }
            else
            {
                bGood_02 = false;
                kFx_Bad.transform.parent = SoundObj_02;
                kFx_Bad.transform.localPosition = Vector3.zero - minus_v3;
                kFx_Good.SetActive( false );
                kFx_Bad.SetActive( true );
                XObj_02.SetActive( true );
                img_face.spriteName = "img_girl_face_fail";
            }

        }
        else
        {
            if ( bHint_02 )
            {
                yield return new WaitForSeconds( 1f );
                kFx_Good.SetActive( false );
                kFx_Bad.SetActive( false );
                kFx_Good.transform.parent = SoundObj_02;
                kFx_Good.transform.localPosition = Vector3.zero - minus_v3;
                kFx_Good.SetActive( true );
                CSndManager.instance.PlaySound( iSound_02 );
                bGood_02 = true;
            }
            else
            {
                if ( iSound_02 == 0 )
                    bGood_02 = true;
                else
                {
                    bGood_02 = false;
                    img_face.spriteName = "img_girl_face_fail";
                }
            }

        }
        if ( MySound_03 != 0 )
        {
            yield return new WaitForSeconds( 1f );
            kFx_Good.SetActive( false );
            kFx_Bad.SetActive( false );
            CSndManager.instance.PlaySound( MySound_03 );
            if ( MySound_03 == iSound_03 )
            {
                bGood_03 = true;
                kFx_Good.transform.parent = SoundObj_03;
                kFx_Good.transform.localPosition = Vector3.zero - minus_v3;
                kFx_Good.SetActive( true );
                kFx_Bad.SetActive( false );
            }
            else
            {
                img_face.spriteName = "img_girl_face_fail";
                bGood_03 = false;
                kFx_Bad.transform.parent = SoundObj_03;
                kFx_Bad.transform.localPosition = Vector3.zero - minus_v3;
                kFx_Bad.SetActive( true );
                kFx_Good.SetActive( false );
                XObj_03.SetActive( true );
            }
        }
        else
        {
            if ( bHint_03 )
            {
                yield return new WaitForSeconds( 1f );
                kFx_Good.SetActive( false );
                kFx_Bad.SetActive( false );
                kFx_Good.transform.parent = SoundObj_03;
                kFx_Good.transform.localPosition = Vector3.zero - minus_v3;
                kFx_Good.SetActive( true );
                CSndManager.instance.PlaySound( iSound_03 );
                bGood_03 = true;
            }
            else
            {
                if ( iSound_03 == 0 )
                    bGood_03 = true;
                else
                {
                    img_face.spriteName = "img_girl_face_fail";
                    bGood_03 = false;
                }
            }
        }
        if ( MySound_04 != 0 )
        {
            yield return new WaitForSeconds( 1f );
            kFx_Good.SetActive( false );
            kFx_Bad.SetActive( false );
            CSndManager.instance.PlaySound( MySound_04 );
            if ( MySound_04 == iSound_04 )
            {
                bGood_04 = true;
                kFx_Good.transform.parent = SoundObj_04;
                kFx_Good.transform.localPosition = Vector3.zero - minus_v3;
                kFx_Good.SetActive( true );
                kFx_Bad.SetActive( false );
            }
            else
            {
                img_face.spriteName = "img_girl_face_fail";
                bGood_04 = false;
                kFx_Bad.transform.parent = SoundObj_04;
                kFx_Bad.transform.localPosition = Vector3.zero - minus_v3;
                kFx_Bad.SetActive( true );
                kFx_Good.SetActive( false );
                XObj_04.SetActive( true );
            }
        }
        else
        {
            if ( bHint_04 )
            {
                yield return new WaitForSeconds( 1f );
                kFx_Good.SetActive( false );
                kFx_Bad.SetActive( false );
                kFx_Good.transform.parent = SoundObj_04;
                kFx_Good.transform.localPosition = Vector3.zero - minus_v3;
                kFx_Good.SetActive( true );
                CSndManager.instance.PlaySound( iSound_04 );
                bGood_04 = true;
            }
            else
            {
                if ( iSound_04 == 0 )
                    bGood_04 = true;
                else
                {
                    bGood_04 = false;
                    img_face.spriteName = "img_girl_face_fail";
                }
            }

        }
        yield return new WaitForSeconds( 1f );
        kFx_Good.SetActive( false );
        kFx_Bad.SetActive( false );

        bPlayAnswer = false;
        // A clear raises the score and saves the best score when beaten. The checkpoint is the
        // score rounded down to tens, for example 27 saves 20, and it is written only from 10
        // upward.
        if ( bGood_01 && bGood_02 && bGood_03 && bGood_04 )
        {
            iScore++;
            if ( CGameManager.Instance.kDef.iBestScore < iScore )
            {
                CGameManager.Instance.kDef.iBestScore = iScore;
                CGameManager.Instance.kDef.SaveDatabase();
            }
            if ( (iScore / 10) >= 1 )
            {
                CGameManager.Instance.kDef.iSaveScore = iScore / 10 * 10;
                CGameManager.Instance.kDef.SaveDatabase();
            }
        }
        else
        {
            // A lost stage ends the run if the continue was already taken; otherwise the continue
            // countdown starts, provided an ad is ready.
            if ( bContinue )
            {
                SetMode( iGameMode_notice );
                yield break;
            }
            string zone = null;
            // With no rewarded ad ready, there is no continue offer and the game returns to the
            // title, then the lobby.
            if ( !UnityEngine.Advertisements.Advertisement.IsReady( zone ) )
            {
                SetMode( iGameMode_notice );
                yield break;
            }
            StartCoroutine( Coroutine_Continue() );
            yield break;
        }
        // The next stage follows a second after a clear; the repeat lights are hidden here and the
        // icons come back through DisPlayRepeat on the next playback.
        yield return new WaitForSeconds( 1f );
        fx_light_repeat_01.SetActive( false );
        fx_light_repeat_02.SetActive( false );
        fx_light_repeat_03.SetActive( false );
        SetPlayMode( iPlayMode_appear );
    }

    /// <summary>
    /// Counts 3, 2, 1, 0 one second apart, four seconds in all. If Invoke_btn_Ads took the continue
    /// during the count, the coroutine ends without changing the mode; otherwise the run returns to
    /// the title, whose entry code also hides this popup.
    /// </summary>
    IEnumerator Coroutine_Continue()
    {
        pop_up_continue.SetActive( true );
        iContinue_Time = 3;
        text_continue.text = iContinue_Time.ToString();
        yield return new WaitForSeconds( 1f );
        iContinue_Time = 2;
        text_continue.text = iContinue_Time.ToString();
        yield return new WaitForSeconds( 1f );
        iContinue_Time = 1;
        text_continue.text = iContinue_Time.ToString();
        yield return new WaitForSeconds( 1f );
        iContinue_Time = 0;
        text_continue.text = iContinue_Time.ToString();
        yield return new WaitForSeconds( 1f );
        if ( bContinue )
            yield break;

        SetMode( iGameMode_notice );
    }

    void SetPlayMode_result()
    {
        // Runs as a coroutine so the slots can be played back and graded over time.
        StartCoroutine( Coroutine_Mode_Result() );
    }

    void UpdateMode_play()
    {
        UpdatePlayMode();
    }

    /// <summary>
    /// Per-frame code of the current phase; only the play phase has any, the Escape check.
    /// </summary>
    void UpdatePlayMode()
    {
        switch ( iPlayMode )
        {
            case iPlayMode_appear:
                PlayMode_Appear();
                break;
            case iPlayMode_ready:
                PlayMode_Ready();
                break;
            case iPlayMode_play:
                PlayMode_Play();
                break;
            case iPlayMode_result:
                PlayMode_result();
                break;
        }
    }

    void PlayMode_Appear()
    {

    }

    void PlayMode_Ready()
    {

    }

    void PlayMode_Play()
    {
        // Escape only opens the quit popup; Invoke_btn_quit_yes and Invoke_btn_quit_no act on it.
        if ( Input.GetKeyUp( KeyCode.Escape ) )
        {
            bg_popup_quit.SetActive( true );
        }
    }

    void PlayMode_result()
    {

    }
}
