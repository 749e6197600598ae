/*
 * Declares key, axis, mouse-position and mouse-button queries behind one interface, so callers
 * need no fixed input source.
 */
using UnityEngine;

public interface IInputAdapter
{
    bool GetKeyDown(KeyCode key);

    bool GetKeyUp(KeyCode key);

    float GetAxis(string axisName);

    Vector2 GetMousePosition();

    bool GetMouseButton(int button);

    bool GetMouseButtonDown(int button);

    bool GetMouseButtonUp(int button);
}
