using UnityEngine;

/// <summary>
/// A world object that InputManager drags with the finger's screen delta.
/// </summary>
public interface IDragable
{
    void OnDrag(Vector2 dragDelta);
}
