/*
 * Plays a sequence of scene objects with black fades between them and keyboard keys for next,
 * first, fast forward and quit. NextScene advances the index and starts FadeOut. When the panel is
 * opaque, FadeOut starts FadeIn, which shows only the current scene and then clears the panel.
 * changingScene stays set through the whole chain, so requests made during a fade are dropped.
 */
using Valve.VR.InteractionSystem;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneController : MonoBehaviour
{
    public GameObject FadePanel;

    public GameObject VrPlayer;

    public GameObject TeleportController;

    public SceneDefinition[] Scenes;

    public KeyCode NextSceneKeyboardKey = KeyCode.Space;

    public KeyCode FirstSceneKeyboardKey = KeyCode.R;

    public KeyCode FastForwardKeyboardKey = KeyCode.F;

    public float FadeInOutLength = 2.0f;

    private Material fadePanelMaterial;

    private int currentScene = 0;

    private bool fastForwarding = false;

    private bool changingScene = false;

    private Color ambientLight;

    internal int SceneId = 0;

    // Use this for initialization
    void Start()
    {
        // Captured once so that scenes which black out the ambient light can restore it.
        this.ambientLight = RenderSettings.ambientLight;

        this.fadePanelMaterial = FadePanel.GetComponent<Renderer>().material;
        StartCoroutine(FadeIn());

        Cursor.visible = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(NextSceneKeyboardKey))
        {
            NextScene();
        }
        // Without the guard, the index would become -1 while NextScene returns early, and the
        // pending FadeIn would then show no scene.
        if (Input.GetKeyDown(FirstSceneKeyboardKey) && !this.changingScene)
        {
            this.currentScene = -1;
            NextScene();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Cursor.visible = true;
            Application.Quit();
        }

        bool fastForward = Input.GetKey(FastForwardKeyboardKey);       
        if (fastForward != this.fastForwarding)
        {
            this.fastForwarding = fastForward;
            // Scaled time also speeds up the fades and the automatic scene timer. timeScale is
            // written only when the key state changes.
            Time.timeScale = fastForward ? 25 : 1;
        }
    }

    public void NextScene()
    {
        if (this.changingScene)
        {
            return;
        }

        // SceneId lets other components notice the change before the fade completes.
        this.SceneId += 1;
        this.currentScene++;
        // Wraps around, so with 3 scenes index 2 becomes 0.
        if (this.currentScene >= Scenes.Length)
        {
            this.currentScene = 0;
        }
        StartCoroutine(FadeOut());
    }

    private IEnumerator FadeIn()
    {
        for (int sceneTurnOnIdx = 0; sceneTurnOnIdx < Scenes.Length; sceneTurnOnIdx++)
        {
            Scenes[sceneTurnOnIdx].ShowScene(sceneTurnOnIdx == currentScene, VrPlayer, TeleportController, this.ambientLight);
        }

        changingScene = true;

        FadePanel.SetActive(true);
        float panelTransparency = 1.0f;
        while (panelTransparency > 0.00f)
        {
            this.fadePanelMaterial.color = new Color(0, 0, 0, panelTransparency);
            // With a 2 s length at 60 fps, alpha drops about 0.0083 per frame, so the fade takes
            // about 120 frames.
            panelTransparency -= (Time.deltaTime / FadeInOutLength);
            yield return null;
        }

        changingScene = false;

        FadePanel.SetActive(false);
    }

    private IEnumerator FadeOut()
    {
        changingScene = true;

        FadePanel.SetActive(true);
        float panelTransparency = 0.0f;
        while (panelTransparency < 1.0f)
        {
            panelTransparency += (Time.deltaTime / FadeInOutLength);
            this.fadePanelMaterial.color = new Color(0, 0, 0, Mathf.Clamp01(panelTransparency));
            yield return null;
        }

        this.fadePanelMaterial.color = Color.black;
        StartCoroutine(FadeIn());
    }
}
