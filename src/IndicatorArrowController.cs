using UnityEngine;

public class IndicatorArrowController : MonoBehaviour
{
    [Header("Configuración del Indicador")]
    [Tooltip("Asigna aquí el RectTransform del objeto de la flecha.")]
    [SerializeField] private RectTransform arrowRectTransform;
    
    // Margen interior para evitar solapar con los límites de la pantalla (en píxeles)
    [SerializeField] private float margin = 50f;
    
    // Desplazamiento vertical adicional cuando el objetivo se encuentra en pantalla.
    [SerializeField] private Vector3 onScreenOffset = new Vector3(0, 50f, 0);
    
    private Camera mainCamera;

    void Awake()
    {
        mainCamera = Camera.main;
        if (arrowRectTransform == null)
            arrowRectTransform = GetComponent<RectTransform>();
    }

    void Update()
    {
        GameObject currentPlayer = GameManager.Instance.CurrentControlledPlayer;
        if (currentPlayer == null)
        {
            arrowRectTransform.gameObject.SetActive(false);
            return;
        }
        arrowRectTransform.gameObject.SetActive(true);

        // Convierte la posición del jugador a coordenadas de pantalla.
        Vector3 screenPos = mainCamera.WorldToScreenPoint(currentPlayer.transform.position);
        
        // Si está detrás de la cámara, invierte la proyección.
        if (screenPos.z < 0)
            screenPos *= -1;
        
        // Aplica un desplazamiento vertical (para colocarla por encima, p. ej.)
        Vector3 desiredPos = screenPos + onScreenOffset;
        
        // Determina si la posición deseada se encuentra dentro de la pantalla (con margen).
        bool isOnScreen = desiredPos.x > margin && desiredPos.x < Screen.width - margin &&
                          desiredPos.y > margin && desiredPos.y < Screen.height - margin;
        
        Vector3 finalPos;
        if (!isOnScreen)
        {
            // Clampa la posición dentro de los límites de la pantalla
            float clampedX = Mathf.Clamp(desiredPos.x, margin, Screen.width - margin);
            float clampedY = Mathf.Clamp(desiredPos.y, margin, Screen.height - margin);
            finalPos = new Vector3(clampedX, clampedY, desiredPos.z);
            
            // Calcula la dirección desde el punto original de la proyección hasta el punto clampeado.
            Vector3 direction = (desiredPos - finalPos).normalized;
            if (direction != Vector3.zero)
            {
                // Calcula el ángulo en grados.
                float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                // Se resta 90° para que la "punta" de la flecha apunte hacia la dirección.
                arrowRectTransform.rotation = Quaternion.Euler(0, 0, angle - 90f);
            }
        }
        else
        {
            // Si el personaje está en pantalla, usamos la posición desiredPos y rotamos la flecha 180°
            // para que apunte hacia abajo.
            finalPos = desiredPos;
            arrowRectTransform.rotation = Quaternion.Euler(0, 0, 180f);
        }
        
        // Actualiza la posición de la flecha.
        arrowRectTransform.position = finalPos;
    }
}
