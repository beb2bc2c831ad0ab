// Stand-in for the Google Play Games plug-in: sign-in and leaderboards, kept on this machine.
// Sign-in succeeds unless PLAYGAMES_NO_ACCOUNT=1 says that this device has no account.
// Not Google Play Games; only what the game's code calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static PlayGamesPlatform Instance;
        private Dictionary<string, long> kBoards = new Dictionary<string, long>();

        public bool authenticated { get; private set; }

        public ILocalUser localUser
        {
            get { return this; }
        }

        public static void InitializeInstance( PlayGamesClientConfiguration configuration )
        {
            Instance = new PlayGamesPlatform();
        }

        // Makes Play Games the platform that Social calls.
        public static void Activate()
        {
            Social.Active = Instance;
        }

        public void Authenticate( Action<bool> callback )
        {
            authenticated = Environment.GetEnvironmentVariable( "PLAYGAMES_NO_ACCOUNT" ) != "1";
            Debug.Log( authenticated ? "google play games: signed in" : "google play games: no account on this device" );
            callback( authenticated );
        }

        // Keeps the best score of each board while signed in.
        public void ReportScore( long score, string board, Action<bool> callback )
        {
            if ( authenticated )
                kBoards[board] = Math.Max( score, kBoards.GetValueOrDefault( board ) );
            callback( authenticated );
        }

        public void ShowLeaderboardUI()
        {
            foreach ( KeyValuePair<string, long> kBoard in kBoards )
                Debug.Log( "leaderboard " + kBoard.Key + ": " + kBoard.Value );
        }
    }
}
