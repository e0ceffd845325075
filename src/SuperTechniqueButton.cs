using UnityEngine;
using UnityEngine.UI;

public class SuperTechniqueButton : MonoBehaviour
{
    private Image buttonImage;
    private int techniqueIndex;

    void Awake()
    {
        // Obtener el componente Button y agregar el listener
        Button btn = GetComponent<Button>();
        if (btn != null)
        {
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(OnButtonPressed);
        }
        else
        {
            Debug.LogWarning("No se encontró componente Button en " + gameObject.name);
        }

        // Obtener la referencia al Image: primero busca en el propio objeto, si no, en los hijos
        buttonImage = GetComponent<Image>();
        if (buttonImage == null)
        {
            buttonImage = GetComponentInChildren<Image>();
        }

        if (buttonImage == null)
        {
            Debug.LogError("No se encontró un componente Image en el botón ni en sus hijos.");
        }
    }

    // Método para asignar la data de la supertécnica y el sprite para este botón
    public void SetTechniqueData(PlayerSuperTechnique techniqueData, int index)
    {
        techniqueIndex = index;
        if (techniqueData == null || techniqueData.superTechnique == null)
        {
            Debug.LogError("La data de la supertécnica es nula.");
            return;
        }
        if (buttonImage != null)
        {
            buttonImage.sprite = techniqueData.superTechnique.buttonSprite;
            Debug.Log("Se asignó el sprite '" + buttonImage.sprite?.name + "' al botón " + index + " para la técnica '" + techniqueData.superTechnique.techniqueName + "'");
        }
    }

    public void OnButtonPressed()
    {
        Debug.Log("[SuperTechniqueButton] Botón presionado, índice: " + techniqueIndex);
        ChargeBar chargeBar = FindObjectOfType<ChargeBar>();
        if (chargeBar != null)
        {
            chargeBar.SelectSuperTechnique(techniqueIndex);
        }
        else
        {
            Debug.LogError("No se encontró ChargeBar.");
        }
    }
}
