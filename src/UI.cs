/*
 * Holds, as a single instance, the score, cleared-line count and level that the falling pieces
 * write, and copies them into three text fields every frame. It also shows a preview of the next
 * piece, rebuilt only while CambiarPieza is true. To rebuild it, the spawner gives the next
 * letter, the old preview is destroyed, and the matching prefab is loaded from Resources at that
 * letter's spawn point. The flag then stays false until a piece locks and sets it again.
 */
using UnityEngine;
using TMPro;

public class UI : MonoBehaviour
{
    [HideInInspector] public int Score;
    [HideInInspector] public int Lineas;
    [HideInInspector] public int NivelDificultad;
    private static UI instance;

    /// <summary>
    /// Preview positions in the order T, I, O, J, L, S, Z, so seven entries are needed.
    /// </summary>
    [SerializeField] private Transform[] SpawnPiezas;
    /// <summary>
    /// Set by a locking piece and cleared once a preview has been spawned.
    /// </summary>
    [HideInInspector] public bool CambiarPieza = true;
    /// <summary>
    /// The current preview object, destroyed before each replacement.
    /// </summary>
    private GameObject Pieza;

    [SerializeField] private TextMeshProUGUI ScoreT;
    [SerializeField] private TextMeshProUGUI LineasT;
    [SerializeField] private TextMeshProUGUI NivelT;

    public static UI Instance
    {
        get
        {
            return instance;

        }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != null)
        {
            Destroy(gameObject);
        }

        // Starts true so that the first next piece gets a preview.
        CambiarPieza = true;
    }

    private void Update()
    {

        ActualizarT();
        CambiarPiezas();
    }

    void ActualizarT()
    {
        ScoreT.text = Score.ToString();
        LineasT.text = Lineas.ToString();
        NivelT.text = NivelDificultad.ToString();

    }

    void CambiarPiezas()
    {
        // Read every frame but used only while the flag is set. A null letter matches no case, so
        // the flag stays true and the next frame tries again.
        string Ficha = GenerarTetratominos.Instance.CalcularPieza();

        if (CambiarPieza)
        {
            switch (Ficha)
            {
                case "T":
                    try
                    {
                        Destroy(Pieza);
                    }
                    catch (System.Exception)
                    {
                        // The catch rethrows unchanged, so an exception from Destroy propagates
                        // just as it would without the try.
                        throw;
                    }

                    // Resources.Load needs a prefab with this exact name under a Resources folder.
                    // A missing one returns null, and Instantiate then throws.
                    Pieza = Instantiate(Resources.Load<GameObject>("Tetromino T 1"), SpawnPiezas[0].position, Quaternion.identity);
                    CambiarPieza = false;
                    break;

                case "I":
                    try
                    {
                        Destroy(Pieza);
                    }
                    catch (System.Exception)
                    {
                        throw;
                    }

                    Pieza = Instantiate(Resources.Load<GameObject>("Tetromino I 1"), SpawnPiezas[1].position, Quaternion.identity);
                    CambiarPieza = false;
                    break;

                case "O":
                    try
                    {
                        Destroy(Pieza);
                    }
                    catch (System.Exception)
                    {
                        throw;
                    }

                    Pieza = Instantiate(Resources.Load<GameObject>("Tetromino O 1"), SpawnPiezas[2].position, Quaternion.identity);
                    CambiarPieza = false;
                    break;

                case "J":
                    try
                    {
                        Destroy(Pieza);
                    }
                    catch (System.Exception)
                    {
                        throw;
                    }

                    Pieza = Instantiate(Resources.Load<GameObject>("Tetromino J 1"), SpawnPiezas[3].position, Quaternion.identity);
                    CambiarPieza = false;
                    break;

                case "L":
                    try
                    {
                        Destroy(Pieza);
                    }
                    catch (System.Exception)
                    {
                        throw;
                    }

                    Pieza = Instantiate(Resources.Load<GameObject>("Tetromino L 1"), SpawnPiezas[4].position, Quaternion.identity);
                    CambiarPieza = false;
                    break;

                case "S":
                    try
                    {
                        Destroy(Pieza);
                    }
                    catch (System.Exception)
                    {
                        throw;
                    }

                    Pieza = Instantiate(Resources.Load<GameObject>("Tetromino S 1"), SpawnPiezas[5].position, Quaternion.identity);
                    CambiarPieza = false;
                    break;

                case "Z":
                    try
                    {
                        Destroy(Pieza);
                    }
                    catch (System.Exception)
                    {
                        throw;
                    }

                    Pieza = Instantiate(Resources.Load<GameObject>("Tetromino Z 1"), SpawnPiezas[6].position, Quaternion.identity);
                    CambiarPieza = false;
                    break;
            }
        }
    }
}
