using UnityEngine;
using UnityEngine.UI; // Asegúrate de tener esta línea para los elementos de UI

public class AudioManager : MonoBehaviour
{
    public Slider volumeSlider;

    void Start()
    {
        // Cargar el volumen guardado o usar 1 por defecto
        float savedVolume = PlayerPrefs.GetFloat("Volume", 1f);
        AudioListener.volume = savedVolume;

        // Asignar el volumen guardado al slider
        volumeSlider.value = savedVolume;

        // Asignar el evento OnValueChanged al Slider
        volumeSlider.onValueChanged.AddListener(CambiarVolumen);
    }

    // Método que cambia el volumen
    public void CambiarVolumen(float volumen)
    {
        AudioListener.volume = volumen;
        PlayerPrefs.SetFloat("Volume", volumen);
        PlayerPrefs.Save();
    }
}
