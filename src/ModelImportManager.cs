/*
 * Loads a model file with TriLib and shows a progress panel while it loads. Once materials are
 * loaded, it parents the model under blocks and gives each MeshCollider object a kinematic
 * Rigidbody and an OverlapObject. It then opens the scale panel. The scale slider and the input
 * field both set the model's uniform scale through a mapping that depends on the toggle, and
 * SliderValue inverts that mapping. The isLoading flag lets only one import run at a time.
 */
using AsciiFBXExporter;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.UI;
using TriLibCore;

public class ModelImportManager : MonoBehaviour
{
    public static ModelImportManager Instance;
    
    public GameObject modelLoadingPanel;
    public Text modelLoadingText;
    public Slider modelLoadingSlider;
    
    public GameObject modelScalePanel;
    public Toggle modelScaleToggle;
    public Slider modelScaleSlider;
    public InputField modelScaleInput;
    public Button modelScaleButton;

    /// <summary>
    /// This is the slider's half-range: ±2500 when the toggle is on and ±50 when it is off.
    /// </summary>
    float multiplier => modelScaleToggle.isOn ? 2500 : 50;

    bool isLoading;
    public GameObject currentModel;
    public Transform blocks;

    void Awake()
    {
        Instance = this;
        
        modelLoadingPanel.SetActive(false);
        modelScalePanel.SetActive(false);

        modelScaleButton.onClick.AddListener(() => modelScalePanel.SetActive(false));
        modelScaleSlider.onValueChanged.AddListener((float value) =>
        {
            if (currentModel == null) return;
            // With the toggle on, scale = value + 2500, e.g. -2499 gives 1. With it off, negative
            // values map to (50 + value) / 50, e.g. -25 gives 0.5, while values of 0 or more are
            // used directly, e.g. 30 gives 30.
            var scaleF = modelScaleToggle.isOn ? value + multiplier : (value < 0 ? (multiplier + value) / multiplier : value);
            modelScaleInput.text = scaleF.ToString();
            currentModel.transform.localScale = Vector3.one * scaleF;
        });

        modelScaleInput.onEndEdit.AddListener((string value) =>
        {
            if (currentModel == null) return;
            // Text that does not parse, under the current culture, is ignored and the scale is
            // left unchanged.
            if (float.TryParse(value, out var scaleF))
            {
                currentModel.transform.localScale = Vector3.one * scaleF;
                // Editing the text moves the slider to the same scale, without calling the handler
                // above, which would overwrite a scale beyond the slider's range.
                modelScaleSlider.SetValueWithoutNotify(SliderValue(scaleF));
            }
        });
    }

    /// <summary>
    /// The inverse of the slider mapping: the slider value that the slider's handler reads as this scale.
    /// </summary>
    float SliderValue(float scale) => modelScaleToggle.isOn ? scale - multiplier : (scale < 1 ? scale * multiplier - multiplier : scale);

    private void Update()
    {
        // The range is refreshed every frame, so switching the toggle changes it at once, and the
        // slider clamps its value into the new range.
        modelScaleSlider.minValue = -multiplier;
        modelScaleSlider.maxValue = multiplier;
    }

    public void Import(string path)
    {
        // Imports asked for while a load is running are dropped.
        if (isLoading) return;
        // Blocks sampled from the old model are destroyed together with it.
        if (currentModel != null)
        {
            Destroy(currentModel);
            foreach (var overlapBlock in FindObjectsOfType<OverlapBlock>())
            {
                Destroy(overlapBlock.gameObject);
            }
            currentModel = null;
        }

        var assetLoaderOptions = AssetLoader.CreateDefaultLoaderOptions(false);
        // Generated MeshColliders are what OnMaterialsLoad and GridCell rely on. ReadEnabled keeps
        // mesh data readable, which GridCell needs for vertices and uv.
        assetLoaderOptions.GenerateColliders = true;
        assetLoaderOptions.ReadEnabled = true;
        // TriLib calls OnLoad once the objects are built and OnMaterialsLoad once the textures are
        // ready, with OnProgress and OnError along the way.
        AssetLoader.LoadModelFromFile(path, OnLoad, OnMaterialsLoad, OnProgress, OnError, wrapperGameObject: null, assetLoaderOptions: assetLoaderOptions);
    }

    public void DelModel()
    {
        Destroy(currentModel);
    }

    void OnProgress(AssetLoaderContext assetLoaderContext, float progress)
    {
        // The panel and isLoading are set on the first progress report below 1, so the loading
        // state starts only after a report.
        if (!modelLoadingPanel.activeInHierarchy && progress < 1f)
        {
            modelLoadingPanel.SetActive(true);
            modelScalePanel.SetActive(false);
            isLoading = true;
        }

        var filename = FileBrowserHelpers.GetFilename(assetLoaderContext.Filename);
        modelLoadingText.text = $"{filename} 모델 로딩 중...\n{progress * 100:F2}%";
        modelLoadingSlider.value = progress;
    }

    void OnError(IContextualizedError contextualizedError)
    {
        Debug.LogError(contextualizedError.GetInnerException());
        modelLoadingPanel.SetActive(false);
        modelScalePanel.SetActive(false);
        // Clearing isLoading after an error lets a new import start.
        isLoading = false;
    }

    void OnLoad(AssetLoaderContext assetLoaderContext)
    {
        // The model stays hidden until its materials are loaded, and OnMaterialsLoad shows it.
        assetLoaderContext.RootGameObject.SetActive(false);
    }

    void OnMaterialsLoad(AssetLoaderContext assetLoaderContext)
    {
        currentModel = assetLoaderContext.RootGameObject;
        currentModel.transform.SetParent(blocks);
        foreach (var collider in currentModel.GetComponentsInChildren<MeshCollider>(true))
        {
            // isKinematic stops gravity and collisions from moving the model, while the body still
            // takes part in physics contact events.
            collider.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            collider.gameObject.AddComponent<OverlapObject>();
        }

        modelScaleInput.text = "1";
        // Both branches give 1: with the toggle off SliderValue(1) = 1, which the handler reads
        // back as 1; with it on it gives -2499, and -2499 + 2500 = 1. If the slider already holds
        // that value, no change event fires and the scale is left as imported.
        modelScaleSlider.value = SliderValue(1);

        currentModel.SetActive(true);
        modelLoadingPanel.SetActive(false);
        modelScalePanel.SetActive(true);
        isLoading = false;
    }

    public void medelScaleOnOff()
    {
        modelScalePanel.SetActive(true);
    }
}
