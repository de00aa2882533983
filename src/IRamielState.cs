using UnityEngine;

/// <summary>
/// Each phase has a pre step and a bool step, repeated each frame while it returns true.
/// </summary>
public interface IRamielState {
    void preBeginState();
    bool beginState();

    void preUpdateState();
    bool updateState();

    void preEndState();
    bool endState();
    void postEndState();
}
