/*
 * Activates or hides one scene root. For the active scene only, it applies the scene's ambient
 * light, player start position and teleport settings.
 */
using UnityEngine;
using Valve.VR.InteractionSystem;

public class SceneDefinition : MonoBehaviour
{
    public Vector3 StartPosition;

    public bool TeleportEnabled;

    public bool ShowTeleportHint;

    public bool TurnOffAmbientLight;

    public void ShowScene(bool active, GameObject vrPlayer, GameObject TeleportController, Color defaultAmbientLight)
    {
        this.gameObject.SetActive(active);

        if(!active)
        {
            return;
        }
        
        // The default is the ambient colour SceneController captured at start, so scenes without
        // the flag get it back.
        RenderSettings.ambientLight = this.TurnOffAmbientLight ? Color.black : defaultAmbientLight;

        vrPlayer.transform.position = this.StartPosition;
        TeleportController.SetActive(this.TeleportEnabled);
        if (this.ShowTeleportHint)
        {
            Teleport teleport = TeleportController.GetComponent<Teleport>();
            if (teleport != null)
            {
                teleport.TeleportHint();
            }
        }
    }
}
