/*
 * Advances the shared SceneController when the head collider overlaps the activation collider or,
 * if enabled, after a fixed time in each scene. It watches the controller's SceneId to notice any
 * scene change and restart its timer.
 */
using UnityEngine;

public class ChangeSceneController : MonoBehaviour
{
    public float ChangeSceneAfterSecs = 5.0f;

    public Collider ActivationCollider = null;

    public Collider HeadCollider = null;

    public SceneController SceneController = null;

    public bool AutomaticallyChangeScene = false;

    private float sceneTimeout = 0.0f;

    private int sceneId = 0;

    // Use this for initialization
    void Start()
    {
        // The activation collider stays disabled except during the bounds test in
        // IsPlayerInActivationArea.
        if (this.ActivationCollider != null)
        {
            this.ActivationCollider.enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        bool sceneControllerAvailable = SceneController != null;

        if (!sceneControllerAvailable)
        {
            return;
        }

        if (IsPlayerInActivationArea())
        {
            this.SceneController.NextScene();
        }

        if (AutomaticallyChangeScene)
        {
            // SceneId changes as soon as NextScene is accepted. With the 5 s default and 2 s
            // fades, the timer restarts when the fade-out begins and fires about 1 s after the new
            // scene is fully visible.
            if (this.SceneController.SceneId != this.sceneId)
            {
                this.sceneId = this.SceneController.SceneId;
                this.sceneTimeout = 0.0f;
            }

            this.sceneTimeout += Time.deltaTime;

            if (sceneTimeout > ChangeSceneAfterSecs)
            {
                this.SceneController.NextScene();
            }
        }
    }

    private bool IsPlayerInActivationArea()
    {
        bool collidersSet = this.ActivationCollider != null && this.HeadCollider != null;
        if (!collidersSet)
        {
            return false;
        }

        // A disabled collider reports empty bounds, so it is enabled only for this test.
        this.ActivationCollider.enabled = true;
        bool playerInActivationArea = this.ActivationCollider.bounds.Intersects(this.HeadCollider.bounds);
        this.ActivationCollider.enabled = false;

        return playerInActivationArea;
    }
}
