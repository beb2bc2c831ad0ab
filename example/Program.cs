// The start: loads the title scene, then plays the typed commands, one a line, until the input
// ends or the game quits: click NAME, drag FROM TO, key escape, wait SECONDS, show.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        CScene.Load();
        string sLine;
        while ( !CPlayer.bQuit && ( sLine = Console.ReadLine() ) != null )
            CPlayer.Command( sLine );
    }
}
