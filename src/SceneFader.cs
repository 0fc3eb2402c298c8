using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class SceneFader : MonoBehaviour {

    [Header("Fade Image Setup")]
    public Image image;
    public AnimationCurve curve;
    public GraphicRaycaster blockRaycast;
    public AudioMixer masterMixerGroup;

    [Header("Loading Setup")]
    public bool loadingMainMenu; //Check the bool in the inspector when this script is applied to a loading screen scene and unchecked when applied to a stage
    public GameObject loadingGraphics; //This is disabled initialy and becomes active when we return from the stage
    public Image loadingBar; //Loading progress bar
    public Text loadingPercentage;
    public Text loadingInstanceNumber; //Display the current instance number when leaving the stage

	// Use this for initialization
	void Start () {
        StartCoroutine(FadeIn());
        // Resets master volume to full, because FadeOut leaves the mixer near -80 when it loads
        // the next scene.
        masterMixerGroup.SetFloat("MASTERVOLUME", 0); //Values go from 0 to -80 so -80 is silent an 0 is full volume, this makes sure the audio is on no matter what
	}

    public void FadeTo(string scene) //Called when something needs to fade out again by clicking a button or something happens
    {
        StartCoroutine(FadeOut(scene));
    }

    /// <summary>
    /// Runs t from 1 down to 0 over about a second. The curve maps t to the overlay's alpha.
    /// </summary>
    IEnumerator FadeIn()
    {
        float t = 1f;
        while(t > 0f)
        {
            t -= Time.deltaTime;
            float a = curve.Evaluate(t); //Here we fade to a curve between 0 (visible) and 1 (invisible)
            image.color = new Color(0f, 0f, 0f, a);
            yield return 0;
        }
    }

    IEnumerator FadeOut(string newScene)
    {
        // Blocks clicks on the UI while fading, so a second fade cannot start during this one.
        blockRaycast.enabled = true;
        float t = 0f;
        while(t < 1f)
        {
            // The volume is set before t advances, so it ends close to -80 dB, not exactly -80,
            // when the loop stops.
            masterMixerGroup.SetFloat("MASTERVOLUME", -80 * t); //Lower the volume slower as we fade so it does not sound as abruptly
            t += Time.deltaTime;
            float a = curve.Evaluate(t); //Here we fade to a curve between 0 (visible) and 1 (invisible)
            image.color = new Color(0f, 0f, 0f, a);
            yield return 0;
        }

        if(loadingMainMenu == true) //If we apply this script to a loading screen for the main menu then load the main menu, otherwise load the current stage
        {
            StartCoroutine(LoadMenu(newScene));
        }
        else
        {
            StartCoroutine(LoadStage(newScene));
        }   
    }

    IEnumerator LoadStage(string newScene)
    {
        // The load starts before the loading graphics are shown. The scene activates by itself
        // once loading is complete.
        AsyncOperation operation = SceneManager.LoadSceneAsync(newScene); //Asynchronous means that Unity will only load some of the scene at a time instead of taking a long time to load it all at once
        loadingGraphics.SetActive(true);

        // Shows the next instance number. Example: a stored playerInstance of 4 is shown as #5.
        int instanceNumberToDisplay = 1 + SaveManager.Instance.state.playerInstance;

        // This exact scene name turns off the instance number. A renamed tutorial scene would show
        // a number again.
        if(newScene != "Tutorial Stage") //Check if the tutorial started to make sure we don't display instance numbers in the tutorial
        {
            loadingInstanceNumber.text = "加载中 #" + instanceNumberToDisplay.ToString(); //Update instance number value so it is always greater each time we return to a stage
        }
        else //Instancing disabled in the tutorial
        {
            loadingInstanceNumber.text = "加载教程";
        }

        while(!operation.isDone) //While the scene is still loading keep updating the progress
        {
            // Async loading progress stops at 0.9 until the scene activates, so dividing by 0.9
            // lets the bar reach 100%. Example: 0.45 becomes 50%.
            float progress = Mathf.Clamp01(operation.progress / 0.9f); //Clamping works against loading above 90% to make sure it doesn't show it as finished until unity sets it to 100%
            loadingBar.fillAmount = progress; //Update bar fill amount
            loadingPercentage.text = Mathf.RoundToInt(progress * 100).ToString() + "%...";
            yield return null;
        }
    }

    IEnumerator LoadMenu(string newScene) //Very similar to LoadStage
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(newScene);
        loadingGraphics.SetActive(true);

        // No +1 here, unlike LoadStage.
        int instanceNumberToDisplay = SaveManager.Instance.state.playerInstance; //Instance number does not need increasing on our way to the menu
        loadingInstanceNumber.text = "正在退出 #" + instanceNumberToDisplay.ToString();

        while (!operation.isDone) //Run all the same stuff as in LoadStage
        {
            float progress = Mathf.Clamp01(operation.progress / 0.9f);
            loadingBar.fillAmount = progress;
            loadingPercentage.text = Mathf.RoundToInt(progress * 100).ToString() + "%...";
            yield return null;
        }
    }

}
