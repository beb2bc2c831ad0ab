using UnityEngine.Advertisements;

/// <summary>
/// The rewarded video: once it has run, it refills the replays when the title asked for them,
/// else the failed run goes on at the same score.
/// </summary>
public class CAdshelper
{
    private const int iPlayMode_appear = 1;

    private _SceneTitle kTitle;

    public CAdshelper()
    {
        Advertisement.Initialize( "YOUR_GAME_ID" );
    }

    public void SetTitleCs( _SceneTitle _title )
    {
        kTitle = _title;
    }

    public void ShowTestAds()
    {
        string zone = null;
        ShowOptions kOptions = new ShowOptions();
        kOptions.resultCallback = HandleShowResult;
        Advertisement.Show( zone, kOptions );
    }

    void HandleShowResult( ShowResult _result )
    {
        if ( _result != ShowResult.Finished )
            return;
        if ( kTitle.bRepeat )
            kTitle.RefreshReapeat();
        else
            kTitle.SetPlayMode( iPlayMode_appear );
    }
}
