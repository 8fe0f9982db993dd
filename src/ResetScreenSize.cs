/*
 * Holds a screen width and height set in the Inspector; it has no behaviour here.
 */
using UnityEngine;

public class ResetScreenSize : MonoBehaviour
{
    public int screenWidth;
    public int screenHeight;
}
