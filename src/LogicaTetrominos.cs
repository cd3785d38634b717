/*
 * Moves one falling piece and keeps the board that all pieces share. Each frame the active piece
 * reads input, applies a move or rotation, and undoes it if limites rejects the new cells. It also
 * steps down one row each time the fall interval passes. When a downward step is rejected, the
 * piece locks: it disables itself, has the spawner create the next piece, writes its blocks into
 * the static grid, clears full rows and tells UI to refresh its preview. The cleared-line count
 * sets a level, and the level sets a shorter fall interval.
 */
using UnityEngine;

public class LogicaTetrominos : MonoBehaviour
{
    /// <summary>
    /// Pivot in local space; it is converted to world space on every rotation, so it turns with the
    /// piece.
    /// </summary>
    [SerializeField] private Vector3 puntoRotacion;
    /// <summary>
    /// Shape letter, used only to pick the points awarded when the piece locks.
    /// </summary>
    [SerializeField] private string Figura;

    public static int alto = 18;
    public static int ancho = 10;
    /// <summary>
    /// Because it is static, every piece shares one board of block transforms indexed [column,
    /// row], with row 0 at the bottom and one world unit per cell.
    /// </summary>
    private static Transform[,] grid = new Transform[ancho, alto];

    /// <summary>
    /// Seconds between automatic drops of one row; the level switch overwrites it once the level is
    /// 1 or more.
    /// </summary>
    public float tiempoCaida = 0.8f;
    private float tiempoAnterior;

    

    /// <summary>
    /// Only the active piece runs this, because a locked piece sets enabled to false and its input
    /// and timer stop.
    /// </summary>
    private void Update()
    {
        MoveLeft();
        MoveRight();
        Rotar();
        AumentarVelocidadCaida();
        AumentarNivelDificultad();
        AumentarDificultad();
    }

    private void MoveLeft()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A))
        {
            // The move is applied first and reverted if limites rejects it; at column 0 a left
            // step lands on -1, fails, and snaps back.
            transform.position += new Vector3(-1, 0, 0);

            if (!limites())
            {
                transform.position += new Vector3(+1, 0, 0);
            }
        }
    }

    private void MoveRight()
    {
        if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D))
        {
            transform.position += new Vector3(1, 0, 0);

            if (!limites())
            {
                transform.position += new Vector3(-1, 0, 0);

            }
        }
    }

    private void Rotar()
    {
        if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow))
        {
            // Rotates 90 degrees clockwise about the pivot. If any block then leaves the board or
            // overlaps another, it rotates back about the same pivot.
            transform.RotateAround(transform.TransformPoint(puntoRotacion), new Vector3(0, 0, 1), -90);

            if (!limites())
            {
                transform.RotateAround(transform.TransformPoint(puntoRotacion), new Vector3(0, 0, 1), 90);

            }
        }
    }

    private void AumentarVelocidadCaida()
    {
        // Holding Down or S divides the interval by 20, so 0.8 becomes 0.04 seconds between drops.
        if (Time.time - tiempoAnterior > (Input.GetKey(KeyCode.DownArrow) ||
            Input.GetKey(KeyCode.S) ?
            tiempoCaida / 20 : tiempoCaida))
        {
            transform.position += new Vector3(0, -1, 0);

            if (!limites())
            {
                // The step down hit the floor or a block, so it is undone and the piece locks
                // where it is.
                transform.position += new Vector3(0, 1, 0);

                enabled = false;
                // The next piece is rolled before CambiarPieza is set, so the preview shows the
                // newly rolled index.
                GenerarTetratominos.Instance.NuevoTetratomino();
                AñadirAlGrid();
                RevisarLineas();
                UI.Instance.CambiarPieza = true;
                
            }

            tiempoAnterior = Time.time;
        }
    }

    void AñadirAlGrid()
    {
        foreach (Transform bloque in transform)
        {
            // Rounding removes the float drift that rotations leave, so 3.9999 becomes column 4.
            int redondearX = Mathf.RoundToInt(bloque.transform.position.x);
            int redondearY = Mathf.RoundToInt(bloque.transform.position.y);

            grid[redondearX, redondearY] = bloque;

            // A block in row 17, the top row, resets score, fall interval and level, then reloads
            // the active scene.
            if(redondearY >= 17)
            {
                UI.Instance.Score = 0;
                tiempoCaida = 0.8f;
                UI.Instance.NivelDificultad = 0;

                UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
                UnityEngine.SceneManagement.SceneManager.LoadScene(scene.buildIndex);
            }
        }
        
        // Shape points are added once per locked piece, and a Figura not listed here adds nothing.
        switch(Figura)
        {
            case "T":
                UI.Instance.Score += 4;
                Debug.Log("Score: " + UI.Instance.Score);
                break;
            case "O":
                UI.Instance.Score += 5;
                Debug.Log("Score: " + UI.Instance.Score);
                break;
            case "I":
                UI.Instance.Score += 5;
                Debug.Log("Score: " + UI.Instance.Score);
                break;
            case "J":
                UI.Instance.Score += 7;
                Debug.Log("Score: " + UI.Instance.Score);
                break;
            case "L":
                UI.Instance.Score += 8;
                Debug.Log("Score: " + UI.Instance.Score);
                break;
            case "S":
                UI.Instance.Score += 10;
                Debug.Log("Score: " + UI.Instance.Score);
                break;
            case "Z":
                UI.Instance.Score += 2;
                Debug.Log("Score: " + UI.Instance.Score);
                break;
        }

        

    }

    bool limites()
    {
        // Returns true only when every child block rounds to a cell inside 0..ancho-1 by 0..alto-1
        // and that cell is empty.
        foreach (Transform bloque in transform)
        {
            int redondearX = Mathf.RoundToInt(bloque.transform.position.x);
            int redondearY = Mathf.RoundToInt(bloque.transform.position.y);

            if(redondearX < 0 || redondearX >= ancho ||
                redondearY < 0 || redondearY >= alto)
            {
                return false;
            }

            // The bounds test has to come first, because looking up an index outside the array
            // would throw.
            if(grid[redondearX, redondearY] != null)
            {
                return false;
            }
        }

        return true;
        
    }

    void RevisarLineas()
    {
        // Scanning from the top down means that rows dropping after a clear were already checked.
        // With rows 4 and 5 full, i = 5 clears first and i = 4 is still found full.
        for(int i = alto - 1; i >= 0; i--)
        {
            if(TieneLinea(i))
            {
                BorrarLinea(i);
                BajarLinea(i);
            }
        }
    }
    
    /// <summary>
    /// A full row also adds 100 to Score and 1 to Lineas, so each row should be tested once per
    /// lock, as RevisarLineas does.
    /// </summary>
    bool TieneLinea(int i)
    {
        for(int j = 0; j < ancho; j++)
        {
            if(grid[j,i] == null)
            {
                return false;
            }
        }
        UI.Instance.Score += 100;
        UI.Instance.Lineas ++;
        Debug.Log("Score: " + UI.Instance.Score + " Lineas: " + UI.Instance.Lineas);

        return true;
    }

    void BorrarLinea(int i)
    {
        for(int j = 0; j < ancho; j++)
        {
            // Only rows that TieneLinea found full are passed in, so every cell here holds a block
            // to destroy.
            Destroy(grid[j, i].gameObject);
            grid[j,i] = null;
        }
    }

    void BajarLinea(int i)
    {
        // The loop starts at the row just emptied, whose pass moves nothing, so j - 1 never goes
        // below 0 when i is 0. Each block above moves down one cell, both in the grid and in the
        // world.
        for(int j = i; j < alto; j++)
        {
            for(int k = 0; k < ancho; k++)
            {
                if(grid[k,j] != null)
                {
                    grid[k, j - 1] = grid[k, j];
                    grid[k, j] = null;

                    grid[k, j - 1].transform.position -= new Vector3(0, 1, 0);
                }
            }
        }
    }

    /// <summary>
    /// Each level covers the line counts from its threshold up to the next, so a count that skips
    /// a threshold through a multi-row clear still reaches that level.
    /// </summary>
    void AumentarNivelDificultad()
    {
        // With fewer than 3 lines no case matches, and the level keeps its current value.
        switch(UI.Instance.Lineas)
        {
            case >= 3 and < 7:
                UI.Instance.NivelDificultad = 1;
                break;
            case >= 7 and < 12:
                UI.Instance.NivelDificultad = 2;
                break;
            case >= 12 and < 18:
                UI.Instance.NivelDificultad = 3;
                break;
            case >= 18 and < 25:
                UI.Instance.NivelDificultad = 4;
                break;
            case >= 25 and < 33:
                UI.Instance.NivelDificultad = 5;
                break;
            case >= 33 and < 42:
                UI.Instance.NivelDificultad = 6;
                break;
            case >= 42 and < 52:
                UI.Instance.NivelDificultad = 7;
                break;
            case >= 52 and < 63:
                UI.Instance.NivelDificultad = 8;
                break;
            case >= 63 and < 75:
                UI.Instance.NivelDificultad = 9;
                break;
            case >= 75 and < 88:
                UI.Instance.NivelDificultad = 10;
                break;
            case >= 88 and < 102:
                UI.Instance.NivelDificultad = 11;
                break;
            case >= 102:
                UI.Instance.NivelDificultad = 12;
                break;

        }
    }

    void AumentarDificultad()
    {
        // Level n gives 0.8 - 0.05 n seconds, so level 5 gives 0.55. Level 0 matches no case and
        // leaves tiempoCaida unchanged. This runs and logs every frame.
        switch (UI.Instance.NivelDificultad)
        {
            case 1:
                tiempoCaida = 0.75f;
                Debug.Log(tiempoCaida);
                break;
            case 2:
                tiempoCaida = 0.7f;
                Debug.Log(tiempoCaida);
                break;
            case 3:
                tiempoCaida = 0.65f;
                Debug.Log(tiempoCaida);
                break;
            case 4:
                tiempoCaida = 0.6f;
                Debug.Log(tiempoCaida);
                break;
            case 5:
                tiempoCaida = 0.55f;
                Debug.Log(tiempoCaida);
                break;
            case 6:
                tiempoCaida = 0.5f;
                Debug.Log(tiempoCaida);
                break;
            case 7:
                tiempoCaida = 0.45f;
                Debug.Log(tiempoCaida);
                break;
            case 8:
                tiempoCaida = 0.4f;
                Debug.Log(tiempoCaida);
                break;
            case 9:
                tiempoCaida = 0.35f;
                Debug.Log(tiempoCaida);
                break;
            case 10:
                tiempoCaida = 0.3f;
                Debug.Log(tiempoCaida);
                break;
            case 11:
                tiempoCaida = 0.25f;
                Debug.Log(tiempoCaida);
                break;
            case 12:
                tiempoCaida = 0.2f;
                Debug.Log(tiempoCaida);
                break;

        }
    }

}
