using UnityEngine;
using UnityEngine.UI; // Necesario para UI
using UnityEngine.SceneManagement; // Para cambiar de escenas

public class MenuController : MonoBehaviour
{
    [Header("UI Panels")]
    public GameObject mainMenuPanel;
    public GameObject settingsPanel; // Panel de configuraciones
    public GameObject historyPanel; // Panel de historial de partidos
     public GameObject controlsPanel; // Panel de controles
    public GameObject socialmediaIpanel; // Panel de redes sociales
    [Header("Settings")]
    public Slider volumeSlider; // Control de volumen
    public Dropdown resolutionDropdown; // Selección de resolución

    private Resolution[] resolutions; // Almacena las resoluciones disponibles

    // Se ejecuta al iniciar
    void Start()
    {
        mainMenuPanel.SetActive(true);
        settingsPanel.SetActive(false);
        historyPanel.SetActive(false);
        socialmediaIpanel.SetActive(false);
        // Obtener todas las resoluciones disponibles
        resolutions = Screen.resolutions;
        resolutionDropdown.ClearOptions();

        // Lista de resoluciones en formato texto
        foreach (Resolution res in resolutions)
        {
            string option = res.width + " x " + res.height;
            resolutionDropdown.options.Add(new Dropdown.OptionData(option));
        }

        // Cargar la última resolución guardada o usar la más alta
        resolutionDropdown.value = PlayerPrefs.GetInt("Resolution", resolutions.Length - 1);

        // Cargar el volumen guardado
        volumeSlider.value = PlayerPrefs.GetFloat("Volume", 1.0f);
        AudioListener.volume = volumeSlider.value;
    }

    // Método para jugar
    public void PlayMatch()
    {
        Time.timeScale = 1f; // Reanuda la simulación del juego
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1); // Carga la siguiente escena
    }

    // Método para abrir la configuración
    public void OpenSettings()
    {
        mainMenuPanel.SetActive(false);
        settingsPanel.SetActive(true);
        historyPanel.SetActive(false);
        socialmediaIpanel.SetActive(false);
        volumeSlider.value = PlayerPrefs.GetFloat("Volume", 1.0f);
        volumeSlider.onValueChanged.RemoveAllListeners(); // Evitar múltiples eventos
        volumeSlider.onValueChanged.AddListener(AdjustVolume);
    }

    // Ajustar volumen
    public void AdjustVolume(float volume)
    {
        AudioListener.volume = volume;
        PlayerPrefs.SetFloat("Volume", volume);
        PlayerPrefs.Save(); // Guardar la preferencia inmediatamente
    }

    // Método para abrir el historial de partidos
    public void OpenHistory()
    {
        mainMenuPanel.SetActive(false); // Oculta el menú principal
        historyPanel.SetActive(true);   // Muestra el panel del historial

        // Buscar el MatchHistoryManager en la escena
        MatchHistoryManager historyManager = FindObjectOfType<MatchHistoryManager>();
        if (historyManager == null)
        {
            Debug.LogWarning("⚠ No se encontró MatchHistoryManager. Creando uno nuevo...");
            GameObject historyObject = new GameObject("MatchHistoryManager");
            historyManager = historyObject.AddComponent<MatchHistoryManager>();
        }

        // Llamar a RefreshUI para cargar los partidos almacenados
        historyManager.RefreshUI();
    }

    // Método para volver al menú principal
    public void BackToMenu()
    {
        settingsPanel.SetActive(false);
        historyPanel.SetActive(false);
        controlsPanel.SetActive(false);
        mainMenuPanel.SetActive(true);
        socialmediaIpanel.SetActive(false);
    }

    // Método para cambiar la resolución
    public void SetResolution(int index)
    {
        Resolution res = resolutions[index];
        Screen.SetResolution(res.width, res.height, FullScreenMode.FullScreenWindow);
        PlayerPrefs.SetInt("Resolution", index);
    }

    // Método para salir del juego
    public void ExitGame()
    {
        Application.Quit();
    }

    public void OpenControls()
    {
        mainMenuPanel.SetActive(false);
        settingsPanel.SetActive(false);
        historyPanel.SetActive(false);
        controlsPanel.SetActive(true);
        socialmediaIpanel.SetActive(false);
    }

}
