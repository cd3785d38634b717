/*
 * Builds the game's only scene in code and runs it in a console loop. Iniciar registers Construir
 * as scene 0 and loads it through Motor, which runs Construir again on each reload. Construir
 * turns the Formas table into seven piece prefabs for the spawner and seven block-only copies in
 * Resources, and wires the UI texts through private fields. Main repeats a fixed cycle: collect
 * keys, run one Motor frame, redraw from the scene's blocks, then sleep until the next scheduled
 * frame.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;

/// <summary>
/// The start: builds in code the scene and prefabs that the Unity editor would hold, gives them to
/// the engine stand-in as build index 0, and runs the game frame by frame in a terminal.
/// </summary>
public static class Escena
{
    /// <summary>
    /// Reassigned on every scene build, so Dibujar always reads the texts of the current scene's
    /// UI.
    /// </summary>
    public static TextMeshProUGUI ScoreT;
    public static TextMeshProUGUI LineasT;
    public static TextMeshProUGUI NivelT;

    /// <summary>
    /// In the order T, I, O, J, L, S, Z: four blocks (x, y) about the spawn point, then the pivot.
    /// </summary>
    static readonly string Letras = "TIOJLSZ";
    static readonly float[][] Formas =
    {
        new float[] { -1, 0, 0, 0, 1, 0, 0, -1, 0, 0 },
        new float[] { -1, 0, 0, 0, 1, 0, 2, 0, 0.5f, -0.5f },
        new float[] { 0, 0, 1, 0, 0, -1, 1, -1, 0.5f, -0.5f },
        new float[] { -1, 0, -1, -1, 0, -1, 1, -1, 0, -1 },
        new float[] { 1, 0, -1, -1, 0, -1, 1, -1, 0, -1 },
        new float[] { 0, 0, 1, 0, -1, -1, 0, -1, 0, -1 },
        new float[] { -1, 0, 0, 0, 0, -1, 1, -1, 0, -1 },
    };

    public static void Iniciar()
    {
        Motor.Escenas = new Action[] { Construir };
        Motor.Cargar(0);
    }

    static void Construir()
    {
        GameObject[] piezas = new GameObject[7];
        for (int i = 0; i < 7; i++)
        {
            piezas[i] = Forma(i);
            LogicaTetrominos logica = piezas[i].AddComponent<LogicaTetrominos>();
            Poner(logica, "Figura", Letras[i].ToString());
            Poner(logica, "puntoRotacion", new Vector3(Formas[i][8], Formas[i][9], 0));
            // Calling Forma again makes a separate prefab without LogicaTetrominos, so the
            // Resources copy holds only the four blocks.
            Resources.Cargados["Tetromino " + Letras[i] + " 1"] = Forma(i);
        }

        GameObject generador = new GameObject();
        generador.transform.position = new Vector3(4, 17, 0);
        generador.AddComponent<GenerarTetratominos>().tetratominos = piezas;

        UI ui = new GameObject().AddComponent<UI>();
        ScoreT = new GameObject().AddComponent<TextMeshProUGUI>();
        LineasT = new GameObject().AddComponent<TextMeshProUGUI>();
        NivelT = new GameObject().AddComponent<TextMeshProUGUI>();
        Transform[] puntos = new Transform[7];
        for (int i = 0; i < 7; i++)
        {
            puntos[i] = new GameObject().transform;
            // All seven spawn points share (13,15), right of the board, where Dibujar's extra
            // columns show the preview.
            puntos[i].position = new Vector3(13, 15, 0);
        }
        Poner(ui, "SpawnPiezas", puntos);
        Poner(ui, "ScoreT", ScoreT);
        Poner(ui, "LineasT", LineasT);
        Poner(ui, "NivelT", NivelT);

        Poner(new GameObject().AddComponent<Fps>(), "CantidadFps", 60);
    }

    static GameObject Forma(int i)
    {
        GameObject pieza = Motor.Prefab();
        for (int j = 0; j < 8; j += 2)
        {
            GameObject bloque = new GameObject();
            bloque.transform.position = new Vector3(Formas[i][j], Formas[i][j + 1], 0);
            // The prefab sits at the origin, so each block's world position equals its offset;
            // SetParent also removes the block from the scene roots.
            bloque.transform.SetParent(pieza.transform);
        }
        return pieza;
    }

    /// <summary>
    /// Fills a serialized field, as the engine's scene loader does.
    /// </summary>
    static void Poner(object componente, string campo, object valor)
    {
        // Only non-public instance fields are searched, so a public field or a misspelt name gives
        // a null FieldInfo and SetValue throws.
        componente.GetType().GetField(campo, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(componente, valor);
    }

    /// <summary>
    /// Seconds a frame, from Application.targetFrameRate; zero or less gives 60 a second.
    /// </summary>
    public static double Intervalo
    {
        get { return 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60); }
    }

    static void Main()
    {
        Iniciar();
        Console.CursorVisible = false;
        Console.CancelKeyPress += delegate { Console.CursorVisible = true; };
        Console.Clear();
        Stopwatch reloj = Stopwatch.StartNew();
        // siguiente is an absolute schedule: after a slow frame the sleep is clamped to zero, and
        // the following frames sleep less until the loop catches up.
        double siguiente = 0;
        while (true)
        {
            List<KeyCode> teclas = new List<KeyCode>();
            while (Console.KeyAvailable)
            {
                // Only console keys whose name matches a KeyCode member, such as LeftArrow or A,
                // are kept; all others are dropped.
                if (Enum.TryParse(Console.ReadKey(true).Key.ToString(), out KeyCode tecla))
                {
                    teclas.Add(tecla);
                }
            }
            Motor.Frame((float)reloj.Elapsed.TotalSeconds, teclas.ToArray());
            Dibujar();
            siguiente += Intervalo;
            Thread.Sleep(TimeSpan.FromSeconds(Math.Max(0, siguiente - reloj.Elapsed.TotalSeconds)));
        }
    }

    /// <summary>
    /// The board with its frame, every block in the scene, the preview beside it and the texts.
    /// </summary>
    static void Dibujar()
    {
        // Seventeen columns cover the board and the preview area to its right; blocks outside
        // these columns or the alto rows are skipped.
        bool[,] ocupadas = new bool[17, LogicaTetrominos.alto];
        foreach (GameObject raiz in Motor.Raices)
        {
            // Only direct children of scene roots are drawn, which are the blocks of live pieces;
            // prefabs are not roots, so they never appear.
            foreach (Transform bloque in raiz.transform)
            {
                int x = Mathf.RoundToInt(bloque.position.x);
                int y = Mathf.RoundToInt(bloque.position.y);
                if (x >= 0 && x < 17 && y >= 0 && y < LogicaTetrominos.alto)
                {
                    ocupadas[x, y] = true;
                }
            }
        }
        StringBuilder pantalla = new StringBuilder();
        for (int y = LogicaTetrominos.alto - 1; y >= 0; y--)
        {
            pantalla.Append('|');
            for (int x = 0; x < 17; x++)
            {
                // Empty board columns show " .", preview columns show blanks, and a bar closes the
                // board after column ancho-1.
                pantalla.Append(ocupadas[x, y] ? "[]" : x < LogicaTetrominos.ancho ? " ." : "  ");
                pantalla.Append(x == LogicaTetrominos.ancho - 1 ? "|" : "");
            }
            pantalla.AppendLine();
        }
        pantalla.AppendLine("+--------------------+");
        // The trailing spaces overwrite characters left from a longer earlier text, because the
        // screen is only cleared once, before the loop.
        pantalla.AppendLine("Score: " + ScoreT.text + "   Lineas: " + LineasT.text + "   Nivel: " + NivelT.text + "    ");
        Console.SetCursorPosition(0, 0);
        Console.Write(pantalla);
    }
}
