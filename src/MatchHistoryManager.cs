using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class MatchHistoryManager : MonoBehaviour
{
    [Header("Configuración del Historial")]
    [Tooltip("Componente TextMeshProUGUI que muestra el historial (debe estar en el Content del Scroll View)")]
    [SerializeField] private TextMeshProUGUI historyText;

    // Lista para almacenar el historial de partidos
    private List<string> matchHistory = new List<string>();

    // Clave para guardar los partidos en PlayerPrefs
    private const string PlayerPrefsKey = "MatchHistory";

    void Start()
    {
        // Load first so the pending result is added in front of the saved history instead of
        // replacing it.
        LoadMatchHistory();

        // ✅ Verificar si hay un nuevo partido almacenado y agregarlo
        if (PlayerPrefs.HasKey("LastMatchResult"))
        {
            string lastMatch = PlayerPrefs.GetString("LastMatchResult");

            if (!string.IsNullOrEmpty(lastMatch))
            {
                AddMatchResult(lastMatch); // ✅ Agregar el último partido al historial
                // AddMatchResult has already saved the history, so deleting the key now keeps the
                // next start from adding it again.
                PlayerPrefs.DeleteKey("LastMatchResult"); // ✅ Borrar después de agregarlo para evitar duplicados
                PlayerPrefs.Save();
            }
        }
    }

    // Método público para agregar un resultado al historial
    public void AddMatchResult(string result)
    {
        // Newest result goes first, and the display follows this order.
        matchHistory.Insert(0, result);

        SaveMatchHistory();
        RefreshUI();
    }

    // Método para actualizar la UI del historial
    public void RefreshUI()
    {
        // historyText must be assigned in the inspector.
        historyText.text = matchHistory.Count == 0
            ? "No se ha jugado ningún partido aún."
            : string.Join("\n", matchHistory);
    }

    // Método para guardar los partidos en PlayerPrefs
    private void SaveMatchHistory()
    {
        string saveData = string.Join("\n", matchHistory);
        PlayerPrefs.SetString(PlayerPrefsKey, saveData);
        PlayerPrefs.Save();
    }

    // Método para cargar los partidos desde PlayerPrefs
    private void LoadMatchHistory()
    {
        matchHistory.Clear(); // ✅ Limpia la lista antes de cargar

        if (PlayerPrefs.HasKey(PlayerPrefsKey))
        {
            string savedData = PlayerPrefs.GetString(PlayerPrefsKey);

            if (!string.IsNullOrEmpty(savedData))
            {
                // Entries are split on '\n', so a result that contains a newline reloads as
                // several entries.
                string[] matches = savedData.Split('\n');
                foreach (string match in matches)
                {
                    // Results containing "Test" or "Prueba" (case-sensitive) are still saved but
                    // are dropped only here, on the next load.
                    if (!string.IsNullOrWhiteSpace(match) && !IsTestMatch(match)) // 🔹 Filtrar partidos de prueba
                    {
                        matchHistory.Add(match.Trim());
                    }
                }
            }
        }

        RefreshUI();
    }

    // 🔹 Método para borrar el historial guardado
    private void ClearMatchHistory()
    {
        // Eliminar la clave en PlayerPrefs donde guardaste los partidos
        PlayerPrefs.DeleteKey(PlayerPrefsKey); // Esto borra todo el historial de partidos
        PlayerPrefs.Save();
    }

    // 🔹 Método que detecta partidos de prueba
    private bool IsTestMatch(string match)
    {
        // Los partidos de prueba contienen "Test" o "Prueba" en su descripción
        return match.Contains("Test") || match.Contains("Prueba");
    }
}
