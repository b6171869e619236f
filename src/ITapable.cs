using UnityEngine;

/// <summary>
/// A world object that InputManager tells about finger down (OnTap) and finger up (OnTapUp) at the
/// hit point.
/// </summary>
public interface ITapable
{
    void OnTap(Vector3 tapPosition);
    void OnTapUp(Vector3 tapPosition);
}
