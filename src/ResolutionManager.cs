using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ResolutionManager : MonoBehaviour
{
    public Dropdown resolutionDropdown;
    private Resolution[] resolutions;
    private int currentResolutionIndex;

    void Start()
    {
        resolutions = Screen.resolutions; // Obtiene todas las resoluciones disponibles
        resolutionDropdown.ClearOptions();

        // Lista para almacenar las opciones del Dropdown
        List<string> options = new List<string>();

        // Recorre todas las resoluciones y las añade al Dropdown
        for (int i = 0; i < resolutions.Length; i++)
        {
            string option = resolutions[i].width + " x " + resolutions[i].height;
            options.Add(option);

            // Verifica cuál es la resolución actual
            if (resolutions[i].width == Screen.currentResolution.width &&
                resolutions[i].height == Screen.currentResolution.height)
            {
                currentResolutionIndex = i;
            }
        }

        resolutionDropdown.AddOptions(options);

        // Carga la resolución elegida desde PlayerPrefs si ya existe
        if (PlayerPrefs.HasKey("ResolutionIndex"))
        {
            currentResolutionIndex = PlayerPrefs.GetInt("ResolutionIndex");
        }

        // Configura el valor inicial del Dropdown y lo actualiza
        resolutionDropdown.value = currentResolutionIndex;
        resolutionDropdown.RefreshShownValue();

        // Agrega el listener para cambiar la resolución cuando el jugador selecciona una opción
        resolutionDropdown.onValueChanged.AddListener(SetResolution);
    }

    // Función para cambiar la resolución y guardarla
    public void SetResolution(int index)
    {
        Resolution resolution = resolutions[index];
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);

        // Guarda la preferencia del jugador
        PlayerPrefs.SetInt("ResolutionIndex", index);
        PlayerPrefs.Save();
    }
}
