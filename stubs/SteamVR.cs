// A stand-in for SteamVR's Interaction System, the plug-in of a VR device that this machine lacks:
// only the Teleport member that src/ calls.
using UnityEngine;

namespace Valve.VR.InteractionSystem;

/// <summary>The teleport controller's script; here it only reports its hint.</summary>
public class Teleport : MonoBehaviour
{
    public void TeleportHint()
    {
        Debug.Log("Teleport hint shows on the controllers");
    }
}
