// Stand-in for the Unity player, the host: it holds the scene's objects, runs each frame's Awake,
// Start, Update and coroutines on game time, and plays the typed commands of the example and the
// tests. Not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public static class CPlayer
    {
        class CRoutine
        {
            public IEnumerator kRoutine;
            public double dResume;
        }

        public const float fDeltaTime = 0.02f;
        public static bool bQuit;
        internal static List<GameObject> kObjects = new List<GameObject>();
        static List<MonoBehaviour> kBehaviours = new List<MonoBehaviour>();
        static List<CRoutine> kRoutines = new List<CRoutine>();
        static double dTime;
        static bool bLoaded;

        // Destroys the scene, as a restart of the player does: the saved prefs are read again.
        public static void Reset()
        {
            foreach ( GameObject kGo in kObjects )
            {
                kGo.bDestroyed = true;
                kGo.kComponents.ForEach( kComponent => kComponent.bDestroyed = true );
            }
            kObjects.Clear();
            kBehaviours.Clear();
            kRoutines.Clear();
            PlayerPrefs.kPrefs = null;
            dTime = 0;
            bQuit = false;
            bLoaded = false;
        }

        // A script loaded with the scene wakes in the first frame, after the scene has set its
        // fields; one added later wakes at once.
        internal static void Add( MonoBehaviour kBehaviour )
        {
            kBehaviours.Add( kBehaviour );
            if ( bLoaded )
                Awake( kBehaviour );
        }

        static void Awake( MonoBehaviour kBehaviour )
        {
            kBehaviour.bAwake = true;
            kBehaviour.SendMessage( "Awake" );
        }

        // Runs the coroutine to its first yield.
        internal static void StartCoroutine( IEnumerator kRoutine )
        {
            Resume( new CRoutine { kRoutine = kRoutine } );
        }

        static void Resume( CRoutine kRoutine )
        {
            kRoutines.Remove( kRoutine );
            if ( !kRoutine.kRoutine.MoveNext() )
                return;
            // WaitForSeconds waits on game time; anything else waits for the next frame.
            WaitForSeconds kWait = kRoutine.kRoutine.Current as WaitForSeconds;
            kRoutine.dResume = dTime + ( kWait != null ? kWait.fSeconds : fDeltaTime / 2 );
            kRoutines.Add( kRoutine );
        }

        public static void Step()
        {
            if ( bQuit )
                return;
            bLoaded = true;
            dTime += fDeltaTime;
            for ( int i = 0; i < kBehaviours.Count; i++ )
            {
                if ( !kBehaviours[i].bAwake && kBehaviours[i].gameObject.activeInHierarchy )
                    Awake( kBehaviours[i] );
            }
            for ( int i = 0; i < kBehaviours.Count; i++ )
            {
                if ( kBehaviours[i].bAwake && !kBehaviours[i].bStarted && kBehaviours[i].gameObject.activeInHierarchy )
                {
                    kBehaviours[i].bStarted = true;
                    kBehaviours[i].SendMessage( "Start" );
                }
            }
            foreach ( MonoBehaviour kBehaviour in kBehaviours.ToArray() )
            {
                if ( kBehaviour.bStarted && kBehaviour.gameObject.activeInHierarchy )
                    kBehaviour.SendMessage( "Update" );
            }
            foreach ( CRoutine kRoutine in kRoutines.ToArray() )
            {
                if ( kRoutine.dResume <= dTime + 1e-6 )
                    Resume( kRoutine );
            }
            Input.kKeyUp = KeyCode.None;
            Input.bMouseDown = false;
            Input.bMouseUp = false;
        }

        // Plays one typed command: click NAME, drag FROM TO, key escape, wait SECONDS or show.
        // Each runs at least one frame.
        public static void Command( string sLine )
        {
            string[] aWords = sLine.Split( ' ', StringSplitOptions.RemoveEmptyEntries );
            if ( aWords.Length == 0 )
                return;
            if ( bQuit )
            {
                Debug.Log( "the player has quit" );
                return;
            }
            switch ( aWords[0] )
            {
                case "click" when aWords.Length == 2:
                    GameObject kGo = FindActive( aWords[1] );
                    if ( kGo != null )
                    {
                        Point( kGo, true );
                        Point( kGo, false );
                    }
                    break;
                case "drag" when aWords.Length == 3:
                    GameObject kFrom = FindActive( aWords[1] );
                    GameObject kTo = FindActive( aWords[2] );
                    if ( kFrom != null && kTo != null )
                    {
                        Point( kFrom, true );
                        Point( kTo, false );
                    }
                    break;
                case "key" when aWords.Length == 2 && aWords[1] == "escape":
                    Input.kKeyUp = KeyCode.Escape;
                    Step();
                    break;
                case "wait" when aWords.Length == 2 && double.TryParse( aWords[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double dSeconds ):
                    double dEnd = dTime + dSeconds;
                    do
                        Step();
                    while ( dTime + 1e-6 < dEnd && !bQuit );
                    break;
                case "show" when aWords.Length == 1:
                    Show( GameObject.Find( "UI Root" ).transform, "" );
                    Step();
                    break;
                default:
                    Debug.Log( "unknown command: " + sLine );
                    break;
            }
        }

        // The pointer goes down or up over the object for one frame.
        static void Point( GameObject kGo, bool bDown )
        {
            UICamera.hoveredObject = kGo;
            UICamera.lastWorldPosition = kGo.transform.position;
            Input.bMouseDown = bDown;
            Input.bMouseUp = !bDown;
            Step();
        }

        static string PathOf( Transform kTransform )
        {
            return ( kTransform.parent == null ? "" : PathOf( kTransform.parent ) ) + "/" + kTransform.gameObject.name;
        }

        // The first active object whose name, or the end of whose path, is sName.
        static GameObject FindActive( string sName )
        {
            GameObject kGo = kObjects.FirstOrDefault( kObject => kObject.activeInHierarchy && PathOf( kObject.transform ).EndsWith( "/" + sName ) );
            if ( kGo == null )
                Debug.Log( "not active: " + sName );
            return kGo;
        }

        static void Show( Transform kTransform, string sIndent )
        {
            UISprite kSprite = kTransform.GetComponent<UISprite>();
            UILabel kLabel = kTransform.GetComponent<UILabel>();
            Debug.Log( sIndent + kTransform.gameObject.name + ( kSprite != null ? " [" + kSprite.spriteName + "]" : "" ) + ( kLabel != null ? " \"" + kLabel.text + "\"" : "" ) );
            foreach ( Transform kChild in kTransform.kChildren )
            {
                if ( kChild.gameObject.activeSelf )
                    Show( kChild, sIndent + "  " );
            }
        }
    }
}
