// Stand-in for the Unity scene of the title: every object that _SceneTitle looks up, with its NGUI
// widgets, the fields that the scene sets on the title, the sound manager and the UI camera.
// The example and the tests compile it, since it names the game's classes.
using UnityEngine;

public static class CScene
{
    // Makes the objects along the path that are not there yet; the last one gets bActive.
    static GameObject Make( string sPath, bool bActive = true )
    {
        Transform kParent = null;
        foreach ( string sName in sPath.Split( '/' ) )
        {
            Transform kChild = kParent == null ? GameObject.Find( sName )?.transform : kParent.FindChild( sName );
            if ( kChild == null )
            {
                kChild = new GameObject( sName ).transform;
                kChild.parent = kParent;
            }
            kParent = kChild;
        }
        kParent.gameObject.SetActive( bActive );
        return kParent.gameObject;
    }

    static GameObject Sprite( string sPath, string sSpriteName, bool bActive = true )
    {
        GameObject kGo = Make( sPath, bActive );
        kGo.AddComponent<UISprite>().spriteName = sSpriteName;
        return kGo;
    }

    static void Label( string sPath )
    {
        Make( sPath ).AddComponent<UILabel>().text = "";
    }

    // Destroys the scene that was there, loads this one and runs its first frame.
    public static void Load()
    {
        CPlayer.Reset();
        string sStage = "UI Root/UI_stage/";
        for ( int i = 1; i <= 8; i++ )
            Make( sStage + "btn_sound/btn_sound_0" + i );
        for ( int i = 1; i <= 3; i++ )
        {
            Make( sStage + "repeat/img_repeat_0" + i );
            Make( sStage + "repeat/fx_light_repeat_0" + i, false );
        }
        Make( sStage + "btn_gate/gate_01" );
        Make( sStage + "btn_gate/gate_02" );
        for ( int iCount = 1; iCount <= 4; iCount++ )
        {
            for ( int i = 1; i <= iCount; i++ )
            {
                Sprite( sStage + "sound_0" + iCount + "/bg_sound_0" + i, "sound_00" );
                Make( sStage + "sound_0" + iCount + "/bg_sound_0" + i + "/img_x", false );
            }
            Make( sStage + "sound_0" + iCount, false );
        }
        Sprite( sStage + "character/head/img_hair/img_face", "img_girl_face_idle" );
        Label( sStage + "img_text_stage/text_stage" );

        string sTitle = "UI Root/UI_title/";
        Make( sTitle + "btn_google" );
        Label( sTitle + "img_text_record/text_stage" );
        Make( sTitle + "img_text_record/btn_reset" );
        Make( sTitle + "img_text_title" ).AddComponent<UITexture>();
        Make( sTitle + "btn_google_rank" );
        Make( sTitle + "btn_title" );

        string sPanel = "UI Root/01_panel/";
        Make( sPanel + "start" );
        Make( sPanel + "scene_change" );
        Make( sPanel + "bg_popup_continue/btn_add" );
        Label( sPanel + "bg_popup_continue/text_count" );
        Make( sPanel + "bg_popup_continue", false );
        foreach ( string sPopup in new string[] { "bg_popup_repeat", "bg_popup_reset", "bg_popup_quit" } )
        {
            Make( sPanel + sPopup + "/btn_yes" );
            Make( sPanel + sPopup + "/btn_no" );
            Make( sPanel + sPopup, false );
        }
        Make( sPanel + "guide", false );
        Make( "UI Root/Camera" ).AddComponent<UICamera>();

        GameObject kTitleObject = new GameObject( "SceneTitle" );
        _SceneTitle kTitle = kTitleObject.AddComponent<_SceneTitle>();
        kTitleObject.AddComponent<TouchManager>();
        kTitle.kDrag_Sound = Sprite( "UI Root/drag_sound", "drag_01", false );
        kTitle.kFx_Select_Sound = Make( "UI Root/drag_sound/fx_select_sound" );
        kTitle.kFx_Select_Sound.AddComponent<ParticleSystem>();
        kTitle.kFx_Play = Make( sStage + "fx_play", false );
        kTitle.kFx_Good = Make( sStage + "fx_good", false );
        kTitle.kFx_Bad = Make( sStage + "fx_bad", false );
        kTitle.kBgm = Make( "UI Root/bgm", false );

        GameObject kSound = new GameObject( "CSndManager" );
        kSound.AddComponent<AudioSource>();
        kSound.AddComponent<CSndManager>();

        CPlayer.Step();
    }
}
