// Stand-in for the Unity engine and TextMeshPro, not the engine: the frame loop, scenes, input,
// time and the other services that the game's scripts and its start call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The engine's player loop: the scene's root objects, the scenes by build index, and one frame
    /// run with given keys at a given time.
    /// </summary>
    public static class Motor
    {
        public static List<GameObject> Raices = new List<GameObject>();
        public static Action[] Escenas;
        internal static int escenaActiva;
        internal static int? escenaPendiente;

        /// <summary>
        /// A template outside the scene: it never wakes or updates, only its copies do.
        /// </summary>
        public static GameObject Prefab()
        {
            GameObject prefab = new GameObject();
            Raices.Remove(prefab);
            return prefab;
        }

        /// <summary>
        /// Destroys every object of the scene and builds the scene again; static fields stay.
        /// </summary>
        public static void Cargar(int indice)
        {
            foreach (GameObject raiz in Raices.ToArray())
            {
                Object.Destroy(raiz);
            }
            escenaActiva = indice;
            Escenas[indice]();
        }

        /// <summary>
        /// Start runs once before a behaviour's first Update; a behaviour created during this frame
        /// first updates in the next. A scene load asked for in the frame happens at its end.
        /// </summary>
        public static void Frame(float tiempo, params KeyCode[] teclas)
        {
            Time.time = tiempo;
            Input.teclas = teclas;
            List<MonoBehaviour> comportamientos = new List<MonoBehaviour>();
            foreach (GameObject raiz in Raices)
            {
                Reunir(raiz, comportamientos);
            }
            foreach (MonoBehaviour comportamiento in comportamientos.Where(c => c.enabled && !c.iniciado && !c.destruido))
            {
                comportamiento.iniciado = true;
                comportamiento.Llamar("Start");
            }
            foreach (MonoBehaviour comportamiento in comportamientos.Where(c => c.enabled && c.iniciado && !c.destruido))
            {
                comportamiento.Llamar("Update");
            }
            if (escenaPendiente != null)
            {
                int indice = escenaPendiente.Value;
                escenaPendiente = null;
                Cargar(indice);
            }
        }

        static void Reunir(GameObject objeto, List<MonoBehaviour> comportamientos)
        {
            comportamientos.AddRange(objeto.componentes.OfType<MonoBehaviour>());
            foreach (Transform hijo in objeto.transform.hijos)
            {
                Reunir(hijo.gameObject, comportamientos);
            }
        }
    }

    public enum KeyCode
    {
        LeftArrow = 1, RightArrow, UpArrow, DownArrow, A, D, W, S
    }

    /// <summary>
    /// The keys given to a frame count as pressed in it and held during it.
    /// </summary>
    public static class Input
    {
        internal static KeyCode[] teclas = new KeyCode[0];

        public static bool GetKeyDown(KeyCode key)
        {
            return teclas.Contains(key);
        }

        public static bool GetKey(KeyCode key)
        {
            return teclas.Contains(key);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
    }

    public static class Random
    {
        static System.Random generador = new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            return generador.Next(minInclusive, maxExclusive);
        }
    }

    public static class Mathf
    {
        public static int RoundToInt(float f)
        {
            return (int)Math.Round(f);
        }
    }

    public static class Application
    {
        public static int targetFrameRate;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class Resources
    {
        /// <summary>
        /// What the start puts in the game's Resources folder, by name.
        /// </summary>
        public static Dictionary<string, Object> Cargados = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return Cargados.TryGetValue(path, out Object recurso) ? recurso as T : null;
        }
    }

    public class SerializeField : Attribute
    {
    }

    public class HideInInspector : Attribute
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { buildIndex = Motor.escenaActiva };
        }

        /// <summary>
        /// As in Unity, the scene loads at the end of the current frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            Motor.escenaPendiente = sceneBuildIndex;
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text;
    }
}
