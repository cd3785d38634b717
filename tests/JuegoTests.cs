using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of the game, each through the start's scene, run frame by frame.
/// </summary>
public class JuegoTests
{
    /// <summary>
    /// Points a landing should add for each shape letter; for example, a Z adds 2.
    /// </summary>
    static readonly Dictionary<string, int> Puntos = new Dictionary<string, int>
    {
        ["T"] = 4, ["O"] = 5, ["I"] = 5, ["J"] = 7, ["L"] = 8, ["S"] = 10, ["Z"] = 2
    };
    /// <summary>
    /// Only Iniciar resets this clock, so times stay increasing within a test.
    /// </summary>
    static float tiempo;
    /// <summary>
    /// The spawner's prefabs as the scene built them, kept so Forzar can still pick any shape after
    /// the spawner's array has been replaced.
    /// </summary>
    static GameObject[] prefabs;

    /// <summary>
    /// Builds the scene and runs its first frame; with a shape index, every piece is that shape.
    /// </summary>
    static void Iniciar(int forma = -1)
    {
        Escena.Iniciar();
        tiempo = 0;
        prefabs = GenerarTetratominos.Instance.tetratominos;
        if (forma >= 0)
        {
            Forzar(forma);
        }
        Frame();
    }

    static void Forzar(int forma)
    {
        // All seven slots hold the same prefab, so whichever slot the spawner picks gives that
        // shape.
        GenerarTetratominos.Instance.tetratominos = Enumerable.Repeat(prefabs[forma], 7).ToArray();
    }

    static void Frame(params KeyCode[] teclas)
    {
        // The first frame after Iniciar runs at 0.05, and sixteen frames reach about 0.8.
        tiempo += 0.05f;
        Motor.Frame(tiempo, teclas);
    }

    /// <summary>
    /// Moves the falling piece, then holds Down until it lands.
    /// </summary>
    static void Soltar(int mover = 0)
    {
        LogicaTetrominos pieza = Cayendo();
        for (int i = 0; i < System.Math.Abs(mover); i++)
        {
            // One frame per cell, since each press is expected to move the piece one column.
            Frame(mover < 0 ? KeyCode.LeftArrow : KeyCode.RightArrow);
        }
        // The piece is captured before the loop because a landing disables it and a new enabled
        // piece appears.
        while (pieza.enabled)
        {
            Frame(KeyCode.S);
        }
    }

    static IEnumerable<LogicaTetrominos> Piezas()
    {
        // Only roots are searched; GetComponent gives null when a root has no piece, and the
        // stub's == drops those.
        return Motor.Raices.Select(o => o.GetComponent<LogicaTetrominos>()).Where(l => l != null);
    }

    static LogicaTetrominos Cayendo()
    {
        // Single throws unless exactly one piece is enabled, so every call also checks that only
        // one piece is falling.
        return Piezas().Single(l => l.enabled);
    }

    static HashSet<(int, int)> Celdas(params LogicaTetrominos[] piezas)
    {
        // Enumerating a Transform yields its children, the blocks, and their world positions are
        // rounded to whole cells.
        return piezas.SelectMany(l => l.transform.Cast<Transform>())
            .Select(b => (Mathf.RoundToInt(b.position.x), Mathf.RoundToInt(b.position.y))).ToHashSet();
    }

    static HashSet<(int, int)> Asentadas()
    {
        return Celdas(Piezas().Where(l => !l.enabled).ToArray());
    }

    static T Campo<T>(object objeto, string nombre)
    {
        // Only non-public instance fields are searched; a wrong name makes GetField return null,
        // and the call then throws.
        return (T)objeto.GetType().GetField(nombre, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(objeto);
    }

    static GameObject Previa()
    {
        return Campo<GameObject>(UI.Instance, "Pieza");
    }

    /// <summary>
    /// The blocks of an object about its own position.
    /// </summary>
    static string Vista(GameObject objeto)
    {
        // Offsets from the object's own position let a preview placed anywhere match the prefab; a
        // block at (5,17) in an object at (4,16) gives "1,1".
        return string.Join(" ", objeto.transform.Cast<Transform>()
            .Select(b => b.position - objeto.transform.position).Select(v => v.x + "," + v.y));
    }

    static string PreviaEsperada()
    {
        return Vista(Resources.Load<GameObject>("Tetromino " + GenerarTetratominos.Instance.CalcularPieza() + " 1"));
    }

    [Fact]
    public void EmpezarSueltaUnaPiezaYMuestraLaSiguiente()
    {
        Iniciar();
        LogicaTetrominos pieza = Cayendo();
        Assert.Equal(GenerarTetratominos.Instance.transform.position, pieza.transform.position);
        Assert.Contains(Campo<string>(pieza, "Figura"), Puntos.Keys);
        Assert.All(Celdas(pieza), c => Assert.True(c.Item1 >= 0 && c.Item1 < 10 && c.Item2 >= 16 && c.Item2 < 18));
        Assert.Equal(PreviaEsperada(), Vista(Previa()));
        // The spawn points are indexed in the letter order T, I, O, J, L, S, Z.
        int indice = "TIOJLSZ".IndexOf(GenerarTetratominos.Instance.CalcularPieza());
        Assert.Equal(Campo<Transform[]>(UI.Instance, "SpawnPiezas")[indice].position, Previa().transform.position);
    }

    [Fact]
    public void ElBucleSigueLosFpsDeLaEscena()
    {
        // Clearing the rate first ensures the 60 can only come from the scene's setup.
        Application.targetFrameRate = 0;
        Iniciar();
        Assert.Equal(60, Application.targetFrameRate);
        Application.targetFrameRate = 30;
        Assert.Equal(1.0 / 30, Escena.Intervalo);
    }

    [Fact]
    public void MoverUnaCeldaSinCruzarParedesNiBloques()
    {
        // Index 2 is the O; moved 4 left from x = 4, it settles at columns 0 and 1.
        Iniciar(2);
        Soltar(-4);
        Frame(KeyCode.A);
        Frame(KeyCode.LeftArrow);
        Assert.Equal(2, Cayendo().transform.position.x);
        Frame(KeyCode.D);
        Frame(KeyCode.RightArrow);
        Assert.Equal(4, Cayendo().transform.position.x);
        // Near the floor the settled O blocks the way, so five moves left stop at x = 2, and seven
        // moves right stop at 8, where the piece's second column is 9.
        while (Cayendo().transform.position.y > 1)
        {
            Frame(KeyCode.S);
        }
        for (int i = 0; i < 5; i++)
        {
            Frame(KeyCode.A);
        }
        Assert.Equal(2, Cayendo().transform.position.x);
        for (int i = 0; i < 7; i++)
        {
            Frame(KeyCode.D);
        }
        Assert.Equal(8, Cayendo().transform.position.x);
    }

    [Fact]
    public void GirarUnCuartoHorarioYDeshacerloFueraDelTablero()
    {
        Iniciar(0);
        HashSet<(int, int)> arriba = Celdas(Cayendo());
        // At the spawn rows the turn is expected to be undone, leaving the same cells.
        Frame(KeyCode.UpArrow);
        Assert.Equal(arriba, Celdas(Cayendo()));
        // One row down leaves room for the turn.
        Frame(KeyCode.S);
        Frame(KeyCode.W);
        Assert.Equal(new HashSet<(int, int)> { (4, 17), (4, 16), (4, 15), (3, 16) }, Celdas(Cayendo()));
        Frame(KeyCode.UpArrow);
        Assert.Equal(new HashSet<(int, int)> { (3, 16), (4, 16), (5, 16), (4, 17) }, Celdas(Cayendo()));
    }

    [Fact]
    public void CaerCadaTiempoCaidaYVeinteVecesMasRapidoConAbajo()
    {
        Iniciar();
        List<float> alturas = new List<float>();
        // With Down or S held, the interval is 0.8 / 20 = 0.04 s, so 0.86 and 0.91, each 0.05
        // after the last fall, drop one row each; at 0.94 no key is held, only 0.03 has passed,
        // and the piece stays at 14.
        foreach ((float t, KeyCode[] teclas) in new[]
        {
            (0.79f, new KeyCode[0]), (0.81f, new KeyCode[0]), (0.86f, new[] { KeyCode.DownArrow }),
            (0.91f, new[] { KeyCode.S }), (0.94f, new KeyCode[0])
        })
        {
            Motor.Frame(t, teclas);
            alturas.Add(Cayendo().transform.position.y);
        }
        Assert.Equal(new float[] { 17, 16, 15, 14, 14 }, alturas);
    }

    [Fact]
    public void AterrizarSumaPuntosYSueltaLaPiezaMostrada()
    {
        Iniciar();
        // Read before landing, because the landing draws the next letter.
        string siguiente = GenerarTetratominos.Instance.CalcularPieza();
        GameObject previa = Previa();
        LogicaTetrominos primera = Cayendo();
        Soltar();
        Assert.Equal(0, Asentadas().Min(c => c.Item2));
        Assert.Equal(Puntos[Campo<string>(primera, "Figura")], UI.Instance.Score);
        Assert.Equal(siguiente, Campo<string>(Cayendo(), "Figura"));
        Frame();
        // The old preview is destroyed, and a destroyed object equals null.
        Assert.True(previa == null);
        Assert.Equal(PreviaEsperada(), Vista(Previa()));

        // Every shape once, against alternate walls so that no row fills.
        for (int k = 0; k < 8; k++)
        {
            Forzar(k % 7);
            int antes = UI.Instance.Score;
            LogicaTetrominos pieza = Cayendo();
            Soltar(k % 2 == 0 ? -5 : 5);
            Assert.Equal(Puntos[Campo<string>(pieza, "Figura")], UI.Instance.Score - antes);
        }
    }

    [Fact]
    public void DosFilasLlenasSeBorranYLasDeArribaBajan()
    {
        Iniciar(2);
        // O pieces land at x = 0, 2, 4, 6, 0 and 8; the sixth fills rows 0 and 1, which clear, and
        // the O stacked at rows 2 and 3 drops to the floor.
        foreach (int mover in new[] { -4, -2, 0, 2, -4, 4 })
        {
            Soltar(mover);
        }
        Assert.Equal(6 * 5 + 200, UI.Instance.Score);
        Assert.Equal(2, UI.Instance.Lineas);
        Assert.Equal(new HashSet<(int, int)> { (0, 0), (1, 0), (0, 1), (1, 1) }, Asentadas());
    }

    [Fact]
    public void CadaNivelQuitaCincoCentesimasALaCaida()
    {
        Iniciar();
        // A two-row clear from 2 lines passes the threshold 3 without stopping on it.
        UI.Instance.Lineas = 4;
        Frame();
        Assert.Equal(1, UI.Instance.NivelDificultad);
        // Level n starts at lineas[n - 1] lines, and the fall time is 0.8 - 0.05n; for example,
        // level 12 gives 0.2.
        int[] lineas = { 3, 7, 12, 18, 25, 33, 42, 52, 63, 75, 88, 102 };
        for (int nivel = 1; nivel <= 12; nivel++)
        {
            UI.Instance.Lineas = lineas[nivel - 1];
            Frame();
            Assert.Equal(nivel, UI.Instance.NivelDificultad);
            Assert.Equal(0.8 - 0.05 * nivel, Cayendo().tiempoCaida, 3);
        }
    }

    [Fact]
    public void ElMarcadorMuestraPuntosLineasYNivel()
    {
        Iniciar();
        UI.Instance.Score = 123;
        UI.Instance.Lineas = 7;
        UI.Instance.NivelDificultad = 2;
        Frame();
        Assert.Equal(new[] { "123", "7", "2" }, new[] { Escena.ScoreT.text, Escena.LineasT.text, Escena.NivelT.text });
    }

    [Fact]
    public void UnBloqueEnLaFilaDeArribaRecargaLaEscena()
    {
        // Unmoved O pieces stack two rows each in columns 4 and 5, so the ninth lands in the spawn
        // rows 16 and 17, including the top row.
        Iniciar(2);
        UI primera = UI.Instance;
        for (int i = 0; i < 9; i++)
        {
            Soltar();
        }
        // The reload destroyed the first UI, so it compares equal to null.
        Assert.True(primera == null);
        Assert.Equal(0, UI.Instance.Score);
        Assert.Equal(0, UI.Instance.NivelDificultad);
        // One more frame shows the reloaded scene with no settled blocks and a new preview.
        Frame();
        Assert.Empty(Asentadas());
        Assert.NotNull(Previa());
        Soltar();
        Assert.Equal(0, Asentadas().Min(c => c.Item2));
    }
}
