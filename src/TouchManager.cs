using UnityEngine;

/// <summary>
/// The tile drag while a stage is played: pick a tile, carry it, drop it on a slot.
/// </summary>
public class TouchManager : MonoBehaviour
{
    private const int iGameMode_play = 4;
    private const int iPlayMode_play = 3;

    private _SceneTitle kTitle;

    public void SetTitle( _SceneTitle _title )
    {
        kTitle = _title;
    }

    void Update()
    {
        if ( kTitle.iGameMode != iGameMode_play || kTitle.iPlayMode != iPlayMode_play )
            return;

        if ( Input.GetMouseButtonDown( 0 ) && UICamera.hoveredObject != null )
            kTitle.Select_Btn_Sound( UICamera.hoveredObject );

        if ( kTitle.bSelect )
            kTitle.FollowPoint( UICamera.lastWorldPosition );

        if ( Input.GetMouseButtonUp( 0 ) && kTitle.bSelect )
        {
            kTitle.SetMySound( UICamera.hoveredObject );
            kTitle.FxActive( false );
        }
    }
}
