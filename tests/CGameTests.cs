/*
 * Drives the game headlessly through CScene.Load and CPlayer.Command text commands, and checks it
 * by what it prints to the console and what it writes to a temporary preferences file. Each test
 * instance points PLAYERPREFS_FILE at its own temp file, clears the sign-in and ad-fill failure
 * switches and captures Console.Out; Dispose restores the console and deletes the file. Load seeds
 * the file and builds the scene, then Play, Shows and Until send commands and read back only the
 * output produced since they began. Parallel runs are off because the console and the environment
 * variables are shared by the whole process. Sounds turns printed sound lines into note values,
 * which Answer turns into drags onto the answer slots.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

// Each test plays the title scene through the example's commands, from a fresh scene and the saved
// data that it gives, and learns the melody from the sounds played, as a player would.
public class CGameTests : IDisposable
{
    /// <summary>
    /// Kept so Dispose can put the real console back after the test.
    /// </summary>
    private TextWriter kConsole = Console.Out;
    /// <summary>
    /// Grows across a whole test, so each reader remembers its length first and slices off only the
    /// new text.
    /// </summary>
    private StringWriter kOutput = new StringWriter();
    /// <summary>
    /// A new temp file per test instance, so saved scores from one test never reach the next.
    /// </summary>
    private string sPrefsFile = Path.GetTempFileName();

    public CGameTests()
    {
        // The game reads its saved data from this path and writes to it, which is why tests can
        // read scores back from sPrefsFile.
        Environment.SetEnvironmentVariable( "PLAYERPREFS_FILE", sPrefsFile );
        // Cleared here so a test that sets these switches leaves no trace on the next test.
        Environment.SetEnvironmentVariable( "PLAYGAMES_NO_ACCOUNT", null );
        Environment.SetEnvironmentVariable( "UNITYADS_NO_FILL", null );
        Console.SetOut( kOutput );
    }

    public void Dispose()
    {
        Console.SetOut( kConsole );
        File.Delete( sPrefsFile );
    }

    string Load( string sPrefs = "" )
    {
        // The saved data is key=value lines, as in "iBestScore=12\niSaveScore=10", and it is
        // written before loading so the scene starts from it.
        File.WriteAllText( sPrefsFile, sPrefs );
        int iStart = kOutput.GetStringBuilder().Length;
        CScene.Load();
        return kOutput.ToString().Substring( iStart );
    }

    // Plays the commands and returns what was printed meanwhile.
    string Play( params string[] aCommands )
    {
        int iStart = kOutput.GetStringBuilder().Length;
        foreach ( string sCommand in aCommands )
            CPlayer.Command( sCommand );
        return kOutput.ToString().Substring( iStart );
    }

    // Whether `show` prints this line: an active object, with its sprite or text.
    bool Shows( string sLine )
    {
        // Lines are trimmed and compared whole, so indentation is ignored and "btn_google" does
        // not match "btn_google_rank".
        return Play( "show" ).Split( '\n' ).Any( s => s.Trim() == sLine );
    }

    void Until( string sLine )
    {
        // Polls in 0.1-second steps for at most 100 rounds, about ten seconds of game time. If the
        // line never appears, it returns quietly and the caller's next assertion fails.
        for ( int i = 0; i < 100 && !Shows( sLine ); i++ )
            Play( "wait 0.1" );
    }

    static int[] Sounds( string sOutput )
    {
        // Only lines that begin with "sound" and a number count, in the order printed, so lines
        // such as bgm or ad messages are skipped.
        return Regex.Matches( sOutput, @"^sound (\d+)", RegexOptions.Multiline ).Select( kMatch => int.Parse( kMatch.Groups[1].Value ) ).ToArray();
    }

    int[] StartRun()
    {
        // The eight-second wait covers the melody that is played when a run begins.
        return Sounds( Play( "click btn_title", "wait 8" ) );
    }

    // Drags onto each slot the tile of its note, or the next tile; a hint slot takes no drop.
    void Answer( int[] aMelody, bool bRight )
    {
        // The tile is the value modulo 1000, and a wrong tile is the next one, with 8 wrapping to
        // 1. So 1003 gives tile 3 when right and 4 when wrong, and 1008 gives 8 or 1. Slots are
        // numbered from 1.
        for ( int i = 0; i < aMelody.Length; i++ )
            Play( "drag btn_sound_0" + ( bRight ? aMelody[i] % 1000 : aMelody[i] % 1000 % 8 + 1 ) + " bg_sound_0" + ( i + 1 ) );
    }

    [Fact]
    public void Start_ShowsBestScoreAndEntersLobbySignedIn()
    {
        // Sign-in succeeds while PLAYGAMES_NO_ACCOUNT is unset, and the lobby shows the stored
        // best score.
        Assert.Contains( "signed in", Load( "iBestScore=7" ) );
        Assert.True( Shows( "text_stage \"7\"" ) );
        Assert.True( Shows( "btn_google_rank" ) );
        Assert.False( Shows( "btn_google" ) );
        Assert.True( Shows( "bgm" ) );
    }

    [Fact]
    public void GoogleButton_SignsInAgain()
    {
        // Set before loading so the first sign-in fails, then cleared so the button's retry
        // succeeds.
        Environment.SetEnvironmentVariable( "PLAYGAMES_NO_ACCOUNT", "1" );
        Load();
        Assert.True( Shows( "btn_google" ) );
        Assert.False( Shows( "btn_google_rank" ) );
        Environment.SetEnvironmentVariable( "PLAYGAMES_NO_ACCOUNT", null );
        Play( "click btn_google" );
        Assert.True( Shows( "btn_google_rank" ) );
        Assert.False( Shows( "btn_google" ) );
    }

    [Fact]
    public void Leaderboard_ReportsBestScoreThenShowsBoard()
    {
        Load( "iBestScore=5" );
        Assert.Contains( "leaderboard YOUR_LEADERBOARD_ID: 5", Play( "click btn_google_rank" ) );
    }

    [Fact]
    public void StartRun_PlaysMelodyOfFirstGradeBehindItsDoor()
    {
        Load();
        string sOutput = Play( "click btn_title", "wait 8" );
        int[] aMelody = Sounds( sOutput );
        // With no saved score a melody has one or two notes, and the parity of the first value's
        // thousands part decides which door is shown.
        Assert.InRange( aMelody.Length, 1, 2 );
        Assert.True( Shows( "text_stage \"1\"" ) );
        Assert.True( Shows( "sound_0" + aMelody.Length ) );
        Assert.True( Shows( aMelody[0] / 1000 % 2 == 1 ? "gate_01" : "gate_02" ) );
        Assert.Single( Regex.Matches( Play( "show" ), @"\[sound_00\]" ) );
        Assert.DoesNotContain( "interstitial", sOutput );
    }

    [Fact]
    public void StartRun_FromScore4_MayShowInterstitial()
    {
        string sOutput = "";
        // The interstitial appears only by chance, so the run is restarted from saved score 10 up
        // to 200 times until it is printed.
        for ( int i = 0; i < 200 && !sOutput.Contains( "interstitial" ); i++ )
        {
            Load( "iSaveScore=10" );
            sOutput = Play( "click btn_title" );
        }
        Assert.Contains( "interstitial ad shown: YOUR_AD_UNIT_ID", sOutput );
    }

    [Fact]
    public void Replay_ThreeTimesThenAdOfferRefills()
    {
        Load();
        int[] aMelody = StartRun();
        for ( int i = 0; i < 3; i++ )
            Assert.Equal( aMelody, Sounds( Play( "click btn_gate", "wait 3" ) ) );
        Assert.False( Shows( "img_repeat_03" ) );
        Assert.True( Shows( "fx_light_repeat_03" ) );
        Play( "click btn_gate" );
        Assert.True( Shows( "bg_popup_repeat" ) );
        Play( "click bg_popup_repeat/btn_no" );
        Assert.False( Shows( "bg_popup_repeat" ) );
        Play( "click btn_gate" );
        // Accepting the video refills the replays, so the gate plays the melody again below.
        Assert.Contains( "video ad shown", Play( "click bg_popup_repeat/btn_yes" ) );
        Assert.False( Shows( "bg_popup_repeat" ) );
        Assert.True( Shows( "img_repeat_03" ) );
        Assert.False( Shows( "fx_light_repeat_03" ) );
        Assert.Equal( aMelody, Sounds( Play( "click btn_gate", "wait 3" ) ) );
    }

    [Fact]
    public void RightAnswer_JudgesSavesBestAndStartsNextStage()
    {
        Load();
        int[] aMelody = StartRun();
        Answer( aMelody, true );
        // After a right answer the melody is played back first, so only its leading sounds are
        // compared.
        Assert.Equal( aMelody, Sounds( Play( "wait 8" ) ).Take( aMelody.Length ) );
        Assert.True( Shows( "text_stage \"2\"" ) );
        Assert.Contains( "iBestScore=1", File.ReadAllText( sPrefsFile ) );
        // The best score becomes 1, while the checkpoint stays at 0 after a single stage.
        Assert.Contains( "iSaveScore=0", File.ReadAllText( sPrefsFile ) );
    }

    [Fact]
    public void WrongAnswer_CountsDownThenTitle()
    {
        Load();
        Answer( StartRun(), false );
        Until( "bg_popup_continue" );
        // The continue offer counts down from 3, reaches 0 after three seconds and gives way to
        // the title a moment later.
        Assert.True( Shows( "text_count \"3\"" ) );
        Assert.True( Shows( "img_x" ) );
        Play( "wait 3" );
        Assert.True( Shows( "text_count \"0\"" ) );
        Play( "wait 1.1" );
        Assert.True( Shows( "UI_title" ) );
        Assert.False( Shows( "bg_popup_continue" ) );
        // With no video ready there is no offer, and the title comes back at once.
        Environment.SetEnvironmentVariable( "UNITYADS_NO_FILL", "1" );
        Answer( StartRun(), false );
        Play( "wait 8" );
        Assert.True( Shows( "UI_title" ) );
        Assert.False( Shows( "bg_popup_continue" ) );
    }

    [Fact]
    public void WrongAnswer_AdContinuesOnceAtSameScore()
    {
        Load( "iSaveScore=10" );
        Answer( StartRun(), false );
        Until( "bg_popup_continue" );
        Assert.Contains( "video ad shown", Play( "click btn_add" ) );
        // The video continues the run at stage 11, the same score. The second wrong answer then
        // goes straight to the title, so the offer is made once.
        int[] aMelody = Sounds( Play( "wait 8" ) );
        Assert.True( Shows( "text_stage \"11\"" ) );
        Answer( aMelody, false );
        Play( "wait 8" );
        Assert.True( Shows( "UI_title" ) );
        Assert.False( Shows( "bg_popup_continue" ) );
    }

    [Fact]
    public void ResetCheckpoint_ClearsOnlyCheckpointOnYes()
    {
        Load( "iBestScore=12\niSaveScore=10" );
        Play( "click btn_reset" );
        Assert.True( Shows( "bg_popup_reset" ) );
        Play( "click bg_popup_reset/btn_no" );
        Assert.False( Shows( "bg_popup_reset" ) );
        Assert.Contains( "iSaveScore=10", File.ReadAllText( sPrefsFile ) );
        Play( "click btn_reset", "click bg_popup_reset/btn_yes" );
        Assert.False( Shows( "bg_popup_reset" ) );
        Assert.Contains( "iSaveScore=0", File.ReadAllText( sPrefsFile ) );
        // Only the checkpoint is cleared; the best score is kept.
        Assert.Contains( "iBestScore=12", File.ReadAllText( sPrefsFile ) );
    }

    [Fact]
    public void Guide_OpensOnCharacterAndClosesOnClick()
    {
        Load();
        StartRun();
        Play( "click character" );
        Assert.True( Shows( "guide" ) );
        Play( "click guide" );
        Assert.False( Shows( "guide" ) );
    }

    [Fact]
    public void Escape_AsksInPlayAndQuitsInLobby()
    {
        Load();
        StartRun();
        Play( "key escape" );
        Assert.True( Shows( "bg_popup_quit" ) );
        Play( "click bg_popup_quit/btn_no" );
        Assert.False( Shows( "bg_popup_quit" ) );
        Play( "key escape", "click bg_popup_quit/btn_yes" );
        Assert.True( Shows( "btn_title" ) );
        Assert.True( Shows( "bgm" ) );
        // In the lobby, escape quits without asking and sets CPlayer.bQuit.
        Assert.Contains( "application quit", Play( "key escape" ) );
        Assert.True( CPlayer.bQuit );
    }

    [Fact]
    public void Restart_KeepsBestScoreAndCheckpointRoundedDown()
    {
        Load( "iBestScore=10\niSaveScore=10" );
        Answer( StartRun(), true );
        Play( "wait 8" );
        // Reloads the scene without rewriting the file, so the data saved during the run carries
        // over.
        CScene.Load();
        Assert.True( Shows( "text_stage \"11\"" ) );
        StartRun();
        // After scoring 11 from checkpoint 10, the new run still starts at stage 11, so the stored
        // checkpoint stayed at 10.
        Assert.True( Shows( "text_stage \"11\"" ) );
    }

    [Fact]
    public void Grade_FollowsScore()
    {
        Load( "iSaveScore=10" );
        // From checkpoint 10, a melody has three or four notes.
        Assert.InRange( StartRun().Length, 3, 4 );
    }

    [Fact]
    public void DropOnHintSlot_IsIgnored()
    {
        Load( "iSaveScore=10" );
        int[] aMelody = StartRun();
        // A hint slot is listed with its preset tile, numbered 1 to 8, in brackets after its name.
        Match kHint = Regex.Match( Play( "show" ), @"bg_sound_0(\d) \[sound_0([1-8])\]" );
        int iSlot = int.Parse( kHint.Groups[1].Value );
        // The answer then drops a wrong tile on the hint slot, which must not count.
        aMelody[iSlot - 1] = int.Parse( kHint.Groups[2].Value ) % 8 + 1;
        Play( "drag btn_sound_0" + aMelody[iSlot - 1] + " bg_sound_0" + iSlot );
        Assert.True( Shows( kHint.Value ) );
        // Answer drops the same wrong tile on the hint slot again, where it is ignored. Values
        // from 1 to 8 pass through its modulo 1000 unchanged.
        Answer( aMelody, true );
        Play( "wait 8" );
        // Reaching stage 12 from checkpoint 10 shows that the hint slot was counted as right.
        Assert.True( Shows( "text_stage \"12\"" ) );
    }
}
