/*
 * A single spawner instance places randomly chosen piece prefabs at its own position and rolls the
 * index of the piece after it. UI reads that index as a letter to draw a preview, and
 * LogicaTetrominos calls NuevoTetratomino each time a piece locks.
 */
using UnityEngine;

public class GenerarTetratominos : MonoBehaviour
{
    public GameObject[] tetratominos;
    /// <summary>
    /// Prefab index of the piece that spawns next; both spawn methods reroll it right after
    /// spawning.
    /// </summary>
    private int IndiceSiguiente;

    private static GenerarTetratominos instance;

    public static GenerarTetratominos Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        // The first instance to wake keeps the static reference, and any later copy destroys its
        // whole game object.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != null)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        PrimerTetratomino();
    }

    
    void PrimerTetratomino()
    {
        int random = Random.Range(0, tetratominos.Length);
        Instantiate(tetratominos[random], transform.position, Quaternion.identity);
        IndiceSiguiente = Random.Range(0, tetratominos.Length);

    }

    public void NuevoTetratomino()
    {
        Instantiate(tetratominos[IndiceSiguiente], transform.position, Quaternion.identity);
        IndiceSiguiente = Random.Range(0, tetratominos.Length);

    }

    /// <summary>
    /// The letters match the prefabs only if tetratominos is ordered T, I, O, J, L, S, Z in the
    /// inspector. Any index above 6 yields null.
    /// </summary>
    public string CalcularPieza()
    {
        switch (IndiceSiguiente)
        {
            case 0:
                return "T";
            case 1:
                return "I";
            case 2:
                return "O";
            case 3:
                return "J";
            case 4:
                return "L";
            case 5:
                return "S";
            case 6:
                return "Z";
            default:
                return null;
        }
    }
}
