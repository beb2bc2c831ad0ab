using UnityEngine;

/// <summary>
/// The saved data: the best score and the checkpoint that a run restarts from.
/// </summary>
public class CDef
{
    public int iBestScore;
    public int iSaveScore;

    public CDef()
    {
        iBestScore = PlayerPrefs.GetInt( "iBestScore", 0 );
        iSaveScore = PlayerPrefs.GetInt( "iSaveScore", 0 );
    }

    public void SaveDatabase()
    {
        PlayerPrefs.SetInt( "iBestScore", iBestScore );
        PlayerPrefs.SetInt( "iSaveScore", iSaveScore );
        PlayerPrefs.Save();
    }
}
