/*
 * Applies an inspector-set target frame rate once, when the scene starts.
 */
using UnityEngine;

public class Fps : MonoBehaviour
{
    [SerializeField] private int CantidadFps;

    void Start()
    {
        Application.targetFrameRate = CantidadFps;
    }
}
