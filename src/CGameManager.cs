using UnityEngine;

/// <summary>
/// The game's one manager, made on first use: the saved data, the tables, the ads and the login flag.
/// </summary>
public class CGameManager : MonoBehaviour
{
    private static CGameManager kInstance;

    public CDef kDef;
    public CTable kTable;
    public CAdshelper kAdshelper;

    private bool bLoginGoogle;

    public static CGameManager Instance
    {
        get
        {
            if ( kInstance == null )
                kInstance = new GameObject( "CGameManager" ).AddComponent<CGameManager>();
            return kInstance;
        }
    }

    void Awake()
    {
        kDef = new CDef();
        kTable = new CTable();
        kAdshelper = new CAdshelper();
    }

    public void SetLoginGoogle( bool _bLogin )
    {
        bLoginGoogle = _bLogin;
    }

    public bool GetLoginGoogle()
    {
        return bLoginGoogle;
    }
}
