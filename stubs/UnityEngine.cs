// Stand-in for the Unity engine (UnityEngine): the objects, components and services that the game
// calls, and CPlayer, which does the host's part: it runs Awake, Start, Update and the coroutines
// frame by frame on game time. Not Unity; only what the game's code needs to run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Game objects and components live in CPlayer's list, a destroyed one compares equal to null,
    /// and each MonoBehaviour that is added is handed to CPlayer to be woken.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool bDestroyed;

        // As in Unity, an object that the player has destroyed compares equal to null.
        public static bool operator ==( Object a, Object b )
        {
            bool bNullA = a is null || a.bDestroyed;
            bool bNullB = b is null || b.bDestroyed;
            if ( bNullA || bNullB )
                return bNullA && bNullB;
            return ReferenceEquals( a, b );
        }

        public static bool operator !=( Object a, Object b )
        {
            return !( a == b );
        }

        public override bool Equals( object o )
        {
            return this == o as Object;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class GameObject : Object
    {
        internal List<Component> kComponents = new List<Component>();
        public Transform transform;
        public bool activeSelf = true;

        public GameObject( string name )
        {
            this.name = name;
            CPlayer.kObjects.Add( this );
            transform = AddComponent<Transform>();
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && ( transform.parent == null || transform.parent.gameObject.activeInHierarchy ); }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T kComponent = new T();
            kComponent.gameObject = this;
            kComponents.Add( kComponent );
            if ( kComponent is MonoBehaviour kBehaviour )
                CPlayer.Add( kBehaviour );
            return kComponent;
        }

        public T GetComponent<T>() where T : Component
        {
            return kComponents.OfType<T>().FirstOrDefault();
        }

        public void SetActive( bool value )
        {
            activeSelf = value;
        }

        // Finds an active object by name.
        public static GameObject Find( string name )
        {
            // Unlike Unity, a name with slashes is not walked as a path here; it matches only an
            // object whose own name has those slashes.
            return CPlayer.kObjects.FirstOrDefault( kGo => kGo.name == name && kGo.activeInHierarchy );
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        private Transform kParent;
        internal List<Transform> kChildren = new List<Transform>();
        public Vector3 localPosition;

        // A new parent keeps the world position, as in Unity.
        public Transform parent
        {
            get { return kParent; }
            set
            {
                Vector3 kWorld = position;
                kParent?.kChildren.Remove( this );
                kParent = value;
                kParent?.kChildren.Add( this );
                position = kWorld;
            }
        }

        public Vector3 position
        {
            // Position here only adds the parents' offsets, while Unity's also applies each
            // parent's rotation and scale.
            get { return kParent == null ? localPosition : kParent.position + localPosition; }
            set { localPosition = kParent == null ? value : value - kParent.position; }
        }

        // Finds a direct child by name, active or not.
        public Transform FindChild( string name )
        {
            return kChildren.FirstOrDefault( kChild => kChild.gameObject.name == name );
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool bAwake;
        internal bool bStarted;

        public void StartCoroutine( IEnumerator routine )
        {
            // In this stub the coroutine keeps running after its object is deactivated or
            // destroyed, whereas Unity stops it.
            CPlayer.StartCoroutine( routine );
        }

        public static void print( object message )
        {
            Debug.Log( message );
        }

        // Calls the message (Awake, Start, Update) that the script declares, if it does.
        internal void SendMessage( string sMessage )
        {
            GetType().GetMethod( sMessage, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic )?.Invoke( this, BindingFlags.DoNotWrapExceptions, null, null, null );
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public static readonly Vector3 zero = new Vector3( 0, 0, 0 );

        public Vector3( float x, float y, float z )
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +( Vector3 a, Vector3 b )
        {
            return new Vector3( a.x + b.x, a.y + b.y, a.z + b.z );
        }

        public static Vector3 operator -( Vector3 a, Vector3 b )
        {
            return new Vector3( a.x - b.x, a.y - b.y, a.z - b.z );
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;

        public Color( float r, float g, float b )
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }
    }

    public class ParticleSystem : Component
    {
        public Color startColor;
    }

    public class WaitForSeconds
    {
        internal float fSeconds;

        public WaitForSeconds( float seconds )
        {
            fSeconds = seconds;
        }
    }

    public static class Random
    {
        // An int from min up to max, max left out.
        public static int Range( int min, int max )
        {
            return System.Random.Shared.Next( min, max );
        }
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    // The host sets what the pointer and the keys do for one frame.
    public static class Input
    {
        public static KeyCode kKeyUp = KeyCode.None;
        public static bool bMouseDown;
        public static bool bMouseUp;

        public static bool GetKeyUp( KeyCode key )
        {
            return key != KeyCode.None && key == kKeyUp;
        }

        public static bool GetMouseButtonDown( int button )
        {
            return button == 0 && bMouseDown;
        }

        public static bool GetMouseButtonUp( int button )
        {
            return button == 0 && bMouseUp;
        }
    }

    public static class Application
    {
        // Ends the player, not the process: the host runs no more frames.
        public static void Quit()
        {
            Debug.Log( "application quit" );
            CPlayer.bQuit = true;
        }
    }

    public static class Debug
    {
        public static void Log( object message )
        {
            Console.WriteLine( message );
        }
    }

    public static class Social
    {
        public static SocialPlatforms.ISocialPlatform Active;

        public static SocialPlatforms.ILocalUser localUser
        {
            // Until Active is set, these calls throw NullReferenceException in this stub, whereas
            // Unity supplies a default platform.
            get { return Active.localUser; }
        }

        public static void ReportScore( long score, string board, Action<bool> callback )
        {
            Active.ReportScore( score, board, callback );
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }
    }

    // Kept in the file that PLAYERPREFS_FILE names, PlayerPrefs.txt in the working folder if unset.
    public static class PlayerPrefs
    {
        internal static Dictionary<string, int> kPrefs;

        static string FilePath()
        {
            return Environment.GetEnvironmentVariable( "PLAYERPREFS_FILE" ) ?? "PlayerPrefs.txt";
        }

        static Dictionary<string, int> Prefs()
        {
            if ( kPrefs == null )
            {
                kPrefs = new Dictionary<string, int>();
                if ( File.Exists( FilePath() ) )
                {
                    foreach ( string sLine in File.ReadAllLines( FilePath() ).Where( s => s.Contains( '=' ) ) )
                        kPrefs[sLine.Split( '=' )[0]] = int.Parse( sLine.Split( '=' )[1] );
                }
            }
            return kPrefs;
        }

        public static int GetInt( string key, int defaultValue )
        {
            return Prefs().TryGetValue( key, out int iValue ) ? iValue : defaultValue;
        }

        public static void SetInt( string key, int value )
        {
            // Values reach the file only through Save, whereas Unity also writes its prefs when
            // the application quits.
            Prefs()[key] = value;
        }

        public static void Save()
        {
            File.WriteAllLines( FilePath(), Prefs().Select( kPair => kPair.Key + "=" + kPair.Value ) );
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public void PlayOneShot( AudioClip clip )
        {
            Debug.Log( "sound " + clip.name );
        }
    }

    // Loads a file by its path under the program's Resources folder, without its ending.
    public static class Resources
    {
        public static T Load<T>( string path ) where T : Object, new()
        {
            string sFolder = Path.Combine( AppContext.BaseDirectory, "Resources", Path.GetDirectoryName( path ) );
            string sFile = Directory.Exists( sFolder ) ? Directory.GetFiles( sFolder, Path.GetFileName( path ) + ".*" ).FirstOrDefault() : null;
            if ( sFile == null )
                return null;
            T kAsset = new T();
            kAsset.name = Path.GetFileName( path );
            if ( kAsset is TextAsset kText )
                kText.text = File.ReadAllText( sFile );
            return kAsset;
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore( long score, string board, Action<bool> callback );
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine.UI
{
    // The title imports this namespace and uses nothing of it; a namespace needs a type to exist.
    internal class CNamespace
    {
    }
}
